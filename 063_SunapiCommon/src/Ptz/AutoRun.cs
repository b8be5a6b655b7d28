/*
 * Discovers whether a Sunapi PTZ channel supports auto-run, describes its modes, and reads,
 * applies or stops the unit's auto-run setting over the ptzconfig AutoRun CGI.
 * UpdateAutoRunSupport combines the PTZ support attribute with the device's advertised Mode enum.
 * It then has AutoRunModeFactory turn each mode into an AutoRunMode whose parameters come from
 * ranges and enums in the same description XML. It then loads the current configuration with
 * GetAutoRunConfig. The resulting IsAutoRunSupported flag and AutoRunConfig are shared state that
 * DoStartAutoRun, DoStopAutoRun and SetConfig check or reuse, so support must be evaluated before
 * those commands can succeed.
 */
using Cameras.Common.Driver.Sunapi;
using Microsoft.Ccr.Core;
using SunapiCommon.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using UnitDriverBase;
using UnitDriverCommon;

namespace SunapiCommon.Ptz {

    /// <summary>
    /// Maps one device mode name to an AutoRunMode carrying the parameters a client may set for it,
    /// or to null when the mode is "Off", unknown, or its description XML lacks a needed entry.
    /// </summary>
    internal class AutoRunModeFactory
    {
        /// <summary>
        /// Every non-null mode also receives the same shared ActivationTime parameter instance,
        /// appended after its mode-specific parameters. A null result is logged and skipped by the
        /// caller, so one bad mode does not stop the others.
        /// </summary>
        public AutoRunMode BuildAutoRunMode(string mode, SunapiXmlExplorer autorunXmlExplorer, AutoRunValueListParameter activationTimesParam)
        {
            AutoRunMode autoRunMode = null;
            switch (mode)
            {
                case "Home":
                    autoRunMode = BuildAutoRunHomeMode(autorunXmlExplorer);
                    break;
                case "Preset":
                    autoRunMode = BuildAutoRunPresetMode(autorunXmlExplorer);
                    break;
                case "Swing":
                    autoRunMode = BuildAutoRunSwingMode(autorunXmlExplorer);
                    break;
                case "Group":
                    autoRunMode = BuildAutoRunGroupMode(autorunXmlExplorer);
                    break;
                case "Tour":
                    autoRunMode = BuildAutoRunTourMode(autorunXmlExplorer);
                    break;
                case "Trace":
                    autoRunMode = BuildAutoRunTraceMode(autorunXmlExplorer);
                    break;
                case "AutoPan":
                    autoRunMode = BuildAutoRunAutoPanMode(autorunXmlExplorer);
                    break;
                case "Schedule":
                    autoRunMode = BuildAutoRunScheduleMode(autorunXmlExplorer);
                    break;
                case "Off":
                default:
                    break;
            }

            if (autoRunMode != null)
            {
                autoRunMode.Parameters.Add(activationTimesParam);
            }
            return autoRunMode;
        }

        /// <summary>
        /// Group, Tour, Trace and Preset follow one pattern: read the int range of the matching set
        /// parameter and expose it as a range parameter under the same name.
        /// BuildSetAutoRunParamList later looks up that key.
        /// </summary>
        private AutoRunMode BuildAutoRunGroupMode(SunapiXmlExplorer autorunXmlExplorer)
        {
            var autoRunMode = new AutoRunMode { Name = "Group" };
            int start;
            int end;
            // If the device gives no usable range for Group, the whole mode is dropped rather than
            // offered without its index.
            if (!SunapiHelpers.GetRangeParameter(autorunXmlExplorer, "./action[@name='set']/parameter[@name='Group']/dataType/int", out start, out end))
            {
                return null;
            }

            autoRunMode.Parameters.Add(new AutoRunRangeParameter("Group", start, end));
            return autoRunMode;
        }

        private AutoRunMode BuildAutoRunTourMode(SunapiXmlExplorer autorunXmlExplorer)
        {
            var autoRunMode = new AutoRunMode { Name = "Tour" };
            int start;
            int end;
            if (!SunapiHelpers.GetRangeParameter(autorunXmlExplorer, "./action[@name='set']/parameter[@name='Tour']/dataType/int", out start, out end))
            {
                return null;
            }

            autoRunMode.Parameters.Add(new AutoRunRangeParameter("Tour", start, end));
            return autoRunMode;
        }

