namespace ONVIFUnitDriver.MediaClient
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Ccr.Core;
    using ONVIFCommunicationLayer;
    using ONVIFCommunicationLayer.Media;
    using ONVIFCommunicationLayer.ServiceWrappers;
    using OnvifCommon;
    using OnvifServicesLatest;
    using UnitDriverBase;
    using UnitDriverBase.Helpers;
    using UnitDriverCommon;
    using OnvifServicesLatest.Media;
    #endregion

    public partial class Media1Client : IMediaClient, IDisposable
    {
        #region Fields

        protected Guid m_unitGuid;

        protected EntityCapsBuilder m_capsBuilder;

        protected MediaClientCcr m_mediaService;

        protected MediaCapabilities m_mediaCapabilities;

        protected VideoEncoderConfigurationOptions m_videoEncoderConfigurationOptions;

        protected List<VideoEncoderConfiguration> m_videoEncoderConfigList;

        protected List<VideoSource> m_videoSourceList;

        protected List<VideoSourceConfiguration> m_videoSourceConfigList;

        private AudioEncoderConfigurationOptions m_audioEncoderConfigurationOptions;

        private List<AudioEncoderConfiguration> m_audioEncoderConfigList;

        private List<AudioSource> m_audioSourceList;

        private List<AudioSourceConfiguration> m_audioSourceConfigList;


        /// <summary>
        /// Per-token options from GetAudioEncoderConfigurationOptions. Each entry is refreshed on
        /// every caps build that runs with both encodings enabled.
        /// </summary>
        private Dictionary<string, AudioEncoderConfigurationOptions> m_audioEncoderConfigurationSpecificOptions =
            new Dictionary<string, AudioEncoderConfigurationOptions>();

        /// <summary>
        /// Scale factors for bit rate and sample rate values exchanged with the device. They are
        /// set outside the methods shown here.
        /// </summary>
        private int m_bitRateMultiplicationFactor;

        private int m_sampleRateMultiplicationFactor;

        private AudioDecoderConfigurationOptions m_audioDecoderConfigurationOptions;

        private List<AudioDecoderConfiguration> m_audioDecoderConfigList;

        private List<AudioOutput> m_audioOutputList;

        private List<AudioOutputConfiguration> m_audioOutputConfigList;

        protected EntityCapsConfiguration m_defaultVideoEncoderConfig;

        private EntityCapsConfiguration m_defaultH264VideoStreamConfig;

        private EntityCapsConfiguration m_defaultMpeg4VideoStreamConfig;

        private EntityCapsConfiguration m_defaultMjpegVideoStreamConfig;

        private KeepCurrentSessionTransactionAliveDelegate KeepCurrentSessionTransactionAlive;

        private bool m_isDisposed;

        protected Dictionary<string, Profile> m_profilesDict =
            new Dictionary<string, Profile>();

        private Dictionary<string, VideoEncoderConfiguration> m_desiredVECDict =
            new Dictionary<string, VideoEncoderConfiguration>();

        private Dictionary<string, AudioEncoderConfiguration> m_desiredAECDict =
            new Dictionary<string, AudioEncoderConfiguration>();

        /// <summary>
        /// Starts at 1. It is used as a counter for audio encoder configurations.
        /// </summary>
        private uint m_aecNumber = 1;

        #endregion

        #region Constructors

        public Media1Client(
            Guid unitGuid,
            EntityCapsBuilder capsBuilder,
            DispatcherQueue dispatcherQueue,
            OnvifConnectParams connectParams,
            MediaCapabilities mediaCapabilities,
            KeepCurrentSessionTransactionAliveDelegate keepCurrentSessionTransactionAlive)
        {
            // The service address comes from the capabilities. They are kept for later support
            // checks.
            m_mediaService = new MediaClientCcr(dispatcherQueue, connectParams, mediaCapabilities.XAddr, false);
            m_mediaCapabilities = mediaCapabilities;
            m_unitGuid = unitGuid;
            m_capsBuilder = capsBuilder;
            KeepCurrentSessionTransactionAlive = keepCurrentSessionTransactionAlive;
        }

        public Media1Client(
            Guid unitGuid,
            EntityCapsBuilder capsBuilder,
            DispatcherQueue dispatcherQueue,
            OnvifConnectParams connectParams,
            string XAddr,
            OnvifServicesLatest.Media.Capabilities mediaCapabilities,
            KeepCurrentSessionTransactionAliveDelegate keepCurrentSessionTransactionAlive)
        {
            m_mediaService = new MediaClientCcr(dispatcherQueue, connectParams, XAddr, false);
            m_unitGuid = unitGuid;
            m_capsBuilder = capsBuilder;
            KeepCurrentSessionTransactionAlive = keepCurrentSessionTransactionAlive;
            // The capabilities are derived from the address and the media capabilities, not taken
            // from the arguments as given. The media service still uses this address directly.
            SetMediaCapabilities(XAddr, mediaCapabilities);
        }

        #endregion

        #region Public Methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Safe to call more than once: only the first call disposes the media service.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_isDisposed) return;

            if (disposing)
            {
                if (m_mediaService != null)
                {
                    m_mediaService.Dispose();
                }
            }

            m_isDisposed = true;
        }

        #endregion



        #region Public Methods

        /// <summary>
        /// Builds audio input caps from the device's media service. Steps: load the audio entities,
        /// narrow the encodings, map sources to profiles and then to encoder configurations, build
        /// caps, apply the initial config, swap them into the caps builder, and refresh the profile
        /// cache. Any failure is reported through responseMsg, and the caps are left unchanged.
        /// </summary>
        public IEnumerator<ITask> GetAudioEncoderCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::GetAudioEncoderCaps: Entry.");

            // Caps can only be built when the unit already holds a default audio encoder entry.
            // Without one the device is never queried.
            if (m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.AudioEncoder) == null)
            {
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "No default configuration for audio encoder in caps.");
                DebugTrace.Warning(Global.ModuleName, m_unitGuid,
                    "Media1Client::GetAudioEncoderCaps: No default configuration for audio encoder in caps.");
                yield break;
            }

            // Fills the audio source, source configuration, encoder configuration and options
            // fields used below. It must run before IsAudioSupported and every mapping step.
            yield return new SafeIterativeTask(() => GetAudioEntities(responseMsg));

            if (IsAudioSupported())
            {
                bool g711Supported;
                bool aacSupported;

                GetUnitConfigAudioEncodingSupported(out g711Supported, out aacSupported);

                // Logged only; the call goes on with whatever encoding is still enabled. When both
                // are missing, the message names only aac.
                if (!g711Supported || !aacSupported)
                {
                    DebugTrace.Warning(Global.ModuleName, m_unitGuid, "Media1Client::GetAudioEncoderCaps: ",
                        string.Format("Could not find encoding {0} in the UnitConfiguration. Disabling this encoding",
                        g711Supported ? "aac" : "g711"));
                }


                // The unit configuration flags are narrowed by what the device reports. An
                // encoding stays enabled only if both the unit configuration and the device's
                // general options list it.
                g711Supported &= m_audioEncoderConfigurationOptions.Options.Any(
                    option => option.Encoding == AudioEncoding.G711);
                aacSupported &= m_audioEncoderConfigurationOptions.Options.Any(
                    option => option.Encoding == AudioEncoding.AAC);

                List<AudioSourceConfiguration> tempAudioSourceConfigurationList;

                OnvifMediaHelpers.MapAudioSourcesToCompatibleConfigurations(m_audioSourceList, m_audioSourceConfigList,
                    out tempAudioSourceConfigurationList);

                if (tempAudioSourceConfigurationList == null || tempAudioSourceConfigurationList.Count == 0)
                {
                    DebugTrace.Warning(Global.ModuleName, m_unitGuid,
                        "Media1Client::GetAudioEncoderCaps: Should have at least one audio source and one audio source config.");
                }

                List<Profile> newProfileList;

                OnvifMediaHelpers.MapProfilesToAudioSourceConfigurations(
                    tempAudioSourceConfigurationList,
                    out newProfileList);

                // Fewer profiles than compatible source configurations means some audio input will
                // get no encoder. This is logged only, and mapping continues with the profiles
                // there are.
                if (newProfileList == null || tempAudioSourceConfigurationList == null ||
                    newProfileList.Count < tempAudioSourceConfigurationList.Count)
                {
                    DebugTrace.Warning(Global.ModuleName, m_unitGuid,
                        "Media1Client::GetAudioEncoderCaps: Should have at least one audio encoder to create per input.");
                }

                IList<AudioEncoderConfiguration> audioEncoderConfigs = null;
                var allEncodingSupported = g711Supported && aacSupported;

                if (allEncodingSupported)
                {
                    foreach (var aec in m_audioEncoderConfigList)
                    {
                        AudioEncoderConfigurationOptions specificOptions = null;

                        // Called once per configuration before each options request, keeping the
                        // session transaction alive across a loop that may take several round
                        // trips.
                        KeepCurrentSessionTransactionAlive(responseMsg);

                        yield return Arbiter.Choice(
                            m_mediaService.GetAudioEncoderConfigurationOptionsCcr(
                                new GetAudioEncoderConfigurationOptions() { ConfigurationToken = aec.token }),
                            (GetAudioEncoderConfigurationOptionsResponse result) =>
                            {
                                specificOptions = result != null ? result.Options : null;
                            },
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                        // With both encodings enabled, one configuration without usable specific
                        // options ends the whole call with InvalidParams. The caps list and the
                        // profile dictionary are then left as they were.
                        if (!responseMsg.IsOk() || specificOptions == null || !specificOptions.Options.Any())
                        {
                            DebugTrace.Warning(Global.ModuleName, m_unitGuid,
                                string.Format("Media1Client::GetAudioEncoderCaps: Unable to get AudioEncoderConfigurationOptions for AEC: {0}. Audio-in cannot be supported.", aec.token));
                            responseMsg.SetErrorInfo(StatusCode.InvalidParameter,
                                string.Format("Unable to get AudioEncoderConfigurationOptions for AEC: {0}. Audio-in cannot be supported.", aec.token));
                            yield break;
                        }

                        // Keyed by configuration token, so a repeated call replaces earlier
                        // options rather than adding a duplicate entry.
                        m_audioEncoderConfigurationSpecificOptions.UpdateOrAdd(aec.token, specificOptions);
                    }

                    // When both encodings are enabled, configurations whose specific options offer
                    // both G711 and AAC are placed first, so profile mapping tries them before
                    // single-encoding ones. Example: options listing G711 and AAC count 2, a
                    // G711-only one counts 1, so the first goes ahead. The dictionary lookup
                    // relies on the loop above having stored options for every token in
                    // m_audioEncoderConfigList.
                    audioEncoderConfigs = m_audioEncoderConfigList
                        .OrderByDescending(config => m_audioEncoderConfigurationSpecificOptions[config.token].Options
                            .GroupBy(option => option.Encoding)
                            .Count(aecGroup => aecGroup.Key == AudioEncoding.G711 || aecGroup.Key == AudioEncoding.AAC))
                        .ToList();
                }
                else
                {
                    // Without both encodings the device's own order is kept and no
                    // per-configuration options are requested.
                    audioEncoderConfigs = m_audioEncoderConfigList;
                }

                OnvifMediaHelpers.MapProfilesToCompatibleAudioEncoderConfigurations(
                    audioEncoderConfigs,
                    allEncodingSupported,
                    ref newProfileList);

                if (newProfileList == null || newProfileList.Count == 0)
                {
                    DebugTrace.Warning(Global.ModuleName, m_unitGuid,
                        "Media1Client::GetAudioEncoderCaps: Could not map any profile to an audio encoder configuration.");
                }

                List<EntityCapsConfiguration> encodersCaps = null;
                if (newProfileList != null && newProfileList.Count > 0)
                {
                    encodersCaps = BuildAudioEncodersCaps(newProfileList, g711Supported, aacSupported);
                }

                if (encodersCaps == null || encodersCaps.Count == 0)
                {
                    responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Unable to create audio encoder caps.");
                    DebugTrace.Warning(Global.ModuleName, m_unitGuid,
                        "Media1Client::GetAudioEncoderCaps: Unable to create audio encoder caps.");
                    yield break;
                }

                // Runs before the caps list is replaced, so the initial unit audio configuration
                // is built from the new caps while the old audio encoder entries are still
                // present.
                yield return new SafeIterativeTask(() => UpdateUnitInitialAudioConfig(responseMsg, encodersCaps));

                // All audio encoder entries are removed and replaced by the new set, so repeated
                // calls never build up duplicates. This point is reached only with at least one
                // new entry.
                m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(
                    item => item.Type == EntityType.AudioEncoder);
                m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.AddRange(encodersCaps);


                // Profiles are fetched again after mapping so the cached dictionary reflects the
                // device's current profiles. A failed request leaves the dictionary as it was, and
                // the error stays recorded on responseMsg.
                Profile[] profiles = null;

                // send GetProfiles request
                yield return Arbiter.Choice(
                    m_mediaService.GetProfilesCcr(new GetProfiles()),
                    (Profile[] result) =>
                    {
                        profiles = result;
                    },
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                if (profiles != null)
                {
                    UpdateProfileDict(profiles);
                }
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Audio not supported for device.");
                DebugTrace.Warning(Global.ModuleName, m_unitGuid, "Media1Client::GetAudioEncoderCaps: Audio not supported for device.");
                yield break;
            }

            DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::GetAudioEncoderCaps: Exit.");
        }

        /// <summary>
        /// Audio output counterpart of GetAudioEncoderCaps. Outputs are mapped to output
        /// configurations, then to profiles, then to decoder configurations, and the result
        /// replaces every Audio_Output entry in the caps builder.
        /// </summary>
        public IEnumerator<ITask> GetAudioDecoderCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::GetAudioDecoderCaps: Entry.");

            if (m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.AudioDecoder) == null)
            {
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "No default configuration for audio encoder in caps.");
                DebugTrace.Warning(Global.ModuleName, m_unitGuid,
                    "Media1Client::GetAudioDecoderCaps: No default configuration for audio encoder in caps.");
                yield break;
            }

            // Must fill the audio output, output configuration and decoder configuration fields
            // before IsAudioOutputSupported and the mapping steps read them.
            yield return new SafeIterativeTask(() => GetAudioOutputEntities(responseMsg));

            if (IsAudioOutputSupported())
            {
                List<AudioOutputConfiguration> tempAudioOutputConfigurationList;

                OnvifMediaHelpers.MapAudioOutputToCompatibleConfigurations(m_audioOutputList, m_audioOutputConfigList,
                    out tempAudioOutputConfigurationList);

                if (tempAudioOutputConfigurationList == null || tempAudioOutputConfigurationList.Count == 0)
                {
                    DebugTrace.Warning(Global.ModuleName, m_unitGuid,
                        "Media1Client::GetAudioDecoderCaps: Should have at least one audio output and one audio output config.");
                }

                List<Profile> newProfileList;

                OnvifMediaHelpers.MapProfilesToAudioOutputConfigurations(
                    tempAudioOutputConfigurationList,
                    out newProfileList);


                if (newProfileList == null || tempAudioOutputConfigurationList == null ||
                    newProfileList.Count < tempAudioOutputConfigurationList.Count)
                {
                    DebugTrace.Warning(Global.ModuleName, m_unitGuid,
                        "Media1Client::GetAudioDecoderCaps: Should have at least one audio profile to create per output.");
                }

                // Unlike the encoder path, decoder configurations are mapped in the device's own
                // order, with no per-configuration options request.
                OnvifMediaHelpers.MapProfilesToCompatibleAudioDecoderConfigurations(
                    m_audioDecoderConfigList,
                    ref newProfileList);

                if (newProfileList == null || newProfileList.Count == 0)
                {
                    DebugTrace.Warning(Global.ModuleName, m_unitGuid,
                        "Media1Client::GetAudioDecoderCaps: Could not map any profile to an audio decoder configuration.");
                }

                List<EntityCapsConfiguration> decodersCaps = null;
                if (newProfileList != null && newProfileList.Count > 0)
                {
                    decodersCaps = BuildAudioDecodersCaps(newProfileList);
                }

                if (decodersCaps == null || decodersCaps.Count == 0)
                {
                    DebugTrace.Warning(Global.ModuleName, m_unitGuid,
                        "Media1Client::GetAudioDecoderCaps: Unable to create audio decoder caps.");
                    responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Unable to create audio decoder caps.");
                    yield break;
                }

                // Applied before the old Audio_Output entries are removed, matching the order used
                // for the audio encoder.
                yield return new SafeIterativeTask(() => UpdateUnitInitialAudioOutputConfig(responseMsg, decodersCaps));

                // Replaces rather than appends, so repeated calls leave one set of audio output
                // entries.
                m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(
                    item => item.Type == EntityType.AudioDecoder);
                m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.AddRange(decodersCaps);


                Profile[] profiles = null;

                // send GetProfiles request
                yield return Arbiter.Choice(
                    m_mediaService.GetProfilesCcr(new GetProfiles()),
                    (Profile[] result) =>
                    {
                        profiles = result;
                    },
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                if (profiles != null)
                {
                    UpdateProfileDict(profiles);
                }
            }
            else
            {
                DebugTrace.Warning(Global.ModuleName, m_unitGuid, "Media1Client::GetAudioDecoderCaps: Audio not supported for device.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Audio not supported for device.");
                yield break;
            }

            DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::GetAudioDecoderCaps: Exit.");
        }

        public IEnumerator<ITask> SetConfig_AudioEncoder(
            ResponseMsg responseMsg,
            SetConfigParams setConfigParams,
            EntityCaps caps)
        {
            DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::SetConfig_AudioEncoder: Entry.");

            // validate caps
            if (caps == null)
            {
                DebugTrace.Warning(Global.ModuleName, m_unitGuid, "Media1Client::SetConfig_AudioEncoder: Invalid params.");
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Video encoder caps is invalid.");
                yield break;
            }

            yield return new SafeIterativeTask(() => SetConfig_AudioEncoder(setConfigParams, responseMsg, caps));

            DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::SetConfig_AudioEncoder: Exit.");
        }

        /// <summary>
        ///     use GetGuaranteedNumberOfVideoEncoderInstances to determine how many video encoder
        ///     entities are supported by device.
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerator<ITask> GetVideoStreamSpecificCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::GetVideoStreamSpecificCaps: Entry.");

            yield return new SafeIterativeTask(() => IterativeGetVideoStreamSpecificCaps(responseMsg));

            DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::GetVideoStreamSpecificCaps: Exit.");
        }

        public IEnumerator<ITask> ChangeCodecs(
            ResponseMsg responseMsg,
            SetConfigParams changeParams,
            EntityCaps caps)
        {
            DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::SetConfig_VideoEncoder: Entry.");

            DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::SetConfig_VideoEncoder: Method not implemented.");

            DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::SetConfig_VideoEncoder: Exit.");

            yield break;
        }

        /// <summary>
        ///     This configuration of this entity consists of:
        ///     1. Encoding type.
        ///     2. Resolution.
        ///     3. Rate Control: type, framerate, bitrate, quality.
        ///     4. Encoding interval.
        ///     5. GOVLength.
        ///     6. Multicast: endpoint address, port, ttl, auto-start.
        /// </summary>
        /// <returns></returns>
        // Left out of the build: SetConfig_VideoStream and Start/StopMulticastStreaming are built once, from
        // Media1Client.StreamConfigAndMulticast.cs (there SendCommand/StopSendingCommand, which act per stream entity); these copies
        // check a VideoStreamCaps type and use a simple-configuration profile token that this code never has.
