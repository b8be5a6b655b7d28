/*
 * Keeps one persistent seven-field PTZ message per camera number and turns start and stop commands
 * for pan-tilt, iris, focus and zoom into edits of that message. Direction flags are bits OR-ed
 * into its function-code field, and speeds are stored as unsigned decimal strings. Each
 * DoSendCommand call edits the stored message and then resends it whole, so motions started by
 * separate commands stay combined until their own stop command clears their bits and zeroes their
 * speed. Preset and aux commands leave the stored message alone and send a separate two-field
 * action message with a command word.
 */
using Cameras.Common;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using System;
using System.Collections.Generic;
using UnitDriverBase;
using UnitDriverCommon;

namespace BoschDivar700UnitDriver
{
    /// <summary>
    /// One instance holds the stored state for every camera it is called with, keyed by camera
    /// number.
    /// </summary>
    internal class BoschDivar700PTZ
    {
        /// <summary>
        /// Used as the zoom speed in StartZoom, while StartIris takes its speed from the command.
        /// </summary>
        const int DefaultIrisSpeed = 100;
        const int DefaultFocusSpeed = 100;

        /// <summary>
        /// Stored PTZ message per camera number. Entries are mutated in place and never replaced
        /// after creation, so each send carries every direction bit and speed set by earlier
        /// commands.
        /// </summary>
        private Dictionary<int, BoschDivar700ClientMsg> m_lastPtzMsgDict;
        
        public BoschDivar700PTZ()
        {
            m_lastPtzMsgDict = new Dictionary<int, BoschDivar700ClientMsg>();
        }

        /// <summary>
        /// Creates the camera's message with every field "0", so the function code parses as 0 and
        /// all speeds start at zero, then puts the camera number in field 0. The chained assignment
        /// stores the new message in the dictionary and also keeps it in a local.
        /// </summary>
        private void InitPtz(int cameraNumber)
        {
            BoschDivar700ClientMsg ptzMsg = m_lastPtzMsgDict[cameraNumber] = new BoschDivar700ClientMsg();
            ptzMsg.Parameters = new string[7];
            for (int i = 0; i < ptzMsg.Parameters.Length; ++i)
                ptzMsg.Parameters[i] = "0";
            ptzMsg.Parameters[0] = cameraNumber.ToString();
        }