        private AutoRunMode BuildAutoRunTraceMode(SunapiXmlExplorer autorunXmlExplorer)
        {
            var autoRunMode = new AutoRunMode { Name = "Trace" };
            int start;
            int end;
            if (!SunapiHelpers.GetRangeParameter(autorunXmlExplorer, "./action[@name='set']/parameter[@name='Trace']/dataType/int", out start, out end))
            {
                return null;
            }

            autoRunMode.Parameters.Add(new AutoRunRangeParameter("Trace", start, end));
            return autoRunMode;
        }

        private AutoRunMode BuildAutoRunPresetMode(SunapiXmlExplorer autorunXmlExplorer)
        {
            var autoRunMode = new AutoRunMode { Name = "Preset" };
            int start;
            int end;
            if (!SunapiHelpers.GetRangeParameter(autorunXmlExplorer, "./action[@name='set']/parameter[@name='Preset']/dataType/int", out start, out end))
            {
                return null;
            }

            autoRunMode.Parameters.Add(new AutoRunRangeParameter("Preset", start, end));
            return autoRunMode;
        }

        private AutoRunMode BuildAutoRunSwingMode(SunapiXmlExplorer autorunXmlExplorer)
        {
            var autoRunMode = new AutoRunMode { Name = "Swing" };
            // Swing needs at least one SwingMode enum entry; an empty list drops the mode.
            var swingModeList = SunapiHelpers.GetValueListParameter(autorunXmlExplorer, "./action[@name='set']/parameter[@name='SwingMode']/dataType/enum/entry");
            if (!swingModeList.Any())
            {
                return null;
            }

            autoRunMode.Parameters.Add(new AutoRunValueListParameter("SwingMode", swingModeList));
            return autoRunMode;
        }

        /// <summary>
        /// Home and Schedule take no mode-specific values, so they carry only the ActivationTime
        /// parameter added by BuildAutoRunMode.
        /// </summary>
        private AutoRunMode BuildAutoRunHomeMode(SunapiXmlExplorer autorunXmlExplorer)
        {
            return new AutoRunMode() {Name = "Home"};
        }

        private AutoRunMode BuildAutoRunScheduleMode(SunapiXmlExplorer autorunXmlExplorer)
        {
            return new AutoRunMode() { Name = "Schedule" };
        }

        AutoRunMode BuildAutoRunAutoPanMode(SunapiXmlExplorer autorunXmlExplorer)
        {
            var autoRunMode = new AutoRunMode { Name = "AutoPan" };
            int panSpeedStart;
            int panSpeedEnd;
            int tiltSpeedStart;
            int tiltSpeedEnd;
            // AutoPan is built only when both the speed range and the tilt-angle range are
            // present; the short-circuit OR returns null as soon as either lookup fails.
            if (!SunapiHelpers.GetRangeParameter(autorunXmlExplorer, "./action[@name='set']/parameter[@name='AutoPanSpeed']/dataType/int", out panSpeedStart, out panSpeedEnd) ||
                !SunapiHelpers.GetRangeParameter(autorunXmlExplorer, "./action[@name='set']/parameter[@name='AutoPanTiltAngle']/dataType/int", out tiltSpeedStart, out tiltSpeedEnd))
            {
                return null;
            }

            autoRunMode.Parameters.Add(new AutoRunRangeParameter("AutoPanSpeed", panSpeedStart, panSpeedEnd));
            autoRunMode.Parameters.Add(new AutoRunRangeParameter("AutoPanTiltAngle", tiltSpeedStart, tiltSpeedEnd));
            return autoRunMode;
        }

    }

    class SunapiAutoRun
    {
        public SunapiAutoRun()
        {
        }
    }

    public class SunapiAutorun
    {
        /// <summary>
        /// Unit identity used for every trace message and for the connection parameters of each CGI
        /// request.
        /// </summary>
        readonly UnitInfo m_unitInfo;
        /// <summary>
        /// Channel sent as the Channel parameter of every request. It is also used to keep only
        /// this channel's entries from view responses.
        /// </summary>
        readonly int m_channelNumber;
        private readonly SunapiHttpPageRetriever m_pageRetriever;

        /// <summary>
        /// Mode descriptions built by UpdateAutoRunSupport; it can also be assigned from outside.
        /// </summary>
        public AutoRunCaps AutoRunCaps { get; set; }
        /// <summary>
        /// Last auto-run configuration read from the unit or given to SetConfig. It is null after a
        /// failed view, which makes DoStartAutoRun refuse to run.
        /// </summary>
        public AutoRunConfig AutoRunConfig { get; private set; }

        public SunapiAutorun(UnitInfo unitInfo, int channelNumber, SunapiHttpPageRetriever pageRetriever)
        {
            m_unitInfo = unitInfo;
            m_channelNumber = channelNumber;
            m_pageRetriever = pageRetriever;
        }
        public bool IsAutoRunSupported { get; set; }