#if REPEAT_BUILT_ELSEWHERE
        public virtual IEnumerator<ITask> SetConfig_VideoStream(
            ResponseMsg responseMsg,
            SetConfigParams setConfigParams,
            EntityCaps caps)
        {
            DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::SetConfig_VideoStream: Entry.");

            // validate caps
            if (caps == null || !(caps is VideoStreamCaps) || ((EntityCaps)caps).Type != EntityType.VideoStream ||
                ((EntityCaps)caps).Configuration == null)
            {
                DebugTrace.Warning(Global.ModuleName, m_unitGuid, "Media1Client::SetConfig_VideoStream: Invalid params.");
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Video encoder caps is invalid.");
                yield break;
            }

            var streamCaps = caps as VideoStreamCaps;

            // validate that only one param-value-pair, or in case of rtsp, two.
            const int MAX_PARAM_LIST_COUNT = 2;
            if (!IsParamListCountValid(setConfigParams, MAX_PARAM_LIST_COUNT))
            {
                responseMsg.SetErrorInfo(
                    StatusCode.InvalidParameter,
                    string.Format("Invalid params. Supports at most {0} param-value-pair.", MAX_PARAM_LIST_COUNT));
                yield break;
            }

            yield return new SafeIterativeTask(() => IterativeSetConfig_VideoStream(responseMsg, setConfigParams, caps));

            DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::SetConfig_VideoStream: Exit.");
        }

        public IEnumerator<ITask> StartMulticastStreaming(
            ResponseMsg responseMsg,
            Command sendCommandParams,
            EntityCaps caps)
        {
            DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::StartMulticastStreaming: Entry.");

            // Always targets the simple configuration profile token, whatever caps are passed in;
            // sendCommandParams and caps are not read.
            yield return Arbiter.Choice(
                 m_mediaService.StartMulticastStreamingCcr(new StartMulticastStreaming() { ProfileToken = m_simpleConfigurationProfileToken }),
                 (StartMulticastStreamingResponse result) =>
                 {
                     DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::StartMulticastStreaming: Exit.");
                 },
                 exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
        }

        public IEnumerator<ITask> StopMulticastStreaming(
            ResponseMsg responseMsg,
            Command sendCommandParams,
            EntityCaps caps)
        {
            DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::StopMulticastStreaming: Entry.");

            // Uses the same profile token as StartMulticastStreaming, so a stop applies to the
            // stream that start opened.
            yield return Arbiter.Choice(
                 m_mediaService.StopMulticastStreamingCcr(new StopMulticastStreaming() { ProfileToken = m_simpleConfigurationProfileToken }),
                 (StopMulticastStreamingResponse result) =>
                 {
                     DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::StopMulticastStreaming: Exit.");
                 },
                 exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

        }
#endif

        public IEnumerator<ITask> GetStreamUri(
            ResponseMsg responseMsg, string profileToken, string connectionType, ReferenceWrapper<string> uri)
        {
            // Maps the driver's connection type names onto the request setup. rtsp_http and
            // rtsp_tcp are both unicast and differ only in the transport protocol: HTTP tunnelling
            // or RTSP interleaved over TCP.
            StreamSetup streamSetup = new StreamSetup();
            switch (connectionType)
            {
                case "unicast_udp":
                    streamSetup = new StreamSetup()
                    {
                        Stream = StreamType.RTPUnicast,
                        Transport = new Transport()
                        {
                            Protocol = TransportProtocol.UDP
                        }
                    };
                    break;

                case "rtsp_http":
                    streamSetup = new StreamSetup()
                    {
                        Stream = StreamType.RTPUnicast,
                        Transport = new Transport()
                        {
                            Protocol = TransportProtocol.HTTP
                        }
                    };
                    break;

                case "multicast_udp":
                    streamSetup = new StreamSetup()
                    {
                        Stream = StreamType.RTPMulticast,
                        Transport = new Transport()
                        {
                            Protocol = TransportProtocol.UDP
                        }
                    };
                    break;

                case "rtsp_tcp":
                    streamSetup = new StreamSetup()
                    {
                        Stream = StreamType.RTPUnicast,
                        Transport = new Transport()
                        {
                            Protocol = TransportProtocol.RTSP
                        }
                    };
                    break;

                // Unknown connection types end with InvalidParams before any request is sent, so
                // uri is never assigned.
                default:
                    DebugTrace.Error(Global.ModuleName, m_unitGuid, "Media1Client::GetStreamUri: unsupported connection type.");
                    responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "unsupported connection type");
                    yield break;
            }

            yield return Arbiter.Choice(
                m_mediaService.GetStreamUriCcr(
                    new GetStreamUri()
                    {
                        ProfileToken = profileToken,
                        StreamSetup = streamSetup
                    }),
                (GetStreamUriResponse result) =>
                {
                    // uri stays untouched when the call fails, so callers must check responseMsg
                    // before reading it.
                    uri.Reference = result != null ? result.MediaUri.Uri : null;
                },
                exception =>
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });
        }

        public IEnumerator<ITask> SetSynchronizationPoint(ResponseMsg responseMsg, Command sendCommandParams, EntityCaps streamCaps)
        {
            // Only a video stream that carries a profile token can ask for a key frame. Any other
            // caps are a silent no-op.
            if (streamCaps != null && streamCaps.Type == EntityType.VideoStream &&
                streamCaps.InternalParams.Contains(ParameterType.VideoStreamProfileToken))
            {
                yield return Arbiter.Choice(
                    m_mediaService.SetSynchronizationPointCcr(
                        new SetSynchronizationPoint()
                        {
                            ProfileToken = streamCaps.InternalParams.GetPairOfType(ParameterType.VideoStreamProfileToken).Value
                        }),
                    (SetSynchronizationPointResponse result) =>
                    {
                        DebugTrace.Info(Global.ModuleName, m_unitGuid, "Media1Client::DoSendCommand_KeyFrameRequest: Successfully requested a synchronization point.");
                    },
                    (Exception exception) =>
                    {
                        DebugTrace.Warning(Global.ModuleName, m_unitGuid, "Media1Client::DoSendCommand_KeyFrameRequest: Failed to request a synchronization point.");
                        return;
                    });
            }
        }

        // Left out of the build: AddPtzConfiguration is built once, from Media1Client.StreamConfigAndMulticast.cs (there
        // AddUsedConfigurationToProfile); this copy uses a profile token format and a status list this code never has.
