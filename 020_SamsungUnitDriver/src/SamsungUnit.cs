/*
 * Extends the generic ONVIF unit for cameras that also expose the SUNAPI CGI interface. Capability
 * discovery gains a model check, PTZ type detection, image stabilisation, hardware motion and
 * WiseStream queries, and configuration calls go to SUNAPI or to ONVIF imaging as needed. The
 * discovery overrides fill shared state that later calls read: m_inhibitPtz from the model check,
 * m_samsungPtz from PTZ detection, m_imagingControls per video source token,
 * m_sunapiMotionDetection, and the cached m_specificCaps and m_specificConfig. Every asynchronous
 * step is a SafeIterativeTask inside a CCR iterator, and results travel through the shared
 * ResponseMsg, whose status is checked and in several places reset to OK after a failure.
 * Vendor-specific XML written into the first index-0 encoder's caps is read back in
 * SetConfig_VideoEncoder, so only changed settings are sent to the unit.
 */
namespace SamsungUnitDriver
{
    using ONVIFCommunicationLayer;
    using ONVIFUnitDriver;
    using ONVIFUnitDriver.CapabilitiesHelpers;
    using ONVIFUnitDriver.Imaging;
    using ONVIFUnitDriver.MediaClient;
    using ONVIFUnitDriver.Ptz;
    using OnvifServicesLatest;
    using Cameras.Common.Driver.Sunapi;
    using Cameras.Common.Drivers.Sunapi.Video;
    using global::SamsungUnitDriver.MediaClient;
    using global::SamsungUnitDriver.Ptz;
    using SunapiCommon;
    using SunapiCommon.Http;
    using SunapiCommon.MotionDetection;
    using SunapiCommon.Ptz;
    using SunapiCommon; // SunapiXmlExplorer, the SUNAPI XML helper, is in SunapiCommon
    using UnitDriverBase;
    using Microsoft.Ccr.Core;
    using UnitDriverCommon;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using OnvifServicesLatest.Media2;
    using System.Globalization;
    using ImageryMode = Cameras.Common.Drivers.Sunapi.Video.ImageryMode; // the SUNAPI modes (Off/On/Auto), not 019's ONVIF mask

    /// <summary>
    /// Contains samsung specific ONVIF/SUNAPI unit type configuration and implementation.
    /// </summary>
    internal class SamsungUnit : OnvifUnit
    {
        /// <summary>
        /// Represents an unknwon PTZ.
        /// </summary>
        public const string PTZ_Type2 = "Type2";

        /// <summary>
        /// Represents the Spe101 type PTZ.
        /// </summary>
        public const string PTZ_Spe101 = "SPE-101";

        /// <summary>
        /// Represents the PTZ that can be controlled via SUNAPI.
        /// </summary>
        public const string PTZ_Sunapi = "Sunapi";

        /// <summary>
        /// Tag passed to every trace call in this class and to each SunapiUnitInfo it builds.
        /// </summary>
        private const string MODULE = "Hanwha/Samsung";

        #region Member Variables

        /// <summary>
        /// Handed only to the SamsungType2Ptz built in CreatePtzType; every SUNAPI request in this
        /// class goes through m_sunapiPageRetriever instead.
        /// </summary>
        private readonly SamsungHttpPageRetriever m_pageRetriever;

        /// <summary>
        /// Carries every SUNAPI request made here (attributes, eventsources, PTZSupport,
        /// stabilisation, WiseStream) and is shared with the SUNAPI motion detection and SUNAPI PTZ
        /// objects.
        /// </summary>
        private readonly SunapiHttpPageRetriever m_sunapiPageRetriever;

        /// <summary>
        /// Created by GetHardwareMotionDetectionCaps unless that method returns early; while it is
        /// null, ApplyMotionConfig only logs an error.
        /// </summary>
        private SunapiMotionDetection m_sunapiMotionDetection;

        /// <summary>
        /// Loaded from the DisableVideoAttributesControl internal capability in GetImagingCaps;
        /// when true, stabilisation is not queried there and is not sent to the unit by
        /// SetConfig_VideoAttributes.
        /// </summary>
        private bool m_fDisableImageStabilisation;

        /// <summary>
        /// PTZ implementation that CreatePtzType picks from the detected type; null before
        /// GetPtzCaps has run or when no known type matched. PTZ, position, encoder-command and
        /// autorun calls all go through it, and Dispose releases it.
        /// </summary>
        protected IPtz m_samsungPtz;

        /// <summary>
        /// When true, PTZ capabilities are not published. GetGeneralCaps sets it for models whose
        /// name starts with SNF or PNF, and GetPtzCaps sets it when no PtzMotor sub-entity exists.
        /// GetPtzCaps also passes its negation to UpdateEncoderCaps.
        /// </summary>
        protected bool m_inhibitPtz;

        /// <summary>
        /// Vendor-specific capabilities filled by GetDriverSpecificCaps and serialised into
        /// VendorSpecificCaps; SetConfig_VideoEncoder reads its AutoRunSupported and
        /// WizeStreamSupported flags to decide what it may set.
        /// </summary>
        protected SunapiVideoEncoderSpecificXmlCaps m_specificCaps;

        /// <summary>
        /// Last known vendor-specific settings, serialised into VendorSpecificConfig.
        /// SetConfig_VideoEncoder compares incoming XML against them, so only changed autorun or
        /// WiseStream values reach the unit, and updates them after each change it sends.
        /// </summary>
        protected SunapiVideoEncoderSpecificXmlConfig m_specificConfig;

        /// <summary>
        /// Guards the PTZ release in Dispose so it runs at most once.
        /// </summary>
        private bool m_isDisposed;

        #endregion

        #region Constructor

        /// <summary>
        /// Information Needed to Log On.
        /// </summary>
        /// <param name="connectParams">The connection parameters of the unit</param>
        /// <param name="driver">Reference to the interface for callbacks to the driver, which is main UnitDriver object.</param>
        /// <param name="dispatcherQueue">Reference to the dispatcher queue.</param>
        /// <param name="samsungPageRetriever">The HTTP page retriever used by the unit.</param>
        /// <param name="sunapiPageRetriever"></param>
        public SamsungUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue, SamsungHttpPageRetriever samsungPageRetriever = null, SunapiHttpPageRetriever sunapiPageRetriever = null)
            : base(connectParams, driver, dispatcherQueue)
        {
            // Injected retrievers are used when given; otherwise a default instance is created, so
            // neither field is null after construction.
            m_pageRetriever = samsungPageRetriever ?? new SamsungHttpPageRetriever();
            m_sunapiPageRetriever = sunapiPageRetriever ?? new SunapiHttpPageRetriever();

            // Both start empty, so GetDriverSpecificCaps can fill only what the unit supports and
            // still serialise complete objects.
            m_specificCaps = new SunapiVideoEncoderSpecificXmlCaps();
            m_specificConfig = new SunapiVideoEncoderSpecificXmlConfig();
        }

        #endregion

        #region IDispose Support