        /// <summary>
        /// Yields exactly one task, which wraps either the client's action send or its PTZ send.
        /// Callers must run it through the CCR iterator machinery for anything to be sent.
        /// </summary>
        public IEnumerator<ITask> DoSendCommand(ResponseMsg responseMsg, Command sendCommandParams, BoschDivar700Client client, int cameraNumber)
        {
            // A missing entry and an entry holding null are both treated as a first use and get a
            // fresh zeroed message.
            if (!m_lastPtzMsgDict.ContainsKey(cameraNumber) || m_lastPtzMsgDict[cameraNumber] == null)
                InitPtz(cameraNumber);
            BoschDivar700ClientMsg lastPtzMsg = m_lastPtzMsgDict[cameraNumber];
            
            BoschDivar700ClientMsg actionMsg = null;
            string actionCommand = "";
            EBoschDivar700MsgParam actionNumberType = EBoschDivar700MsgParam.Unknown;
            
            int mvHorizontalSpeed = 0;//Will be initialized later - needed for the right scoping of variables
            int mvVerticalSpeed = 0;//Will be initialized later - needed for the right scoping of variables
                        
            // An unmatched command type, or a start command whose parameters are missing or not
            // integers, falls through with no edits, and the unchanged stored message is resent.
            switch (sendCommandParams.CommandType)
            {
                case CommandType.StartPanTilt:
                    {
                        ParamValuePair horizontalSpeedParam;
                        ParamValuePair verticalSpeedParam;
                        if (sendCommandParams.Params.TryGetValue(ParameterType.CamMvHorizontalSpeed, out horizontalSpeedParam) &&
                            sendCommandParams.Params.TryGetValue(ParameterType.CamMvVerticalSpeed, out verticalSpeedParam))
                        {
                            if (horizontalSpeedParam.TryGetIntValue(ref mvHorizontalSpeed) &&
                                verticalSpeedParam.TryGetIntValue(ref mvVerticalSpeed))
                            {
                                // A zero speed counts as the positive direction. For example,
                                // horizontal -30 and vertical 15 set TurnLeft and TurnUp, clear
                                // TurnRight and TurnDown, and store speeds "30" and "15".
                                if (mvHorizontalSpeed < 0)
                                    ReplacePtzFunctionCode((int)EDivar700PtzFunctionCodeType.TurnLeft, (int)EDivar700PtzFunctionCodeType.TurnRight, lastPtzMsg);
                                else
                                    ReplacePtzFunctionCode((int)EDivar700PtzFunctionCodeType.TurnRight, (int)EDivar700PtzFunctionCodeType.TurnLeft, lastPtzMsg);
                                
                                if (mvVerticalSpeed < 0)
                                    ReplacePtzFunctionCode((int)EDivar700PtzFunctionCodeType.TurnDown, (int)EDivar700PtzFunctionCodeType.TurnUp, lastPtzMsg);
                                else
                                    ReplacePtzFunctionCode((int)EDivar700PtzFunctionCodeType.TurnUp, (int)EDivar700PtzFunctionCodeType.TurnDown, lastPtzMsg);


                                // Only magnitudes are stored, because the sign has already been
                                // encoded as a direction bit above.
                                lastPtzMsg.Parameters[(int)BoschDivar700ClientMsg.PtzMsgIndex.TurnHorizontalSpeed] = ConvertPtzValueToDivar(mvHorizontalSpeed);
                                lastPtzMsg.Parameters[(int)BoschDivar700ClientMsg.PtzMsgIndex.TurnVerticalSpeed] = ConvertPtzValueToDivar(mvVerticalSpeed);
                            }
                        }
                        break;
                    }
                case CommandType.StopPanTilt:
                    // All four direction bits are cleared whichever were set, so the stop works
                    // without knowing the earlier start direction.
                    RemovePtzFunctionCode((int)EDivar700PtzFunctionCodeType.TurnRight, lastPtzMsg);
                    RemovePtzFunctionCode((int)EDivar700PtzFunctionCodeType.TurnLeft, lastPtzMsg);
                    RemovePtzFunctionCode((int)EDivar700PtzFunctionCodeType.TurnDown, lastPtzMsg);
                    RemovePtzFunctionCode((int)EDivar700PtzFunctionCodeType.TurnUp, lastPtzMsg);
                    
                    lastPtzMsg.Parameters[(int)BoschDivar700ClientMsg.PtzMsgIndex.TurnHorizontalSpeed] = ConvertPtzValueToDivar(0);
                    lastPtzMsg.Parameters[(int)BoschDivar700ClientMsg.PtzMsgIndex.TurnVerticalSpeed] = ConvertPtzValueToDivar(0);
                    break;
                    
                case CommandType.StartIris:
                    {
                        ParamValuePair irisDirectionParam;
                        ParamValuePair irisSpeedParam;
                        // The speed is parsed into mvHorizontalSpeed, which this method reuses as
                        // a scratch integer for iris speed, focus speed, preset number and aux
                        // number.
                        if (sendCommandParams.Params.TryGetValue(ParameterType.PTZMotor_IrisDirection, out irisDirectionParam) &&
                            sendCommandParams.Params.TryGetValue(ParameterType.CamIrisSpeed, out irisSpeedParam) &&
                            irisSpeedParam.TryGetIntValue(ref mvHorizontalSpeed))
                        {
                            // An exact "wide" sets AutoFocusOn and clears AutoFocusOff. Any other
                            // value, including a different case, does the reverse.
                            if(irisDirectionParam.Value == "wide")
                                ReplacePtzFunctionCode((int)EDivar700PtzFunctionCodeType.AutoFocusOn, (int)EDivar700PtzFunctionCodeType.AutoFocusOff, lastPtzMsg);
                            else
                                ReplacePtzFunctionCode((int)EDivar700PtzFunctionCodeType.AutoFocusOff, (int)EDivar700PtzFunctionCodeType.AutoFocusOn, lastPtzMsg);
                            lastPtzMsg.Parameters[(int)BoschDivar700ClientMsg.PtzMsgIndex.IrisSpeed] = ConvertPtzValueToDivar(mvHorizontalSpeed);
                        }
                        break;
                    }
                case CommandType.StopIris:
                    RemovePtzFunctionCode((int)EDivar700PtzFunctionCodeType.AutoFocusOn, lastPtzMsg);
                    RemovePtzFunctionCode((int)EDivar700PtzFunctionCodeType.AutoFocusOff, lastPtzMsg);
                    lastPtzMsg.Parameters[(int)BoschDivar700ClientMsg.PtzMsgIndex.IrisSpeed] = ConvertPtzValueToDivar(0);
                    break;
                    
                case CommandType.StartFocus:
                    {
                        ParamValuePair focusDirectionParam;
                        if (sendCommandParams.Params.TryGetValue(ParameterType.PTZMotor_FocusDirection, out focusDirectionParam))
                        {
                            // No speed parameter is read for focus, so DefaultFocusSpeed is always
                            // stored.
                            mvHorizontalSpeed = DefaultFocusSpeed;
                            // An exact "close" sets Reduce and clears Zoom. Any other value sets
                            // Zoom and clears Reduce.
                            if (focusDirectionParam.Value == "close")
                                ReplacePtzFunctionCode((int)EDivar700PtzFunctionCodeType.Reduce, (int)EDivar700PtzFunctionCodeType.Zoom, lastPtzMsg);
                            else
                                ReplacePtzFunctionCode((int)EDivar700PtzFunctionCodeType.Zoom, (int)EDivar700PtzFunctionCodeType.Reduce, lastPtzMsg);
                            lastPtzMsg.Parameters[(int)BoschDivar700ClientMsg.PtzMsgIndex.FocusSpeed] = ConvertPtzValueToDivar(mvHorizontalSpeed);
                        }
                    }
                    break;
                case CommandType.StopFocus:
                    RemovePtzFunctionCode((int)EDivar700PtzFunctionCodeType.Reduce, lastPtzMsg);
                    RemovePtzFunctionCode((int)EDivar700PtzFunctionCodeType.Zoom, lastPtzMsg);
                    lastPtzMsg.Parameters[(int)BoschDivar700ClientMsg.PtzMsgIndex.FocusSpeed] = ConvertPtzValueToDivar(0);
                    break;

                case CommandType.StartZoom:
                    {
                        ParamValuePair zoomDirectionParam;
                        if (sendCommandParams.Params.TryGetValue(ParameterType.PTZMotor_ZoomDirection, out zoomDirectionParam))
                        {
                            mvHorizontalSpeed = DefaultIrisSpeed;//Zoom doesn't need speed, so let's use iris speed
                            // An exact "near" sets Approach and clears Withdraw. Any other value
                            // sets Withdraw and clears Approach.
                            if(zoomDirectionParam.Value == "near")
                                ReplacePtzFunctionCode((int)EDivar700PtzFunctionCodeType.Approach, (int)EDivar700PtzFunctionCodeType.Withdraw, lastPtzMsg);
                            else
                                ReplacePtzFunctionCode((int)EDivar700PtzFunctionCodeType.Withdraw, (int)EDivar700PtzFunctionCodeType.Approach, lastPtzMsg);
                            lastPtzMsg.Parameters[(int)BoschDivar700ClientMsg.PtzMsgIndex.ZoomSpeed] = ConvertPtzValueToDivar(mvHorizontalSpeed);
                        }
                        break;
                    }
                case CommandType.StopZoom:
                    RemovePtzFunctionCode((int)EDivar700PtzFunctionCodeType.Withdraw, lastPtzMsg);
                    RemovePtzFunctionCode((int)EDivar700PtzFunctionCodeType.Approach, lastPtzMsg);
                    lastPtzMsg.Parameters[(int)BoschDivar700ClientMsg.PtzMsgIndex.ZoomSpeed] = ConvertPtzValueToDivar(0);
                    break;
                
                // Goto and set share one path and differ only in the command word. The stored PTZ
                // message is neither changed nor sent for these.
                case CommandType.OnUnitGotoPresetPosition:
                case CommandType.OnUnitSetPresetPosition:
                    {
                        ParamValuePair presetNumberParam;
                        if (sendCommandParams.Params.TryGetValue(ParameterType.PresetNumber, out presetNumberParam) &&
                            presetNumberParam.TryGetIntValue(ref mvHorizontalSpeed))
                        {
                            actionMsg = CreateActionMsg(cameraNumber, mvHorizontalSpeed);
                            actionNumberType = EBoschDivar700MsgParam.ParamPresetNumber;
                            if (sendCommandParams.CommandType == CommandType.OnUnitSetPresetPosition)
                                actionCommand = "PREPOS-SET";
                            else
                                actionCommand = "PREPOS";
                        }
                        break;
                    }
                    
                case CommandType.SetAux:
                case CommandType.ClearAux:
                    {
                        ParamValuePair auxCommandName;
                        // The aux number is read from the PresetNumber parameter type. If that
                        // parameter is missing or not an integer, actionMsg stays null and the
                        // stored PTZ message is sent instead.
                        if (sendCommandParams.Params.TryGetValue(ParameterType.PresetNumber, out auxCommandName) &&
                            auxCommandName.TryGetIntValue(ref mvHorizontalSpeed))
                        {
                            actionMsg = CreateActionMsg(cameraNumber, mvHorizontalSpeed);
                            actionNumberType = EBoschDivar700MsgParam.ParamAuxCommand;
                            if (sendCommandParams.CommandType == CommandType.ClearAux)
                                actionCommand = "AUX-OFF";
                            else
                                actionCommand = "AUX-ON";
                        }
                        break;
                    }
            }

            // handle action command
            if (actionMsg != null)
            {
                // actionMsg, actionCommand and actionNumberType are captured by the delegate, so
                // they are read when the task runs, after the switch has set them.
                yield return new SafeIterativeTask(delegate() { return client.SendPTZActionCommand(responseMsg, actionMsg, actionCommand, actionNumberType); });
            }
            else
                yield return new SafeIterativeTask(delegate() { return client.SendPTZCommand(responseMsg, lastPtzMsg); });
            
        }

