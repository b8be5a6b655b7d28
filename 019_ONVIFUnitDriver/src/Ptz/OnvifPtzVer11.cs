/*
 * Drives a camera's pan-tilt-zoom unit through an ONVIF 1.1 PTZ client, with every device call run
 * as a CCR iterator task that reports its outcome through a shared ResponseMsg. Initialize must
 * run first: it fetches the PTZ configuration and node, then picks the continuous velocity spaces
 * whose URIs match the configuration's defaults. InitializePresets reads the device's presets and
 * splits them into numbered ones named with the "Omni" prefix and all others. ExecutePtzCommand
 * dispatches moves, stops, preset set/goto/delete and home commands. Pan, tilt and zoom speeds
 * persist between commands so one axis keeps moving while another starts.
 */
namespace ONVIFUnitDriver.Ptz
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    using Microsoft.Ccr.Core;

    using ONVIFCommunicationLayer.OnvifServiceReferencesVer11;
    using ONVIFCommunicationLayer.ServiceWrappers;

    using OnvifServicesVer11.OnvifServiceReferencesVer11;

    using UnitDriverBase;

    using UnitDriverCommon;

    public class OnvifPtzVer11 : IOnvifPtz, IDisposable
    {
        /// <summary>
        /// Marks presets this driver owns; the digits after it are the caller's preset number, so a
        /// device preset "Omni5" (or "omni5", matched case-insensitively) answers to preset 5.
        /// </summary>
        private const string OmnicastPresetPrefix = "Omni";

        /// <summary>
        /// Disposed together with this object in Dispose(true); every device request goes through
        /// it.
        /// </summary>
        private readonly PTZClientCcr m_ptzClientCcr;
        /// <summary>
        /// Set by Initialize; its NodeToken selects the node and its default space URIs select the
        /// velocity spaces.
        /// </summary>
        private PTZConfiguration m_ptzConfiguration;
        /// <summary>
        /// Null until Initialize succeeds; the capability properties read 0 or false while it is
        /// null.
        /// </summary>
        private PTZNode m_ptzNode;
        private readonly string m_profileToken;
        private readonly string m_ptzConfigurationToken;
        /// <summary>
        /// Null when the node has no pan-tilt velocity space matching the configuration default,
        /// which makes IsContinuousPanTiltSupported false and leaves pan-tilt out of every speed
        /// sent.
        /// </summary>
        private Space2DDescription m_continuousPanTiltVelocitySpace;
        private Space1DDescription m_continuousZoomVelocitySpace;
        /// <summary>
        /// Last requested speeds on the driver's -100..100 scale, with ±101 meaning the space's
        /// exact ends. Each ContinuousMove sends all three, so a StartZoom keeps a running pan-tilt
        /// going; stop commands zero only their own axes.
        /// </summary>
        private int m_nCurrentPanSpeed;
        private int m_nCurrentTiltSpeed;
        private int m_nCurrentZoomSpeed;
        /// <summary>
        /// Guards ExecutePtzCommand and InitializePresets; set only after configuration and node
        /// requests finish without a fault.
        /// </summary>
        private bool m_ptzInitialized;
        /// <summary>
        /// SetPreset, GotoPreset and ClearPreset do nothing until this is true; ReinitializePresets
        /// clears it while it rebuilds the maps.
        /// </summary>
        private bool m_ptzPresetsInitialized;
        /// <summary>
        /// Counts SetPreset commands within one ExecutePtzCommand chain so the TooManyPresets
        /// recovery retries at most once.
        /// </summary>
        private int m_setPresetAttemptCount;
        protected bool m_isDisposed;
        /// <summary>
        /// Maps the caller's preset number to the device's preset token.
        /// </summary>
        private readonly ThreadSafeDictionary<int, string> m_omnicastPresets = new ThreadSafeDictionary<int, string>();
        /// <summary>
        /// Tokens of device presets not named "Omni&lt;n&gt;"; the TooManyPresets recovery deletes
        /// the first of these to free a slot.
        /// </summary>
        private readonly List<string> m_nonOmnicastPresets = new List<string>();

        /// <summary>
        /// Only stores the tokens; no device request is made until Initialize runs.
        /// </summary>
        public OnvifPtzVer11(PTZClientCcr ptzClientCcr, string profileToken, string ptzConfigurationToken)
        {
            this.m_ptzClientCcr = ptzClientCcr;
            this.m_profileToken = profileToken;
            this.m_ptzConfigurationToken = ptzConfigurationToken;
        }

        /// <summary>
        /// Passes false so the client, a managed object, is not touched from the finalizer thread.
        /// </summary>
        ~OnvifPtzVer11()
        {
            this.Dispose(false);
        }

        public int MaximumNumberOfPresets
        {
            get { return this.m_ptzNode == null ? 0 : this.m_ptzNode.MaximumNumberOfPresets; }
        }

        public int NumberOfAuxiliaryCommands
        {
            get
            {
                if (this.m_ptzNode == null || this.m_ptzNode.AuxiliaryCommands == null)
                {
                    return 0;
                }

                return this.m_ptzNode.AuxiliaryCommands.Length;
            }
        }

        /// <summary>
        /// Preset tours are not handled, matching IsPresetTourSupported.
        /// </summary>
        public int NumberOfPresetTours
        {
            get { return 0; }
        }

        public bool IsHomeSupported
        {
            get { return this.m_ptzNode != null && this.m_ptzNode.HomeSupported; }
        }

        public string ProfileToken
        {
            get { return this.m_profileToken; }
        }

        public bool IsContinuousPanTiltSupported
        {
            get { return this.m_continuousPanTiltVelocitySpace != null; }
        }

        public bool IsContinuousZoomSupported
        {
            get { return this.m_continuousZoomVelocitySpace != null; }
        }

        /// <summary>
        /// No absolute, relative or position-query support, so the range properties below all
        /// return 0 whatever the node reports.
        /// </summary>
        public bool IsAbsolutePositionSupported
        {
            get { return false; }
        }

        public bool IsRelativePositionSupported
        {
            get { return false; }
        }

        public bool IsGetPositionSupported
        {
            get { return false; }
        }

        public bool IsSphericalSpaceSupported
        {
            get { return false; }
        }

        public bool IsUnknownSpacePanTiltSupported
        {
            get { return false; }
        }

        public bool IsUnknownSpaceZoomSupported
        {
            get { return false; }
        }

        public bool IsZoomFactorSpaceSupported
        {
            get { return false; }
        }

        public bool IsPresetTourSupported
        {
            get { return false; }
        }

        public float MaxPan
        {
            get { return 0f; }
        }

        public float MinPan
        {
            get { return 0f; }
        }

        public float MaxTilt
        {
            get { return 0f; }
        }

        public float MinTilt
        {
            get { return 0f; }
        }

        public float MaxZoomFactor
        {
            get { return 0f; }
        }

        public float SphericalSpacePanMax
        {
            get { return 0f; }
        }

        public float SphericalSpacePanMin
        {
            get { return 0f; }
        }

        public float SphericalSpaceTiltMax
        {
            get { return 0f; }
        }

        public float SphericalSpaceTiltMin
        {
            get { return 0f; }
        }

        public float ZoomFactorSpaceMax
        {
            get { return 0f; }
        }

        public float ZoomFactorSpaceMin
        {
            get { return 0f; }
        }

        public float UnknownSpacePanMax
        {
            get { return 0f; }
        }

        public float UnknownSpacePanMin
        {
            get { return 0f; }
        }

        public float UnknownSpaceTiltMax
        {
            get { return 0f; }
        }

        public float UnknownSpaceTiltMin
        {
            get { return 0f; }
        }

        public float UnknownSpaceZoomMax
        {
            get { return 0f; }
        }

        public float UnknownSpaceZoomMin
        {
            get { return 0f; }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Repeat calls return at once because of m_isDisposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.m_isDisposed)
            {
                return;
            }

            if (disposing && this.m_ptzClientCcr != null)
            {
                this.m_ptzClientCcr.Dispose();
            }

            this.m_isDisposed = true;
        }

        /// <summary>
        /// Two device round trips in order, since the node request needs the configuration's
        /// NodeToken; any failure sets a UnitError and leaves m_ptzInitialized false.
        /// </summary>
        public IEnumerator<ITask> Initialize(ResponseMsg responseMsg)
        {
            yield return this.m_ptzClientCcr.GetConfigurationCcr(new GetConfigurationRequest(this.m_ptzConfigurationToken, null)).Choice(
                result => this.m_ptzConfiguration = result != null ? result.PTZConfiguration : null,
                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // A missing configuration counts as failure even when no fault occurred, because the
            // next step dereferences it.
            if (!responseMsg.IsOk() || this.m_ptzConfiguration == null)
            {
                responseMsg.SetErrorInfo(StatusCode.UnitError, "Unable to get ptz Configuration.");
                yield break;
            }

            yield return this.m_ptzClientCcr.GetNodeCcr(new GetNodeRequest(this.m_ptzConfiguration.NodeToken, null)).Choice(
                result => this.m_ptzNode = result != null ? result.PTZNode : null,
                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // Only faults are checked here, so an empty node response still completes
            // initialization with the node-based properties at 0 or false.
            if (!responseMsg.IsOk())
            {
                responseMsg.SetErrorInfo(StatusCode.UnitError, "Unable to get ptz Configuration.");
                yield break;
            }

            // Speeds and spaces are set before the flag so no command can run with stale spaces.
            this.InitializeSpeeds();
            this.m_ptzInitialized = true;
        }

        /// <summary>
        /// Clears both maps and the flag first, so preset commands issued during the reload see no
        /// presets instead of a half-built map.
        /// </summary>
        public IEnumerator<ITask> ReinitializePresets(ResponseMsg responseMsg)
        {
            this.m_ptzPresetsInitialized = false;
            this.m_omnicastPresets.Clear();
            this.m_nonOmnicastPresets.Clear();

            yield return new SafeIterativeTask(() => this.InitializePresets(responseMsg));
        }

        public IEnumerator<ITask> InitializePresets(ResponseMsg responseMsg)
        {
            // With no initialization or a node allowing zero presets, no request is made, yet the
            // flag is still set and the maps stay empty.
            if (this.m_ptzInitialized && this.m_ptzNode != null && this.m_ptzNode.MaximumNumberOfPresets > 0)
            {
                PTZPreset[] presets = null;

                // A fault is stored in responseMsg and leaves presets null, so both maps stay
                // empty.
                yield return this.m_ptzClientCcr.GetPresetsCcr(new GetPresetsRequest(this.m_profileToken)).Choice(
                    result => presets = result != null ? result.PTZPreset : null,
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                if (presets != null)
                {
                    foreach (PTZPreset preset in presets)
                    {
                        int presetNumber;

                        // The rest of the name must parse as an int: "Omni12" gives 12, "Omni-3"
                        // gives -3, while "Omni" or "OmniA" fail and land in the non-Omnicast
                        // list.
                        if (preset.Name != null
                            && preset.Name.StartsWith(OmnicastPresetPrefix, true, CultureInfo.InvariantCulture)
                            && int.TryParse(preset.Name.Substring(OmnicastPresetPrefix.Length), out presetNumber))
                        {
                            // For duplicate numbers the first token wins; later duplicates go into
                            // neither collection, so they are never chosen for deletion.
                            if (!this.m_omnicastPresets.ContainsKey(presetNumber))
                            {
                                this.m_omnicastPresets.Add(presetNumber, preset.token);
                            }
                        }
                        else
                        {
                            this.m_nonOmnicastPresets.Add(preset.token);
                        }
                    }
                }
            }

            this.m_ptzPresetsInitialized = true;
        }

        /// <summary>
        /// Nothing is queried and responseMsg is left as is, matching IsGetPositionSupported
        /// returning false.
        /// </summary>
        public IEnumerator<ITask> ExecuteGetPosition(ResponseMsg responseMsg, Command sendCommandParams, PtzNormalizedCoordinates coordinatesXml)
        {
            yield break;
        }

        public IEnumerator<ITask> ExecutePtzCommand(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Also resets the attempt counter, since the normal reset at the end is skipped.
            if (!this.m_ptzInitialized)
            {
                responseMsg.ResponseParams.StatusCode = StatusCode.UnknownError;
                this.m_setPresetAttemptCount = 0;
                yield break;
            }

            // Every device call shares this handler, which stores the fault in responseMsg so the
            // translation after the switch can inspect it.
            Handler<Exception> exceptionHandler = exception => SoapFaultHelper.HandleServiceException(responseMsg, exception);

            switch (sendCommandParams.CommandType)
            {
                case CommandType.StartPanTilt:
                {
                    ParamValuePair panSpeed;
                    ParamValuePair tiltSpeed;

                    // The parsed values go straight into the speed fields by reference and stay
                    // there for later commands.
                    if (!sendCommandParams.Params.TryGetValue(ParameterType.PAN_SPEED, out panSpeed)
                        || !sendCommandParams.Params.TryGetValue(ParameterType.TILT_SPEED, out tiltSpeed)
                        || !panSpeed.TryGetIntValue(ref this.m_nCurrentPanSpeed)
                        || !tiltSpeed.TryGetIntValue(ref this.m_nCurrentTiltSpeed))
                    {
                        responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
                        yield break;
                    }

                    PTZSpeed speed;
                    // The current zoom speed is passed too; e.g. zooming at 50 then StartPanTilt
                    // 30/0 sends pan 30, tilt 0 and zoom 50, each converted to its space.
                    this.SetContinuousPtzSpeed(this.m_nCurrentPanSpeed, this.m_nCurrentTiltSpeed, this.m_nCurrentZoomSpeed, out speed);

                    // Null only when the node has neither velocity space, so nothing can move
                    // continuously.
                    if (speed == null)
                    {
                        responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
                        yield break;
                    }

                    yield return this.m_ptzClientCcr.ContinuousMoveCcr(new ContinuousMoveRequest(this.m_profileToken, speed, null)).Choice(
                        CcrServiceBase.EmptyHandler<ContinuousMoveResponse>,
                        exceptionHandler);
                    break;
                }

                case CommandType.StartZoom:
                {
                    ParamValuePair zoomDirection;
                    ParamValuePair zoomSpeed;

                    if (!sendCommandParams.Params.TryGetValue(ParameterType.ZOOM_DIRECTION, out zoomDirection)
                        || !sendCommandParams.Params.TryGetValue(ParameterType.ZOOM_SPEED, out zoomSpeed)
                        || !zoomSpeed.TryGetIntValue(ref this.m_nCurrentZoomSpeed))
                    {
                        responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
                        yield break;
                    }

                    // Only "wide" reverses the direction; any other value zooms in. E.g. wide at
                    // speed 40 stores and sends -40.
                    if (zoomDirection.Value == "wide")
                    {
                        this.m_nCurrentZoomSpeed = -this.m_nCurrentZoomSpeed;
                    }

                    PTZSpeed speed;
                    this.SetContinuousPtzSpeed(this.m_nCurrentPanSpeed, this.m_nCurrentTiltSpeed, this.m_nCurrentZoomSpeed, out speed);

                    if (speed == null)
                    {
                        responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
                        yield break;
                    }

                    yield return this.m_ptzClientCcr.ContinuousMoveCcr(new ContinuousMoveRequest(this.m_profileToken, speed, null)).Choice(
                        CcrServiceBase.EmptyHandler<ContinuousMoveResponse>,
                        exceptionHandler);
                    break;
                }

                case CommandType.StopPanTilt:
                    // Clearing pan and tilt keeps a later StartZoom from restarting the stopped
                    // pan-tilt motion.
                    this.m_nCurrentPanSpeed = 0;
                    this.m_nCurrentTiltSpeed = 0;

                    // Stops pan-tilt only, leaving a running zoom untouched.
                    yield return this.m_ptzClientCcr.StopCcr(new StopRequest(this.m_profileToken, true, false)).Choice(
                        CcrServiceBase.EmptyHandler<StopResponse>,
                        exceptionHandler);
                    break;

                case CommandType.StopZoom:
                    // Clearing the zoom speed keeps a later StartPanTilt from restarting the zoom.
                    this.m_nCurrentZoomSpeed = 0;

                    // Stops zoom only, leaving pan-tilt moving.
                    yield return this.m_ptzClientCcr.StopCcr(new StopRequest(this.m_profileToken, false, true)).Choice(
                        CcrServiceBase.EmptyHandler<StopResponse>,
                        exceptionHandler);
                    break;

                case CommandType.OnUnitSetPresetPosition:
                {
                    // Counted before parsing; the TooManyPresets retry re-enters this case and
                    // raises it to 2, which blocks a further retry.
                    this.m_setPresetAttemptCount++;

                    int presetNumber = 0;
                    ParamValuePair presetId;

                    if (!sendCommandParams.Params.TryGetValue(ParameterType.PRESET_ID, out presetId) || !presetId.TryGetIntValue(ref presetNumber))
                    {
                        responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
                        yield break;
                    }

                    // Runs as a child iterator so its device calls finish before the fault
                    // translation below reads responseMsg.
                    yield return new SafeIterativeTask(() => this.SetPreset(responseMsg, presetNumber));
                    break;
                }

                case CommandType.OnUnitGotoPresetPosition:
                {
                    int presetNumber = 0;
                    ParamValuePair presetId;

                    if (!sendCommandParams.Params.TryGetValue(ParameterType.PRESET_ID, out presetId) || !presetId.TryGetIntValue(ref presetNumber))
                    {
                        responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
                        yield break;
                    }

                    yield return new SafeIterativeTask(() => this.GotoPreset(responseMsg, presetNumber));
                    break;
                }

                case CommandType.OnUnitDeletePresetPosition:
                {
                    int presetNumber = 0;
                    ParamValuePair presetId;

                    if (!sendCommandParams.Params.TryGetValue(ParameterType.PRESET_ID, out presetId) || !presetId.TryGetIntValue(ref presetNumber))
                    {
                        responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
                        yield break;
                    }

                    yield return new SafeIterativeTask(() => this.ClearPreset(responseMsg, presetNumber));
                    break;
                }

                case CommandType.GoToHomePosition:
                    yield return this.m_ptzClientCcr.GotoHomePositionCcr(new GotoHomePositionRequest(this.m_profileToken, null)).Choice(
                        CcrServiceBase.EmptyHandler<GotoHomePositionResponse>,
                        exceptionHandler);
                    break;

                default:
                    responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
                    break;
            }

            // Turns known SOAP fault codes into UnitError messages; other faults keep what
            // HandleServiceException recorded.
            if (!responseMsg.IsOk() && responseMsg.Exception != null)
            {
                StringBuilder errorMessage = new StringBuilder();

                if (SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, new[] { "NoToken" }))
                {
                    errorMessage.Append("No token found for the requested preset.\r\n");
                    responseMsg.SetErrorInfo(StatusCode.UnitError, errorMessage.ToString());
                }
                else if (SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, new[] { "MovingPTZ" }))
                {
                    errorMessage.Append("Cannot execute command while PTZ unit is moving.\r\n");
                    responseMsg.SetErrorInfo(StatusCode.UnitError, errorMessage.ToString());
                }
                else if (SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, new[] { "NoHomePosition" }))
                {
                    errorMessage.Append("No Home Position set.\r\n");
                    responseMsg.SetErrorInfo(StatusCode.UnitError, errorMessage.ToString());
                }
                else if (SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, new[] { "TooManyPresets" }))
                {
                    // Recovery applies only on the first attempt and only when a preset this
                    // driver does not own exists, since owned presets are never sacrificed.
                    if (this.m_setPresetAttemptCount < 2 && this.m_nonOmnicastPresets != null && this.m_nonOmnicastPresets.Count > 0)
                    {
                        // Cleared so the removal's own outcome decides the next step.
                        responseMsg.ResetToOkStatus();

                        // Frees a device slot by deleting the oldest-listed non-Omnicast preset.
                        yield return this.m_ptzClientCcr.RemovePresetCcr(new RemovePresetRequest(this.m_profileToken, null, this.m_nonOmnicastPresets[0])).Choice(
                            CcrServiceBase.EmptyHandler<RemovePresetResponse>,
                            exceptionHandler);

                        if (responseMsg.IsOk())
                        {
                            // The local list shrinks only after the device confirms; the whole
                            // command then re-runs, and a second TooManyPresets ends in "Unable to
                            // set preset".
                            this.m_nonOmnicastPresets.RemoveAt(0);
                            yield return new SafeIterativeTask(() => this.ExecutePtzCommand(responseMsg, sendCommandParams));
                        }
                        else
                        {
                            responseMsg.SetErrorInfo(StatusCode.UnitError, "Unable to set preset.");
                        }
                    }
                    else
                    {
                        responseMsg.SetErrorInfo(StatusCode.UnitError, "Unable to set preset.");
                    }
                }
            }

            // Reached on every path past the guard, including inside the nested retry, so the next
            // command starts from zero.
            this.m_setPresetAttemptCount = 0;
        }

        /// <summary>
        /// An unknown number triggers a reload first, in case the device already holds
        /// "Omni&lt;n&gt;". A known token is overwritten with the current position; otherwise the
        /// preset is created without a token, letting the device assign one, and the maps are
        /// reloaded to learn it. Before presets are loaded it returns without touching responseMsg.
        /// </summary>
        private IEnumerator<ITask> SetPreset(ResponseMsg responseMsg, int presetNumber)
        {
            if (!this.m_ptzPresetsInitialized)
            {
                yield break;
            }

            if (!this.m_omnicastPresets.ContainsKey(presetNumber))
            {
                yield return new SafeIterativeTask(() => this.ReinitializePresets(responseMsg));
            }

            bool isNewPreset = false;
            string presetName = OmnicastPresetPrefix + presetNumber;

            // Checked again because the reload above may have found the preset.
            if (this.m_omnicastPresets.ContainsKey(presetNumber))
            {
                yield return this.m_ptzClientCcr.SetPresetCcr(new SetPresetRequest(this.m_profileToken, presetName, this.m_omnicastPresets[presetNumber])).Choice(
                    CcrServiceBase.EmptyHandler<SetPresetResponse>,
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
            }
            else
            {
                isNewPreset = true;

                yield return this.m_ptzClientCcr.SetPresetCcr(new SetPresetRequest(this.m_profileToken, presetName, null)).Choice(
                    CcrServiceBase.EmptyHandler<SetPresetResponse>,
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
            }

            // A new preset's token is only known after reading the device's list back.
            if (isNewPreset)
            {
                yield return new SafeIterativeTask(() => this.ReinitializePresets(responseMsg));
            }
        }

        /// <summary>
        /// An unknown number or unloaded presets end silently with responseMsg untouched.
        /// </summary>
        private IEnumerator<ITask> GotoPreset(ResponseMsg responseMsg, int presetNumber)
        {
            if (!this.m_ptzPresetsInitialized || !this.m_omnicastPresets.ContainsKey(presetNumber))
            {
                yield break;
            }

            yield return this.m_ptzClientCcr.GotoPresetCcr(new GotoPresetRequest(this.m_profileToken, null, this.m_omnicastPresets[presetNumber], null)).Choice(
                CcrServiceBase.EmptyHandler<GotoPresetResponse>,
                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // NoToken means the device no longer holds this preset; the stale mapping is dropped
            // and the response reset to OK.
            if (!responseMsg.IsOk() && responseMsg.Exception != null && SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, new[] { "NoToken" }))
            {
                responseMsg.ResetToOkStatus();
                this.m_omnicastPresets.RemoveSafe(presetNumber);
            }
        }

        /// <summary>
        /// Unknown numbers are ignored; the mapping is dropped only when the device removed the
        /// preset or reports NoToken, since either way it is gone.
        /// </summary>
        private IEnumerator<ITask> ClearPreset(ResponseMsg responseMsg, int presetNumber)
        {
            if (!this.m_ptzPresetsInitialized || !this.m_omnicastPresets.ContainsKey(presetNumber))
            {
                yield break;
            }

            yield return this.m_ptzClientCcr.RemovePresetCcr(new RemovePresetRequest(this.m_profileToken, null, this.m_omnicastPresets[presetNumber])).Choice(
                CcrServiceBase.EmptyHandler<RemovePresetResponse>,
                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // Deleting a preset already missing on the device therefore counts as success.
            if (responseMsg.IsOk() || (responseMsg.Exception != null && SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, new[] { "NoToken" })))
            {
                responseMsg.ResetToOkStatus();
                this.m_omnicastPresets.RemoveSafe(presetNumber);
            }
        }

        /// <summary>
        /// Resets all speeds, then for each axis takes the first node space whose URI equals the
        /// configuration's default; when none matches, that axis stays unsupported.
        /// </summary>
        private void InitializeSpeeds()
        {
            this.m_nCurrentPanSpeed = 0;
            this.m_nCurrentTiltSpeed = 0;
            this.m_nCurrentZoomSpeed = 0;

            if (this.m_ptzNode == null || this.m_ptzNode.SupportedPTZSpaces == null)
            {
                return;
            }

            if (this.m_ptzNode.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace != null)
            {
                // m_ptzConfiguration is non-null here because Initialize stops earlier when it is
                // missing.
                foreach (Space2DDescription space in this.m_ptzNode.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace.Where(d => d.URI == this.m_ptzConfiguration.DefaultContinuousPanTiltVelocitySpace))
                {
                    this.m_continuousPanTiltVelocitySpace = space;
                    break;
                }
            }

            if (this.m_ptzNode.SupportedPTZSpaces.ContinuousZoomVelocitySpace != null)
            {
                foreach (Space1DDescription space in this.m_ptzNode.SupportedPTZSpaces.ContinuousZoomVelocitySpace.Where(d => d.URI == this.m_ptzConfiguration.DefaultContinuousZoomVelocitySpace))
                {
                    this.m_continuousZoomVelocitySpace = space;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns null when neither space exists; otherwise only axes with a space get a vector,
        /// so an unsupported axis is left out of the request.
        /// </summary>
        private void SetContinuousPtzSpeed(float x, float y, float z, out PTZSpeed ptzSpeed)
        {
            if (this.m_continuousPanTiltVelocitySpace == null && this.m_continuousZoomVelocitySpace == null)
            {
                ptzSpeed = null;
                return;
            }

            ptzSpeed = new PTZSpeed();

            if (this.m_continuousPanTiltVelocitySpace != null)
            {
                ptzSpeed.PanTilt = new Vector2D();
                ptzSpeed.PanTilt.x = ConvertSpeed(x, this.m_continuousPanTiltVelocitySpace.XRange);
                ptzSpeed.PanTilt.y = ConvertSpeed(y, this.m_continuousPanTiltVelocitySpace.YRange);
            }

            if (this.m_continuousZoomVelocitySpace != null)
            {
                ptzSpeed.Zoom = new Vector1D();
                ptzSpeed.Zoom.x = ConvertSpeed(z, this.m_continuousZoomVelocitySpace.XRange);
            }
        }

        /// <summary>
        /// ±101 map exactly to the space's Max or Min, e.g. 101 with range -1..1 gives 1. Other
        /// values go to MsgHelpers.ConvertExtensionRangeToDriverRangeValue with -100..100 as source
        /// range and the space's Min and Max as target.
        /// </summary>
        private static float ConvertSpeed(float value, FloatRange range)
        {
            if (value == 101f)
            {
                return range.Max;
            }

            if (value == -101f)
            {
                return range.Min;
            }

            return Convert.ToSingle(MsgHelpers.ConvertExtensionRangeToDriverRangeValue(-100d, 100d, Convert.ToDouble(range.Min), Convert.ToDouble(range.Max), Convert.ToDouble(value)));
        }
    }
}