        /// <summary>
        /// Support needs both the AutoRun attribute to be true and at least one Mode enum entry. It
        /// is then withdrawn again if no mode could be built or building threw.
        /// </summary>
        public IEnumerator<ITask> UpdateAutoRunSupport(ResponseMsg responseMsg, SunapiXmlExplorer ptzSupportsExplorer, SunapiXmlExplorer autorunXmlExplorer)
        {
            // Evaluate auto run support
            ptzSupportsExplorer.GetAttributeValue("./attribute[@name='AutoRun']", out bool autoRunSupported);

            var autoRunModes = SunapiHelpers.GetValueListParameter(autorunXmlExplorer, "./action[@name='set']/parameter[@name='Mode']/dataType/enum/entry");

            // Example: attribute true but Mode enum empty gives false, so no caps are built and no
            // configuration is fetched.
            IsAutoRunSupported = autoRunSupported && autoRunModes.Any();

            if (IsAutoRunSupported)
            {
                try
                {
                    AutoRunCaps = BuildXmlAutoRunCaps(autorunXmlExplorer, autoRunModes);
                    // An empty Modes list also covers the case where BuildXmlAutoRunCaps found no
                    // activation times and returned early.
                    if (!AutoRunCaps.Modes.Any())
                    {
                        DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateAutoRunSupport: Unit support AutoRun but failed to get all mode parameters.");
                        IsAutoRunSupported = false;
                        yield break;
                    }
                }
                catch (Exception e)
                {
                    DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, $"Could not serialize autorun caps xml {e}");
                    IsAutoRunSupported = false;
                }

                // C# does not allow a yield return inside a try block that has a catch, so the
                // configuration fetch sits outside it. This second check skips the fetch when the
                // catch cleared support.
                if (IsAutoRunSupported)
                {
                    // Loads the current configuration only after caps are known, so AutoRunConfig
                    // is ready for later start requests.
                    yield return new SafeIterativeTask((() => GetAutoRunConfig(responseMsg)));
                }
            }
        }