        /// <summary>
        /// Builds a standalone two-field message holding the camera number and the preset or aux
        /// number. It is not stored, so it does not affect later PTZ sends.
        /// </summary>
        private BoschDivar700ClientMsg CreateActionMsg(int cameraNumber, int actionNumber)
        {
            BoschDivar700ClientMsg actionMsg = new BoschDivar700ClientMsg() { Parameters = new string[2] };
            actionMsg.Parameters[0] = cameraNumber.ToString();
            actionMsg.Parameters[1] = actionNumber.ToString();
            return actionMsg;
        }
        
        /// <summary>
        /// Drops the sign and formats the magnitude in decimal, for example -45 becomes "45" and 0
        /// becomes "0".
        /// </summary>
        private string ConvertPtzValueToDivar(int value)
        {
            return (Math.Abs(value)).ToString();
        }
        
        /// <summary>
        /// Sets the bits only when none of them are already set. For example, stored 4 plus code 2
        /// gives "6", while stored 6 plus code 2 stays "6". The parse succeeds because the field
        /// only ever holds integers written by this class.
        /// </summary>
        private void AddPtzFunctionCode(int functionCode, BoschDivar700ClientMsg ptzMsg)
        {
            int oldCode = int.Parse(ptzMsg.Parameters[(int)BoschDivar700ClientMsg.PtzMsgIndex.FunctionCode]);
            if ((oldCode & functionCode) == 0)
                ptzMsg.Parameters[(int)BoschDivar700ClientMsg.PtzMsgIndex.FunctionCode] = (oldCode | functionCode).ToString();
        }

