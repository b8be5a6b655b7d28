/*
 * Adapts the base unit for NVR devices: it creates NVR channels, ignores input-pin configuration
 * and manages output pins through two parallel idle-state lists indexed by pin number. GetIOCaps
 * fills one list from the device's LocalOutput view and sizes the other to match with NormallyOpen
 * entries. DoSetConfig_OutputPin either records a requested idle state or turns an open/close
 * command into On/Off by comparing the two lists, then sends an update. Output configuration
 * relies on GetIOCaps having run first, because both lists start empty and the pin range check
 * uses their length.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Ccr.Core;
using SunapiCommon;
using SunapiCommon.Http;
using UnitDriverBase;
using UnitDriverBase.Helpers;
using UnitDriverCommon;

namespace SunapiUnitDriver
{
    class SunapiNvrUnit : SunapiUnit
    {
        /// <summary>
        /// Idle states reported by the device; index 0 is a NormallyOpen placeholder added by
        /// GetIOCaps so that pin 1 sits at index 1.
        /// </summary>
        private List<AlarmOutputIdleState> m_outputIdleStatesInNvr;
        /// <summary>
        /// Idle states requested through configuration, with the same indexing and length as the
        /// device list; entries stay NormallyOpen until a normally_open or normally_closed setting
        /// arrives.
        /// </summary>
        private List<AlarmOutputIdleState> m_outputIdleStatesInSecurityCenter;

        public SunapiNvrUnit(
            ConnectParams connectParams, 
            IUnitDriverCallbacks driver,
            DispatcherQueue dispatcherQueue,
            SunapiEventManager eventManager,
            SunapiHttpPageRetriever pageRetriever = null)
            : base(connectParams, driver, dispatcherQueue, eventManager, pageRetriever) 
        {
            this.m_outputIdleStatesInNvr = new List<AlarmOutputIdleState>();
            this.m_outputIdleStatesInSecurityCenter = new List<AlarmOutputIdleState>();
        }

        // ---------- Create Channel ---------- //

        /// <summary>
        /// Create Sunapi Channel object
        /// </summary>
        /// <param name="channelNumber"> should be 1,2,... or 0 for all </param>
        /// <returns>Sunapi Channel object</returns>
        protected override SunapiChannel CreateChannel(int channelNumber)
        {
            // Each channel gets its own unit info built from the current connect params, unit guid
            // and caps builder.
            var unitInfo = new SunapiUnitInfo(m_connectParams, UnitDriverName, 
                    m_unitGuid, m_capsBuilder);
            return new SunapiNvrChannel(m_driverCallbacks, m_dispatcherQueue,
                    unitInfo, channelNumber, m_httpPageRetriever);
        }

        // ---------- GetIOCaps ---------- //

        protected override IEnumerator<ITask> DoSetConfig_InputPin(ResponseMsg responseMsg,
            SetConfigParams setConfigParams, EntityCaps caps)
        {
            // The iterator ends without yielding or touching responseMsg, so input-pin settings
            // always report the caller's current status.
            yield break; // nothing to do.
        }

        protected override IEnumerator<ITask> DoSetConfig_OutputPin(ResponseMsg responseMsg,
            SetConfigParams setConfigParams, EntityCaps caps)
        {
            ParamValuePair pair;
            int pinNumber;

            // The pin must be an invariant-culture integer of at least 1 and below the list count.
            // With a placeholder plus three device pins the count is 4, so pins 1 to 3 pass;
            // anything else reaches the error trace at the end.
            if (caps.InternalParams.TryGetValue(ParameterType.PinNumber, out pair) 
                && int.TryParse(pair.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out pinNumber)
                && pinNumber > 0
                && pinNumber < this.m_outputIdleStatesInSecurityCenter.Count())
            {
                if (setConfigParams.Params.TryGetValue(ParameterType.OutputPinIdleState, out pair))
                {
                    // Idle-state settings only update the local list and send nothing; they change
                    // how later open/close commands are translated by GetAlarmOutputStateToSend.
                    if (pair.Value == "normally_open")
                    {
                        this.m_outputIdleStatesInSecurityCenter[pinNumber] = AlarmOutputIdleState.NormallyOpen;
                        yield break;
                    }
                    else if (pair.Value == "normally_closed")
                    {
                        this.m_outputIdleStatesInSecurityCenter[pinNumber] = AlarmOutputIdleState.NormallyClose;
                        yield break;
                    }

                    var valuePairs = new SunapiValuePairList();
                    var alarmState = this.GetAlarmOutputStateToSend(pinNumber, pair.Value);
                    // Values other than open and close yield an empty string, so the method ends
                    // with no request and no error trace.
                    if (string.IsNullOrEmpty(alarmState))
                        yield break;
                    valuePairs.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.LocalOutput, alarmState, pinNumber.ToString()));

                    var requestMsg = new SunapiCgiRequestMsg(m_connectParams,
                        SunapiMsgCgi.LocalOutputCgi, SunapiMsgSubmenu.LocalOutput, 
                        SunapiMsgAction.UpdateRequest, valuePairs);
                    var internalResponseMsg = new SunapiHttpResponseMsg();
                    yield return new SafeIterativeTask(() => m_httpPageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
                    // A transport failure and an ErrorCode parameter in the reply count the same;
                    // the status is reset to OK, so the caller sees success and only the trace
                    // records the failure.
                    if (!responseMsg.IsOk() || internalResponseMsg.Params.Contains(SunapiMsgParam.ErrorCode))
                    {
                        responseMsg.ResetToOkStatus();
                        DebugTrace.Error("Sunapi", UnitGuid, "SunapiNvrUnit::DoSetConfig_Output: Error occurred while setting output pin state.");
                    }
                    yield break;
                }
            }
            // Reached when the pin lookup fails or when the settings hold no OutputPinIdleState
            // entry.
            DebugTrace.Error("Sunapi", UnitGuid, "SunapiNvrUnit::DoSetConfig_Output: Could not find output pin to configure.");
        }

        protected override IEnumerator<ITask> GetIOCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(UnitDriverName, m_unitGuid, "SunapiNvrUnit::GetIOCaps: Enter.");

            // responseMsg is shared with the base call, so a failure it leaves behind also sends
            // the check below into the error branch, where it is reset to OK.
            yield return new SafeIterativeTask(() => base.GetIOCaps(responseMsg));

            var requestMsg = new SunapiCgiRequestMsg(m_connectParams, SunapiMsgCgi.LocalOutputCgi,
                SunapiMsgSubmenu.LocalOutput, SunapiMsgAction.View, new SunapiValuePairList());
            var internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_httpPageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            if (!responseMsg.IsOk() || internalResponseMsg.Params.Contains(SunapiMsgParam.ErrorCode))
            {
                responseMsg.ResetToOkStatus();
                DebugTrace.Error(UnitDriverName, UnitGuid, "SunapiNvrUnit::GetIOCaps: Error occurred while setting output pin idle state.");
            }
            else
            {
                // LocalOutputSensor entries carrying format items are ordered by their first item
                // to put pins in sequence. Example: NormallyOpen for item 1 and NormallyClosed for
                // item 2 give the list [placeholder NormallyOpen, NormallyOpen, NormallyClose].
                // Any value other than exactly "NormallyOpen" maps to NormallyClose.
                var pinStates = internalResponseMsg.Params
                    .Where(p => p.FormatItemValues != null && p.Param == SunapiMsgParam.LocalOutputSensor)
                    .OrderBy(p => p.FormatItemValues[0]).Select(p => p.Value).ToList();
                this.m_outputIdleStatesInNvr.Add(AlarmOutputIdleState.NormallyOpen);
                foreach (var pinState in pinStates)
                    this.m_outputIdleStatesInNvr.Add(pinState == "NormallyOpen" ? 
                        AlarmOutputIdleState.NormallyOpen : AlarmOutputIdleState.NormallyClose);
                // The configured list gets one NormallyOpen entry per device entry, placeholder
                // included, so both lists can be indexed by the same pin number.
                this.m_outputIdleStatesInSecurityCenter.
                    AddRange(Enumerable.Repeat(AlarmOutputIdleState.NormallyOpen,
                    this.m_outputIdleStatesInNvr.Count()));
            }

            DebugTrace.Info(UnitDriverName, m_unitGuid, "SunapiNvrUnit::GetIOCaps: Exit.");
        }

        /// <summary>
        /// When the configured idle state matches the device's, open sends Off and close sends On.
        /// When they differ, the mapping flips: device NormallyClose with configured NormallyOpen
        /// makes open send On. pinNumber must be a valid index into both lists.
        /// </summary>
        private string GetAlarmOutputStateToSend(int pinNumber, string pinState)
        {
            if (pinState != "open" && pinState != "close")
                return "";
            if (this.m_outputIdleStatesInNvr[pinNumber] == this.m_outputIdleStatesInSecurityCenter[pinNumber])
                return pinState == "open" ? "Off" : "On";
            return pinState == "open" ? "On" : "Off";
        }
    }
}
