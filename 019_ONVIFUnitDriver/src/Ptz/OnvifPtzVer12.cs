/*
 * Drives a camera's ONVIF PTZ service for one media profile by sending asynchronous requests
 * through a CCR-style PTZ client and keeping a local model of the device. Initialize has to run
 * first. It reads the PTZ configuration and node, chooses default absolute position spaces and
 * writes them back, checks whether position readback works, prepares velocity spaces and the
 * positioning helper, and loads preset tours. Only after that do the other entry points act.
 * InitializePresets then builds a map from numbered presets to device tokens. ExecutePtzCommand
 * dispatches each command, stops a running tour first, and turns known SOAP faults into readable
 * errors. When the device has no room for a new preset, it evicts one preset that the map does not
 * track and retries once. Every call reports its outcome through the shared ResponseMsg, and
 * several steps reset it to OK so that optional features never fail the call.
 */
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer.PTZ;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesLatest;
using OnvifServicesLatest.PTZ;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFUnitDriver.Ptz
{
    /// <summary>Contains wrappers for the operations supported by the ONVIF PTZ server
    /// and client implementation</summary>
    public class OnvifPtzVer12 : IOnvifPtz, IDisposable
    {
        /// <summary>
        /// Client that carries every PTZ request; this object owns it and disposes it on explicit
        /// disposal.
        /// </summary>
        private readonly PTZClientCcr m_ptzClientCcr;
        /// <summary>
        /// Configuration read in Initialize; its default position and velocity space URIs are set
        /// or read here and drive space selection.
        /// </summary>
        private PTZConfiguration m_ptzConfiguration;
        /// <summary>
        /// Node description from the device; null until Initialize succeeds, and the capability
        /// properties below then report zero or false.
        /// </summary>
        private PTZNode m_ptzNode;
        private readonly string m_profileToken;
        private readonly string m_ptzConfigurationToken;

        /// <summary>
        /// Continuous velocity spaces chosen by InitializeSpeeds; a null value means that axis
        /// group cannot move continuously.
        /// </summary>
        private Space2DDescription m_continuousPanTiltVelocitySpace;
        private Space1DDescription m_continuousZoomVelocitySpace;
        /// <summary>
        /// Last requested speeds, kept so that a pan-tilt command and a zoom command can each be
        /// sent as one combined velocity that does not cancel the other axis.
        /// </summary>
        private int m_nCurrentPanSpeed;
        private int m_nCurrentTiltSpeed;
        private int m_nCurrentZoomSpeed;

        /// <summary>
        /// Set at the end of Initialize; ExecutePtzCommand and ExecuteGetPosition refuse to act
        /// until it is true.
        /// </summary>
        private bool m_ptzInitialized;
        /// <summary>
        /// Gates SetPreset, GotoPreset and ClearPreset; while false they return without touching
        /// the device.
        /// </summary>
        private bool m_ptzPresetsInitialized;
        /// <summary>
        /// Counts set-preset attempts within one command so that the fallback for a full preset
        /// store retries only once; reset to zero after every command.
        /// </summary>
        private int m_setPresetAttemptCount;

        /// <summary>
        /// Maps the number in a preset name such as "Omni7" to the device's preset token; shared by
        /// the set, goto and clear paths.
        /// </summary>
        private readonly ThreadSafeDictionary<int, string> m_omnicastPresets = new ThreadSafeDictionary<int,string>();
        /// <summary>
        /// Tokens of device presets whose names do not follow the numbered pattern; the first one
        /// is evicted when the device reports too many presets.
        /// </summary>
        private readonly List<string> m_nonOmnicastPresets = new List<string>();

        /// <summary>
        /// Tour list from the device; index positions here are the tour numbers that commands use.
        /// </summary>
        private PresetTour[] m_presetTours;
        /// <summary>
        /// Index of the tour believed to be running, or -1 when none is known.
        /// </summary>
        private int m_runningPresetTour = -1;

        private OnvifPtzPositioning m_ptzPositioning;

        private EntityCapsConfiguration m_ptzCapsConfiguration;

        protected bool m_isDisposed;

        /// <summary>Initializes a new instance of the <see cref="OnvifPtzVer12"/> class.</summary>
        /// <param name="ptzClientCcr">PTZ client.</param>
        /// <param name="ptzCapsConfiguration">Capabilities configuration.</param>
        /// <param name="profileToken">ONVIF profile token.</param>
        /// <param name="ptzConfigurationToken">ONVIF PTZ configuration token.</param>
        public OnvifPtzVer12(PTZClientCcr ptzClientCcr,
                             EntityCapsConfiguration ptzCapsConfiguration,
                             string profileToken,
                             string ptzConfigurationToken)
        {
            // Only stores dependencies and creates the positioning helper; no device traffic
            // happens until Initialize runs.
            m_ptzClientCcr = ptzClientCcr;
            m_profileToken = profileToken;
            m_ptzConfigurationToken = ptzConfigurationToken;
            m_ptzPositioning = new OnvifPtzPositioning();
            m_ptzCapsConfiguration = ptzCapsConfiguration;
        }

        /// <summary>Executes the cleanup procedures on the client implementation class.</summary>
        public void Dispose()
        {
            // Suppressing finalization after explicit cleanup keeps the finalizer from running
            // Dispose a second time.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Executes the cleanup procedures on the client implementation class.</summary>
        /// <param name="disposing">True to cleanup all the resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless: only the first one does any work.
            if (m_isDisposed == false)
            {
                if (disposing)
                {
                    // The client is released only on the explicit path, because during
                    // finalization other managed objects may already be finalized.
                    if (m_ptzClientCcr != null) m_ptzClientCcr.Dispose();
                }

                m_isDisposed = true;
            }
        }
        
        /// <summary>Ensures any allocated resources get properly cleaned up.</summary>
        ~OnvifPtzVer12()
        {
            // Finalizer path: passes false so that only the disposed flag is set and the client is
            // left alone.
            Dispose(false);
        }

        /// <summary>
        /// An IEnumerator&lt;ITask&gt; implementation that initializes the Ptz.
        /// </summary>
        /// <param name="responseMsg">The responseMsg variable.</param>
        /// <returns>The amount of items that the method has enumerated.</returns>
        public IEnumerator<ITask> Initialize(ResponseMsg responseMsg)
        {
            // Each yield suspends until the device answers; Choice routes a reply to the result
            // lambda and a failure into responseMsg. A null reply leaves the configuration null,
            // and the check below treats that as an error.
            yield return m_ptzClientCcr.GetConfigurationCcr(new GetConfiguration { PTZConfigurationToken = m_ptzConfigurationToken }).Choice(
                            result => m_ptzConfiguration = result != null ? result.PTZConfiguration : null,
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // Every later step dereferences the configuration, so a failed call or a missing
            // configuration ends initialization with m_ptzInitialized still false.
            if ((responseMsg.IsOk() == false) || (m_ptzConfiguration == null))
            {
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Unable to get ptz Configuration.");
                yield break;
            }

            // The node is found through the configuration's node token. A null node is tolerated
            // here; the capability properties then report nothing supported.
            yield return m_ptzClientCcr.GetNodeCcr(new GetNode { NodeToken = m_ptzConfiguration.NodeToken }).Choice(
                            result => m_ptzNode = result != null ? result.PTZNode : null,
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (responseMsg.IsOk() == false)
            {
                // Stops here on a transport or SOAP failure of the node request, so the
                // positioning helper and speeds are never set up without a node response.
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Unable to get ptz Configuration.");
                yield break;
            }

            // The generic absolute space is the default. It is replaced only when the node lists
            // the spherical degrees space among its absolute pan-tilt spaces, and the first match
            // ends the search.
            m_ptzConfiguration.DefaultAbsolutePantTiltPositionSpace = "http://www.onvif.org/ver10/tptz/PanTiltSpaces/PositionGenericSpace";
            if (m_ptzNode != null && m_ptzNode.SupportedPTZSpaces != null && m_ptzNode.SupportedPTZSpaces.AbsolutePanTiltPositionSpace != null)
            {
                foreach (var panTiltPositionSpace in m_ptzNode.SupportedPTZSpaces.AbsolutePanTiltPositionSpace)
                {
                    if (panTiltPositionSpace.URI.Equals("http://www.onvif.org/ver10/tptz/PanTiltSpaces/SphericalPositionSpaceDegrees"))
                    {
                        m_ptzConfiguration.DefaultAbsolutePantTiltPositionSpace = "http://www.onvif.org/ver10/tptz/PanTiltSpaces/SphericalPositionSpaceDegrees";
                        break;
                    }
                }          
            }

            // Zoom always uses the generic absolute position space; only pan-tilt can switch to
            // degrees.
            m_ptzConfiguration.DefaultAbsoluteZoomPositionSpace = "http://www.onvif.org/ver10/tptz/ZoomSpaces/PositionGenericSpace";

            // Writes the chosen defaults back to the device so that positions it reports later use
            // the same spaces that this driver computes with.
            yield return m_ptzClientCcr.SetConfigurationCcr(new SetConfiguration { PTZConfiguration = m_ptzConfiguration }).Choice(
                            CcrServiceBase.EmptyHandler<SetConfigurationResponse>,
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // Position readback is probed only when the configuration write succeeded and the
            // capabilities allow it; otherwise IsGetPositionSupported keeps its previous value,
            // false on a fresh object.
            if (responseMsg.IsOk())
            {
                if (m_ptzCapsConfiguration.Capabilities.CheckParameter(ParameterType.SUPPORTS_GET_POSITION,
                                                                   value => value == true))
                {
                    PTZVector ptzPosition = null;
                    yield return m_ptzClientCcr.GetStatusCcr(new GetStatus { ProfileToken = m_profileToken }).Choice(
                                    result => ptzPosition = (result != null && result.PTZStatus != null) ? result.PTZStatus.Position : null,
                                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                    // Readback counts as supported only if the status position has both parts and
                    // each part is in the space chosen above; for example, a pan-tilt reported in
                    // the generic space while degrees were configured gives false.
                    IsGetPositionSupported = ptzPosition != null && ptzPosition.PanTilt != null && ptzPosition.PanTilt.space == m_ptzConfiguration.DefaultAbsolutePantTiltPositionSpace &&
                                             ptzPosition.Zoom != null && ptzPosition.Zoom.space == "http://www.onvif.org/ver10/tptz/ZoomSpaces/PositionGenericSpace";

                }
            }

            // A failure in the configuration write or the status probe does not fail
            // initialization; the response is cleared before the remaining setup.
            responseMsg.ResetToOkStatus();

            // The helper needs the node before it can build its position ranges and translation
            // tables, so this assignment must come first.
            m_ptzPositioning.PtzNode = m_ptzNode;

            InitializeSpeeds();
            m_ptzPositioning.InitializePositions();
            m_ptzPositioning.InitializeTranslations();

            // Preset tours are optional. A failure here is only logged and never stops
            // initialization.
            yield return m_ptzClientCcr.GetPresetToursCcr(new GetPresetTours { ProfileToken = m_profileToken }).Choice(
                result => m_presetTours = result,
                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // Both tour flags are cleared before the result is examined, so a failed request
            // leaves tours reported as unsupported.
            IsPresetTourSupported = false;

            IsPresetTourRunning = false;

            // Only a failure that carries an exception is treated as failure; any other outcome
            // takes the success branch.
            if (responseMsg.IsOk() == false && responseMsg.Exception != null)
            {
                DebugTrace.Info("ONVIF", responseMsg.UnitGuid, "GetPresetTours : " + responseMsg.Exception.Message);
            }
            else
            {
                DebugTrace.Info("ONVIF", responseMsg.UnitGuid, "GetPresetTours succeeded");
                // A null reply is replaced by an empty array so that the loops and Length checks
                // elsewhere can index without null checks.
                if (m_presetTours == null) m_presetTours = new PresetTour[0];
                IsPresetTourSupported = m_presetTours.Length != 0;

                // Picks up a tour that is already running on the device, so a later command can
                // stop it.
                UpdatePresetTourState();
            }

            // Clears any error from the tour request so that the caller sees a successful
            // initialization.
            responseMsg.ResetToOkStatus();

            // Set last, so that a failed early step leaves every command path disabled.
            m_ptzInitialized = true;
        }

        /// <summary>Gets the maximum number of ptz presets.</summary>
        public int MaximumNumberOfPresets
        {
            // Zero before initialization or without a node; InitializePresets also skips preset
            // loading when this is zero.
            get { return (m_ptzNode != null) ? m_ptzNode.MaximumNumberOfPresets : 0; }
        }

        /// <summary>Gets the number of ptz auxiliary commands.</summary>
        public int NumberOfAuxiliaryCommands
        {
            get { return (m_ptzNode != null && m_ptzNode.AuxiliaryCommands != null) ? m_ptzNode.AuxiliaryCommands.Length : 0; }
        }

        /// <summary>Gets the number of ptz preset tours.</summary>
        public int NumberOfPresetTours
        {
            get { return (m_presetTours != null) ? m_presetTours.Length : 0; }
        }

        /// <summary>Gets a value indicating whether this ptz supports home position operation.</summary>
        public bool IsHomeSupported
        {
            get { return (m_ptzNode != null) ? m_ptzNode.HomeSupported : false; }
        }
        
        /// <summary>Gets the profile token.</summary>
        public string ProfileToken
        {
            get { return m_profileToken; }
        }

        /// <summary>Gets a value indicating whether this object supports continuous pan tilt movement.</summary>
        public bool IsContinuousPanTiltSupported
        {
            // Null unless InitializeSpeeds found a supported space that matches the
            // configuration's default continuous pan-tilt space.
            get { return m_continuousPanTiltVelocitySpace != null; }
        }

        /// <summary>Gets a value indicating whether this object supports continuous zoom movement.</summary>
        public bool IsContinuousZoomSupported
        {
            get { return m_continuousZoomVelocitySpace != null; }
        }

        /// <summary>Gets a value indicating whether this object supports absolute position movement.</summary>
        public bool IsAbsolutePositionSupported
        {
            // This and the range properties below simply pass through the positioning helper's
            // values, which depend on the node given to it during Initialize.
            get { return m_ptzPositioning.IsAbsolutePositionSupported; }
        }

        /// <summary>Gets a value indicating whether this object supports relative position movement.</summary>
        public bool IsRelativePositionSupported
        {
            get { return m_ptzPositioning.IsRelativePositionSupported; }
        }

        /// <summary>Gets a value indicating whether this object supports spherical positioning.</summary>
        public bool IsSphericalSpaceSupported
        {
            get { return m_ptzPositioning.IsSphericalSpaceSupported; }
        }

        /// <summary>Gets a value indicating whether this object supports unknown space pan tilt positioning.</summary>
        public bool IsUnknownSpacePanTiltSupported
        {
            get { return m_ptzPositioning.IsUnknownSpacePanTiltSupported; }
        }

        /// <summary>Gets a value indicating whether this object supports unknown space zoom positioning.</summary>
        public bool IsUnknownSpaceZoomSupported
        {
            get { return m_ptzPositioning.IsUnknownSpaceZoomSupported; }
        }

        /// <summary>Gets a value indicating whether this object supports zoom factor space.</summary>
        public bool IsZoomFactorSpaceSupported
        {
            get { return m_ptzPositioning.IsZoomFactorSpaceSupported; }
        }

        /// <summary>Gets the maximum pan range of the position space.</summary>
        public float MaxPan
        {
            get { return m_ptzPositioning.MaxPan; }
        }

        /// <summary>Gets the minimum pan range of the position space.</summary>
        public float MinPan
        {
            get { return m_ptzPositioning.MinPan; }
        }

        /// <summary>Gets the maximum tilt range of the position space.</summary>
        public float MaxTilt
        {
            get { return m_ptzPositioning.MaxTilt; }
        }

        /// <summary>Gets the minimum tilt range of the position space.</summary>
        public float MinTilt
        {
            get { return m_ptzPositioning.MinTilt; }
        }

        /// <summary>Gets the maximum zoom factor range of the position space.</summary>
        public float MaxZoomFactor
        {
            get { return m_ptzPositioning.MaxZoomFactor; }
        }

        /// <summary>Gets the maximum pan range of the spherical space.</summary>
        public float SphericalSpacePanMax
        {
            get { return m_ptzPositioning.SphericalSpacePanMax; }
        }

        /// <summary>Gets the minimum pan range of the spherical space.</summary>
        public float SphericalSpacePanMin
        {
            get { return m_ptzPositioning.SphericalSpacePanMin; }
        }

        /// <summary>Gets the maximum tilt range of the spherical space.</summary>
        public float SphericalSpaceTiltMax
        {
            get { return m_ptzPositioning.SphericalSpaceTiltMax; }
        }

        /// <summary>Gets the minimum tilt range of the spherical space.</summary>
        public float SphericalSpaceTiltMin
        {
            get { return m_ptzPositioning.SphericalSpaceTiltMin; }
        }

        /// <summary>Gets the maximum zoom factor range of the zoom factor space.</summary>
        public float ZoomFactorSpaceMax
        {
            get { return m_ptzPositioning.ZoomFactorSpaceMax; }
        }

        /// <summary>Gets the minimum zoom factor range of the zoom factor space.</summary>
        public float ZoomFactorSpaceMin
        {
            get { return m_ptzPositioning.ZoomFactorSpaceMin; }
        }

        /// <summary>Gets the maximum pan range of the unknown space.</summary>
        public float UnknownSpacePanMax
        {
            get { return m_ptzPositioning.UnknownSpacePanMax; }
        }

        /// <summary>Gets the minimum pan range of the unknown space.</summary>
        public float UnknownSpacePanMin
        {
            get { return m_ptzPositioning.UnknownSpacePanMin; }
        }

        /// <summary>Gets the maximum tilt range of the unknown space.</summary>
        public float UnknownSpaceTiltMax
        {
            get { return m_ptzPositioning.UnknownSpaceTiltMax; }
        }

        /// <summary>Gets the minimum tilt range of the unknown space.</summary>
        public float UnknownSpaceTiltMin
        {
            get { return m_ptzPositioning.UnknownSpaceTiltMin; }
        }

        /// <summary>Gets the maximum zoom factor range of the unknown space.</summary>
        public float UnknownSpaceZoomMax
        {
            get { return m_ptzPositioning.UnknownSpaceZoomMax; }
        }

        /// <summary>Gets the minimum zoom factor range of the unknown space.</summary>
        public float UnknownSpaceZoomMin
        {
            get { return m_ptzPositioning.UnknownSpaceZoomMin; }
        }

        /// <summary>Gets a value indicating whether the get position operation is supported.</summary>
        public bool IsGetPositionSupported { get; private set; }

        /// <summary>Gets a value indicating whether this object supports ptz preset tour.</summary>
        public bool IsPresetTourSupported { get; private set; }

        /// <summary>Gets a value indicating whether this ptz is currently performing a ptz preset tour.</summary>
        public bool IsPresetTourRunning { get; private set; }

        /// <summary>An IEnumerator&lt;ITask&gt; implementation that initializes the Ptz presets.</summary>
        /// <param name="responseMsg">The responseMsg variable.</param>
        /// <returns>The amount of items that the method has enumerated.</returns>
        public IEnumerator<ITask> ReinitializePresets(ResponseMsg responseMsg)
        {
            // Clears the flag and both preset collections before reloading, so that presets
            // deleted on the device do not linger in the map.
            m_ptzPresetsInitialized = false;
            m_omnicastPresets.Clear();
            m_nonOmnicastPresets.Clear();

            // Runs the loader as a nested iterative task and waits for it to finish.
            yield return new SafeIterativeTask(() => InitializePresets(responseMsg));
        }

        /// <summary>An IEnumerator&lt;ITask&gt; implementation that initializes the Ptz presets.</summary>
        /// <param name="responseMsg">The responseMsg variable.</param>
        /// <returns>The amount of items that the method has enumerated.</returns>
        public IEnumerator<ITask> InitializePresets(ResponseMsg responseMsg)
        {
            // Without initialization, or when the node allows no presets, nothing is fetched; the
            // flag below is still set, so the preset commands run against an empty map.
            if (m_ptzInitialized && m_ptzNode != null && m_ptzNode.MaximumNumberOfPresets > 0)
            {
                PTZPreset[] presets = null;
                // A failed request leaves presets null; the error stays in responseMsg and the
                // collections remain empty.
                yield return m_ptzClientCcr.GetPresetsCcr(new GetPresets { ProfileToken = m_profileToken }).Choice(
                    result => presets = result,
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                if (presets != null)
                {
                    foreach (var preset in presets)
                    {
                        // The prefix match ignores case, so "omni3" and "OMNI3" both count as
                        // numbered presets. A null or empty name falls to the untracked list.
                        if (!string.IsNullOrEmpty(preset.Name) && preset.Name.StartsWith("Omni", true, CultureInfo.InvariantCulture))
                        {
                            int presetNumber;
                            // The number is the text after the four-letter prefix; "Omni12" gives
                            // 12. A name such as "OmniX" fails to parse and goes into neither
                            // collection. When two presets share a number, the first one keeps the
                            // slot and the later one is dropped.
                            if (Int32.TryParse(preset.Name.Substring("Omni".Length), out presetNumber) && !m_omnicastPresets.ContainsKey(presetNumber))
                            {
                                m_omnicastPresets.Add(presetNumber, preset.token);
                            }
                        }
                        else
                        {
                            // Untracked presets are kept only as tokens; they are candidates for
                            // eviction when the device reports that its preset store is full.
                            m_nonOmnicastPresets.Add(preset.token);
                        }
                    }
                }
            }

            // Set even after a failed fetch, so the preset commands are enabled and rely on
            // reloading when a number is unknown.
            m_ptzPresetsInitialized = true;
        }

        /// <summary>An IEnumerator&lt;ITask&gt; implementation that gets the ptz position.</summary>
        /// <param name="responseMsg">The responseMsg variable.</param>
        /// <param name="sendCommandParams">The sendCommandParams variable.</param>
        /// <param name="coordinatesXml">The coordinatesXml variable.</param>
        /// <returns>The amount of items that the method has enumerated.</returns>
        public IEnumerator<ITask> ExecuteGetPosition(ResponseMsg responseMsg,
                                                     Command sendCommandParams,
                                                     PtzNormalizedCoordinates coordinatesXml)
        {
            // The position is read only after Initialize has completed and only when the
            // capabilities allow it; each other case puts an InvalidParameter error with its own
            // message into responseMsg.
            if (m_ptzInitialized)
            {
                if (m_ptzCapsConfiguration.Capabilities.CheckParameter(ParameterType.SUPPORTS_GET_POSITION,
                                                                   value => value == true))
                {
                    PTZVector ptzPosition = null;
                    yield return m_ptzClientCcr.GetStatusCcr(new GetStatus { ProfileToken = m_profileToken }).Choice(
                                    result => ptzPosition = (result != null && result.PTZStatus != null) ? result.PTZStatus.Position : null,
                                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                    int panTilt = 0;
                    int zoom = 0;
                    int fov = 0;
                    // With no position reported, the helper is not called and the caller's
                    // coordinates object is left as it was.
                    if (ptzPosition != null)
                    {
                        // Hands the device position and the caller's coordinates object to the
                        // positioning helper, which fills zoom, pan-tilt and field-of-view values.
                        m_ptzPositioning.CalculatePosition(ptzPosition, out zoom, out panTilt, out fov, coordinatesXml);
                    }
                }
                else
                {
                    responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "PTZ GetPosition not supported for this unit.\r\n");
                }
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "PTZ GetPosition was called before the ptz was initialized.\r\n");
            }
        }

        /// <summary>Executes the ptz command.</summary>
        /// <param name="responseMsg">Response message</param>
        /// <param name="sendCommandParams">Command parameters.</param>
        public IEnumerator<ITask> ExecutePtzCommand(ResponseMsg responseMsg,
                                                    Command sendCommandParams)
        {
            // Every command needs Initialize to have completed; otherwise the response gets
            // UnitError and nothing is sent to the device.
            if (m_ptzInitialized)
            {
                // Any command other than stopping the patrol first stops a running tour, since
                // manual control and a tour would fight. Stopping resets responseMsg to OK, so a
                // stop failure does not fail the command.
                if (IsPresetTourRunning && sendCommandParams.CommandType != CommandType.OnUnitStopPTZPatrol)
                {
                    yield return new SafeIterativeTask(() => DoStopPresetTour(responseMsg));
                }

                switch (sendCommandParams.CommandType)
                {
                    case CommandType.StartPanTilt:
                        {
                            ParamValuePair panValue;
                            ParamValuePair tiltValue;
                            // Both speeds must be present and parse as integers. The parsed values
                            // go straight into the stored speed fields, which are then combined
                            // with the stored zoom speed so that a zoom already in progress keeps
                            // going.
                            if (sendCommandParams.Params.TryGetValue(ParameterType.PTZ_PAN_SPEED, out panValue) &&
                                sendCommandParams.Params.TryGetValue(ParameterType.PTZ_TILT_SPEED, out tiltValue) &&
                                panValue.TryGetIntValue(ref m_nCurrentPanSpeed) && tiltValue.TryGetIntValue(ref m_nCurrentTiltSpeed))
                            {
                                PTZSpeed velocity;
                                // Speeds are on a -100 to 100 scale, and 101 or -101 selects the
                                // exact end of the device range; see SetContinuousPtzSpeed.
                                SetContinuousPtzSpeed(m_nCurrentPanSpeed,
                                                      m_nCurrentTiltSpeed,
                                                      m_nCurrentZoomSpeed,
                                                      out velocity);

                                // A null velocity means the device supports neither continuous
                                // pan-tilt nor continuous zoom, and this is reported as an invalid
                                // parameter.
                                if (velocity != null)
                                {
                                    yield return m_ptzClientCcr.ContinuousMoveCcr(new ContinuousMove { ProfileToken = m_profileToken, Velocity = velocity }).Choice(
                                                    CcrServiceBase.EmptyHandler<ContinuousMoveResponse>,
                                                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                                }
                                else
                                {
                                    responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
                                }
                            }
                            else
                            {
                                responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
                            }
                        }
                        break;
                    case CommandType.StartZoom:
                        {
                            ParamValuePair direction;
                            ParamValuePair zoomSpeedValue;
                            if (sendCommandParams.Params.TryGetValue(ParameterType.PTZ_ZOOM_DIRECTION, out direction) &&
                                sendCommandParams.Params.TryGetValue(ParameterType.PTZ_ZOOM_SPEED, out zoomSpeedValue) &&
                                zoomSpeedValue.TryGetIntValue(ref m_nCurrentZoomSpeed))
                            {
                                // The zoom direction becomes a sign: "wide" with speed 30 stores
                                // -30, and any other value keeps +30.
                                if (direction.Value == "wide")
                                {
                                    m_nCurrentZoomSpeed = -1 * m_nCurrentZoomSpeed;
                                }

                                PTZSpeed velocity;
                                // The stored pan and tilt speeds are sent with the zoom speed, so
                                // a pan that is in progress is restated rather than stopped by the
                                // zoom command.
                                SetContinuousPtzSpeed(m_nCurrentPanSpeed,
                                                      m_nCurrentTiltSpeed,
                                                      m_nCurrentZoomSpeed,
                                                      out velocity);

                                if (velocity != null)
                                {
                                    yield return m_ptzClientCcr.ContinuousMoveCcr(new ContinuousMove { ProfileToken = m_profileToken, Velocity = velocity }).Choice(
                                                    CcrServiceBase.EmptyHandler<ContinuousMoveResponse>,
                                                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                                }
                                else
                                {
                                    responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
                                }
                            }
                            else
                            {
                                responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
                            }
                        }
                        break;
                    case CommandType.StopPanTilt:
                        {
                            // Clears the stored speeds so that a later zoom command does not start
                            // the pan and tilt again.
                            m_nCurrentPanSpeed = 0;
                            m_nCurrentTiltSpeed = 0;
                            // Stops only the pan-tilt axes; a zoom in progress continues.
                            yield return m_ptzClientCcr.StopCcr(new Stop { ProfileToken = m_profileToken, PanTilt = true, PanTiltSpecified = true }).Choice(
                                            CcrServiceBase.EmptyHandler<StopResponse>,
                                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                        }
                        break;
                    case CommandType.StopZoom:
                        {
                            // Clears the stored zoom speed so that later pan-tilt commands do not
                            // restart zoom.
                            m_nCurrentZoomSpeed = 0;
                            yield return m_ptzClientCcr.StopCcr(new Stop { ProfileToken = m_profileToken, Zoom = true, ZoomSpecified = true }).Choice(
                                            CcrServiceBase.EmptyHandler<StopResponse>,
                                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                        }
                        break;
                    case CommandType.OnUnitSetPresetPosition:
                        {
                            // Incremented before the preset is set, so a first attempt runs with a
                            // count of 1 and the retry in the full-store fallback runs with 2.
                            m_setPresetAttemptCount++;
                            int presetNumber = 0;
                            ParamValuePair presetNumberValue;
                            if (
                                sendCommandParams.Params.TryGetValue(ParameterType.PTZ_PRESET_NUMBER, out presetNumberValue) &&
                                presetNumberValue.TryGetIntValue(ref presetNumber))
                            {
                                // Preset number resolution and device calls happen in SetPreset,
                                // and a fault it leaves in responseMsg is handled after the
                                // switch.
                                yield return new SafeIterativeTask(() => SetPreset(responseMsg, presetNumber));
                            }
                            else
                            {
                                responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
                            }
                        }
                        break;
                    case CommandType.OnUnitGotoPresetPosition:
                        {
                            int presetNumber = 0;
                            ParamValuePair presetNumberValue;
                            if (
                                sendCommandParams.Params.TryGetValue(ParameterType.PTZ_PRESET_NUMBER, out presetNumberValue) &&
                                presetNumberValue.TryGetIntValue(ref presetNumber))
                            {
                                // An unknown preset number makes GotoPreset do nothing and report
                                // success.
                                yield return new SafeIterativeTask(() => GotoPreset(responseMsg, presetNumber));
                            }
                            else
                            {
                                responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
                            }
                        }
                        break;
                    case CommandType.OnUnitDeletePresetPosition:
                        {
                            int presetNumber = 0;
                            ParamValuePair presetNumberValue;
                            if (
                                sendCommandParams.Params.TryGetValue(ParameterType.PTZ_PRESET_NUMBER, out presetNumberValue) &&
                                presetNumberValue.TryGetIntValue(ref presetNumber))
                            {
                                // ClearPreset removes the local mapping when the device confirms
                                // the removal or says the token no longer exists.
                                yield return new SafeIterativeTask(() => ClearPreset(responseMsg, presetNumber));
                            }
                            else
                            {
                                responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
                            }
                        }
                        break;
                    case CommandType.GoToHomePosition:
                        {
                            // Sends the home request without checking IsHomeSupported; a missing
                            // home position comes back as a fault that is mapped below.
                            yield return m_ptzClientCcr.GotoHomePositionCcr(new GotoHomePosition { ProfileToken = m_profileToken }).Choice(
                                            CcrServiceBase.EmptyHandler<GotoHomePositionResponse>,
                                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                        }
                        break;
                    case CommandType.OnUnitGotoAbsolutePosition:
                        {
                            ParamValuePair panValue;
                            int panNormalized = 0;
                            ParamValuePair tiltValue;
                            int tiltNormalized = 0;
                            ParamValuePair fieldOfViewValue;
                            int fieldOfViewNormalized = 0;

                            // All three normalized values are required; if any is missing or not
                            // an integer, nothing is sent.
                            if (sendCommandParams.Params.TryGetValue(ParameterType.NEW_PAN_NORMALIZED, out panValue) &&
                                panValue.TryGetIntValue(ref panNormalized) &&
                                sendCommandParams.Params.TryGetValue(ParameterType.NEW_TILT_NORMALIZED, out tiltValue) &&
                                tiltValue.TryGetIntValue(ref tiltNormalized) &&
                                sendCommandParams.Params.TryGetValue(ParameterType.NEW_FIELD_OF_VIEW_NORMALIZED, out fieldOfViewValue) &&
                                fieldOfViewValue.TryGetIntValue(ref fieldOfViewNormalized))
                            {
                                // The positioning helper turns the normalized pan, tilt and field
                                // of view into a device position in the configured spaces.
                                PTZVector position = m_ptzPositioning.CalculateAbsolutePosition(panNormalized, tiltNormalized, fieldOfViewNormalized);

                                yield return m_ptzClientCcr.AbsoluteMoveCcr(new AbsoluteMove { ProfileToken = m_profileToken, Position = position }).Choice(
                                                CcrServiceBase.EmptyHandler<AbsoluteMoveResponse>,
                                                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                            }
                            else
                            {
                                responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
                            }
                        }
                        break;
                    case CommandType.GoToRelativePosition:
                        {
                            ParamValuePair panValue;
                            int panNormalized = 0;
                            ParamValuePair tiltValue;
                            int tiltNormalized = 0;
                            ParamValuePair fieldOfViewValue;
                            int fieldOfViewNormalized = 0;

                            if (sendCommandParams.Params.TryGetValue(ParameterType.NEW_PAN_NORMALIZED, out panValue) &&
                                panValue.TryGetIntValue(ref panNormalized) &&
                                sendCommandParams.Params.TryGetValue(ParameterType.NEW_TILT_NORMALIZED, out tiltValue) &&
                                tiltValue.TryGetIntValue(ref tiltNormalized) &&
                                sendCommandParams.Params.TryGetValue(ParameterType.NEW_FIELD_OF_VIEW_NORMALIZED, out fieldOfViewValue) &&
                                fieldOfViewValue.TryGetIntValue(ref fieldOfViewNormalized))
                            {
                                // The same normalized inputs become a translation vector rather
                                // than an absolute target.
                                PTZVector position = m_ptzPositioning.CalculateRelativePosition(panNormalized, tiltNormalized, fieldOfViewNormalized);

                                yield return m_ptzClientCcr.RelativeMoveCcr(new RelativeMove { ProfileToken = m_profileToken, Translation = position }).Choice(
                                                CcrServiceBase.EmptyHandler<RelativeMoveResponse>,
                                                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                            }
                            else
                            {
                                responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
                            }
                        }
                        break;
                    case CommandType.OnAbsoluteMove:
                        {
                            ParamValuePair newPositionValue;
                            if (sendCommandParams.Params.TryGetValue(ParameterType.PTZ_NEW_POSITION, out newPositionValue))
                            {
                                // The position parameter holds serialized normalized coordinates
                                // that are deserialized first and then converted by the helper.
                                PtzNormalizedCoordinates coordinates = PtzNormalizedCoordinates.Deserialize(newPositionValue.Value);
                                var ptzPosition = m_ptzPositioning.CalculateAbsolutePosition(coordinates);

                                // The helper may leave out both parts, for example when neither
                                // pan-tilt nor zoom absolute positioning applies; an empty move is
                                // rejected rather than sent.
                                if (ptzPosition.PanTilt != null || ptzPosition.Zoom != null)
                                {
                                    yield return m_ptzClientCcr.AbsoluteMoveCcr(new AbsoluteMove { ProfileToken = m_profileToken, Position = ptzPosition }).Choice(
                                                    CcrServiceBase.EmptyHandler<AbsoluteMoveResponse>,
                                                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                                }
                                else
                                {
                                    responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
                                }
                            }
                            else
                            {
                                responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
                            }
                        }
                        break;
                    case CommandType.OnUnitStartPTZPatrol:
                        {
                            int selectedPresetTour = 0;
                            ParamValuePair presetTourNumberValue;

                            // The preset number is used here as a zero-based tour index. With
                            // three tours, 0 to 2 are accepted and 3 or a negative value is
                            // rejected.
                            if (sendCommandParams.Params.TryGetValue(ParameterType.PTZ_PRESET_NUMBER, out presetTourNumberValue) &&
                                presetTourNumberValue.TryGetIntValue(ref selectedPresetTour) &&
                                selectedPresetTour >= 0 &&
                                selectedPresetTour < NumberOfPresetTours)
                            {
                                yield return new SafeIterativeTask(() => DoStartPresetTour(responseMsg, selectedPresetTour));
                            }
                            else
                            {
                                responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
                            }
                        }
                        break;
                    case CommandType.OnUnitStopPTZPatrol:
                        {
                            // Stopping is attempted even when no tour is known to be running; see
                            // DoStopPresetTour.
                            yield return new SafeIterativeTask(() => DoStopPresetTour(responseMsg));
                        }
                        break;
                    default:
                        // Command types that are not listed are rejected without contacting the
                        // device.
                        responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
                        break;
                }

                // Known ONVIF fault subcodes are turned into readable errors. An error without an
                // exception, such as InvalidParameter from a case above, is left as it is.
                if (responseMsg.IsOk() == false && responseMsg.Exception != null)
                {
                    StringBuilder error = new StringBuilder();

                    if (SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, new[] { "NoToken" }))
                    {
                        error.Append("No token found for the requested preset.\r\n");
                        responseMsg.SetErrorInfo(StatusCode.UnknownError, error.ToString());
                    }
                    else if (SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, new[] { "MovingPTZ" }))
                    {
                        error.Append("Cannot execute command while PTZ unit is moving.\r\n");
                        responseMsg.SetErrorInfo(StatusCode.UnknownError, error.ToString());
                    }
                    else if (SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, new[] { "NoHomePosition" }))
                    {
                        error.Append("No Home Position set.\r\n");
                        responseMsg.SetErrorInfo(StatusCode.UnknownError, error.ToString());
                    }
                    else if (SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, new[] { "TooManyPresets" }))
                    {
                        // Eviction is tried only on a first attempt and only when an untracked
                        // preset exists. Example: the first set-preset attempt fails with count 1,
                        // the oldest untracked preset is removed, and the command runs again with
                        // count 2. A second full-store fault then fails with "Unable to set
                        // preset."
                        if (m_setPresetAttemptCount < 2 && m_nonOmnicastPresets != null && m_nonOmnicastPresets.Count > 0)
                        {
                            // Clears the fault first so that the removal result can be judged on
                            // its own.
                            responseMsg.ResetToOkStatus();
                            yield return m_ptzClientCcr.RemovePresetCcr(new RemovePreset { ProfileToken = m_profileToken, PresetToken = m_nonOmnicastPresets[0] }).Choice(
                                            CcrServiceBase.EmptyHandler<RemovePresetResponse>,
                                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                            if (responseMsg.IsOk())
                            {
                                // The local list is trimmed only after the device confirms
                                // removal, keeping it in step with the device.
                                m_nonOmnicastPresets.RemoveAt(0);
                                // Re-runs the whole command, so the stop-tour check and parameter
                                // parsing repeat; the nested run resets the attempt count when it
                                // finishes.
                                yield return new SafeIterativeTask(() => ExecutePtzCommand(responseMsg, sendCommandParams));
                            }
                            else
                            {
                                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Unable to set preset.");
                            }
                        }
                        else
                        {
                            responseMsg.SetErrorInfo(StatusCode.UnknownError, "Unable to set preset.");
                        }
                    }
                    else if (SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, new[] { "InvalidPosition" }))
                    {
                        error.Append("Cannot execute command, position is invalid.\r\n");
                        responseMsg.SetErrorInfo(StatusCode.UnknownError, error.ToString());
                    }
                }
            }
            else
            {
                responseMsg.ResponseParams.StatusCode = StatusCode.UnitError;
            }

            // Reset on every exit path, including the not-initialized path, so that each command
            // starts with a fresh retry budget.
            m_setPresetAttemptCount = 0;
        }

        /// <summary>
        /// Saves the current camera position under a numbered preset, reusing the device token when
        /// the number is already known. Does nothing unless presets have been loaded.
        /// </summary>
        private IEnumerator<ITask> SetPreset(ResponseMsg responseMsg, int presetNumber)
        {
            if (m_ptzPresetsInitialized)
            {
                // An unknown number may exist on the device under a token that has not been loaded
                // yet, so the map is reloaded before choosing between overwrite and create.
                if (!m_omnicastPresets.ContainsKey(presetNumber))
                {
                    yield return new SafeIterativeTask(() => ReinitializePresets(responseMsg));
                }

                bool newPreset = false;
                string presetToken = String.Empty;
                // The device preset name encodes the number, which lets InitializePresets recover
                // the mapping later; number 5 is named "Omni5".
                string presetName = "Omni" + presetNumber;
                if (m_omnicastPresets.ContainsKey(presetNumber))
                {
                    // Overwrites the known preset in place by passing its existing token.
                    yield return m_ptzClientCcr.SetPresetCcr(new SetPreset { ProfileToken = m_profileToken, PresetName = presetName, PresetToken = m_omnicastPresets[presetNumber] }).Choice(
                                    result => presetToken = result != null ? result.PresetToken : null,
                                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                }
                else
                {
                    newPreset = true;
                    // Omitting the token asks the device to create a new preset and return its
                    // token.
                    yield return m_ptzClientCcr.SetPresetCcr(new SetPreset { ProfileToken = m_profileToken, PresetName = presetName }).Choice(
                                    result => presetToken = result != null ? result.PresetToken : null,
                                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                }

                // Only a newly created preset with a returned token is added directly; an
                // overwrite or a failed create reloads the map to match the device.
                if (newPreset && !String.IsNullOrEmpty(presetToken))
                {
                    m_omnicastPresets.Add(presetNumber, presetToken);
                }
                else
                {
                    yield return new SafeIterativeTask(() => ReinitializePresets(responseMsg));
                }
            }
        }

        /// <summary>
        /// Moves to a mapped preset. An unmapped number sends nothing and leaves the response OK.
        /// </summary>
        private IEnumerator<ITask> GotoPreset(ResponseMsg responseMsg, int presetNumber)
        {
            if (m_ptzPresetsInitialized)
            {
                if (m_omnicastPresets.ContainsKey(presetNumber))
                {
                    yield return m_ptzClientCcr.GotoPresetCcr(new GotoPreset()
                    {
                        ProfileToken = m_profileToken,
                        PresetToken = m_omnicastPresets[presetNumber]
                    }).Choice(CcrServiceBase.EmptyHandler<GotoPresetResponse>,
                              exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                    // A NoToken fault means the mapped preset no longer exists on the device. The
                    // stale entry is dropped and the error is cleared, so the command reports
                    // success after logging.
                    if (!responseMsg.IsOk() && responseMsg.Exception != null && SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, new[] { "NoToken" }))
                    {
                        DebugTrace.Error("ONVIF", responseMsg.UnitGuid, responseMsg.Exception.Message, CommandType.OnUnitGotoPresetPosition.ToString());
                        responseMsg.ResetToOkStatus();
                        m_omnicastPresets.RemoveSafe(presetNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes a mapped preset on the device and then forgets the mapping; an unmapped number
        /// is ignored.
        /// </summary>
        private IEnumerator<ITask> ClearPreset(ResponseMsg responseMsg, int presetNumber)
        {
            if (m_ptzPresetsInitialized)
            {
                if (m_omnicastPresets.ContainsKey(presetNumber))
                {
                    yield return m_ptzClientCcr.RemovePresetCcr(new RemovePreset()
                    {
                        ProfileToken = m_profileToken,
                        PresetToken = m_omnicastPresets[presetNumber]
                    }).Choice(CcrServiceBase.EmptyHandler<RemovePresetResponse>,
                              exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                    // Any failure other than NoToken keeps the mapping and leaves the error for
                    // ExecutePtzCommand to map; NoToken is treated as already removed.
                    if (!(responseMsg.IsOk() || (responseMsg.Exception != null && SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, new[] { "NoToken" }))))
                        yield break;

                    if (responseMsg.Exception != null)
                    {
                        DebugTrace.Error("ONVIF", responseMsg.UnitGuid, responseMsg.Exception.Message, CommandType.OnUnitDeletePresetPosition.ToString());
                    }

                    // Clears the NoToken error so that a delete of a preset already gone on the
                    // device counts as a success.
                    responseMsg.ResetToOkStatus();
                    m_omnicastPresets.RemoveSafe(presetNumber);
                }
            }
        }

        /// <summary>
        /// Marks the tour as running before the request, so the later stop path knows which tour to
        /// stop. DoOperatePresetTour clears the running flag if the start fails.
        /// </summary>
        private IEnumerator<ITask> DoStartPresetTour(ResponseMsg responseMsg, int presetTourNumber)
        {
            IsPresetTourRunning = true;
            m_runningPresetTour = presetTourNumber;

            yield return new SafeIterativeTask(() => DoOperatePresetTour(responseMsg, presetTourNumber, PTZPresetTourOperation.Start));
        }

        private IEnumerator<ITask> DoStopPresetTour(ResponseMsg responseMsg)
        {
            // With a known running tour, only that tour is stopped. Otherwise a stop is sent to
            // every tour in turn, for example three requests for tours 0, 1 and 2.
            if (m_runningPresetTour != -1)
            {
                yield return new SafeIterativeTask(() => DoOperatePresetTour(responseMsg, m_runningPresetTour, PTZPresetTourOperation.Stop));
            }
            else
            {
                for (int i = 0; i < m_presetTours.Length; i++)
                {
                    // Copies the loop index so that each deferred lambda captures its own value
                    // rather than the shared variable.
                    int tour = i;
                    yield return new SafeIterativeTask(() => DoOperatePresetTour(responseMsg, tour, PTZPresetTourOperation.Stop));
                }
            }

            // The running state is cleared regardless of how the stop requests ended, because
            // DoOperatePresetTour never leaves an error behind.
            IsPresetTourRunning = false;
            m_runningPresetTour = -1;
        }

        /// <summary>
        /// Sends one tour operation, recovers from an activation failure by stopping the tour the
        /// device reports and starting the requested one, and always ends with an OK response. The
        /// tour number must be a valid index into m_presetTours.
        /// </summary>
        private IEnumerator<ITask> DoOperatePresetTour(ResponseMsg responseMsg, int patternNumber, PTZPresetTourOperation operation)
        {
            // The token is read before any refresh, so the retry below targets the tour chosen at
            // call time even if the list changes.
            string presetTourToken = m_presetTours[patternNumber].token;
            yield return m_ptzClientCcr.OperatePresetTourCcr(new OperatePresetTour { ProfileToken = m_profileToken, PresetTourToken = presetTourToken, Operation = operation }).Choice(
                            CcrServiceBase.EmptyHandler<OperatePresetTourResponse>,
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            var tourOperation = operation.ToString();
            if (responseMsg.IsOk() == false && responseMsg.Exception != null)
            {
                // A failed start clears the flag that DoStartPresetTour set early; a failed stop
                // leaves the flags to the caller.
                if (operation == PTZPresetTourOperation.Start)
                {
                    IsPresetTourRunning = false;
                }

                // ActivationFailed is handled by refreshing tours from the device to find the one
                // that is actually touring.
                if (SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, new[] { "ActivationFailed" }))
                {
                    yield return m_ptzClientCcr.GetPresetToursCcr(new GetPresetTours { ProfileToken = m_profileToken }).Choice(
                                    result => m_presetTours = result,
                                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                    // Recomputes the running index and flag from the refreshed status.
                    UpdatePresetTourState();

                    // The index is checked against the refreshed array, since the tour list may
                    // have shrunk.
                    if (IsPresetTourRunning && m_runningPresetTour < m_presetTours.Length && m_runningPresetTour > -1)
                    {
                        string runningPresetTour = m_presetTours[m_runningPresetTour].token;
                        yield return m_ptzClientCcr.OperatePresetTourCcr(new OperatePresetTour { ProfileToken = m_profileToken, PresetTourToken = runningPresetTour, Operation = PTZPresetTourOperation.Stop }).Choice(
                                        CcrServiceBase.EmptyHandler<OperatePresetTourResponse>,
                                        exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                        // After stopping the tour that is touring, the requested tour is started
                        // with the token captured above.
                        yield return m_ptzClientCcr.OperatePresetTourCcr(new OperatePresetTour { ProfileToken = m_profileToken, PresetTourToken = presetTourToken, Operation = PTZPresetTourOperation.Start }).Choice(
                            CcrServiceBase.EmptyHandler<OperatePresetTourResponse>,
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                        // Records the requested tour as running whether or not the second start
                        // succeeded; a failure is only logged below.
                        m_runningPresetTour = patternNumber;

                        if (responseMsg.IsOk() == false)
                        {
                            DebugTrace.Info("ONVIF", responseMsg.UnitGuid, "OperatePresetTour : Invalid state " + responseMsg.Exception.Message);
                        }
                    }
                    else
                    {
                        DebugTrace.Info("ONVIF", responseMsg.UnitGuid, "OperatePresetTour : Preset tour running not found");
                    }
                }
                else
                {
                    DebugTrace.Info("ONVIF", responseMsg.UnitGuid,
                                    "OperatePresetTour " + tourOperation + " : " + responseMsg.Exception.Message);
                }
            }
            else
            {
                DebugTrace.Info("ONVIF", responseMsg.UnitGuid, "OperatePresetTour " + tourOperation + " succeeded");
            }

            // Tour failures are logged and then hidden from the caller, so tour problems never
            // fail the surrounding command.
            responseMsg.ResetToOkStatus();
        }

        /// <summary>
        /// Derives the running state from the tour statuses; m_presetTours must not be null when
        /// this runs.
        /// </summary>
        private void UpdatePresetTourState()
        {
            m_runningPresetTour = -1;
            IsPresetTourRunning = false;

            for (int i = 0; i < m_presetTours.Length; i++)
            {
                // The first tour in Touring state wins; with statuses Idle, Touring, Touring the
                // index becomes 1. A tour without a status counts as not running.
                if (m_presetTours[i].Status != null && m_presetTours[i].Status.State == PTZPresetTourState.Touring)
                {
                    m_runningPresetTour = i;
                    IsPresetTourRunning = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Resets stored speeds and picks the node's continuous velocity spaces that match the
        /// configuration defaults.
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
                    // Keeps the first supported space whose URI equals the configured default.
                    // With no match the field keeps its earlier value, which on a fresh object is
                    // null, and continuous pan-tilt is then unsupported.
                    foreach (Space2DDescription space in m_ptzNode.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace.Where(d => d.URI == m_ptzConfiguration.DefaultContinuousPanTiltVelocitySpace))
                    {
                        m_continuousPanTiltVelocitySpace = space;
                        break;
                    }
                }

                if (m_ptzNode.SupportedPTZSpaces.ContinuousZoomVelocitySpace != null)
                {
                    // The zoom velocity space is chosen the same way, from the configured default
                    // continuous zoom space.
                    foreach (Space1DDescription space in m_ptzNode.SupportedPTZSpaces.ContinuousZoomVelocitySpace.Where(d => d.URI == m_ptzConfiguration.DefaultContinuousZoomVelocitySpace))
                    {
                        m_continuousZoomVelocitySpace = space;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a velocity for the supported continuous spaces from speeds on the driver's scale;
        /// the output is null when neither space exists.
        /// </summary>
        private void SetContinuousPtzSpeed(float x, float y, float z, out PTZSpeed ptzSpeed)
        {
            if (m_continuousPanTiltVelocitySpace == null && m_continuousZoomVelocitySpace == null)
            {
                ptzSpeed = null;
                return;
            }

            // Only the parts whose space exists are filled in, so a camera that can only zoom gets
            // a velocity with a zoom part and no pan-tilt part.
            ptzSpeed = new PTZSpeed();

            if (m_continuousPanTiltVelocitySpace != null)
            {
                ptzSpeed.PanTilt = new Vector2D();
                // The values 101 and -101 select the exact range ends; for example, 101 gives
                // XRange.Max directly. Any other value is passed with source bounds -100 and 100
                // and the space's bounds to the conversion helper.
                ptzSpeed.PanTilt.x = x == 101f ? m_continuousPanTiltVelocitySpace.XRange.Max :
                                         (x == -101f ? m_continuousPanTiltVelocitySpace.XRange.Min :
                                          MsgHelpers.ConvertExtensionRangeToDriverRangeValue(-100f, 100f,
                                                                                      m_continuousPanTiltVelocitySpace.XRange.Min,
                                                                                      m_continuousPanTiltVelocitySpace.XRange.Max,
                                                                                      x));
                // Tilt is converted the same way, using the space's Y range.
                ptzSpeed.PanTilt.y = y == 101f ? m_continuousPanTiltVelocitySpace.YRange.Max :
                                         (y == -101f ? m_continuousPanTiltVelocitySpace.YRange.Min :
                                          MsgHelpers.ConvertExtensionRangeToDriverRangeValue(-100f, 100f,
                                                                                        m_continuousPanTiltVelocitySpace.YRange.Min,
                                                                                        m_continuousPanTiltVelocitySpace.YRange.Max,
                                                                                        y));
            }

            if (m_continuousZoomVelocitySpace != null)
            {
                ptzSpeed.Zoom = new Vector1D();
                // The zoom speed has already had its sign set from the direction, so a "wide"
                // request of 101 arrives as -101 and selects XRange.Min.
                ptzSpeed.Zoom.x = z == 101f ? m_continuousZoomVelocitySpace.XRange.Max :
                                      (z == -101f ? m_continuousZoomVelocitySpace.XRange.Min :
                                       MsgHelpers.ConvertExtensionRangeToDriverRangeValue(-100f, 100f,
                                                                                   m_continuousZoomVelocitySpace.XRange.Min,
                                                                                   m_continuousZoomVelocitySpace.XRange.Max,
                                                                                   z));
            }
        }
    }
}