        /// <summary>
        /// Activation times are required by every mode. Without them the caps come back with no
        /// modes at all, and UpdateAutoRunSupport then disables auto-run.
        /// </summary>
        public AutoRunCaps BuildXmlAutoRunCaps(SunapiXmlExplorer autorunXmlExplorer, List<string> autoRunModes)
        {
            var autoRunCaps = new AutoRunCaps();
            var autoRunActivationTimes = SunapiHelpers.GetValueListParameter(autorunXmlExplorer, "./action[@name='set']/parameter[@name='ActivationTime']/dataType/enum/entry");
            if (!autoRunActivationTimes.Any())
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "Could not retrieve autorun activation times");
                return autoRunCaps;
            }

            var activationTimesParam = new AutoRunValueListParameter("ActivationTime", autoRunActivationTimes);
            var modesFactory = new AutoRunModeFactory();
            
            // Modes keep the device's enum order. Modes the factory rejects are logged and left
            // out instead of failing the whole set.
            foreach (var mode in autoRunModes)
            {
                var autoRunMode = modesFactory.BuildAutoRunMode(mode, autorunXmlExplorer, activationTimesParam);
                if (autoRunMode == null)
                {
                    DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, $"Could not build autorun mode {mode}");
                    continue;
                }
                autoRunCaps.Modes.Add(autoRunMode);
            }

            return autoRunCaps;
        }

        /// <summary>
        /// Reads the unit's current auto-run settings for this channel with a View request. It
        /// records the Mode and the remaining parameters by their unit-side names.
        /// </summary>
        public IEnumerator<ITask> GetAutoRunConfig(ResponseMsg responseMsg)
        {
            // In this case the method returns before any request, and AutoRunConfig keeps its
            // previous value.
            if (m_pageRetriever == null && m_unitInfo.ConnectParams != null)
            {
                yield break;
            }

            AutoRunConfig = new AutoRunConfig();

            var ptzConfigBodyParams = new SunapiValuePairList
            {
                ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, m_channelNumber)
            };

            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzConfig, SunapiMsgSubmenu.AutoRun, SunapiMsgAction.View, ptzConfigBodyParams);
            SunapiHttpResponseMsg autoRunViewResponse = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, autoRunViewResponse));

            // Both the HTTP-level result and a device ErrorCode in the body must be clean before
            // the response is parsed.
            if (responseMsg.IsOk() && !autoRunViewResponse.Contains(SunapiMsgParam.ErrorCode))
            {
                var autoRunParams = new Dictionary<string, string>();

                var channelArray = new string[] { m_channelNumber.ToString() };
                foreach (var param in autoRunViewResponse.Params)
                {
                    // Keeps a parameter only if every format item equals this channel's number.
                    // Example for channel 1: items ["1"] gives 1 of 1 and is kept; ["2"] gives 0
                    // of 1 and is skipped; an entry with no items gives 0 of 0 and is kept.
                    if (param.FormatItemValues.Intersect(channelArray).Count() != param.FormatItemValues.Length)
                    {
                        continue;
                    }
                    
                    // Mode is stored apart from the other values because BuildSetAutoRunParamList
                    // sends it as the request's own Mode parameter.
                    if (param.Param == SunapiMsgParam.Mode)
                    {
                        AutoRunConfig.Mode = param.Value;
                        continue;
                    }

                    // Keys are the unit-side names, matching the keys BuildSetAutoRunParamList
                    // looks up. A second parameter mapping to the same name would make
                    // Dictionary.Add throw.
                    autoRunParams.Add(SunapiParamsMap.Instance.GetUnitString(param.Param), param.Value);
                }

                // Params are attached only when a Mode entry for this channel was seen.
                if (AutoRunConfig.Mode != null)
                {
                    AutoRunConfig.Params = autoRunParams;
                }
            }
            else
            {
                // Any failed view discards the configuration, so a stale one is not replayed by
                // DoStartAutoRun.
                AutoRunConfig = null;
            }
        }

        /// <summary>
        /// Applies the stored AutoRunConfig to the unit with a Set request. Failures are reported
        /// through responseMsg, except when mode-specific parameters are missing; then it only logs
        /// and leaves responseMsg unchanged.
        /// </summary>
        public IEnumerator<ITask> DoStartAutoRun(ResponseMsg responseMsg)
        {
            if (!IsAutoRunSupported)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoEnableAutoRun: Cannot execute EnableAutoRun since it is not supported.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "SunapiPtz::DoEnableAutoRun: Cannot execute EnableAutoRun since it is not supported.");
                yield break;
            }

            if (AutoRunConfig == null)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoEnableAutoRun: Cannot execute EnableAutoRun since AutoRunConfig is missing.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "SunapiPtz::DoEnableAutoRun: Cannot execute EnableAutoRun since AutoRunConfig is missing.");
                yield break;
            }
            
            // A stored mode of "Off" means starting amounts to stopping, so the request is
            // delegated to DoStopAutoRun.
            var mode = AutoRunConfig.Mode;
            if (mode == "Off")
            {
                yield return new SafeIterativeTask(() => DoStopAutoRun(responseMsg));
                yield break;
            }

            var ptzConfigSetBodyParams = BuildSetAutoRunParamList();
            if (ptzConfigSetBodyParams == null)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, $"SunapiPtz::DoEnableAutoRun: Autorun mode specific parameters are missing Mode:{mode} Params:{AutoRunConfig.ParamsSerialized}");
                yield break;
            }
            
            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzConfig, SunapiMsgSubmenu.AutoRun, SunapiMsgAction.Set, ptzConfigSetBodyParams);
            SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            // Failure is either a transport or HTTP error already in responseMsg, or a device
            // ErrorCode in the body. Device-supplied ErrorDetails are preferred for the log, with
            // the response's status details as fallback.
            if (!responseMsg.IsOk() || internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
            {
                var errorDetails = internalResponseMsg.Params.GetValue(SunapiMsgParam.ErrorDetails) ?? responseMsg.ResponseParams.StatusDetails;
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, $"SunapiPtz::DoEnableAutoRun: Cannot execute EnableAutoRun since config is invalid. {errorDetails}");
                // The error is set only when responseMsg is still OK, so an earlier transport
                // error's status and details are not overwritten.
                if (responseMsg.IsOk())
                {
                    responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, $"SunapiPtz::DoEnableAutoRun: Cannot execute EnableAutoRun since config is invalid. {errorDetails}");
                }
            }
        }

        /// <summary>
        /// Turns auto-run off by sending Mode=Off for this channel. The stored AutoRunConfig is
        /// left untouched and the body of the unit's reply is not inspected.
        /// </summary>
        public IEnumerator<ITask> DoStopAutoRun(ResponseMsg responseMsg)
        {
            if (!IsAutoRunSupported)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoDisableAutoRun: Cannot execute DisableAutoRun since it is not supported.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "SunapiPtz::DoDisableAutoRun: Cannot execute DisableAutoRun since it is not supported.");
                yield break;
            }

            SunapiValuePairList ptzConfigSetBodyParams = new SunapiValuePairList
                        {
                            ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, m_channelNumber),
                            ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Mode, "Off")
                        };

            SunapiCgiRequestMsg requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzConfig, SunapiMsgSubmenu.AutoRun, 
                                                                     SunapiMsgAction.Set, ptzConfigSetBodyParams);
            SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        /// <summary>
        /// Stores the new configuration locally first, then checks the unit's current mode for this
        /// channel.
        /// </summary>
        public IEnumerator<ITask> SetConfig(ResponseMsg responseMsg, AutoRunConfig autoRunConfig)
        {
            AutoRunConfig = autoRunConfig;

            var ptzConfigBodyParams = new SunapiValuePairList
            {
                ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, m_channelNumber)
            };

            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzConfig, SunapiMsgSubmenu.AutoRun, SunapiMsgAction.View, ptzConfigBodyParams);
            SunapiHttpResponseMsg autoRunViewResponse = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, autoRunViewResponse));

            // Only when the unit is currently running a mode other than Off is the new
            // configuration pushed through DoStartAutoRun. If the unit is off, or no Mode entry is
            // found, the configuration is only stored for a later start.
            if (responseMsg.IsOk())
            {
                var autoRunModeParam = autoRunViewResponse.Params.Find(SunapiMsgParam.Mode, m_channelNumber.ToString());
                if (autoRunModeParam != null && autoRunModeParam.Value != "Off")
                {
                    // AutoRun may have been modified since snapshot, need to do it again
                    yield return new SafeIterativeTask(() => DoStartAutoRun(responseMsg));
                }
            }
        }

        /// <summary>
        /// Builds the Set request body from AutoRunConfig: Channel, Mode and ActivationTime first,
        /// then the keys the mode needs. It returns null when ActivationTime, a mode key or the
        /// Params dictionary is missing, or when the mode is not one of those listed.
        /// </summary>
        private SunapiValuePairList BuildSetAutoRunParamList()
        {
            var parameters = AutoRunConfig.Params;
            if (parameters == null)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoEnableAutoRun: Autorun parameters are missing");
                return null;
            }

            // ActivationTime is mandatory for every mode, matching the shared parameter the
            // factory adds to each mode.
            if (!parameters.TryGetValue("ActivationTime", out string activationTime))
            {
                return null;
            }

            var ptzConfigSetBodyParams = new SunapiValuePairList
                        {
                            ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, m_channelNumber),
                            ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Mode, AutoRunConfig.Mode),
                            ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.ActivationTime, activationTime)
                        };

            // Example: Mode "Preset" with Params containing ActivationTime and Preset "3" yields
            // Channel, Mode=Preset, ActivationTime and Preset=3. If the same Params lack "Preset",
            // the result is null and DoStartAutoRun logs and stops.
            switch (AutoRunConfig.Mode)
            {
                case "Home":
                case "Schedule":
                    break;
                case "Tour":
                    if (!parameters.TryGetValue("Tour", out string tour))
                    {
                        return null;
                    }
                    ptzConfigSetBodyParams.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Tour, tour));
                    break;
                case "Group":
                    if (!parameters.TryGetValue("Group", out string group))
                    {
                        return null;
                    }
                    ptzConfigSetBodyParams.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Group, group));
                    break;
                case "Trace":
                    if (!parameters.TryGetValue("Trace", out string trace))
                    {
                        return null;
                    }
                    ptzConfigSetBodyParams.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Trace, trace));
                    break;
                case "Preset":
                    if (!parameters.TryGetValue("Preset", out string preset))
                    {
                        return null;
                    }
                    ptzConfigSetBodyParams.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Preset, preset));
                    break;
                case "Swing":
                    if (!parameters.TryGetValue("SwingMode", out string swingMode))
                    {
                        return null;
                    }
                    ptzConfigSetBodyParams.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.SwingMode, swingMode));
                    break;
                // AutoPan needs both keys; if either is absent nothing is added and null is
                // returned.
                case "AutoPan":
                    if (!parameters.TryGetValue("AutoPanSpeed", out string autoPanSpeed) ||
                        !parameters.TryGetValue("AutoPanTiltAngle", out string autoPanTiltAngle))
                    {
                        return null;
                    }
                    ptzConfigSetBodyParams.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.AutoPanSpeed, autoPanSpeed));
                    ptzConfigSetBodyParams.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.AutoPanTiltAngle, autoPanTiltAngle));
                    break;
                // Off needs no extra values, so the three base parameters are returned as they
                // are.
                case "Off":
                    return ptzConfigSetBodyParams;
                // Mode names outside this list produce no request body.
                default:
                    return null;
            }

            return ptzConfigSetBodyParams;
        }
    }
}
