/*
 * Drives the PTZ side of an ONVIF Profile S camera through a CCR-based PTZ client that is bound to
 * one media profile. Initialize must run first: it fetches the profile's PTZ node and picks the
 * continuous velocity spaces that match the configuration's defaults, and every later command
 * depends on them. InitializePresets then sorts the device's presets into numbered ones, whose
 * names carry a fixed prefix followed by a number, and all others. ExecutePtzCommand dispatches
 * pan, tilt, zoom, stop, home and preset commands. It keeps the last pan, tilt and zoom speeds so
 * that each continuous move carries every axis. It also turns known SOAP faults into unit errors,
 * and when the device reports too many presets it frees a slot by deleting an unnumbered preset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.PTZ;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesLatest;
using OnvifServicesLatest.PTZ;
using UnitDriverBase;
using UnitDriverCommon;
using Cameras.Common.Parameters;

namespace OnvifProfileSUnitDriver
{
    /// <summary>
    /// Holds one profile's PTZ state: the node description, the chosen velocity spaces, the last
    /// commanded speeds and the local map from preset numbers to device tokens.
    /// </summary>
    public class OnvifProfileSPtz
    {
        private readonly PTZClientCcr m_ptzClientCcr;
        private PTZNode m_ptzNode;
        private readonly Profile m_profile;
        /// <summary>
        /// Null until InitializeSpeeds finds a pan-tilt velocity space whose URI equals the
        /// configuration's default; IsContinuousPanTiltSupported reports exactly this.
        /// </summary>
        private Space2DDescription m_continuousPanTiltVelocitySpace;
        private Space1DDescription m_continuousZoomVelocitySpace;
        /// <summary>
        /// The last pan, tilt and zoom speeds are kept between commands because ContinuousMove
        /// sends one velocity for all axes, so starting pan-tilt resends the current zoom speed and
        /// vice versa.
        /// </summary>
        private int m_nCurrentPanSpeed;
        private int m_nCurrentTiltSpeed;
        private int m_nCurrentZoomSpeed;
        private bool m_ptzInitialized = false;
        private bool m_ptzPresetsInitialized;
        /// <summary>
        /// Maps the number parsed from a prefixed preset name to the device's preset token; only
        /// the first token seen for a given number is kept.
        /// </summary>
        private readonly ThreadSafeDictionary<int, string> m_lantedorPresets = new ThreadSafeDictionary<int, string>();
        /// <summary>
        /// Tokens of presets whose names do not parse as prefix plus number; they are the only
        /// presets removed automatically when the device is full.
        /// </summary>
        private readonly List<string> m_nonLantedorPresets = new List<string>(); 
        /// <summary>
        /// Counts set-preset attempts within one ExecutePtzCommand chain so the too-many-presets
        /// retry runs at most once; it is reset to zero at the end of every call.
        /// </summary>
        private int m_setPresetAttemptCount;
        protected bool m_isDisposed;

        public OnvifProfileSPtz( PTZClientCcr ptzClientCcr, Profile profile)
        {
            m_ptzClientCcr = ptzClientCcr;
            m_profile = profile;
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only a call with disposing true disposes the PTZ client; the finalizer passes false, so
        /// the managed client is left alone on the finalizer thread, and repeat calls do nothing
        /// once m_isDisposed is set.
        /// </summary>
        protected virtual void Dispose( bool disposing )
        {
            if( !m_isDisposed )
            {
                if( disposing )
                {
                    if( m_ptzClientCcr != null )
                        m_ptzClientCcr.Dispose();
                }
                m_isDisposed = true;
            }
        }

        ~OnvifProfileSPtz()
        {
            Dispose( false );
        }


        // This method should be CCR'ed
        public IEnumerator<ITask> Initialize( ResponseMsg responseMsg )
        {
            // Without a PTZ configuration there is no node token to query, so the method fails
            // early and m_ptzInitialized stays false, which makes every later command report
            // UnitConnectionFailure.
            if (m_profile == null || m_profile.PTZConfiguration == null)
            {
                responseMsg.SetErrorInfo(StatusCode.UnitError, "No ptz Configuration.");
                yield break;
            }

            // Retrieve the node
            yield return m_ptzClientCcr.GetNodeCcr(new GetNode() { NodeToken = m_profile.PTZConfiguration.NodeToken }).Choice(
                result => m_ptzNode = result != null ? result.PTZNode : null,
                exception =>
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                }
            );

            // HandleServiceException records the fault in responseMsg, so a failed GetNode shows
            // up here and replaces the fault text with a generic unit error before initialization
            // is abandoned.
            if( !responseMsg.IsOk() )
            {
                responseMsg.SetErrorInfo(StatusCode.UnitError, "Unable to get ptz node.");
                yield break;
            }

            // Speeds are reset and velocity spaces chosen only after the node is known, because
            // the supported spaces come from that node.
            InitializeSpeeds();
            m_ptzInitialized = true;
        }

        public int MaximumNumberOfPresets
        {
            // Reports 0 until Initialize has stored a node, so callers see no preset capacity
            // before initialization.
            get
            {
                if (m_ptzNode == null)
                    return 0;

                return m_ptzNode.MaximumNumberOfPresets;
            }
        }

        public int NumberOfAuxiliaryCommands
        {
            get
            {
                if (m_ptzNode == null || m_ptzNode.AuxiliaryCommands == null)
                {
                    return 0;
                }

                return m_ptzNode.AuxiliaryCommands.Length;
            }
        }

        public bool IsHomeSupported
        {
            get
            {
                return m_ptzNode != null && m_ptzNode.HomeSupported;
            }
        }

        /// <summary>
        /// True only when InitializeSpeeds found a space matching the configured default URI; a
        /// node that supports other spaces still reports false here.
        /// </summary>
        public bool IsContinuousPanTiltSupported
        {
            get
            {
                if (m_continuousPanTiltVelocitySpace == null)
                    return false;

                return true;
            }
        }

        public bool IsContinuousZoomSupported
        {
            get
            {
                if (m_continuousZoomVelocitySpace == null)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Drops the local view of presets and reloads it from the device; m_ptzPresetsInitialized
        /// is false in the meantime so preset commands issued then do nothing.
        /// </summary>
        public IEnumerator<ITask> ReinitializePresets( ResponseMsg responseMsg)
        {
            m_ptzPresetsInitialized = false;
            m_lantedorPresets.Clear();
            m_nonLantedorPresets.Clear();

            yield return new SafeIterativeTask(() => InitializePresets(responseMsg));
        }

        public IEnumerator<ITask> InitializePresets(ResponseMsg responseMsg)
        {
            // The device is queried only after Initialize succeeded and when the node allows
            // presets. The flag below is set in every case, so a skipped or failed query leaves an
            // empty but initialized preset map.
            if( m_ptzInitialized && m_ptzNode.MaximumNumberOfPresets > 0)
            {
                PTZPreset[] presets = null;
                yield return m_ptzClientCcr.GetPresetsCcr(new GetPresets() { ProfileToken = m_profile.token }).Choice(
                result => presets = result,
                exception =>
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                }
            );

                if (presets != null)
                {
                    foreach (var preset in presets)
                    {
                        int lantedorPresetNumber;
                        // The prefix check ignores case and the rest of the name must parse as an
                        // Int32: a name of the prefix followed by 12 goes into the map under key
                        // 12, while the prefix followed by letters goes to the other list.
                        if (!String.IsNullOrEmpty(preset.Name) && preset.Name.StartsWith("Omni", true, CultureInfo.InvariantCulture)
                            && Int32.TryParse(preset.Name.Substring("Omni".Length), out lantedorPresetNumber))
                        {
                            // A later preset with a number already in the map is ignored and is
                            // not added to the other list either, so it is never chosen for
                            // automatic removal.
                            if (!m_lantedorPresets.ContainsKey(lantedorPresetNumber))
                            {
                               m_lantedorPresets.Add(lantedorPresetNumber, preset.token);
                            }
                        }
                        else
                        {
                            m_nonLantedorPresets.Add(preset.token); 
                        }
                    }
                }
            }

            m_ptzPresetsInitialized = true;
        }

        public IEnumerator<ITask> ExecutePtzCommand(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Each case either waits on one device call through Choice or sets
            // CommunicationFailure and stops; the shared fault translation below runs only after a
            // case finishes with break.
            if (m_ptzInitialized)
            {
                switch (sendCommandParams.CommandType)
                {
                    case CommandType.StartPanTilt:
                        // Pan speed is read from the PAN_TILT_COMMAND parameter and tilt speed
                        // from PAN_TILT_TRAVELTIME; both are written straight into the stored
                        // speed fields through ref.
                        if (sendCommandParams.Params.TryGetValue(ParameterType.PAN_TILT_COMMAND, out var panParameter) &&
                            sendCommandParams.Params.TryGetValue(ParameterType.PAN_TILT_TRAVELTIME, out var tiltParameter) &&
                            panParameter.TryGetIntValue(ref m_nCurrentPanSpeed) &&
                            tiltParameter.TryGetIntValue(ref m_nCurrentTiltSpeed))
                        {
                            // Passes the stored zoom speed as well, so a zoom already under way
                            // keeps its speed while pan-tilt starts.
                            SetContinuousPtzSpeed(m_nCurrentPanSpeed, m_nCurrentTiltSpeed, m_nCurrentZoomSpeed,
                                out var pantiltVelocity);
                            // A null velocity means neither continuous space was found, so no move
                            // can be expressed.
                            if (pantiltVelocity != null)
                            {
                                yield return m_ptzClientCcr.ContinuousMoveCcr(new ContinuousMove()
                                    {
                                        ProfileToken = m_profile.token,
                                        Velocity = pantiltVelocity,
                                    })
                                    .Choice(
                                        CcrServiceBase.EmptyHandler,
                                        exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                            }
                            else
                            {
                                responseMsg.ResponseParams.StatusCode = StatusCode.CommunicationFailure;
                                yield break;
                            }
                        }
                        else
                        {
                            responseMsg.ResponseParams.StatusCode = StatusCode.CommunicationFailure;
                            yield break;
                        }

                        break;
                    case CommandType.StartZoom:
                        // The zoom direction comes from ZOOM_COMMAND and the magnitude from
                        // ZOOM_TRAVELTIME. When the command is "wide" the stored speed is negated,
                        // so a travel time of 50 becomes -50 and maps toward the zoom space's
                        // minimum.
                        if (sendCommandParams.Params.TryGetValue(ParameterType.ZOOM_COMMAND, out var zoomParameter) &&
                            sendCommandParams.Params.TryGetValue(ParameterType.ZOOM_TRAVELTIME, out var zoomTimeParameter) &&
                            zoomTimeParameter.TryGetIntValue(ref m_nCurrentZoomSpeed))
                        {
                            if (zoomParameter.Value == "wide")
                            {
                                m_nCurrentZoomSpeed = -m_nCurrentZoomSpeed;
                            }

                            SetContinuousPtzSpeed(m_nCurrentPanSpeed, m_nCurrentTiltSpeed, m_nCurrentZoomSpeed,
                                out var zoomVelocity);
                            if (zoomVelocity != null)
                            {
                                yield return m_ptzClientCcr.ContinuousMoveCcr(new ContinuousMove()
                                    {
                                        ProfileToken = m_profile.token,
                                        Velocity = zoomVelocity,
                                    })
                                    .Choice(
                                        CcrServiceBase.EmptyHandler,
                                        exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                            }
                            else
                            {
                                responseMsg.ResponseParams.StatusCode = StatusCode.CommunicationFailure;
                                yield break;
                            }
                        }
                        else
                        {
                            responseMsg.ResponseParams.StatusCode = StatusCode.CommunicationFailure;
                            yield break;
                        }
                        break;
                    case CommandType.StopPanTilt:
                        // Clearing the stored pan and tilt speeds stops a later StartZoom from
                        // resending the old pan-tilt velocity.
                        m_nCurrentPanSpeed = 0;
                        m_nCurrentTiltSpeed = 0;

                        yield return m_ptzClientCcr.StopCcr(new Stop()
                        {
                            ProfileToken = m_profile.token,
                            PanTilt = true,
                            PanTiltSpecified = true
                        }
                        ).Choice(
                            CcrServiceBase.EmptyHandler,
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                        break;
                    case CommandType.StopZoom:
                        m_nCurrentZoomSpeed = 0;

                        yield return m_ptzClientCcr.StopCcr(new Stop()
                        {
                            ProfileToken = m_profile.token,
                            Zoom = true,
                            ZoomSpecified = true
                        }
                        ).Choice(
                            CcrServiceBase.EmptyHandler,
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                        break;
                    case CommandType.OnUnitSetPresetPosition:
                        // Incremented before the preset call so that the too-many-presets branch
                        // below can tell a first attempt (count 1) from its single retry (count
                        // 2).
                        m_setPresetAttemptCount++;

                        int presetNumber = 0;
                        if (sendCommandParams.Params.TryGetValue(ParameterType.PRESET_NUMBER, out var presetNumberParameter) &&
                            presetNumberParameter.TryGetIntValue(ref presetNumber))
                        {
                            // SetPreset runs as a nested iterative task, and its faults are left
                            // in responseMsg for the translation block after the switch.
                            yield return new SafeIterativeTask(() => SetPreset(responseMsg, presetNumber));
                        }
                        else
                        {
                            responseMsg.ResponseParams.StatusCode = StatusCode.CommunicationFailure;
                            yield break;
                        }

                        break;
                    case CommandType.OnUnitGotoPresetPosition:
                        // Reuses the preset variables declared in the set-preset case, because
                        // switch sections share one scope.
                        presetNumber = 0;
                        if (sendCommandParams.Params.TryGetValue(ParameterType.PRESET_NUMBER, out presetNumberParameter) &&
                            presetNumberParameter.TryGetIntValue(ref presetNumber))
                        {
                            yield return new SafeIterativeTask(() => GotoPreset(responseMsg, presetNumber));
                        }
                        else
                        {
                            responseMsg.ResponseParams.StatusCode = StatusCode.CommunicationFailure;
                            yield break;
                        }
                        break;
                    case CommandType.OnUnitDeletePresetPosition:
                        presetNumber = 0;
                        if (sendCommandParams.Params.TryGetValue(ParameterType.PRESET_NUMBER, out presetNumberParameter) &&
                            presetNumberParameter.TryGetIntValue(ref presetNumber))
                        {
                            yield return new SafeIterativeTask(() => ClearPreset(responseMsg, presetNumber));
                        }
                        else
                        {
                            responseMsg.ResponseParams.StatusCode = StatusCode.CommunicationFailure;
                            yield break;
                        }
                        break;
                    case CommandType.GoToHomePosition:
                        yield return m_ptzClientCcr.GotoHomePositionCcr(new GotoHomePosition()
                        {
                            ProfileToken = m_profile.token
                        })
                            .Choice(
                                CcrServiceBase.EmptyHandler,
                                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                        break;
                    // An unknown command sets a failure status without an exception, so the fault
                    // translation below is skipped for it.
                    default:
                        responseMsg.ResponseParams.StatusCode = StatusCode.CommunicationFailure;
                        break;
                }

                // Known ONVIF fault subcodes are turned into readable unit errors; any other fault
                // keeps whatever HandleServiceException already recorded.
                if (!responseMsg.IsOk() && responseMsg.Exception != null)
                {
                    var sb = new StringBuilder();

                    if (SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, "NoToken"))
                    {
                        sb.Append("No token found for the requested preset.\r\n");
                        responseMsg.SetErrorInfo(StatusCode.UnitError, sb.ToString());
                    }
                    else if (SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, "MovingPTZ"))
                    {
                        sb.Append("Cannot execute command while PTZ unit is moving.\r\n");
                        responseMsg.SetErrorInfo(StatusCode.UnitError, sb.ToString());
                    }
                    else if (SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, "NoHomePosition"))
                    {
                        sb.Append("No Home Position set.\r\n");
                        responseMsg.SetErrorInfo(StatusCode.UnitError, sb.ToString());
                    }
                    else if (SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, "TooManyPresets"))
                    {
                        // Retries only on the first attempt and only if an unnumbered preset
                        // exists. For example, the first set gives count 1, a removal succeeds and
                        // the re-run raises the count to 2; if that re-run also hits
                        // TooManyPresets, 2 < 2 fails and the error is reported.
                        if (m_setPresetAttemptCount < 2 && m_nonLantedorPresets != null && m_nonLantedorPresets.Count > 0)
                        {
                            // The status is cleared first so that IsOk below reflects only the
                            // outcome of RemovePreset, not the earlier fault.
                            responseMsg.ResetToOkStatus();
                            yield return m_ptzClientCcr.RemovePresetCcr(new RemovePreset() {ProfileToken = m_profile.token, PresetToken = m_nonLantedorPresets[0]})
                                .Choice(
                                    CcrServiceBase.EmptyHandler,
                                    ex => SoapFaultHelper.HandleServiceException(responseMsg, ex));

                            if (!responseMsg.IsOk())
                            {
                                responseMsg.SetErrorInfo(StatusCode.UnitError, "Unable to set preset.");
                            }
                            else
                            {
                                // The token is dropped locally only after the device confirmed the
                                // removal; the whole command is then re-run with the same
                                // parameters so the preset can take the freed slot.
                                m_nonLantedorPresets.RemoveAt(0);
                                yield return new SafeIterativeTask(() => ExecutePtzCommand(responseMsg, sendCommandParams));
                            }
                        }
                        else
                        {
                            responseMsg.SetErrorInfo(StatusCode.UnitError, "Unable to set preset.");
                        }
                    }
                }
            }
            else
            {
                // Any command before a successful Initialize is rejected as a connection failure.
                responseMsg.ResponseParams.StatusCode = StatusCode.UnitConnectionFailure;
            }

            // Runs after every command, including a nested retry, so the next set-preset request
            // starts counting from zero.
            m_setPresetAttemptCount = 0;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Its pointless to log an exception in this case, but the presets we intend to remove are probably not there")]
        private IEnumerator<ITask> SetPreset(ResponseMsg responseMsg, int presetNumber)
        {
            // Does nothing until presets have been loaded, so a set-preset request that arrives
            // before InitializePresets leaves responseMsg unchanged.
            if (m_ptzPresetsInitialized)
            {
                // An unknown number triggers one reload from the device so that a preset created
                // elsewhere under the same name is updated, not duplicated.
                if (!m_lantedorPresets.ContainsKey(presetNumber))
                {
                    yield return new SafeIterativeTask(() => ReinitializePresets(responseMsg));
                }

                bool newPreset = false;
                string presetToken = string.Empty;
                string presetName = "Omni" + presetNumber;
                // A known number overwrites the existing device preset by passing its token; an
                // unknown one asks the device to create a preset with the prefixed name and return
                // a new token.
                if (m_lantedorPresets.ContainsKey(presetNumber))
                {
                    yield return m_ptzClientCcr.SetPresetCcr(new SetPreset()
                        {
                            ProfileToken = m_profile.token,
                            PresetName = presetName,
                            PresetToken = m_lantedorPresets[presetNumber],
                        })
                        .Choice(
                            result => presetToken = result != null ? result.PresetToken : null,
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                }
                else
                {
                    newPreset = true;
                    yield return m_ptzClientCcr.SetPresetCcr(new SetPreset()
                        {
                            ProfileToken = m_profile.token,
                            PresetName = presetName,
                        })
                        .Choice(
                            result => presetToken = result != null ? result.PresetToken : null,
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                }

                // Only a newly created preset with a returned token is added locally; updates and
                // failed creations reload the whole list instead, so the map follows what the
                // device now holds.
                if (newPreset && !String.IsNullOrEmpty(presetToken))
                {
                    m_lantedorPresets.Add(presetNumber, presetToken);
                }
                else
                {
                    yield return new SafeIterativeTask(() => ReinitializePresets(responseMsg));
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Its pointless to log an exception in this case, but the presets we intend to remove are probably not there")]
        private IEnumerator<ITask> GotoPreset(ResponseMsg responseMsg, int presetNumber)
        {
            // An unknown preset number is ignored and the response stays OK; only mapped numbers
            // are sent to the device.
            if (m_ptzPresetsInitialized && m_lantedorPresets.ContainsKey(presetNumber))
            {
                yield return m_ptzClientCcr.GotoPresetCcr(new GotoPreset()
                    {
                        ProfileToken = m_profile.token,
                        PresetToken = m_lantedorPresets[presetNumber],
                    })
                    .Choice(
                        CcrServiceBase.EmptyHandler,
                        exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                // A NoToken fault means the device no longer has that preset: it is logged, the
                // status is cleared to OK and the stale number is removed from the map.
                if (!responseMsg.IsOk() && responseMsg.Exception != null && SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, "NoToken"))
                {
                    DebugTrace.Error("OnvifProfileS", responseMsg.UnitGuid, responseMsg.Exception.Message,
                        CommandType.OnUnitGotoPresetPosition.ToString());

                    responseMsg.ResetToOkStatus();
                    m_lantedorPresets.RemoveSafe(presetNumber);
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Its pointless to log an exception in this case, but the presets we intend to remove are probably not there")]
        private IEnumerator<ITask> ClearPreset(ResponseMsg responseMsg, int presetNumber)
        {
            if (m_ptzPresetsInitialized)
            {
                // Numbers that are not in the map are skipped without contacting the device.
                if (m_lantedorPresets.ContainsKey(presetNumber))
                {
                    yield return m_ptzClientCcr.RemovePresetCcr(new RemovePreset()
                        {
                            ProfileToken = m_profile.token,
                            PresetToken = m_lantedorPresets[presetNumber]
                        })
                        .Choice(
                            CcrServiceBase.EmptyHandler,
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                    // && binds tighter than ||, so the entry is dropped either when the removal
                    // succeeded or when the device answered NoToken; in both cases the status ends
                    // as OK, and only the NoToken case is logged.
                    if (responseMsg.IsOk() || responseMsg.Exception != null && SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, "NoToken"))
                    {
                        if (responseMsg.Exception != null)
                        {
                            DebugTrace.Error("OnvifProfileS", responseMsg.UnitGuid, responseMsg.Exception.Message,
                                CommandType.OnUnitDeletePresetPosition.ToString());
                        }
                        
                        responseMsg.ResetToOkStatus();
                        m_lantedorPresets.RemoveSafe(presetNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Speeds start at zero so the first continuous move does not resend leftover speeds on the
        /// other axes.
        /// </summary>
        private void InitializeSpeeds()
        {
            m_nCurrentPanSpeed = 0;
            m_nCurrentTiltSpeed = 0;
            m_nCurrentZoomSpeed = 0;

            if (m_ptzNode != null && m_ptzNode.SupportedPTZSpaces != null)
            {
                if (m_ptzNode.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace != null)
                {
                    // Takes the first supported space whose URI equals the configured default and
                    // stops. If none matches, the field is left as it was and that axis counts as
                    // unsupported.
                    foreach (var space in m_ptzNode.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace
                        .Where(d => d.URI == m_profile.PTZConfiguration.DefaultContinuousPanTiltVelocitySpace))
                    {
                        m_continuousPanTiltVelocitySpace = space;
                        break;
                    }
                }

                if (m_ptzNode.SupportedPTZSpaces.ContinuousZoomVelocitySpace != null)
                {
                    foreach (var space in m_ptzNode.SupportedPTZSpaces.ContinuousZoomVelocitySpace
                        .Where(d => d.URI == m_profile.PTZConfiguration.DefaultContinuousZoomVelocitySpace))
                    {
                        m_continuousZoomVelocitySpace = space;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the driver's speeds to device velocities: 101 and -101 pick the space's exact Max
        /// and Min, and any other value is passed through ConvertExtensionRangeToDriverRangeValue
        /// from the -100..100 scale into that space's range.
        /// </summary>
        private void SetContinuousPtzSpeed(float x, float y, float z, out PTZSpeed ptzSpeed)
        {
            // Returns null only when both spaces are missing. If just one space exists, only its
            // component is filled and the other axis is omitted from the velocity.
            if (m_continuousPanTiltVelocitySpace == null && m_continuousZoomVelocitySpace == null)
            {
                ptzSpeed = null;
                return;
            }

            ptzSpeed = new PTZSpeed();

            if (m_continuousPanTiltVelocitySpace != null)
            {
                ptzSpeed.PanTilt = new Vector2D();

                // Exact float comparison works here because the speeds arrive as whole ints, which
                // convert to float exactly; for example, x = 101 with an XRange of -1 to 1 yields
                // 1.
                if (x == 101f)
                    ptzSpeed.PanTilt.x = m_continuousPanTiltVelocitySpace.XRange.Max;
                else if (x == -101f)
                    ptzSpeed.PanTilt.x = m_continuousPanTiltVelocitySpace.XRange.Min;
                else
                    ptzSpeed.PanTilt.x = MsgHelpers.ConvertExtensionRangeToDriverRangeValue(-100f, 100f,
                        m_continuousPanTiltVelocitySpace.XRange.Min, m_continuousPanTiltVelocitySpace.XRange.Max, x);

                if (y == 101f)
                    ptzSpeed.PanTilt.y = m_continuousPanTiltVelocitySpace.YRange.Max;
                else if (y == -101f)
                    ptzSpeed.PanTilt.y = m_continuousPanTiltVelocitySpace.YRange.Min;
                else
                    ptzSpeed.PanTilt.y = MsgHelpers.ConvertExtensionRangeToDriverRangeValue(-100f, 100f,
                        m_continuousPanTiltVelocitySpace.YRange.Min, m_continuousPanTiltVelocitySpace.YRange.Max, y);
            }

            if (m_continuousZoomVelocitySpace != null)
            {
                ptzSpeed.Zoom = new Vector1D();

                // The zoom velocity is one-dimensional, so only its x component and the space's
                // XRange are used, with the same 101 and -101 limits as pan and tilt.
                if (z == 101f)
                    ptzSpeed.Zoom.x = m_continuousZoomVelocitySpace.XRange.Max;
                else if (z == -101f)
                    ptzSpeed.Zoom.x = m_continuousZoomVelocitySpace.XRange.Min;
                else
                    ptzSpeed.Zoom.x = MsgHelpers.ConvertExtensionRangeToDriverRangeValue(-100f, 100f, m_continuousZoomVelocitySpace.XRange.Min,
                                                                                        m_continuousZoomVelocitySpace.XRange.Max, z);
            }
        }

    }
}