        /// <summary>
        /// The XOR flips the code's bits, and the result is written back only when it is smaller
        /// than the stored value. For a single-bit code that means the bit was set and is now
        /// cleared. For example, stored 6 with code 2 gives 4, which is written, while stored 6
        /// with code 1 gives 7, which is not written, so the field stays "6".
        /// </summary>
        private void RemovePtzFunctionCode(int functionCode, BoschDivar700ClientMsg ptzMsg)
        {
            int oldCode = int.Parse(ptzMsg.Parameters[(int)BoschDivar700ClientMsg.PtzMsgIndex.FunctionCode]);
            functionCode ^= oldCode;
            if(functionCode < oldCode)
                ptzMsg.Parameters[(int)BoschDivar700ClientMsg.PtzMsgIndex.FunctionCode] = functionCode.ToString();
        }
        
        /// <summary>
        /// The removal runs first so the opposite direction bit is cleared before the new one is
        /// added, which keeps the two directions from both being set.
        /// </summary>
        private void ReplacePtzFunctionCode(int toAddFunctionCode, int toRemoveFunctionCode, BoschDivar700ClientMsg ptzMsg)
        {
            RemovePtzFunctionCode(toRemoveFunctionCode, ptzMsg);
            AddPtzFunctionCode(toAddFunctionCode, ptzMsg);
        }

        /// <summary>
        /// Zeroes every direction bit at once but leaves all speed fields as they were.
        /// </summary>
        private void ClearPtzFunctionCode(BoschDivar700ClientMsg ptzMsg)
        {
            ptzMsg.Parameters[(int)BoschDivar700ClientMsg.PtzMsgIndex.FunctionCode] = "0";
        }
    }
}