#if REPEAT_BUILT_ELSEWHERE
        /// <summary>
        /// Picks the PTZ configuration for the channel profile derived from vsToken and returns it
        /// through chosenPtzConfToken. The device is queried only when no token is chosen yet.
        /// </summary>
        public IEnumerator<ITask> AddPtzConfiguration(ResponseMsg responseMsg, ReferenceWrapper<string> chosenPtzConfToken, string vsToken, List<string> ptzConfigurationsTokens, string mediaProfToken)
        {
            string chosenToken = chosenPtzConfToken.Reference;
            Profile channelProfile = null;

            // A token chosen earlier is kept as is, with no round trip.
            if (string.IsNullOrEmpty(chosenToken))
            {
                // get profile to check if profile has ptz configuration
                yield return Arbiter.Choice(
                       m_mediaService.GetProfileCcr(new GetProfile()
                       {
                           ProfileToken = string.Format(MediaClientCcr.VideoEncoderConfigurationTokenFormat, vsToken)
                       }),
                       (GetProfileResponse result) => { channelProfile = result != null ? result.Profile : null; },
                       exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));


                // Without a PTZ configuration on the profile, the first offered token is attached.
                // This changes the device's profile and does not only read it.
                if ((channelProfile == null || channelProfile.PTZConfiguration == null)
                    && ptzConfigurationsTokens != null && ptzConfigurationsTokens.Any())
                {
                    chosenToken = ptzConfigurationsTokens[0];
                    // add ptz conf to the selected profile
                    yield return Arbiter.Choice(
                        m_mediaService.AddPTZConfigurationCcr(new AddPTZConfiguration()
                        {
                            ProfileToken =
                                string.Format(MediaClientCcr.VideoEncoderConfigurationTokenFormat, vsToken),
                            ConfigurationToken = chosenToken
                        }),
                        (AddPTZConfigurationResponse result) => { },
                        exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                    chosenPtzConfToken.Reference = chosenToken;
                }
                else if (channelProfile != null && channelProfile.PTZConfiguration != null)
                {
                    // using the association of ptz conf and the profile as in the meta data
                    chosenToken = channelProfile.PTZConfiguration.token;
                    chosenPtzConfToken.Reference = chosenToken;
                }

                // Reached only when no PTZ configuration could be chosen. The unit then stops
                // advertising PTZ, in both its caps and its status.
                if (string.IsNullOrEmpty(chosenToken))
                {
                    // Update unit PTZ capabilities
                    m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(
                        item => item.Type == EntityType.PtzMotor);
                    m_capsBuilder.Configuration.SubEntitiesStatus.RemoveAll(
                        item => item.Type == EntityType.PtzMotor);
                }
            }
        }
#endif

        #endregion
    }
}