        /// <summary>
        /// Dispose of this object's resources.
        /// </summary>
        /// <param name="disposing">whether or not we're already disposed</param>
        /// <remarks>This overload is needed because this class contains additional unmanaged resources to clean up.</remarks>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls skip the PTZ release, but the base class is still called every time.
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    // The PTZ is released only on an explicit dispose; nulling it makes later PTZ
                    // commands take their "no PTZ present" path.
                    if (m_samsungPtz != null)
                    {
                        ((IDisposable)m_samsungPtz).Dispose();
                        m_samsungPtz = null;
                    }
                }

                m_isDisposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region OnvifUnit

        /// <summary>
        /// Gets the Onvif lens control.
        /// </summary>
        internal OnvifLensControl LensControl
        {
            // First lens control held by the base class, or null when the collection is empty.
            get { return m_lensControl.Values.FirstOrDefault(); }
        }

        /// <summary>
        /// This method is used to do additional check when  GetCapabilities returns capabilities.
        /// </summary>
        /// <param name="responseMsg">Response Message</param>
        /// <returns>Iteration Task</returns>
        public override IEnumerator<ITask> DoPostGetCapabilitiesSetup(ResponseMsg responseMsg)
        {
            // Base setup runs first so its results exist before the Media1-only step below.
            yield return new SafeIterativeTask(() => base.DoPostGetCapabilitiesSetup(responseMsg));

            // Only a SamsungMedia1Client gets this extra step; a Media2 client, or no client,
            // skips it.
            if (m_mediaClient is SamsungMedia1Client)
            {
                yield return new SafeIterativeTask(() =>
                    ((SamsungMedia1Client)m_mediaClient).ReduceVideoEncoderConfigurationInAudioProfiles(
                        responseMsg,
                        Caps));
            }
        }
        #endregion


        /// <summary>
        /// This method is called when the driver sends a GetPosition message.
        /// Note: GetPosition is not a ONVIF feature as of ONVIF Media 4.14, so need to handle camera specific feature here.
        /// </summary>
        /// <returns>
        /// The completion port.  This is a return statement for a <code>yield return</code>.
        /// </returns>
        public override IEnumerator<ITask> DoSendCommand_GetPosition(ResponseMsg responseMsg, Command sendCommandParams, PtzNormalizedCoordinates coordinatesXml)
        {
            DebugTrace.Info(MODULE, m_unitGuid, "DoSendCommand_GetPosition: Entry.");

            // Without a PTZ object, or when it reports no PTZ support, the request is only logged
            // and responseMsg keeps the status it came in with.
            if (m_samsungPtz == null || !m_samsungPtz.IsPtzSupported)
            {
                DebugTrace.Warning(MODULE, m_unitGuid, "DoSendCommand_GetPosition: PTZ command received but no PTZ present.");
            }
            else
            {
                DebugTrace.Info(MODULE, m_unitGuid, string.Format("DoSendCommand_GetPosition: Sending command of type: {0}.", sendCommandParams.CommandType));

                // Send PtzCommand.
                yield return new SafeIterativeTask(() =>
                    m_samsungPtz.ExecuteGetPosition(
                        responseMsg,
                        sendCommandParams,
                        coordinatesXml));
            }

            // A failure is logged and the status reset to OK, so the caller never receives an
            // error from this command; the Exit trace is skipped on that path.
            if (!responseMsg.IsOk())
            {
                // Something went wrong, log it and get out of here.
                DebugTrace.Error(MODULE, m_unitGuid, string.Format("DoSendCommand_GetPosition: Failed to send the command of type: {0}.", sendCommandParams.CommandType));
                responseMsg.ResetToOkStatus();

                yield break;
            }

            DebugTrace.Info(MODULE, m_unitGuid, "DoSendCommand_GetPosition: Exit.");
        }

        /// <summary>
        /// This method is called when the driver sends a Ptz message.
        /// </summary>
        /// <returns>
        /// The completion port.  This is a return statement for a <code>yield return</code>.
        /// </returns>
        public override IEnumerator<ITask> DoSendCommand_Ptz(
            ResponseMsg responseMsg,
            Command sendCommandParams)
        {
            DebugTrace.Info(MODULE, m_unitGuid, "DoSendCommand_Ptz: Entry.");

            // Same guard as for GetPosition: no PTZ object, or no PTZ support, means the command
            // is only logged.
            if (m_samsungPtz == null || !m_samsungPtz.IsPtzSupported)
            {
                DebugTrace.Warning(MODULE, m_unitGuid, "DoSendCommand_Ptz: PTZ command received but no PTZ present.");
            }
            else
            {
                DebugTrace.Info(MODULE, m_unitGuid, string.Format("DoSendCommand_Ptz: Sending command of type: {0}.", sendCommandParams.CommandType));

                // Send PtzCommand.
                yield return new SafeIterativeTask(() =>
                                            m_samsungPtz.ExecutePtzCommand(
                                                            responseMsg,
                                                            sendCommandParams));
            }

            // Errors are logged and then cleared, so a failed PTZ command is reported to the
            // caller as success.
            if (!responseMsg.IsOk())
            {
                // Something went wrong, log it and get out of here.
                DebugTrace.Error(MODULE, m_unitGuid, string.Format("DoSendCommand_Ptz: Failed to send the command of type: {0}.", sendCommandParams.CommandType));
                responseMsg.ResetToOkStatus();

                yield break;
            }

            DebugTrace.Info(MODULE, m_unitGuid, "DoSendCommand_Ptz: Exit.");
        }

        /// <summary>
        /// This method is called when the driver sends a Encoder message.
        /// </summary>
        /// <param name="responseMsg">
        /// Reference to the response.
        /// </param>
        /// <param name="sendCommandParams">
        /// Reference to the command.
        /// </param>
        /// <returns>
        /// The completion port.  This is a return statement for a <code>yield return</code>.
        /// </returns>
        public override IEnumerator<ITask> DoSendCommand_EncoderCommand(
            ResponseMsg responseMsg,
            Command sendCommandParams)
        {
            DebugTrace.Info(MODULE, m_unitGuid, "DoSendCommand_EncoderCommand: Entry.");

            // Retrieve the entity GUID delivered in the GetCommandParameters() call.
            ParamValuePair cmdString;
            // The command name arrives as the InputPortCommand parameter and must match an
            // EncoderCommand member (Enum.TryParse is case-sensitive here and also accepts numeric
            // strings). A missing or unknown name is only logged, and responseMsg is left
            // untouched.
            if (sendCommandParams.Params.TryGetValue(ParameterType.InputPortCommand, out cmdString))
            {
                EncoderCommand parsedCommand;
                if (Enum.TryParse(cmdString.Value, out parsedCommand))
                {
                    // Encoder commands run through the same IPtz object that handles PTZ commands.
                    yield return new SafeIterativeTask(() =>
                                    m_samsungPtz.ExecuteEncoderCommand(
                                                    responseMsg,
                                                    parsedCommand));
                }
                else
                {
                    DebugTrace.Error(MODULE, m_unitGuid, "DoSendCommand_EncoderCommand: Unknown encoder command received : " + cmdString.Value);
                }
            }
            else
            {
                DebugTrace.Error(MODULE, m_unitGuid, "DoSendCommand_EncoderCommand: Could not get the value of the command string received");
            }

            DebugTrace.Info(MODULE, m_unitGuid, "DoSendCommand_EncoderCommand: Exit.");
        }

        /// <summary>
        /// Creates one of the media services handler if available based on the retrievedCapabilities.
        /// </summary>
        /// <param name="retrievedCapabilities">Capabilities containing the XAddress and the
        /// capabilities object for the available media services.</param>
        protected override void CreateMediaClient(RetrievedCapabilities retrievedCapabilities)
        {
            // When no media service is advertised, m_mediaClient is left unchanged.
            if (retrievedCapabilities.SupportedMediaServices.Any())
            {
                object capsObjectMedia2;
                // TryGetValue leaves the out value null when a service namespace is absent, and
                // the choice below relies on that.
                retrievedCapabilities.SupportedMediaServices.TryGetValue("http://www.onvif.org/ver20/media/wsdl", out capsObjectMedia2);

                object capsObjectMedia;
                retrievedCapabilities.SupportedMediaServices.TryGetValue("http://www.onvif.org/ver10/media/wsdl", out capsObjectMedia);

                var fIsMedia2Supported = false;
                ParamValuePair value;
                // IsMedia2Supported comes from the unit's internal capabilities; when the entry is
                // missing, the flag stays false.
                if (m_capsBuilder.Configuration.InternalCapabilities.TryGetValue(ParameterType.IsMedia2Supported,
                    out value))
                {
                    value.TryGetBoolValue(ref fIsMedia2Supported);
                }

                // True when no first feature set is configured or when it contains "onvif media2";
                // Contains is case-sensitive.
                var fMedia2FirstFeatureSetNotC2index = string.IsNullOrEmpty(m_connectParams.FirstAddFeatureSet) ||
                                                       m_connectParams.FirstAddFeatureSet.Contains(
                                                           "onvif media2");

                // && binds tighter than ||, so Media2 is chosen when its caps exist and either
                // both flags are true or Media1 caps are missing. Example: Media2 and Media1 both
                // advertised, IsMedia2Supported true and FirstAddFeatureSet empty gives Media2;
                // the same with IsMedia2Supported false gives Media1; only Media2 advertised gives
                // Media2 whatever the flags.
                if (capsObjectMedia2 != null &&
                    (fIsMedia2Supported && fMedia2FirstFeatureSetNotC2index || capsObjectMedia == null))
                {
                    m_mediaClient = new SamsungMedia2Client(
                        m_unitGuid,
                        m_capsBuilder,
                        m_dispatcherQueue,
                        m_connectParams as OnvifConnectParams,
                        retrievedCapabilities.XAddresses["http://www.onvif.org/ver20/media/wsdl"],
                        capsObjectMedia2 as Capabilities2,
                        KeepCurrentSessionTransactionAlive, ApplyMotionConfig);
                }
                else if (capsObjectMedia != null)
                {
                    // Media1 caps come in two shapes: a MediaCapabilities object is passed
                    // directly; otherwise the Media1 XAddress and the Media.Capabilities object
                    // are passed. Both media client types receive
                    // KeepCurrentSessionTransactionAlive and ApplyMotionConfig as callbacks.
                    var media1Caps = capsObjectMedia as MediaCapabilities;
                    if (media1Caps != null)
                    {
                        m_mediaClient = new SamsungMedia1Client(
                            m_unitGuid,
                            m_capsBuilder,
                            m_dispatcherQueue,
                            m_connectParams as OnvifConnectParams,
                            media1Caps, KeepCurrentSessionTransactionAlive, ApplyMotionConfig);
                    }
                    else
                    {
                        m_mediaClient = new SamsungMedia1Client(
                        m_unitGuid,
                        m_capsBuilder,
                        m_dispatcherQueue,
                        m_connectParams as OnvifConnectParams,
                        retrievedCapabilities.XAddresses["http://www.onvif.org/ver10/media/wsdl"],
                        capsObjectMedia as OnvifServicesLatest.Media.Capabilities,
                        KeepCurrentSessionTransactionAlive,
                        ApplyMotionConfig);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the general unit capabilities like device info, system log etc by querying the unit.
        /// </summary>
        /// <param name="responseMsg">Response Message</param>
        /// <returns>Iteration Task</returns>
        protected override IEnumerator<ITask> GetGeneralCaps(ResponseMsg responseMsg)
        {
            // The base call fills the general caps, including CAM_MODEL when the unit reports it,
            // before the model check below reads it.
            yield return new SafeIterativeTask(() => base.GetGeneralCaps(responseMsg));

            // Features is overwritten with the same fixed label for every unit handled by this
            // class.
            m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.Features, "Hanwha/Samsung");

            var caps = string.Empty;
            // With no CAM_MODEL entry, caps stays empty and the first branch below is taken.
            if (m_capsBuilder.Configuration.Capabilities.Contains(ParameterType.CAM_MODEL))
            {
                caps = m_capsBuilder.Configuration.Capabilities[ParameterType.CAM_MODEL].Value;
            }

            // Mod Check: SNF or PNF or no pattern match (PNM etc)
            var videoEncoderConfig = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.VideoEncoder);
            // Case-insensitive prefix test with the invariant culture: "snf-x" and "PNF-x" take
            // the else branch, while "PNM-x" or an empty model take this branch.
            if (string.IsNullOrEmpty(caps) ||
                (!caps.StartsWith("SNF", true, CultureInfo.InvariantCulture) &&
                !caps.StartsWith("PNF", true, CultureInfo.InvariantCulture)))
            {
                // Models outside SNF/PNF allow PTZ and lose focus, digital zoom and iris support
                // on the first video encoder config; each removal is skipped when its entry is
                // absent.
                m_inhibitPtz = false;

                var focusCap = videoEncoderConfig.Capabilities[ParameterType.FocusSupport];

                if (focusCap != null)
                {
                    videoEncoderConfig.Capabilities.Remove(focusCap);
                }

                var zoomCap = videoEncoderConfig.Capabilities[ParameterType.DigitalZoomSupport];

                if (zoomCap != null)
                {
                    videoEncoderConfig.Capabilities.Remove(zoomCap);
                }

                var irisCap = videoEncoderConfig.Capabilities[ParameterType.IrisSupport];

                if (irisCap != null)
                {
                    videoEncoderConfig.Capabilities.Remove(irisCap);
                }
            }
            else
            {
                var isSPE100 = false;

                ParamValuePair supportSpe;
                ParamValuePair isSpe100;
                // FocusSupport copies the raw Spe100 value only when both Spe and Spe100 exist and
                // Spe parses as true. Example: Spe=true, Spe100=false sets FocusSupport to false;
                // Spe=false falls through to the IsPNF check.
                if (((videoEncoderConfig.InternalCapabilities.TryGetValue(ParameterType.Spe, out supportSpe) &&
                      videoEncoderConfig.InternalCapabilities.TryGetValue(ParameterType.Spe100, out isSpe100)) &&
                     supportSpe.TryGetBoolValue(ref isSPE100)) && isSPE100)
                {
                    videoEncoderConfig.Capabilities.UpdateOrAdd(
                        ParameterType.FocusSupport,
                        isSpe100.Value);
                }
                else
                {
                    ParamValuePair isPNF;
                    // Otherwise the raw IsPNF value becomes FocusSupport; with neither entry
                    // present, FocusSupport keeps whatever value it already had.
                    if (videoEncoderConfig.InternalCapabilities.TryGetValue(ParameterType.IsPNF, out isPNF))
                    {
                        videoEncoderConfig.Capabilities.UpdateOrAdd(
                            ParameterType.FocusSupport,
                            isPNF.Value);
                    }
                }

                // SNF/PNF models never publish PTZ caps; GetPtzCaps reads this flag.
                m_inhibitPtz = true;
            }

            // The GUID capability is overwritten with an empty string for every unit.
            m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.GUID, string.Empty);
        }

        /// <summary>
        /// Gets the hardward motion detection caps by querying the unit.
        /// </summary>
        /// <param name="responseMsg">Response Message</param>
        /// <returns>Iteration Task</returns>
        protected override IEnumerator<ITask> GetHardwareMotionDetectionCaps(ResponseMsg responseMsg)
        {
            // The hardware query is skipped entirely when any video encoder config has the
            // IsDRNFMotionModel marker and an explicit HardwareMotion value that parses as false.
            // An encoder with no HardwareMotion entry, or an unparsable one, does not cause the
            // skip.
            if (m_capsBuilder.Configuration.GetSubEntityCapsConfigurationList(EntityType.VideoEncoder)
                    .Where(c =>
                    {
                        bool supportsHardwareMotionDetection = false;
                        return c.InternalCapabilities.Contains(ParameterType.IsDRNFMotionModel)
                                    && c.Capabilities.TryGetValue(ParameterType.HardwareMotion,
                                            out ParamValuePair motionSupport)
                                    && motionSupport.TryGetBoolValue(ref supportsHardwareMotionDetection)
                                    && !supportsHardwareMotionDetection;
                    }).Any())
            {
                DebugTrace.Warning(MODULE, m_unitGuid, "SamsungUnit::GetHardwareMotionDetectionCaps: Hardware motion " +
                    "detection is set to not supported in the XML. Will not attempt to query hardware motion caps from the unit.");
                yield break;
            }

            // Always uses channel 0, and shares the SUNAPI retriever and this unit's caps builder.
            this.m_sunapiMotionDetection =
                new SunapiMotionDetection(
                    new SunapiUnitInfo(
                        m_connectParams,
                        MODULE,
                        m_unitGuid,
                        m_capsBuilder),
                    0,
                    m_sunapiPageRetriever);
            SunapiXmlExplorer attributesExplorer = null;
            SunapiXmlExplorer cgiExplorer = null;

            // When pipelining support is configured, neither attributes page is fetched and both
            // explorers are passed on as null.
            bool fIsPipeliningSupport = false;
            ParamValuePair pair;
            if (m_capsBuilder.Configuration.InternalCapabilities.TryGetValue(ParameterType.IsPipeliningSupport,
                out pair))
            {
                pair.TryGetBoolValue(ref fIsPipeliningSupport);
            }
            if (!fIsPipeliningSupport)
            {
                var requestMsg = new SunapiAttributesRequestMsg(m_connectParams, "attributes");
                var internalResponseMsg = new SunapiHttpResponseMsg();
                yield return new SafeIterativeTask(() =>
                        this.m_sunapiPageRetriever.GetWebPage(
                            requestMsg,
                            responseMsg,
                            internalResponseMsg));

                // If the attributes request fails, attributesExplorer stays null and the
                // eventsources request is still made with the same responseMsg; only a page that
                // was fetched but could not be parsed ends the method with UnknownError.
                if (responseMsg.IsOk())
                {
                    DebugTrace.Info(MODULE, this.m_unitGuid,
                        "SamsungUnit::GetHardwareMotionDetectionCaps: Parsing attributes.cgi/attributes file...");
                    attributesExplorer =
                        SunapiXmlExplorer.Build(internalResponseMsg.Params.GetValue(SunapiMsgParam.Attributes));

                    if (attributesExplorer == null)
                    {
                        responseMsg.SetErrorInfo(
                            StatusCode.UnknownError,
                            "Failed to parse attributes page.");
                        yield break;
                    }

                    DebugTrace.Info(MODULE, this.m_unitGuid,
                        "SamsungUnit::GetHardwareMotionDetectionCaps: Parsing attributes.cgi/attributes file completed.");
                }

                requestMsg = new SunapiAttributesRequestMsg(this.m_connectParams, "eventsources");
                internalResponseMsg = new SunapiHttpResponseMsg();
                yield return new SafeIterativeTask(() =>
                        this.m_sunapiPageRetriever.GetWebPage(
                            requestMsg,
                            responseMsg,
                            internalResponseMsg));

                if (responseMsg.IsOk())
                {
                    DebugTrace.Info(MODULE, this.m_unitGuid,
                        "SamsungUnit::GetHardwareMotionDetectionCaps: Parsing attributes.cgi/eventsources file...");
                    cgiExplorer =
                        SunapiXmlExplorer.Build(internalResponseMsg.Params.GetValue(SunapiMsgParam.Attributes));
                    if (cgiExplorer == null)
                    {
                        responseMsg.SetErrorInfo(
                            StatusCode.UnknownError,
                            "Failed to parse attributes page.");
                        yield break;
                    }

                    // Narrows the explorer to its cgis section before handing it over.
                    cgiExplorer = SunapiXmlExplorer.BuildPartial("cgis", cgiExplorer);
                    DebugTrace.Info(MODULE, this.m_unitGuid,
                        "SamsungUnit::GetHardwareMotionDetectionCaps: Parsing attributes.cgi/eventsources file completed.");
                }
            }

            // Runs whether or not the pages were fetched; any null explorer is passed as is.
            yield return new SafeIterativeTask(() =>
                this.m_sunapiMotionDetection.GetHardwareMotionDetectionCaps(responseMsg, attributesExplorer, cgiExplorer));

            // After the query, a missing event parser, or one without motion support, sets
            // HardwareMotion to false on every video encoder, overriding whatever the query found.
            if (this.m_eventParser == null || !this.m_eventParser.SupportsMotion)
            {
                // Might be a cam without sunapi and motion, mark all motion as un-supported
                foreach (var config in m_capsBuilder.Configuration.GetSubEntityCapsConfigurationList(
                                            EntityType.VideoEncoder))
                {
                    config.Capabilities.UpdateOrAdd(
                    ParameterType.HardwareMotion,
                    false);
                }
            }
        }

        /// <summary>
        /// This method is used to get ptz specific capabilities from the remote device.
        /// </summary>
        /// <param name="responseMsg">Response Message</param>
        /// <returns>Iteration Task</returns>
        protected override IEnumerator<ITask> GetPtzCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(
                MODULE,
                m_unitGuid,
                "SamsungUnit::GetPtzCaps: Entry.");

            // The first PtzMotor sub-entity config serves as the template.
            var defaultCapsConfig = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.PtzMotor);

            if (defaultCapsConfig == null)
            {
                // With no PtzMotor config, an empty one stands in, so detection still runs and
                // m_samsungPtz is still built, while m_inhibitPtz keeps PTZ caps from being
                // published.
                defaultCapsConfig = new EntityCapsConfiguration();
                m_inhibitPtz = true;
                DebugTrace.Info(MODULE, m_unitGuid, "SamsungUnit::GetPtzCaps: No ptz motor sub entity configuration " +
                "defined, PtzMotor will not be created.");
            }

            // Detection works on a copy so GetPtzType and CreatePtzType do not change the stored
            // template; only the SPE-101 path replaces the stored PtzMotor config in the builder.
            var tempCapsConfig = new EntityCapsConfiguration(defaultCapsConfig);

            // ReferenceWrapper carries the string result out of the GetPtzType iterator, because
            // iterator methods cannot have ref or out parameters.
            var ptzType = new ReferenceWrapper<string>(string.Empty);

            yield return new SafeIterativeTask(() =>
                GetPtzType(responseMsg, tempCapsConfig, ptzType));

            yield return new SafeIterativeTask(() =>
                CreatePtzType(responseMsg, tempCapsConfig, ptzType.Reference));

            // m_samsungPtz is null if CreatePtzType reached its default case. GetPtzType only
            // produces the three known constants or an XML-supplied PtzControlType1 value, so an
            // unexpected value in the XML leaves the unit without PTZ.
            if (m_samsungPtz == null)
            {
                DebugTrace.Warning(MODULE, m_unitGuid, "SamsungUnit::GetPtzCaps: Unknown PTZ type " + ptzType.Reference + ", no PTZ created.");
                // The status is reset to OK so a missing PTZ is not reported as an error.
                responseMsg.ResetToOkStatus();
                yield break;
            }

            // The PTZ object reads its caps before IsPtzSupported is tested below.
            yield return new SafeIterativeTask(() => m_samsungPtz.GetPtzCaps(responseMsg));

            if (m_samsungPtz.IsPtzSupported && !m_inhibitPtz)
            {
                // Get the PTZ capability.
                SunapiHelpers.UpdatePtzCapabilities(
                    m_samsungPtz,
                    m_capsBuilder,
                    defaultCapsConfig);
            }

            // Update encoder-specific PTZ capabilities
            UpdateEncoderCaps(!m_inhibitPtz);
            // Any error left by the PTZ queries is cleared, so PTZ problems never fail GetPtzCaps.
            responseMsg.ResetToOkStatus();

            DebugTrace.Info(
                MODULE,
                m_unitGuid,
                "SamsungUnit::GetPtzCaps: Exit.");
        }

        /// <summary>
        /// Gets the imaging specific caps from the unit.
        /// </summary>
        /// <param name="responseMsg">Response Message</param>
        /// <returns>Iteration Task</returns>
        protected override IEnumerator<ITask> GetImagingCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(
                MODULE,
                m_unitGuid,
                "SamsungUnit::GetImagingCaps: Entry.");

            // Get the digital image stabilisation caps.
            var fIsImageStabilisationSupported = false;
            // Values used when stabilisation cannot be queried: not supported, mode Off.
            var stabilizationMode = ImageryMode.Off;

            ParamValuePair pair = null;
            // Stores DisableVideoAttributesControl in the field so SetConfig_VideoAttributes later
            // follows the same setting; an absent entry leaves the field as it was.
            if (m_capsBuilder.Configuration.InternalCapabilities.TryGetValue(ParameterType.DisableVideoAttributesControl, out pair))
            {
                pair.TryGetBoolValue(ref m_fDisableImageStabilisation);
            }

            bool fIsPipeliningSupport = false;
            if (m_capsBuilder.Configuration.InternalCapabilities.TryGetValue(ParameterType.IsPipeliningSupport, out pair))
            {
                pair.TryGetBoolValue(ref fIsPipeliningSupport);
            }

            // The channel-0 stabilisation view is requested only when pipelining is off and the
            // feature is not disabled.
            if (!fIsPipeliningSupport && !m_fDisableImageStabilisation)
            {
                var requestMsgDisStatus = new SunapiCgiRequestMsg(
                       this.m_connectParams,
                       SunapiMsgCgi.Option,
                       SunapiMsgSubmenu.DigitalImageStabilization,
                       SunapiMsgAction.View,
                       new SunapiValuePairList { ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, "0") });

                var disConfigStatus = new SunapiHttpResponseMsg();
                yield return new SafeIterativeTask(() => this.m_sunapiPageRetriever.GetWebPage(
                        requestMsgDisStatus,
                        responseMsg,
                        disConfigStatus));

                // The reply counts only when the request succeeded, carries no ErrorCode and
                // OptionStatus parses with bool.TryParse, which ignores case. "True" gives
                // supported and On; "false" gives supported and Off; any other value leaves not
                // supported and Off.
                if (responseMsg.IsOk() && !disConfigStatus.Contains(SunapiMsgParam.ErrorCode))
                {
                    bool parsedValue = false;

                    if (bool.TryParse(disConfigStatus.Params.GetValue(SunapiMsgParam.OptionStatus), out parsedValue))
                    {
                        if (parsedValue)
                        {
                            stabilizationMode = ImageryMode.On;
                        }

                        fIsImageStabilisationSupported = true;
                    }
                }
            }

            // Visits every video encoder config; the stabilisation result above is shared by all
            // of them.
            foreach (
                var xVideoEncoderConfig in
                m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.FindAll(
                    item => item.Type == EntityType.VideoEncoder))
            {
                // Imaging controls are built only when the base class has an imaging service.
                if (m_imagingService != null)
                {
                    // Keeps the session alive before each encoder's imaging round trip.
                    KeepCurrentSessionTransactionAlive(responseMsg);
                    var xVsToken =
                        xVideoEncoderConfig.InternalCapabilities.GetPairOfType(ParameterType.VideoSourceToken).Value;
                    // Keyed by video source token, so encoders sharing a source share one entry,
                    // and the control built last replaces earlier ones.
                    this.m_imagingControls[xVsToken] = new OnvifImagingControl(xVsToken, m_imagingService, this);
                    var imagingResponse = new ResponseMsg();
                    yield return new SafeIterativeTask(
                                        () => this.m_imagingControls[xVsToken].GetCapabilities(xVideoEncoderConfig, imagingResponse));

                    if (!imagingResponse.IsOk())
                    {
                        // A null entry marks the source as unusable; SetConfig_VideoAttributes
                        // checks for it and logs an error instead of forwarding.
                        this.m_imagingControls[xVsToken] = null;
                        DebugTrace.Error(
                            MODULE,
                            m_unitGuid,
                            "SamsungUnit::GetImagingCaps: Unexpected error when getting imaging caps for video source " + xVsToken + "\n" +
                            imagingResponse.ResponseParams.StatusDetails);
                    }
                }

                // Update the imaging related capability params for the video encoder
                var irMode = ImageryMode.Auto;
                // These four values are written for every encoder whether or not an imaging
                // service exists; IrMode is always Auto and DisableColorControl always false here.
                xVideoEncoderConfig.Capabilities.UpdateOrAdd(
                                            ParameterType.IsSupportStabilization,
                                            fIsImageStabilisationSupported);
                xVideoEncoderConfig.Capabilities.UpdateOrAdd(
                                            ParameterType.IrMode,
                                            (int)irMode);
                xVideoEncoderConfig.Capabilities.UpdateOrAdd(
                                            ParameterType.StabilizerMode,
                                            (int)stabilizationMode);
                xVideoEncoderConfig.Capabilities.UpdateOrAdd(
                                            ParameterType.DisableColorControl,
                                            false);
            }

            DebugTrace.Info(
                MODULE,
                m_unitGuid,
                "SamsungUnit::GetImagingCaps: Exit.");
        }

        /// <summary>
        /// Gets the unit specific capabilities by querying the sunapi of the unit.
        /// </summary>
        /// <param name="responseMsg">Response Message</param>
        /// <returns>Iteration Task</returns>
        protected override IEnumerator<ITask> GetDriverSpecificCaps(ResponseMsg responseMsg)
        {
            /////////////////////////////////////////////////////////
            // Query the VideoEncoder Specific Capabilities.
            /////////////////////////////////////////////////////////

            var videoEncoderCapsConfigurations =
                m_capsBuilder.Configuration.GetSubEntityCapsConfigurationList(EntityType.VideoEncoder).Where(
                    item => item.InternalCapabilities.TryGetValue(ParameterType.EntityIndex, out ParamValuePair index) && index.Value == "0").ToList();

            // Only encoders whose EntityIndex is "0" count; when there are none, nothing is
            // queried or written.
            if (videoEncoderCapsConfigurations.Any())
            {
                // Autorun data is gathered only when a PTZ exists, reports support, and an index-0
                // PtzMotor config exists.
                var ptzCapsConfigurations = m_capsBuilder.Configuration.GetSubEntityCapsConfigurationList(EntityType.PtzMotor).Where(
                    item => item.InternalCapabilities.TryGetValue(ParameterType.EntityIndex, out ParamValuePair index) && index.Value == "0").ToList();
                if (m_samsungPtz != null && m_samsungPtz.IsPtzSupported && ptzCapsConfigurations.Count > 0)
                {
                    EntityCapsConfiguration ptzMotorConfig = ptzCapsConfigurations.First();

                    // Query the ptz Specific Capabilities
                    bool autorunFlag = false;
                    // An explicit PtzAutoRunSupported value in the config overrides what the PTZ
                    // object reports; when it is absent, IsAutoRunSupported is used.
                    if (ptzMotorConfig.Capabilities.TryGetValue(ParameterType.PtzAutoRunSupported, out ParamValuePair autoRunSupported)
                        && autoRunSupported.TryGetBoolValue(ref autorunFlag))
                    {
                        m_specificCaps.Ptz.AutoRunSupported = autorunFlag;
                    }
                    else
                    {
                        m_specificCaps.Ptz.AutoRunSupported = m_samsungPtz.IsAutoRunSupported;
                    }

                    // The autorun config read here becomes the cached baseline that
                    // SetConfig_VideoEncoder compares against.
                    m_specificCaps.Ptz.SupportedAutoRunParams = m_samsungPtz.AutoRunXmlCaps;
                    m_specificConfig.Ptz.AutoRunConfig = m_samsungPtz.AutoRunXmlConfig;
                }

                // Query WISESTREAM supported status and mode
                var requestMsgWiseStream = new SunapiCgiRequestMsg(
                        m_connectParams,
                        SunapiMsgCgi.Media,
                        SunapiMsgSubmenu.WiseStream,
                        SunapiMsgAction.View,
                        new SunapiValuePairList { ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, "0") });

                // The channel-0 WiseStream view is queried whenever an index-0 encoder exists,
                // with or without PTZ.
                var wiseStreamConfigStatus = new SunapiHttpResponseMsg();
                yield return new SafeIterativeTask(() => this.m_sunapiPageRetriever.GetWebPage(
                        requestMsgWiseStream,
                        responseMsg,
                        wiseStreamConfigStatus));

                // pair is null when the reply has no WiseStreamMode; pair?.Value then passes null
                // to Enum.TryParse, which returns false.
                SunapiValuePair pair = wiseStreamConfigStatus.Params.FirstOrDefault(e => e.Param == SunapiMsgParam.WiseStreamMode);

                if (responseMsg.IsOk() && !wiseStreamConfigStatus.Contains(SunapiMsgParam.ErrorCode))
                {
                    // WiseStream is marked supported only when the mode parses as a
                    // WiseStreamMode, and the parsed mode becomes the cached current setting.
                    if (Enum.TryParse(pair?.Value, out WiseStreamMode wiseStreamMode))
                    {
                        m_specificCaps.WizeStreamSupported = true;
                        m_specificConfig.WiseStreamMode = wiseStreamMode;
                        videoEncoderCapsConfigurations.First().Capabilities.UpdateOrAdd(ParameterType.WizeStreamSupported, true);
                    }
                }

                // Serialised after all updates, so the strings reflect the autorun and WiseStream
                // results; both are stored only on the first index-0 encoder.
                var specificCapsXmlStr = XmlInterfaceHelpers.SerializeObject(m_specificCaps);
                var specificConfigXmlStr = XmlInterfaceHelpers.SerializeObject(m_specificConfig);
                videoEncoderCapsConfigurations.First().Capabilities.UpdateOrAdd(
                            ParameterType.VendorSpecificCaps,
                            specificCapsXmlStr);
                videoEncoderCapsConfigurations.First().Capabilities.UpdateOrAdd(
                            ParameterType.VendorSpecificConfig,
                            specificConfigXmlStr);
            }
        }

        /// <summary>
        /// Sets the specific capabilities of the unit by querying the sunapi of the unit.
        /// </summary>
        /// <param name="responseMsg">Response Message</param>
        /// <param name="setConfigParams">Set configuration parameters</param>
        /// <returns>Iteration task status</returns>
        protected override IEnumerator<ITask> SetConfig_VideoAttributes(
            ResponseMsg responseMsg,
            SetConfigParams setConfigParams)
        {
            DebugTrace.Info(
                MODULE,
                m_unitGuid,
                "SamsungUnit::SetConfig_VideoAttributes: Entry.");

            // Stabilisation goes over SUNAPI, so the StabilizerMode entry is removed from the list
            // before the rest goes to the ONVIF imaging control; it is removed even when
            // stabilisation is disabled.
            var stabOnOffParam = setConfigParams.Params.FirstOrDefault(item => item.ParamEnum == ParameterType.StabilizerMode);

            if (stabOnOffParam != null)
            {
                setConfigParams.Params.Remove(stabOnOffParam);

                if (!m_fDisableImageStabilisation)
                {
                    ImageStabilizationMode stabMode;
                    // Case-insensitive parse; ON sends OptionStatus True, and any other parsed
                    // mode sends False.
                    var parseResult = Enum.TryParse(stabOnOffParam.Value, true, out stabMode);

                    // First change the sunapi configuration parameter
                    if (parseResult)
                    {
                        var stabControlParams = new SunapiValuePairList()
                    {
                        ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, "0"),
                        ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(
                            SunapiMsgParam.OptionStatus,
                            stabMode == ImageStabilizationMode.ON ? Boolean.TrueString : Boolean.FalseString),
                    };

                        var requestMsgSetDis = new SunapiCgiRequestMsg(
                       this.m_connectParams,
                       SunapiMsgCgi.Option,
                       SunapiMsgSubmenu.DigitalImageStabilization,
                       SunapiMsgAction.Control, stabControlParams);
                        var internalResponseMessage = new SunapiHttpResponseMsg();

                        yield return new SafeIterativeTask(() => this.m_sunapiPageRetriever.GetWebPage(
                                requestMsgSetDis,
                                responseMsg,
                                internalResponseMessage));

                        // A failed set is only logged; the remaining parameters are still applied
                        // below.
                        if (!responseMsg.IsOk())
                        {
                            DebugTrace.Error(
                                MODULE,
                                m_unitGuid,
                                "SamsungUnit::SetConfig_VideoAttributes: Error while setting image stabilisation on unit.");
                        }
                    }
                    else
                    {
                        DebugTrace.Error(
                            MODULE,
                            m_unitGuid,
                            "SamsungUnit::SetConfig_VideoAttributes: Error while parsing image stabilization value.");
                    }
                }
            }

            // If StabilizerMode was the only entry, the imaging control is not called at all.
            if (setConfigParams.Params.Count > 0)
            {
                // The target encoder is looked up by entity GUID, and its video source token
                // selects the imaging control built in GetImagingCaps.
                var currentEntityCaps = this.Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);

                ParamValuePair encoderVSToken;
                if (currentEntityCaps.InternalParams.TryGetValue(ParameterType.VideoSourceToken, out encoderVSToken))
                {
                    var imagingControl = this.m_imagingControls[encoderVSToken.Value];
                    if (imagingControl != null)
                    {
                        var imagingResponse = new ResponseMsg();
                        yield return new SafeIterativeTask(() => imagingControl.SetConfig(setConfigParams.Params, imagingResponse));

                        // Imaging failures are only logged; responseMsg is not updated from
                        // imagingResponse.
                        if (!imagingResponse.IsOk())
                        {
                            DebugTrace.Error(
                                MODULE,
                                m_unitGuid,
                                "SamsungUnit::SetConfig_VideoAttributes: Error while setting configuration:\n" + imagingResponse.ResponseParams.StatusDetails);
                        }
                    }
                    else
                    {
                        DebugTrace.Error(
                            MODULE,
                            m_unitGuid,
                            "SamsungUnit::SetConfig_VideoAttributes: Unable to find video imaging control for encoder" +
                            currentEntityCaps.Guid);
                    }
                }
                else
                {
                    DebugTrace.Error(
                        MODULE,
                        m_unitGuid,
                        "SamsungUnit::SetConfig_VideoAttributes: Unable to find video source token for encoder" +
                        currentEntityCaps.Guid);
                }
            }

            DebugTrace.Info(
                MODULE,
                m_unitGuid,
                "SamsungUnit::SetConfig_VideoAttributes: Exit.");
        }

        /// <summary>
        /// Sets the parameters of the video encoder.
        /// </summary>
        /// <param name="responseMsg">Response message to hold the response</param>
        /// <param name="setConfigParams">The config params.</param>
        /// <returns>Returns the enumerator</returns>
        protected override IEnumerator<ITask> SetConfig_VideoEncoder(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // Standard ONVIF encoder settings are applied first; the vendor-specific part below
            // runs whatever the base result was.
            yield return new SafeIterativeTask(() => base.SetConfig_VideoEncoder(responseMsg, setConfigParams));

            // Only a non-empty VendorSpecificConfig triggers the SUNAPI part; otherwise the base
            // result is returned unchanged.
            if (setConfigParams.Params.TryGetValue(ParameterType.VendorSpecificConfig, out ParamValuePair specificConfigXmlStr) &&
                !string.IsNullOrEmpty(specificConfigXmlStr.Value))
            {
                SunapiVideoEncoderSpecificXmlConfig specificXmlConfig;

                try
                {
                    specificXmlConfig = (SunapiVideoEncoderSpecificXmlConfig)XmlInterfaceHelpers.XMLDeSerializeObject(
                        specificConfigXmlStr.Value,
                        typeof(SunapiVideoEncoderSpecificXmlConfig));
                }
                catch (Exception)
                {
                    DebugTrace.Warning(MODULE, m_unitGuid, "SamsungUnit::SetConfig_VideoEncoder: " +
                        "SunapiVideoEncoderSpecificXmlConfig deserialization failed");
                    // Unparsable XML ends the call with UnknownError before anything is sent to
                    // the unit.
                    responseMsg.SetErrorInfo(StatusCode.UnknownError, "SamsungUnit::SetConfig_VideoEncoder: " +
                        "SunapiVideoEncoderSpecificXmlConfig deserialization failed");
                    yield break;
                }

                if (specificXmlConfig != null)
                {
                    // Set PTZ autorun
                    if (m_specificCaps.Ptz.AutoRunSupported)
                    {
                        // Autorun is sent only when the incoming XML has an autorun config that
                        // differs from the cached one; a null cached config counts as different.
                        // The cache is updated after the call whether or not it succeeded.
                        if (specificXmlConfig.Ptz?.AutoRunConfig != null &&
                                !(m_specificConfig.Ptz.AutoRunConfig?.Equals(specificXmlConfig.Ptz.AutoRunConfig) ?? false))
                        {
                            yield return new SafeIterativeTask(() =>
                                m_samsungPtz.SetSpecificConfig(responseMsg, specificXmlConfig.Ptz.AutoRunConfig));

                            m_specificConfig.Ptz.AutoRunConfig = specificXmlConfig.Ptz.AutoRunConfig;
                        }
                    }

                    // Set WiseStream mode
                    if (m_specificCaps.WizeStreamSupported &&
                        (m_specificConfig.WiseStreamMode != specificXmlConfig.WiseStreamMode))
                    {
                        // WiseStream is sent on channel 0 only when it is supported and the mode
                        // differs from the cached one, using the enum member name as the Mode
                        // value.
                        var setWiseStreamParams = new SunapiValuePairList()
                            {
                                    ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, "0"),
                                    ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(
                                                SunapiMsgParam.Mode,
                                                specificXmlConfig.WiseStreamMode.ToString()),
                            };

                        var requestMsgWiseStream = new SunapiCgiRequestMsg(
                              this.m_connectParams,
                              SunapiMsgCgi.Media,
                              SunapiMsgSubmenu.WiseStream,
                              SunapiMsgAction.Control,
                              setWiseStreamParams);
                        var wiseStreamConfigStatus = new SunapiHttpResponseMsg();
                        yield return new SafeIterativeTask(() => this.m_sunapiPageRetriever.GetWebPage(
                                requestMsgWiseStream,
                                responseMsg,
                                wiseStreamConfigStatus));

                        // On failure the call ends with UnknownError and the cached mode keeps its
                        // old value, so the next call sends the change again.
                        if (!responseMsg.IsOk() || wiseStreamConfigStatus.Contains(SunapiMsgParam.ErrorCode))
                        {
                            DebugTrace.Warning(MODULE, m_unitGuid, "SamsungUnit::SetConfig_VideoEncoder: " +
                                "Failed to set WiseStream mode.");
                            responseMsg.SetErrorInfo(StatusCode.UnknownError, "SamsungUnit::SetConfig_VideoEncoder: " +
                                "Failed to set WiseStream mode.");
                            yield break;
                        }

                        m_specificConfig.WiseStreamMode = specificXmlConfig.WiseStreamMode;
                    }
                }

                // Reaching this point clears any error status, including one left by the base call
                // or the autorun step.
                responseMsg.ResetToOkStatus();
            }
        }

        /// <summary>
        /// Determines the PTZ type supported in the camera.
        /// </summary>
        /// <param name="responseMsg">The object for holding the response.</param>
        /// <param name="capsConfiguration">The caps configuration for holding the caps.</param>
        /// <param name="ptzType">The string that represents the PTZ Caps.</param>
        /// <returns>An Iterator.</returns>
        private IEnumerator<ITask> GetPtzType(ResponseMsg responseMsg, EntityCapsConfiguration capsConfiguration,
            ReferenceWrapper<string> ptzType)
        {
            // PTZ58x is defined in XML file because attribute.cgi has no information.
            ParamValuePair ptzControlType1;
            // Detection order: an explicit PtzControlType1 in the config comes first, then a model
            // equal to SPE-101 ignoring case, then a SUNAPI PTZSupport probe. Example: model
            // "spe-101" with no PtzControlType1 gives PTZ_Spe101 without any request.
            if (capsConfiguration.InternalCapabilities.TryGetValue(
                        ParameterType.PtzControlType1,
                        out ptzControlType1))
            {
                // Taken as is, so any value that matches none of the three constants sends
                // CreatePtzType to its default case.
                ptzType.Reference = ptzControlType1.Value;
            }
            else
            {
                ParamValuePair model = this.CapsBuilder.Configuration.Capabilities.GetPairOfType(ParameterType.CAM_MODEL);
                if (!string.IsNullOrEmpty(model.Value) &&
                                model.Value.Equals(PTZ_Spe101, StringComparison.InvariantCultureIgnoreCase))
                {
                    ptzType.Reference = PTZ_Spe101;
                }
                else
                {
                    var requestMsgPtzSupport = new SunapiAttributesRequestMsg(
                                m_connectParams,
                                "attributes/PTZSupport");
                    var internalResponseMsgPtzSupport = new SunapiHttpResponseMsg();
                    yield return new SafeIterativeTask(() =>
                        m_sunapiPageRetriever.GetWebPage(
                            requestMsgPtzSupport,
                            responseMsg,
                            internalResponseMsgPtzSupport));

                    // A successful reply without ErrorCode means SUNAPI PTZ; any failure is
                    // cleared and falls back to PTZ_Type2, so this path always ends with one of
                    // the known types.
                    if (responseMsg.IsOk() && !internalResponseMsgPtzSupport.Contains(SunapiMsgParam.ErrorCode))
                    {
                        ptzType.Reference = PTZ_Sunapi;
                    }
                    else
                    {
                        responseMsg.ResetToOkStatus();
                        ptzType.Reference = PTZ_Type2;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the appropriate Ptz device.
        /// </summary>
        /// <param name="responseMsg">The object for holding the response</param>
        /// <param name="capsConfiguration">The caps configuration that contains the capability values as name-value pair.</param>
        /// <param name="ptzType">The string that represents the PTZ type.</param>
        /// <returns>An iterator.</returns>
        private IEnumerator<ITask> CreatePtzType(ResponseMsg responseMsg, EntityCapsConfiguration capsConfiguration, string ptzType)
        {
            // Only these three constants produce a PTZ object; the string comparison is ordinal
            // and case-sensitive.
            switch (ptzType)
            {
                case PTZ_Type2:
                    {
                        // The only place m_pageRetriever is used.
                        m_samsungPtz = new SamsungType2Ptz(this, m_connectParams, m_dispatcherQueue, m_pageRetriever);
                        break;
                    }

                case PTZ_Spe101:
                    {
                        // Lens caps are filled on a further copy, which then replaces the stored
                        // PtzMotor config in the builder, so this case, unlike the others, changes
                        // stored caps.
                        var tempCapsConfig = new EntityCapsConfiguration(capsConfiguration);

                        yield return new SafeIterativeTask(() => tempCapsConfig.UpdateLensCapabilities(responseMsg, this));

                        m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.Remove(
                            m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.PtzMotor));
                        m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.Add(tempCapsConfig);

                        capsConfiguration = tempCapsConfig;
                        // Wraps the first PTZ control held by the base class, or null when that
                        // collection is empty.
                        m_samsungPtz = new SamsungSpe101Ptz(this, m_connectParams, m_ptz.Values.FirstOrDefault(), m_dispatcherQueue);
                        break;
                    }

                case PTZ_Sunapi:
                    {
                        // IsSupportFocus stays false when the entry is absent.
                        var isSupportFocus = false;
                        ParamValuePair supportFocus;
                        capsConfiguration.InternalCapabilities.TryGetValue(ParameterType.IsSupportFocus, out supportFocus);
                        if (supportFocus != null)
                        {
                            supportFocus.TryGetBoolValue(ref isSupportFocus);
                        }

                        var sunapiUnitInfo = new SunapiUnitInfo(
                            this.m_connectParams,
                            MODULE,
                            this.m_unitGuid,
                            this.m_capsBuilder);
                        // Uses channel 0 and shares the SUNAPI retriever with the rest of the
                        // unit.
                        m_samsungPtz = new SamsungSunapiPtz(
                            m_dispatcherQueue,
                            sunapiUnitInfo,
                            0,
                            isSupportFocus,
                            m_sunapiPageRetriever);
                        break;
                    }

                default:
                    {
                        // Null tells GetPtzCaps that the type was unknown.
                        m_samsungPtz = null;
                        break;
                    }
            }
        }

        /// <summary>
        /// This method updates encoder-wise capabilities from Ptz caps parsing.
        /// </summary>
        /// <param name="ptzSelected">Indicating if Ptz is selected</param>
        private void UpdateEncoderCaps(bool ptzSelected)
        {
            // Only the first video encoder config is updated, and nothing happens without one.
            // m_samsungPtz must already be set, as it is when GetPtzCaps calls this.
            var encoderCaps = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.VideoEncoder);

            if (encoderCaps == null)
            {
                return;
            }

            // SimpleFocus is supported for all non-PTZ models
            string unsupportedFocus = "";
            // With PTZ selected the list stays empty. Example: an SNF model, which is inhibited,
            // whose PTZ object supports simple focus passes "SimpleFocus;" to the helper by ref.
            if (m_samsungPtz.IsSimpleFocusSupported && !ptzSelected)
            {
                unsupportedFocus += "SimpleFocus;";
            }

            // Update for Encoder
            SunapiHelpers.UpdateNegativeSupportCheck(encoderCaps, ParameterType.AttributePanTiltUnsupport, ref unsupportedFocus);
        }

        /// <summary>
        /// Gets or creates the specific motion detection configuration.
        /// </summary>
        /// <param name="responseMsg">The response message to store the response.</param>
        /// <param name="setConfigParams">The config params that need to be applied.</param>
        /// <returns>An iterator.</returns>
        private IEnumerator<ITask> ApplyMotionConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // Passed to the media clients as a callback. It forwards to the motion detection when
            // GetHardwareMotionDetectionCaps created one; otherwise it logs an error and leaves
            // responseMsg unchanged.
            if (m_sunapiMotionDetection != null)
            {
                yield return new SafeIterativeTask(() => m_sunapiMotionDetection.ApplyMotionConfig(
                                                                                responseMsg, setConfigParams));
            }
            else
            {
                DebugTrace.Error(MODULE, m_unitGuid, "SamsungUnit::SetConfig_VideoStream: motion detection config cannot be applied.");
            }
        }
    }
}
