/*
 * Drives a camera's pan, tilt, zoom, iris, focus, presets, patterns, auxiliaries and on-screen
 * menu through a NextivaClientAsync. Its methods are CCR iterators that yield the client's tasks.
 * DoSendCommand turns each Command into at most one client call, records pan, tilt and zoom speeds
 * in a PTZRepeatableCommand, and starts a 150 ms timer whose handler resends nonzero speeds on a
 * new client. When a speed drops to zero, the zero is sent at once, again on the next tick, and
 * once more about 900 ms later; the timer then stops when nothing is left to send. GetPtzCaps
 * queries the camera's capability flags and its preset, auxiliary and pattern counts, and writes
 * them into the caps configuration.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using Cameras.Common;
using Cameras.Common.Parameters;
using UnitDriverBase;
using UnitDriverCommon;
using LanteBex.Communication;
using System.Timers;
using System.ServiceModel;
using System.ServiceModel.Security;
using NextivaWS;

namespace LanteBex
{
    class SyravexNextivaPTZ : IDisposable
    {
        #region Members

        private NextivaClientAsync m_client;
        private CameraBasicInfo m_camera;
        /// <summary>
        /// Fires every PTZRepeatingDelay ms and repeats, since a System.Timers.Timer auto-resets by
        /// default. Its handler is added in DoSendCommand and removed in Stop and Dispose.
        /// </summary>
        protected System.Timers.Timer m_ptzRepeaterTimer;
        /// <summary>
        /// Keeps the Elapsed handler from being added twice. DoSendCommand subscribes only while
        /// this is false, and Stop clears it so the next command starts the timer again.
        /// </summary>
        private bool m_ptzRepeaterTimerStarted;

        /// <summary>
        /// Fixed magnitude for iris and focus moves; only the sign comes from the command, so a
        /// close iris or a near focus sends -100.
        /// </summary>
        private const int DefaultIrisSpeed = 100;
        private const int DefaultFocusSpeed = 100;
        /// <summary>
        /// Timer period in ms, and also the amount each additional stop count loses per tick.
        /// </summary>
        private const int PTZRepeatingDelay = 150;
        /// <summary>
        /// Starting value of an additional stop count. At 150 per tick it drops 1000, 850, 700,
        /// 550, 400, 250, 100 before the extra zero is sent.
        /// </summary>
        private const int PTZAdditionalStopDelay = 1000; // one second

        /// <summary>
        /// The timer handler checks this, so a tick that runs after disposal sends nothing.
        /// </summary>
        private bool m_isDisposed;

        #endregion

        #region Properties

        /// <summary>
        /// Read by every client call, including the calls the timer makes on its own thread.
        /// </summary>
        public CameraBasicInfo Camera
        {
            get { return m_camera; }
            set { m_camera = value; }
        }

        /// <summary>
        /// Speeds and pending stops shared between DoSendCommand and the timer handler, which runs
        /// on a thread-pool thread.
        /// </summary>
        private PTZRepeatableCommand m_ptzRepeatableCommand = new PTZRepeatableCommand();

        #endregion
        #region Constructor

        /// <summary>
        /// Only stores the client and creates the timer; the timer is neither subscribed nor
        /// started until the first DoSendCommand.
        /// </summary>
        public SyravexNextivaPTZ(NextivaClientAsync client)
        {
            m_client = client;
            m_ptzRepeaterTimer = new System.Timers.Timer(PTZRepeatingDelay);
            m_ptzRepeaterTimerStarted = false;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only a call from Dispose stops, unsubscribes and disposes the timer; from the finalizer
        /// it just sets the flag. After the first call, later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.m_isDisposed)
            {
                if (disposing)
                {
                    if (m_ptzRepeaterTimer != null)
                    {
                        m_ptzRepeaterTimer.Stop();
                        m_ptzRepeaterTimer.Elapsed -= PtzRepeaterTimer_Elapsed;
                        m_ptzRepeaterTimer.Dispose();
                        m_ptzRepeaterTimerStarted = false;
                    }
                }

                this.m_isDisposed = true;
            }
        }

        ~SyravexNextivaPTZ()
        {
            this.Dispose(false);
        }

        #endregion

        #region IPTZ methods

        /// <summary>
        /// Called from the timer handler on a tick with nothing to send and no countdown left.
        /// Clearing the flag lets the next DoSendCommand subscribe and start again without adding a
        /// second handler.
        /// </summary>
        void Stop()
        {
            m_ptzRepeaterTimer.Stop();
            m_ptzRepeaterTimer.Elapsed -= PtzRepeaterTimer_Elapsed;
            m_ptzRepeaterTimerStarted = false;
        }

        /// <summary>
        /// The capability query is yielded first because its flags decide which count queries
        /// follow and every value written below. The callback stores the flags in a local that is
        /// read after the iterator resumes.
        /// </summary>
        public IEnumerator<ITask> GetPtzCaps(ResponseMsg responseMsg, EntityCapsBuilder capsBuilder)
        {
            EntityCapsConfiguration capConfiguration = capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.PtzMotor);
            PtzCapabilities ptzCapabilities = PtzCapabilities.None;

            yield return m_client.PtzGetCapabilities(responseMsg, this.m_camera,
                delegate(PtzCapabilities returnedPtzCapabilities)
                {
                    ptzCapabilities = returnedPtzCapabilities;
                });

            // Always written false, whatever flags the camera reports.
            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.IsPtzCommunicationSupported, false);

            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.IsRunInPatternSupported, ptzCapabilities.HasFlag(PtzCapabilities.RunPattern));
            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.IsAuxOnSupported, ptzCapabilities.HasFlag(PtzCapabilities.SetAuxiliary));
            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.IsAuxOffSupported, ptzCapabilities.HasFlag(PtzCapabilities.ClearAuxiliary));
            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.IsGotoPresetSupported, ptzCapabilities.HasFlag(PtzCapabilities.GoToPreset));
            // A fixed one-second delay, not taken from the camera.
            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.GotoPresetDelayInSec, 1);
            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.IsFocusPresetSupported, ptzCapabilities.HasFlag(PtzCapabilities.FocusWithoutSpeed) || ptzCapabilities.HasFlag(PtzCapabilities.FocusWithSpeed));
            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.IsIrisPresetSupported, ptzCapabilities.HasFlag(PtzCapabilities.IrisWithoutSpeed) || ptzCapabilities.HasFlag(PtzCapabilities.IrisWithSpeed));
            // Setting home, and pan moves below, need both a pan and a tilt capability, each with
            // or without speed; pan alone gives false.
            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.HasSetHomePosition, (ptzCapabilities.HasFlag(PtzCapabilities.PanWithoutSpeed) || ptzCapabilities.HasFlag(PtzCapabilities.PanWithSpeed)) && (ptzCapabilities.HasFlag(PtzCapabilities.TiltWithoutSpeed) || ptzCapabilities.HasFlag(PtzCapabilities.TiltWithSpeed)));
            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.IsZoomTelePresetSupported, ptzCapabilities.HasFlag(PtzCapabilities.ZoomWithoutSpeed) || ptzCapabilities.HasFlag(PtzCapabilities.ZoomWithSpeed));
            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.IsZoomWidePresetSupported, ptzCapabilities.HasFlag(PtzCapabilities.ZoomWithoutSpeed) || ptzCapabilities.HasFlag(PtzCapabilities.ZoomWithSpeed));

            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.IsFocusNearSupported, ptzCapabilities.HasFlag(PtzCapabilities.FocusWithoutSpeed) || ptzCapabilities.HasFlag(PtzCapabilities.FocusWithSpeed));
            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.IsIrisCloseSupported, ptzCapabilities.HasFlag(PtzCapabilities.IrisWithoutSpeed) || ptzCapabilities.HasFlag(PtzCapabilities.IrisWithSpeed));
            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.IsPanMoveSupported, (ptzCapabilities.HasFlag(PtzCapabilities.PanWithoutSpeed) || ptzCapabilities.HasFlag(PtzCapabilities.PanWithSpeed)) && (ptzCapabilities.HasFlag(PtzCapabilities.TiltWithoutSpeed) || ptzCapabilities.HasFlag(PtzCapabilities.TiltWithSpeed)));

            // Each count is asked for only if the camera says it can report it; otherwise that
            // entry is not written here.
            if (ptzCapabilities.HasFlag(PtzCapabilities.GetNbOfSupportedPresets))
            {
                int numberOfPresets = 0;
                yield return m_client.PtzGetNumberOfSupportedPresets(responseMsg, this.m_camera,
                (int returnedNumberOfPresets) =>
                {
                    numberOfPresets = returnedNumberOfPresets;
                });

                // Stored as the reported count minus one, so 64 presets gives 63.
                capConfiguration.Capabilities.UpdateOrAdd(ParameterType.MaxPresetsInPresetMode, numberOfPresets - 1);
            }

            if (ptzCapabilities.HasFlag(PtzCapabilities.GetNbOfSupportedAuxiliaries))
            {
                int numberOfAuxiliaries = 0;
                yield return m_client.PtzGetNumberOfSupportedAuxiliaries(responseMsg, this.m_camera,
                (int returnedNumberOfAuxiliaries) =>
                {
                    numberOfAuxiliaries = returnedNumberOfAuxiliaries;
                });

                // Auxiliaries are written as reported, without the minus one used for presets and
                // patterns.
                capConfiguration.Capabilities.UpdateOrAdd(ParameterType.MaxAuxesInAuxMode, numberOfAuxiliaries);
            }

            if (ptzCapabilities.HasFlag(PtzCapabilities.GetNbOfSupportedPatterns))
            {
                int numberOfPatterns = 0;
                yield return m_client.PtzGetNumberOfSupportedPatterns(responseMsg, this.m_camera,
                (int returnedNumberOfPatterns) =>
                {
                    numberOfPatterns = returnedNumberOfPatterns;
                });

                capConfiguration.Capabilities.UpdateOrAdd(ParameterType.MaxPatternNumber, numberOfPatterns - 1);
            }

            // Stop support for focus, iris and pan/tilt is claimed whenever the camera reports any
            // capability at all; 200 is a fixed focus-change limit.
            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.IsFocusNearStopSupported, ptzCapabilities != PtzCapabilities.None);
            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.MaxContinuousFocusChangeCount, 200);
            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.IsIrisCloseStopSupported, ptzCapabilities != PtzCapabilities.None);

            capConfiguration.Capabilities.UpdateOrAdd(ParameterType.IsPanTiltStopSupported, ptzCapabilities != PtzCapabilities.None);

            // Called unconditionally once all queries have run.
            responseMsg.ResetToOkStatus();
        }

        /// <summary>
        /// Shared by the four pattern commands. It reads PresetNumber as an int and wraps it in a
        /// PtzPatternInfo whose Name is that number as text, so 7 gives Name "7". It then calls the
        /// given client method. If the parameter is missing or not an int, it returns null and
        /// makes no call.
        /// </summary>
        Microsoft.Ccr.Core.ITask CallPtzPresetCommand(PtzPresetCommandDelegate ptzPresetCommandDelegate, ResponseMsg responseMsg, ParamValuePairContainer commandParams)
        {
            ITask task = null;
            int number = 0;
            ParamValuePair paramValuePair;
            if (commandParams.TryGetValue(ParameterType.PresetNumber, out paramValuePair) && paramValuePair.TryGetIntValue(ref number))
            {
                PtzPatternInfo ptzPattern = new PtzPatternInfo();
                ptzPattern.Name = number.ToString();
                ptzPattern.Number = number;

                task = ptzPresetCommandDelegate(responseMsg, this.m_camera, ptzPattern);
            }

            return task;
        }

        /// <summary>
        /// Maps one Command onto at most one client call and yields its task. It then turns a
        /// Nextiva WCF fault left on the response into a CannotGetPTZLock error. Command types that
        /// the switch does not list make no call.
        /// </summary>
        public IEnumerator<ITask> DoSendCommand(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // The timer is started for any command, not just moves; a tick that finds nothing to
            // send stops it again.
            if (!m_ptzRepeaterTimerStarted)
            {
                m_ptzRepeaterTimer.Elapsed += PtzRepeaterTimer_Elapsed;
                m_ptzRepeaterTimerStarted = true;
                m_ptzRepeaterTimer.Start();
            }

            int speed = 0;
            int value = 0;

            switch (sendCommandParams.CommandType)
            {
                case CommandType.StartPanTilt:
                    // All four lookups must succeed, or nothing is sent or stored. The RightLeft
                    // value goes into speed and becomes the pan speed. The PTZMotor_PanSpeed value
                    // goes into value and becomes the tilt speed. Storing them lets the timer
                    // resend them every tick, and a nonzero speed cancels any pending extra stop.
                    if (sendCommandParams.Params.TryGetValue(ParameterType.RightLeft, out ParamValuePair paramLeftRight)
                        && sendCommandParams.Params.TryGetValue(ParameterType.PTZMotor_PanSpeed, out ParamValuePair paramSpeed)
                        && paramLeftRight.TryGetIntValue(ref speed)
                        && paramSpeed.TryGetIntValue(ref value))
                    {
                        m_ptzRepeatableCommand.CurrentPanSpeed = speed;
                        m_ptzRepeatableCommand.CurrentTiltSpeed = value;
                        yield return m_client.PtzControlCcr(responseMsg, this.m_camera, speed, value, null);
                    }
                    break;

                case CommandType.StopPanTilt:
                    // Setting zero after a nonzero speed arms the stop in PTZRepeatableCommand, so
                    // the next tick sends zero again and a later tick sends the extra stop. The
                    // call below sends the first zero at once.
                    m_ptzRepeatableCommand.CurrentPanSpeed = 0;
                    m_ptzRepeatableCommand.CurrentTiltSpeed = 0;
                    yield return m_client.PtzControlCcr(responseMsg, this.m_camera, m_ptzRepeatableCommand.CurrentPanSpeed, m_ptzRepeatableCommand.CurrentTiltSpeed, null);
                    break;

                case CommandType.StartZoom:
                    if (sendCommandParams.Params.TryGetValue(ParameterType.ZoomMode, out ParamValuePair paramZoomMode) &&
                        sendCommandParams.Params.TryGetValue(ParameterType.PTZMotor_ZoomSpeed, out ParamValuePair paramZoomSpeed) &&
                        paramZoomSpeed.TryGetIntValue(ref speed))
                    {
                        m_ptzRepeatableCommand.CurrentZoomSpeed = speed;

                        // Any mode other than "wide" zooms with a positive speed; speed 40 with
                        // "wide" sends -40. The mode value is only compared as text, never parsed
                        // as an int.
                        if (paramZoomMode.Value == "wide")
                        {
                            m_ptzRepeatableCommand.CurrentZoomSpeed = -m_ptzRepeatableCommand.CurrentZoomSpeed;
                        }

                        // Pan and tilt are passed as null; only zoom is set by this call.
                        yield return m_client.PtzControlCcr(responseMsg, this.m_camera, null, null, m_ptzRepeatableCommand.CurrentZoomSpeed);
                    }
                    break;

                case CommandType.StopZoom:
                    m_ptzRepeatableCommand.CurrentZoomSpeed = 0;
                    yield return m_client.PtzControlCcr(responseMsg, this.m_camera, null, null, m_ptzRepeatableCommand.CurrentZoomSpeed);
                    break;

                case CommandType.GoToHomePosition:
                    yield return m_client.PtzMoveToHomePosition(responseMsg, this.m_camera);
                    break;


                case CommandType.StartIris:
                    if (sendCommandParams.Params.TryGetValue(ParameterType.IrisMode, out ParamValuePair paramIrisMode))
                    {
                        // Iris and focus use a fixed speed and are not stored, so the timer never
                        // repeats them and their stop is sent only once.
                        int irisSpeed = DefaultIrisSpeed;

                        if (paramIrisMode.Value == "close")
                        {
                            irisSpeed *= -1;
                        }
                        yield return m_client.PtzIris(responseMsg, this.m_camera, irisSpeed);
                    }
                    break;

                case CommandType.StopIris:
                    yield return m_client.PtzIris(responseMsg, this.m_camera, 0);
                    break;

                case CommandType.StartFocus:
                    if (sendCommandParams.Params.TryGetValue(ParameterType.FocusMode, out ParamValuePair paramFocusMode))
                    {
                        int focusValue = DefaultFocusSpeed;

                        if (paramFocusMode.Value == "near")
                        {
                            focusValue *= -1;
                        }
                        yield return m_client.PtzFocus(responseMsg, this.m_camera, focusValue);
                    }
                    break;

                case CommandType.StopFocus:
                    yield return m_client.PtzFocus(responseMsg, this.m_camera, 0);
                    break;

                case CommandType.MenuLeft:
                case CommandType.MenuRight:
                case CommandType.MenuUp:
                case CommandType.MenuDown:
                case CommandType.MenuEnter:
                case CommandType.ShowPTZMenu:
                case CommandType.HidePTZMenu:
                    PtzMenuCommand ptzMenuCommand = ConvertCommandTypetoPtzMenuCommand(sendCommandParams.CommandType);
                    yield return m_client.PtzMenu(responseMsg, this.m_camera, ptzMenuCommand);
                    break;

                case CommandType.PtzFlip:
                    yield return m_client.PtzFlip180Degrees(responseMsg, this.m_camera);
                    break;

                case CommandType.OnUnitGotoPresetPosition:
                    // The preset number is read into the speed local, which these cases reuse for
                    // numbers that are not speeds.
                    if (sendCommandParams.Params.TryGetValue(ParameterType.PresetNumber, out ParamValuePair paramPresetNumber) && paramPresetNumber.TryGetIntValue(ref speed))
                    {
                        PtzPresetInfo ptzPretInfo = new PtzPresetInfo();
                        ptzPretInfo.Number = speed;

                        yield return m_client.PtzGotoPreset(responseMsg, this.m_camera, ptzPretInfo);
                    }
                    break;

                case CommandType.OnUnitSetPresetPosition:
                    if (sendCommandParams.Params.TryGetValue(ParameterType.PresetNumber, out ParamValuePair paramPresetToSet) && paramPresetToSet.TryGetIntValue(ref speed))
                    {
                        // The preset is saved with its number as its name, so preset 5 is named
                        // "5".
                        yield return m_client.PtzCreateAndSavePresetInfo(responseMsg, this.m_camera, speed.ToString(), speed, null);
                    }
                    break;

                case CommandType.OnUnitDeletePresetPosition:
                    if (sendCommandParams.Params.TryGetValue(ParameterType.PresetNumber, out ParamValuePair paramPresetToRemove) && paramPresetToRemove.TryGetIntValue(ref speed))
                    {
                        PtzPresetInfo ptzPresetToRemove = new PtzPresetInfo();
                        ptzPresetToRemove.Number = speed;

                        yield return m_client.PtzDeletePreset(responseMsg, this.m_camera, ptzPresetToRemove);
                    }
                    break;

                case CommandType.SetAux:
                    // The auxiliary number comes from the PresetNumber parameter.
                    if (sendCommandParams.Params.TryGetValue(ParameterType.PresetNumber, out ParamValuePair paramAuxPortOn) && paramAuxPortOn.TryGetIntValue(ref speed))
                    {
                        yield return m_client.PtzSetAuxiliary(responseMsg, this.m_camera, speed);
                    }
                    break;

                case CommandType.ClearAux:
                    if (sendCommandParams.Params.TryGetValue(ParameterType.PresetNumber, out ParamValuePair paramAuxPortOff) && paramAuxPortOff.TryGetIntValue(ref speed))
                    {
                        yield return m_client.PtzClearAuxiliary(responseMsg, this.m_camera, speed);
                    }
                    break;

                case CommandType.OnUnitStartPTZPattern:
                    // CallPtzPresetCommand returns null when PresetNumber is missing or not an
                    // int, and that null is yielded as is.
                    yield return CallPtzPresetCommand(this.m_client.PtzRunPattern, responseMsg, sendCommandParams.Params);
                    break;

                case CommandType.MemorizePattern:
                    yield return CallPtzPresetCommand(this.m_client.PtzStartRecordingPattern, responseMsg, sendCommandParams.Params);
                    break;

                case CommandType.StopRecordingPattern:
                    yield return CallPtzPresetCommand(this.m_client.PtzStopRecordingPattern, responseMsg, sendCommandParams.Params);
                    break;

                case CommandType.ClearPattern:
                    yield return CallPtzPresetCommand(this.m_client.PtzDeletePattern, responseMsg, sendCommandParams.Params);
                    break;

                case CommandType.SpecificCommand:
                    // The command code is also read from PresetNumber. ExecuteSpecificCommand
                    // returns null for any code other than lock or unlock.
                    if (sendCommandParams.Params.TryGetValue(ParameterType.PresetNumber, out ParamValuePair specificCommandCode) && specificCommandCode.TryGetIntValue(ref speed))
                    {
                        yield return ExecuteSpecificCommand(responseMsg, speed);
                    }
                    break;
            }

            // Only a FaultException<NextivaWSFault> on the response is remapped; any other
            // exception is left as the client set it.
            FaultException<NextivaWSFault> faultException = responseMsg.Exception as FaultException<NextivaWSFault>;
            if (faultException != null)
            {
                SetMessageErrorInfoFault(responseMsg, faultException, sendCommandParams.CommandType);
            }
            yield break;
        }

        /// <summary>
        /// Each tick builds at most one PtzControl call. An axis is included while its speed is
        /// nonzero, when its stop has not been sent since it dropped to zero, and once more when
        /// its additional stop count runs out. The timer stops on a tick that sends nothing and has
        /// no countdown still running.
        /// </summary>
        private void PtzRepeaterTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (m_isDisposed)
            { return; }

            // Any exception in the tick is caught and dropped, so the timer keeps firing and the
            // next tick runs as usual.
            try
            {
                // null marks an axis this tick does not set; all three axes go out together in one
                // call.
                int? PanSpeed = null;
                int? TiltSpeed = null;
                int? ZoomSpeed = null;
                if (m_ptzRepeatableCommand.CurrentPanSpeed != 0 || !m_ptzRepeatableCommand.PanStopSent)
                {
                    PanSpeed = m_ptzRepeatableCommand.CurrentPanSpeed;
                    // Marks the pending stop as done. While the axis is moving this has no effect,
                    // since a nonzero speed is sent on every tick anyway.
                    m_ptzRepeatableCommand.PanStopSent = true;
                }
                if (m_ptzRepeatableCommand.CurrentTiltSpeed != 0 || !m_ptzRepeatableCommand.TiltStopSent)
                {
                    TiltSpeed = m_ptzRepeatableCommand.CurrentTiltSpeed;
                    m_ptzRepeatableCommand.TiltStopSent = true;
                }
                if (m_ptzRepeatableCommand.CurrentZoomSpeed != 0 || !m_ptzRepeatableCommand.ZoomStopSent)
                {
                    ZoomSpeed = m_ptzRepeatableCommand.CurrentZoomSpeed;
                    m_ptzRepeatableCommand.ZoomStopSent = true;
                }

                bool stopTimer = true;


                // Trace for 1000: the next ticks lower it to 850, 700, 550, 400, 250 and 100, and
                // each keeps the timer alive. On the tick after that, 100 is at most 150, so zero
                // is sent again and the count is reset to 0.
                if (m_ptzRepeatableCommand.AdditionalPanStopCount > 0 &&
                    m_ptzRepeatableCommand.AdditionalPanStopCount <= PTZRepeatingDelay)
                {
                    // The chained assignment sets both the count and the pan speed to 0.
                    PanSpeed = m_ptzRepeatableCommand.AdditionalPanStopCount = 0;
                }
                else if (m_ptzRepeatableCommand.AdditionalPanStopCount > PTZRepeatingDelay)
                {
                    stopTimer = false;
                    m_ptzRepeatableCommand.AdditionalPanStopCount -= PTZRepeatingDelay;
                }

                if (m_ptzRepeatableCommand.AdditionalTiltStopCount > 0 &&
                    m_ptzRepeatableCommand.AdditionalTiltStopCount <= PTZRepeatingDelay)
                {
                    TiltSpeed = m_ptzRepeatableCommand.AdditionalTiltStopCount = 0;
                }
                else if (m_ptzRepeatableCommand.AdditionalTiltStopCount > PTZRepeatingDelay)
                {
                    stopTimer = false;
                    m_ptzRepeatableCommand.AdditionalTiltStopCount -= PTZRepeatingDelay;
                }

                if (m_ptzRepeatableCommand.AdditionalZoomStopCount > 0 &&
                    m_ptzRepeatableCommand.AdditionalZoomStopCount <= PTZRepeatingDelay)
                {
                    ZoomSpeed = m_ptzRepeatableCommand.AdditionalZoomStopCount = 0;
                }
                else if (m_ptzRepeatableCommand.AdditionalZoomStopCount > PTZRepeatingDelay)
                {
                    stopTimer = false;
                    m_ptzRepeatableCommand.AdditionalZoomStopCount -= PTZRepeatingDelay;
                }

                // Each send goes through a new client from CallInNewClient. A send keeps the timer
                // alive, so the tick after the last send is the one that stops it.
                if (PanSpeed.HasValue || TiltSpeed.HasValue || ZoomSpeed.HasValue)
                {
                    m_client.CallInNewClient((NextivaWS.ServiceClientCcr client) =>
                    {
                        client.PtzControl(Camera, PanSpeed, TiltSpeed, ZoomSpeed);
                    });
                    stopTimer = false;
                }

                if (stopTimer)
                {
                    Stop();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region Internal methods

        /// <summary>
        /// Casts the number to PTZSpecificCommandCode and maps only lock and unlock to client
        /// calls; any other code returns null and makes no call.
        /// </summary>
        private ITask ExecuteSpecificCommand(ResponseMsg responseMsg, int commandCode)
        {
            ITask task = null;
            switch ((PTZSpecificCommandCode)commandCode)
            {
                case PTZSpecificCommandCode.PtzLockCode:
                    task = m_client.PtzLock(responseMsg, Camera);
                    break;
                case PTZSpecificCommandCode.PtzUnlockCode:
                    task = m_client.PtzUnlock(responseMsg, Camera);
                    break;
            }
            return task;
        }

        /// <summary>
        /// HidePTZMenu, and any command type not listed, map to Hide.
        /// </summary>
        private PtzMenuCommand ConvertCommandTypetoPtzMenuCommand(CommandType commandType)
        {
            PtzMenuCommand ptzMenuCommand = PtzMenuCommand.Hide;

            switch (commandType)
            {
                case CommandType.MenuLeft:
                    ptzMenuCommand = PtzMenuCommand.Left;
                    break;
                case CommandType.MenuRight:
                    ptzMenuCommand = PtzMenuCommand.Right;
                    break;
                case CommandType.MenuUp:
                    ptzMenuCommand = PtzMenuCommand.Up;
                    break;
                case CommandType.MenuDown:
                    ptzMenuCommand = PtzMenuCommand.Down;
                    break;
                case CommandType.MenuEnter:
                    ptzMenuCommand = PtzMenuCommand.Enter;
                    break;
                case CommandType.ShowPTZMenu:
                    ptzMenuCommand = PtzMenuCommand.Show;
                    break;
                case CommandType.HidePTZMenu:
                    ptzMenuCommand = PtzMenuCommand.Hide;
                    break;
            }

            return ptzMenuCommand;
        }

        /// <summary>
        /// Every fault type resets the response to OK and then sets CannotGetPTZLock; only the
        /// message differs. An access-denied fault on HidePTZMenu sets no error, so hiding the menu
        /// ends with only the reset applied.
        /// </summary>
        private void SetMessageErrorInfoFault(ResponseMsg responseMsg, FaultException<NextivaWSFault> faultException, CommandType commandType)
        {
            switch (faultException.Detail.FaultType)
            {
                case NextivaWSFaultType.PTZAccessDenied:
                    responseMsg.ResetToOkStatus();
                    if(commandType != CommandType.HidePTZMenu)
                        responseMsg.SetErrorInfo(StatusCode.CannotGetPTZLock, "Access to the PTZ setting was denied");
                    break;
                case NextivaWSFaultType.PTZIsLocked:
                    responseMsg.ResetToOkStatus();
                    responseMsg.SetErrorInfo(StatusCode.CannotGetPTZLock, "PTZ is locked in Nextiva");
                    break;
                case NextivaWSFaultType.PTZPriorityTooLow:
                    responseMsg.ResetToOkStatus();
                    responseMsg.SetErrorInfo(StatusCode.CannotGetPTZLock, "PTZ is being used by higher priority user");
                    break;
                default:
                    responseMsg.ResetToOkStatus();
                    responseMsg.SetErrorInfo(StatusCode.CannotGetPTZLock, "Unknown PTZ Error");
                    break;
            }
        }

        /// <summary>
        /// Matches the client's pattern methods that DoSendCommand passes to CallPtzPresetCommand.
        /// </summary>
        private delegate ITask PtzPresetCommandDelegate(ResponseMsg responseMsg, CameraBasicInfo camera, PtzPatternInfo patternInfo);
        #endregion

        /// <summary>
        /// Holds the current pan, tilt and zoom speeds. For each axis it also keeps whether the
        /// stop still has to be sent and how many ms remain before the extra stop. The setters arm
        /// or cancel these, and the timer handler reads and consumes them.
        /// </summary>
        private class PTZRepeatableCommand
        {
            private int m_currentPanSpeed;
            private int m_currentTiltSpeed;
            private int m_currentZoomSpeed;
            private int m_additionalPanStopCount;
            private int m_additionalTiltStopCount;
            private int m_additionalZoomStopCount;
            public int CurrentPanSpeed
            {
                get { return m_currentPanSpeed; }
                set
                {
                    // Only a change from moving to zero arms the stops. Setting zero again while
                    // stopped changes nothing, and any nonzero speed cancels a pending extra stop.
                    if (value == 0)
                    {
                        if (m_currentPanSpeed != 0)
                        {
                            m_panStopSent = false;
                            m_additionalPanStopCount = SyravexNextivaPTZ.PTZAdditionalStopDelay;
                        }
                    }
                    else
                    {
                        m_additionalPanStopCount = 0;
                    }
                    m_currentPanSpeed = value;
                }
            }
            public int CurrentTiltSpeed
            {
                get { return m_currentTiltSpeed; }
                set
                {
                    if (value == 0)
                    {
                        if (m_currentTiltSpeed != 0)
                        {
                            m_tiltStopSent = false;
                            m_additionalTiltStopCount = SyravexNextivaPTZ.PTZAdditionalStopDelay;
                        }
                    }
                    else
                    {
                        m_additionalTiltStopCount = 0;
                    }
                    m_currentTiltSpeed = value;
                }
            }
            public int CurrentZoomSpeed
            {
                get { return m_currentZoomSpeed; }
                set
                {
                    if (value == 0)
                    {
                        if (m_currentZoomSpeed != 0)
                        {
                            m_zoomStopSent = false;
                            m_additionalZoomStopCount = SyravexNextivaPTZ.PTZAdditionalStopDelay;
                        }
                    }
                    else
                    {
                        m_additionalZoomStopCount = 0;
                    }
                    m_currentZoomSpeed = value;
                }
            }

            public PTZRepeatableCommand()
            {
            }

            /// <summary>
            /// These start true, so a new object has no stop to send, and a first tick with all
            /// speeds zero stops the timer.
            /// </summary>
            private bool m_panStopSent = true;
            private bool m_tiltStopSent = true;
            private bool m_zoomStopSent = true;
            public bool PanStopSent { get => m_panStopSent; set => m_panStopSent = value; }
            public bool TiltStopSent { get => m_tiltStopSent; set => m_tiltStopSent = value; }
            public bool ZoomStopSent { get => m_zoomStopSent; set => m_zoomStopSent = value; }
            public int AdditionalPanStopCount { get => m_additionalPanStopCount; set => m_additionalPanStopCount = value; }
            public int AdditionalTiltStopCount { get => m_additionalTiltStopCount; set => m_additionalTiltStopCount = value; }
            public int AdditionalZoomStopCount { get => m_additionalZoomStopCount; set => m_additionalZoomStopCount = value; }
        }
    }
}
