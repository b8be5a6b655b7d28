/*
 * Drives a single ONVIF unit through its device, media and PTZ SOAP services: it discovers what
 * the unit can do, pushes configuration back, and answers stream URI, ping, reboot and PTZ
 * commands. GetCapabilities is the entry point for discovery. It asks the device service for the
 * service addresses, creates the media client from them, then runs the video, network, general,
 * audio and PTZ steps in that fixed order, each writing into the shared caps builder configuration
 * before the final caps are built. The video step fills the profile dictionary and the list of
 * profile tokens used for video, which the audio and PTZ steps read afterwards. The network step
 * stores the interface that later network set-config and ping calls rely on, and every step
 * reports failure through the shared ResponseMsg, which the caller either stops on or resets
 * before carrying on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.Device;
using ONVIFCommunicationLayer.Media;
using ONVIFCommunicationLayer.PTZ;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifCommon;
using OnvifServicesLatest;
using OnvifServicesLatest.Device;
using OnvifServicesLatest.Media;
using UnitDriverBase;
using UnitDriverCommon;
using Capabilities = OnvifServicesLatest.Capabilities;

namespace OnvifProfileSUnitDriver
{
    /// <summary>
    /// Each coroutine below yields CCR tasks and waits on each SOAP reply through Choice: the
    /// success branch copies the result into a local, and the failure branch records the fault in
    /// the ResponseMsg. Callers then test IsOk instead of catching exceptions.
    /// </summary>
    public class OnvifProfileSUnit : AbstractUnit
    {
        #region Data Members

        /// <summary>
        /// Tag passed with the unit GUID to every DebugTrace call in this class, so all its log
        /// lines share one source name.
        /// </summary>
        private const string TRACE_ID = "OnvifProfileS";

        /// <summary>
        /// Device service client, created in the constructor from the connect parameters; used for
        /// capabilities, device information, network settings, reboot and the fallback ping.
        /// </summary>
        protected DeviceClientCcr m_deviceService;
        /// <summary>
        /// Media service client; stays null until ProcessGetCapabilities finds a Media section with
        /// an address, and GetCapabilities refuses to go on without it.
        /// </summary>
        protected MediaClientCcr m_mediaService;
        /// <summary>
        /// Capabilities last returned by the device; its Media part drives the multicast and
        /// RTSP-over-TCP checks, and its PTZ part supplies the PTZ service address.
        /// </summary>
        protected Capabilities m_capabilities;
        /// <summary>
        /// PTZ helper built by GetPtzCaps from the first profile with a PTZ node; DoSendCommand_Ptz
        /// does nothing while it is null.
        /// </summary>
        protected OnvifProfileSPtz m_ptz;
        /// <summary>
        /// First enabled network interface with an IPv4 configuration, kept by
        /// GetNetworkSettingsCaps; supplies the interface token for SetConfig_NetworkSettings and
        /// the reference hardware address compared during ping.
        /// </summary>
        protected NetworkInterface m_networkInterface;
        /// <summary>
        /// Template video encoder entity taken from the caps builder configuration; copied once per
        /// video source when the encoder caps are built.
        /// </summary>
        protected EntityCapsConfiguration m_defaultVideoEncoderConfig;
        /// <summary>
        /// Template stream entries found under the video encoder template, one per compression;
        /// GetVideoStreamConfigByEncoding copies the one matching a profile's encoding, and a null
        /// entry means that encoding has no template.
        /// </summary>
        private EntityCapsConfiguration m_defaultH264VideoStreamConfig;
        private EntityCapsConfiguration m_defaultMpeg4VideoStreamConfig;
        private EntityCapsConfiguration m_defaultMjpegVideoStreamConfig;
        /// <summary>
        /// Media profiles keyed by profile token, rebuilt by GetProfiles; later read by the audio
        /// and PTZ caps steps and by SetConfig_VideoStream to find a stream's encoder
        /// configuration.
        /// </summary>
        protected Dictionary<string, Profile> m_profilesDict = new Dictionary<string, Profile>();
        /// <summary>
        /// Guards Dispose so the service clients are released at most once.
        /// </summary>
        private bool m_isDisposed;
        /// <summary>
        /// Profile tokens already mapped to video streams; GetAudioEncoderCaps uses it to prefer
        /// audio profiles that do not also carry video. Entries are only ever added, never removed.
        /// </summary>
        protected List<string> m_usedProfileTokesForVideo = new List<string>();

        #endregion

        #region Delegates

        /// <summary>
        /// Callback through which BuildVideoEncodersCaps hands its list back, since a CCR iterator
        /// cannot return a value.
        /// </summary>
        protected delegate void BuildVideoEncodersCapsReturnDelegate(List<EntityCapsConfiguration> entityCaps);
        /// <summary>
        /// Callback used the same way by MapProfilesToVideoStreams for the profiles chosen to
        /// become video streams.
        /// </summary>
        protected delegate void GetProfilesToMapReturnDelegate(List<Profile> profileToCreate);

        #endregion

        /// <summary>
        /// Only the device client is made here; the media and PTZ clients need addresses that the
        /// device reports later. The connect parameters are cast with as, so any type other than
        /// OnvifConnectParams reaches the client as null.
        /// </summary>
        public OnvifProfileSUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue)
            : base(connectParams, driver, dispatcherQueue)
        {
            string deviceServiceAddress = OnvifCommonHelpers.BuildDeviceServiceAddress(connectParams);
            m_deviceService = new DeviceClientCcr(m_dispatcherQueue, connectParams as OnvifConnectParams, deviceServiceAddress, false);
        }

        #region Disposing Requests

        /// <summary>
        /// Releases the device, media and PTZ clients when called with disposing true; the flag
        /// makes repeated calls skip the release, while the base Dispose still runs on each call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_deviceService != null)
                        m_deviceService.Dispose();

                    if (m_mediaService != null)
                        m_mediaService.Dispose();

                    if (m_ptz != null)
                        m_ptz.Dispose();
                }

                m_isDisposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Get Caps Requests

        /// <summary>
        /// Video caps must succeed and come first, because they load the profiles that the audio
        /// and PTZ steps read. Network, audio and PTZ failures are downgraded to warnings by
        /// resetting the status, and audio or PTZ failures also drop their template entity so no
        /// such entity is built. A general caps failure stops the sequence, though GetGeneralCaps
        /// resets its own device information errors.
        /// </summary>
        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            DebugTrace.Info(TRACE_ID, m_unitGuid, "GetCapabilities: Entry.");

            // With no device client nothing is requested, capabilities stay null, and the check
            // below reports the error.
            if (m_deviceService != null)
            {
                Capabilities capabilities = null;
                // Asks for every capability category at once, so a single reply gives both the
                // media and the PTZ service addresses.
                yield return m_deviceService.GetCapabilitiesCcr(new[] { CapabilityCategory.All }).Choice(
                    result =>
                    {
                        capabilities = result != null ? result.Capabilities : null;
                    },
                    exception =>
                        {
                            SoapFaultHelper.HandleServiceException(responseMsg, exception);
                        });
                
                // ProcessGetCapabilities is virtual, so an override may throw; any exception is
                // turned into an error on the response rather than escaping the iterator.
                if (capabilities != null)
                {
                    try
                    {
                        ProcessGetCapabilities(capabilities);
                    }
                    catch (Exception e)
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, e);
                    }
                }
            }

            // A failed capabilities request, a missing device client and a missing media client
            // all end here with the same UnitError status and message, replacing whatever error
            // was recorded before.
            if (!responseMsg.IsOk() || m_deviceService == null || m_mediaService == null)
            {
                responseMsg.SetErrorInfo(StatusCode.UnitError, "Device service and Media service cannot be null");
                DebugTrace.Error(TRACE_ID, m_unitGuid, "GetCapabilities: Device service and Media service cannot be null.");
                yield break;
            }

            // Must run before the audio and PTZ steps, because it fills m_profilesDict and
            // m_usedProfileTokesForVideo.
            yield return new SafeIterativeTask(() => GetVideoStreamSpecificCaps(responseMsg));
            if (!responseMsg.IsOk())
            {
                DebugTrace.Error(TRACE_ID, m_unitGuid, "GetCapabilities: Unable to get stream specific caps.");
                yield break;
            }

            // When the interface or its address cannot be read, GetNetworkSettingsCaps writes
            // false for DhcpLocked and IpLocked before failing; resetting the status here keeps
            // those values and lets discovery continue.
            yield return new SafeIterativeTask(() => GetNetworkSettingsCaps(responseMsg));
            if (!responseMsg.IsOk())
            {
                responseMsg.ResetToOkStatus();
                DebugTrace.Warning(TRACE_ID, m_unitGuid, "GetCapabilities: Unable to get network caps. Network Settings will be disabled.");
                // It's OK, network settings might be locked
            }
        
            yield return new SafeIterativeTask(() => GetGeneralCaps(responseMsg));
            if (!responseMsg.IsOk())
            {
                DebugTrace.Error(TRACE_ID, m_unitGuid, "GetCapabilities: Unable to get general caps.");
                yield break;
            }

            // GetAudioEncoderCaps only replaces the audio template once it has built encoders, so
            // on failure the template is still present and is removed here so that no audio entity
            // is built from it.
            yield return new SafeIterativeTask(() => GetAudioEncoderCaps(responseMsg));
            if (!responseMsg.IsOk())
            {
                // Remove the audioEncoder entity
                m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(
                    item => item.Type == EntityType.AudioEncoder);
                responseMsg.ResetToOkStatus();

                DebugTrace.Warning(TRACE_ID, m_unitGuid, "GetCapabilities: Unable to get audio encoder caps. Will not create an audio encoder for this unit.");
                
                //It's OK not to support audio, don't break the creation process
            }
            
            // Same pattern as audio: the PTZ template entity is dropped and the status reset, so a
            // unit with no PTZ service or no PTZ profile still gets its caps.
            yield return new SafeIterativeTask(() => GetPtzCaps(responseMsg));
            if (!responseMsg.IsOk())
            {
                // Remove the ptz entity
                m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(
                    item => item.Type == EntityType.PtzMotor);
                responseMsg.ResetToOkStatus();

                DebugTrace.Warning(TRACE_ID, m_unitGuid, "GetCapabilities: Unable to get ptz caps. Will not create a ptz for this unit.");
                
                //It's OK not to support ptz, don't break the creation process
            }

            // Builds the final caps from the adjusted configuration; the GUIDs in the result are
            // what DoSetConfig and the command handlers later look entities up by.
            m_Caps = m_capsBuilder.BuildEntityCaps(m_unitGuid,
                                                        EntityCapsBuilder.GuidScheme.AlwaysNewGuid,
                                                        m_connectParams);
            DebugTrace.Info(TRACE_ID, m_unitGuid, "GetCapabilities: Exit.");
        }

        /// <summary>
        /// Hook for subclasses. Creates the media client only when the reply has a Media section,
        /// using that section's XAddr as the media service address. The capabilities are stored
        /// even without Media, so the PTZ step can still read them.
        /// </summary>
        protected virtual void ProcessGetCapabilities(Capabilities capabilities)
        {
            if (capabilities == null)
                return;

            if (capabilities.Media != null)
                m_mediaService = new MediaClientCcr(m_dispatcherQueue, m_connectParams as OnvifConnectParams, capabilities.Media.XAddr, false);

            m_capabilities = capabilities;
        }

        #region GetVideoCaps

        /// <summary>
        /// Replaces the video encoder templates in the caps builder configuration with one encoder
        /// per video source, built from the unit's profiles. Order matters: profiles are loaded,
        /// then chosen per source, then turned into caps while the templates are still present, and
        /// only then are the templates removed. Nothing happens, and the status stays OK, when the
        /// configuration has no sub-entities.
        /// </summary>
        protected virtual IEnumerator<ITask> GetVideoStreamSpecificCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(TRACE_ID, m_unitGuid, "GetVideoStreamSpecificCaps: Entry.");
            
            if (m_capsBuilder.Configuration != null && m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.Count > 0)
            {
                yield return new SafeIterativeTask(() => GetProfiles(responseMsg));
                if (!responseMsg.IsOk())
                {
                    // Overwrites the fault recorded by GetProfiles with a single message, since
                    // without profiles no video stream can be described.
                    responseMsg.SetErrorInfo(StatusCode.UnitError, "Unit did not return minimum data needed to create a video stream.");
                    DebugTrace.Error(TRACE_ID, m_unitGuid, "GetVideoStreamSpecificCaps: Unit did not return minimum data needed to create a video stream.");
                    yield break;
                }
                
                List<Profile> existingProfiles = new List<Profile>();
                // existingProfiles starts empty, so a null list from the callback leaves an empty
                // list rather than null.
                yield return new SafeIterativeTask(() => MapProfilesToVideoStreams(
                    profileList =>
                        {
                            if (profileList != null)
                                existingProfiles = profileList;
                        }));

                List<EntityCapsConfiguration> encodersCaps = null;
                // Errors for single streams are reset inside BuildVideoEncodersCaps, so this step
                // does not check the status; a null list from the callback leaves encodersCaps
                // null.
                yield return new SafeIterativeTask(() => BuildVideoEncodersCaps(existingProfiles, responseMsg,
                                                                                caps =>
                                                                                {
                                                                                    if (caps != null)
                                                                                        encodersCaps = caps;
                                                                                }));

                // Records the tokens of all chosen profiles, including generated ones whose token
                // was never set, for GetAudioEncoderCaps to consult.
                m_usedProfileTokesForVideo.AddRange(existingProfiles.Select(p => p.token));

                // Remove Video Encoder Caps
                m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(
                        item => item.Type == EntityType.VideoEncoder);

                // If no encoder could be built, the templates have still been removed, leaving the
                // unit with no video encoder entity.
                if (encodersCaps != null && encodersCaps.Count > 0)
                {
                    // Insert encoders in first place 
                    m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.InsertRange(0, encodersCaps);
                }
            }

            DebugTrace.Info(TRACE_ID, m_unitGuid, "GetVideoStreamSpecificCaps: Exit.");
        }

        /// <summary>
        /// Loads all media profiles into m_profilesDict, keyed by token. The dictionary is cleared
        /// before the reply is checked, so a failed or empty reply leaves it empty. ToDictionary
        /// throws if two profiles share a token.
        /// </summary>
        protected IEnumerator<ITask> GetProfiles(ResponseMsg responseMsg)
        {
            DebugTrace.Info(TRACE_ID, m_unitGuid, "GetVideoEntities: Entry.");

            Profile[] profiles = null;
            yield return m_mediaService.GetProfilesCcr(new GetProfiles()).Choice(
                result =>
                {
                    profiles = result;
                },
                exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    });

            m_profilesDict.Clear();
            if (profiles != null && profiles.Length > 0)
                m_profilesDict = profiles.ToDictionary(item => item.token, item => item);
        }
        
        /// <summary>
        /// For each distinct video source token, chooses the profiles that become video streams.
        /// The order of preference is existing H264 profiles, then a generated H264 placeholder,
        /// then existing MPEG4 profiles, then generated MPEG4, then generated JPEG. Existing JPEG
        /// profiles are added in every case. The result is handed back through the callback once
        /// all sources are done.
        /// </summary>
        protected IEnumerator<ITask> MapProfilesToVideoStreams(GetProfilesToMapReturnDelegate profilesToMapReturn)
        {
            // Deferred query over the source configurations of profiles that name a source; it is
            // evaluated again each time it is enumerated below.
            var videosConfigurations = from profile in m_profilesDict.Values
                                       where profile.VideoSourceConfiguration != null && profile.VideoSourceConfiguration.SourceToken != null
                                       select profile.VideoSourceConfiguration;

            List<Profile> profilesToMap = new List<Profile>();
            foreach (string currentSourceToken in videosConfigurations.Select(c => c.SourceToken).Distinct())
            {
                // The first source configuration seen for this source token; generated profiles
                // reuse it, and its token is the one sent in the instance count request. Within
                // each codec, one profile is kept per encoder configuration token: H264 profiles
                // P1 and P2 sharing configuration V1, plus P3 on V2, yield P1 and P3.
                VideoSourceConfiguration videoSource = videosConfigurations.First(c => c.SourceToken == currentSourceToken);
                // Try to find a one that uses H264 from the same "VideoSource" configuration
                var toCreate = m_profilesDict.Values.Where(p =>
                    (p.VideoEncoderConfiguration != null) && (p.VideoSourceConfiguration != null) &&
                     (p.VideoEncoderConfiguration.Encoding == VideoEncoding.H264) &&
                     (p.VideoSourceConfiguration.SourceToken == currentSourceToken))
                                .GroupBy(p1 => p1.VideoEncoderConfiguration.token)
                                .Select(p2 => p2.First()).ToList();

                // Try to find a one that uses MPEG4 from the same "VideoSource" configuration
                List<Profile> withMpeg4Config = m_profilesDict.Values.Where(p =>
                    (p.VideoEncoderConfiguration != null) && (p.VideoSourceConfiguration != null) &&
                     (p.VideoEncoderConfiguration.Encoding == VideoEncoding.MPEG4) &&
                     (p.VideoSourceConfiguration.SourceToken == currentSourceToken))
                                .GroupBy(p1 => p1.VideoEncoderConfiguration.token)
                                .Select(p2 => p2.First()).ToList();

                // Event on a single stream may be based on a link not used in an existing profile, add the VS
                GetGuaranteedNumberOfVideoEncoderInstancesResponse numberOfVEInstances = null;
                // Asks how many encoder instances the unit guarantees for this source
                // configuration. A fault only logs a warning and leaves the value null, which the
                // checks below treat as unknown and which still allows an H264 placeholder.
                yield return m_mediaService.GetGuaranteedNumberOfVideoEncoderInstancesCcr(new GetGuaranteedNumberOfVideoEncoderInstances(){ConfigurationToken = videoSource.token}).Choice(
                    result => { numberOfVEInstances = result; },
                    exception =>
                    {
                        // List is empty or this event is not supported by the unit
                        DebugTrace.Warning(TRACE_ID, m_unitGuid, "GetVideoEntities: Problem getting the number of VideoEncoderIntances.");
                    });

                // A placeholder H264 stream is generated only when the source has no H264 or MPEG4
                // profile and the H264 count is unknown or above zero. For example, a source with
                // only a JPEG profile and a reply of H264 = 0, MPEG4 = 2 skips this, gets a
                // generated MPEG4 profile further down, and keeps its existing JPEG profile.
                if (!toCreate.Any() && !withMpeg4Config.Any() &&
                    (numberOfVEInstances == null || numberOfVEInstances.H264 > 0))
                {
                    // Create an entity caps for this configuration
                    var generateProfile = new Profile 
                        {
                            VideoSourceConfiguration = videoSource,
                            VideoEncoderConfiguration = new VideoEncoderConfiguration
                            {
                                Encoding = VideoEncoding.H264
                            }
                        };
                    toCreate.Add(generateProfile);
                }

                // Reached with an empty list only when the source has no H264 profile; existing
                // MPEG4 profiles then take precedence over any generated stream.
                if (!toCreate.Any() && withMpeg4Config.Any())
                {
                    toCreate.AddRange(withMpeg4Config);
                }

                // Generated MPEG4 needs a known, non-zero MPEG4 count. An unknown count never
                // reaches this point with an empty list, because it has already produced the H264
                // placeholder or the existing MPEG4 profiles.
                if (!toCreate.Any() && (numberOfVEInstances != null) && (numberOfVEInstances.MPEG4 > 0))
                {
                    // Create an entity caps for this configuration
                    var generateProfile = new Profile
                    {
                        VideoSourceConfiguration = videoSource,
                        VideoEncoderConfiguration = new VideoEncoderConfiguration
                        {
                            Encoding = VideoEncoding.MPEG4
                        }
                    };
                    toCreate.Add(generateProfile);
                }

                List<Profile> mjpegList = new List<Profile>();
                // JPEG is generated only as the last resort: nothing else was chosen, and the unit
                // reports at least one JPEG instance.
                if (!toCreate.Any() && (numberOfVEInstances != null) && (numberOfVEInstances.JPEG > 0))
                {
                    // If all else fails try to generate an MJPEG stream
                    var generateProfile = new Profile
                    {
                        VideoSourceConfiguration = videoSource,
                        VideoEncoderConfiguration = new VideoEncoderConfiguration
                        {
                            Encoding = VideoEncoding.JPEG
                        }
                    };
                    mjpegList.Add(generateProfile);
                }

                // If there is no h264 stream in this VS, we also create the mjpeg capabilities ... because it is possible we can not get the VEC options of the already defined stream
                mjpegList.AddRange(m_profilesDict.Values.Where(p =>
                    (p.VideoEncoderConfiguration != null) && (p.VideoSourceConfiguration != null) &&
                    (p.VideoEncoderConfiguration.Encoding == VideoEncoding.JPEG) &&
                    (p.VideoSourceConfiguration.SourceToken == currentSourceToken))
                .GroupBy(p1 => p1.VideoEncoderConfiguration.token)
                .Select(p2 => p2.First()).ToList());

                // Streams of one source stay together in the result, with the chosen H264 or MPEG4
                // profiles first and the JPEG ones after; BuildVideoEncodersCaps numbers them in
                // that order.
                toCreate.AddRange(mjpegList);
                profilesToMap.AddRange(toCreate);
            }

            // Called once, with an empty list when no source qualifies; GetVideoStreamSpecificCaps
            // relies on this call to fill its local list.
            profilesToMapReturn(profilesToMap);
        }

        /// <summary>
        /// Builds one encoder entity per video source, each holding one stream entry per profile of
        /// that source. For every profile it fetches the encoder configuration options, shapes a
        /// stream entry from the matching codec template, then overlays the profile's current
        /// settings. A stream whose options request fails is skipped and the status reset, so one
        /// bad configuration does not fail the step; a source with no usable stream gets no
        /// encoder.
        /// </summary>
        protected IEnumerator<ITask> BuildVideoEncodersCaps(IEnumerable<Profile> profileToGetCaps, ResponseMsg responseMsg, BuildVideoEncodersCapsReturnDelegate entityCapsReturn)
        {
            DebugTrace.Info(TRACE_ID, m_unitGuid, "BuildVideoEncodersCaps: Entry.");

            var encoderCapsList = new List<EntityCapsConfiguration>();
            // Without the encoder template and at least one codec template nothing can be built;
            // the callback still receives the empty list, so the caller sees no encoders rather
            // than null.
            if (!PrepareDefaultVideoConfigs())
            {
                if (entityCapsReturn != null)
                    entityCapsReturn(encoderCapsList);
                yield break;
            }

            // Multicast and RTSP-over-TCP support are read once from the media capabilities and
            // passed to every stream entry.
            var mediaCaps = m_capabilities != null ? m_capabilities.Media: null ;
            bool isMulticastSupported = OnvifMediaHelpers.IsMulticastSupported(mediaCaps);
            bool isRtspOverTcp = OnvifMediaHelpers.IsRtspOverTcpSupported(mediaCaps);

            // Grouping by source token makes each group one physical video input;
            // MapProfilesToVideoStreams only passes profiles that carry a source token, and this
            // grouping relies on that.
            var videoEncoderGroups = from profile in profileToGetCaps
                                     group profile by profile.VideoSourceConfiguration.SourceToken;

            foreach (var group in videoEncoderGroups.Where(group => (group != null) && group.Any()))
            {
                // Names count only the encoders already added, so they stay consecutive: if the
                // second of three sources yields no stream, the third is still named ONVIF Basic
                // Camera 2.
                EntityCapsConfiguration videoEncoder = new EntityCapsConfiguration(m_defaultVideoEncoderConfig)
                {
                    Name = string.Format("ONVIF Basic Camera {0}", encoderCapsList.Count + 1),
                };

                // Remove encoding from caps
                // this will be used by driver on ConnectUnit command for unit to reset them to their default "first" value in omnicast
                // This is to prevent Omnicast from sending 'NVAL' encoding values as connection parameters
                videoEncoder.SubEntitiesCapsConfiguration.Clear();

                var streamCapsList = new List<EntityCapsConfiguration>();
                DebugTrace.Info(TRACE_ID, m_unitGuid, "BuildVideoEncodersCaps: Building caps for encoder: ", videoEncoder.Name, ".");
                // streamId counts every profile in the group, including skipped ones: with three
                // profiles where the second fails, the streams built carry ids 1 and 3.
                int streamId = 0;
                foreach (var profile in group)
                {
                    streamId++;
                    VideoEncoderConfigurationOptions veco = null;
                    var vecToken = profile.VideoEncoderConfiguration.token;
                    // Fetched per profile because the options belong to each encoder configuration
                    // token.
                    yield return m_mediaService.GetVideoEncoderConfigurationOptionsCcr(new GetVideoEncoderConfigurationOptions() { ConfigurationToken = vecToken }).Choice(
                        result => veco = result != null ? result.Options : null,
                        exception =>
                        {
                            SoapFaultHelper.HandleServiceException(responseMsg, exception);
                        });

                    if (!responseMsg.IsOk())
                    {
                        DebugTrace.Warning(TRACE_ID, m_unitGuid, "GetVideoEncoderConfigurationOptions: " + string.Format("Unable to get specific video encoder configuration options for vec : {0} - the stream will not be used", vecToken));
                        responseMsg.ResetToOkStatus();
                        continue;
                    }

                    // The template copy is null when no template exists for the profile's
                    // encoding, and the helper receives that null as is.
                    var videoStreamCapsList = OnvifMediaHelpers.BuildVideoStreamCaps(profile, veco, GetVideoStreamConfigByEncoding(profile.VideoEncoderConfiguration.Encoding), streamId, isMulticastSupported, isRtspOverTcp);

                    // Get current VideoStreamClientCapabilities
                    GetVideoStreamCurrentConfiguration(profile, ref videoStreamCapsList);

                    // A null entry is left out, so it neither counts toward the encoder nor stops
                    // the loop.
                    if (videoStreamCapsList != null)
                    {
                        streamCapsList.Add(videoStreamCapsList);
                    }                   
                }

                // Links the encoder to its physical input by storing the source token under
                // ViperIppAddress in the internal capabilities. The token is taken from the first
                // profile of the group, which shares it with the rest.
                if (streamCapsList.Count > 0)
                {
                    // link caps for the encoder creation in omnicast
                    var videoSourceConfig = group.First().VideoSourceConfiguration;

                    videoEncoder.SubEntitiesCapsConfiguration = streamCapsList;
                    videoEncoder.InternalCapabilities.UpdateOrAdd(ParameterType.ViperIppAddress, videoSourceConfig.SourceToken);

                    encoderCapsList.Add(videoEncoder);
                }
                else
                    DebugTrace.Warning(TRACE_ID, m_unitGuid, "BuildVideoEncodersCaps: Unable to build caps for encoder: ", videoEncoder.Name, ".");
            }

            DebugTrace.Info(TRACE_ID, m_unitGuid, "BuildVideoEncodersCaps: Exit.");

            // The callback is optional; with none, the built list is dropped.
            if (entityCapsReturn != null)
                entityCapsReturn(encoderCapsList);
        }

        /// <summary>
        /// Overlays the profile's current encoder settings onto a stream entry already shaped by
        /// the options: rate limits, quality, resolution, connection limit and group-of-pictures
        /// length. It writes into the entry's Capabilities collection in place, and a null entry or
        /// profile leaves everything untouched.
        /// </summary>
        private void GetVideoStreamCurrentConfiguration(Profile profile, ref EntityCapsConfiguration streamCaps)
        {
            if (streamCaps != null && profile != null)
            {
                var parameters = streamCaps.Capabilities;

                #region FPS Params

                // With rate control present, the frame rate limit and bitrate limit become the
                // stream's FPS and bitrate values exactly as the unit reports them, with no unit
                // conversion here.
                if (profile.VideoEncoderConfiguration.RateControl != null)
                {
                    parameters.UpdateOrAdd(ParameterType.Fps, profile.VideoEncoderConfiguration.RateControl.FrameRateLimit);
                    parameters.UpdateOrAdd(ParameterType.Bitrate, profile.VideoEncoderConfiguration.RateControl.BitrateLimit);
                }
                else
                {
                    // In the case the unit does not support rate control, we disable the rate control parameters
                    // they do not matter anyway
                    parameters.UpdateOrAdd(ParameterType.ConstantBitRate, false);
                    parameters.UpdateOrAdd(ParameterType.VideoInput_Stream_VariableBitRate, false);
                    parameters.UpdateOrAdd(ParameterType.GopEnabled, false);
                }
                #endregion

                #region Quality Params

                // The quality range comes from the internal capabilities that the options helper
                // stored on this entry, so this must run after BuildVideoStreamCaps.
                int minQuality = OnvifMediaHelpers.GetMinQuality(streamCaps.InternalCapabilities);
                int maxQuality = OnvifMediaHelpers.GetMaxQuality(streamCaps.InternalCapabilities);

                // The helper rescales the profile's Quality from the unit's min..max range to the
                // 0..100 scale, and the result is cast to int.
                int omnicastQuality = (int)MsgHelpers.ConvertDriverRangeToExtensionRangeValue(minQuality, maxQuality, 0, 100, profile.VideoEncoderConfiguration.Quality);
                parameters.UpdateOrAdd(ParameterType.VideoInput_Stream_Quality, omnicastQuality);

                #endregion

                #region Resolution Param
                // Resolution is written as width x height, for example 1920x1080.
                parameters.UpdateOrAdd(ParameterType.VideoInput_Stream_Resolution, string.Format("{0}x{1}", profile.VideoEncoderConfiguration.Resolution.Width, profile.VideoEncoderConfiguration.Resolution.Height));

                #endregion

                // MaxConnection is written as false for every stream built here.
                parameters.UpdateOrAdd(ParameterType.MaxConnection, false);

                #region Gop

                // Each codec block sets its own Gop length; Gop is disabled only when there is
                // neither an H264 nor an MPEG4 section.
                if (profile.VideoEncoderConfiguration.H264 != null)
                {
                    // GovLength becomes the Gop value; when both codec sections exist, the MPEG4
                    // value written next replaces it.
                    parameters.UpdateOrAdd(ParameterType.Gop, profile.VideoEncoderConfiguration.H264.GovLength);
                }

                if (profile.VideoEncoderConfiguration.MPEG4 != null)
                {
                    parameters.UpdateOrAdd(ParameterType.Gop, profile.VideoEncoderConfiguration.MPEG4.GovLength);
                }
                else if (profile.VideoEncoderConfiguration.H264 == null)
                {
                    parameters.UpdateOrAdd(ParameterType.GopEnabled, false);
                }

                #endregion
            }
        }

        #region Default Configs
        /// <summary>
        /// Returns a fresh copy of the template for the encoding, so each stream entry can be
        /// changed without touching the template. Returns null for encodings other than JPEG, H264
        /// and MPEG4, or when the template for that encoding was not found.
        /// </summary>
        private EntityCapsConfiguration GetVideoStreamConfigByEncoding(VideoEncoding videoEncoding)
        {
            EntityCapsConfiguration entityCapsConfiguration = null;
            switch (videoEncoding) 
            {
                case VideoEncoding.JPEG:
                            if (m_defaultMjpegVideoStreamConfig != null)
                                entityCapsConfiguration = new EntityCapsConfiguration(m_defaultMjpegVideoStreamConfig);
                            break;

                case VideoEncoding.H264:
                            if (m_defaultH264VideoStreamConfig != null)
                                entityCapsConfiguration = new EntityCapsConfiguration(m_defaultH264VideoStreamConfig);
                            break;

                case VideoEncoding.MPEG4:
                        if (m_defaultMpeg4VideoStreamConfig != null)
                            entityCapsConfiguration = new EntityCapsConfiguration(m_defaultMpeg4VideoStreamConfig);
                            break;
            }

            return entityCapsConfiguration;
        }

        /// <summary>
        /// Loads the encoder template and, under it, the first stream template whose Compression
        /// value is h264, mpeg4 or mjpeg, compared in lower case. Succeeds when the encoder
        /// template and at least one of the three exist. Reads the caps builder configuration, so
        /// it must run before GetVideoStreamSpecificCaps removes the video encoder templates.
        /// </summary>
        protected virtual bool PrepareDefaultVideoConfigs()
        {
            m_defaultVideoEncoderConfig = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.VideoEncoder);
            if (m_defaultVideoEncoderConfig != null)
            {
                // Each match also requires the entry to declare a VideoEncoding parameter; entries
                // without it are ignored.
                m_defaultH264VideoStreamConfig = m_defaultVideoEncoderConfig.SubEntitiesCapsConfiguration.FirstOrDefault(item =>
                    (item != null) && (item.Capabilities.Contains(ParameterType.VideoEncoding)) &&
                    (item.Capabilities.GetPairOfType(ParameterType.Compression).Value.ToLower() == "h264"));

                m_defaultMpeg4VideoStreamConfig = m_defaultVideoEncoderConfig.SubEntitiesCapsConfiguration.FirstOrDefault(item =>
                    (item != null) && (item.Capabilities.Contains(ParameterType.VideoEncoding)) &&
                    (item.Capabilities.GetPairOfType(ParameterType.Compression).Value.ToLower() == "mpeg4"));

                m_defaultMjpegVideoStreamConfig = m_defaultVideoEncoderConfig.SubEntitiesCapsConfiguration.FirstOrDefault(item => 
                    (item != null) && (item.Capabilities.Contains(ParameterType.VideoEncoding)) && 
                    (item.Capabilities.GetPairOfType(ParameterType.Compression).Value.ToLower() == "mjpeg"));
            }

            return m_defaultVideoEncoderConfig != null && 
                   (m_defaultH264VideoStreamConfig != null || m_defaultMjpegVideoStreamConfig != null || m_defaultMpeg4VideoStreamConfig != null);
        }

        #endregion
        #endregion

        #region Audio Encoder Caps

        /// <summary>
        /// Picks one audio profile per audio source and replaces the audio encoder template with
        /// one encoder per pick. Depends on m_profilesDict and m_usedProfileTokesForVideo from the
        /// video step. Every failure sets NotImplemented and leaves the template in place, and
        /// GetCapabilities then removes it.
        /// </summary>
        private IEnumerator<ITask> GetAudioEncoderCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(TRACE_ID, m_unitGuid, "GetAudioEncoderCaps: Entry.");

            if (m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.AudioEncoder) == null)
            {
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "No default configuration for audio encoder in caps.");
                DebugTrace.Warning(TRACE_ID, m_unitGuid, "GetAudioEncoderCaps: No default configuration for audio encoder in caps.");
                yield break;
            }

            List<Profile> toCreate = new List<Profile>();
            // Distinct source tokens of every profile that has an audio source, whether or not it
            // has an audio encoder.
            foreach (string currentSourceToken in m_profilesDict.Values
                .Where(p => p.AudioSourceConfiguration != null && p.AudioSourceConfiguration.SourceToken != null)
                .Select(p => p.AudioSourceConfiguration).Select(p => p.SourceToken).Distinct())
            {
                List<Profile> aac = m_profilesDict.Values.Where(p => 
                    (p.AudioEncoderConfiguration != null) && (p.AudioSourceConfiguration != null) &&
                    (p.AudioEncoderConfiguration.Encoding == AudioEncoding.AAC) &&
                    (p.AudioSourceConfiguration.SourceToken == currentSourceToken))
                    .GroupBy(p1 => p1.AudioEncoderConfiguration.token)
                    .Select(p2 => p2.First()).ToList();

                List<Profile> g711 = m_profilesDict.Values.Where(p =>
                    (p.AudioEncoderConfiguration != null) && (p.AudioSourceConfiguration != null) &&
                    (p.AudioEncoderConfiguration.Encoding == AudioEncoding.G711) &&
                    (p.AudioSourceConfiguration.SourceToken == currentSourceToken))
                    .GroupBy(p1 => p1.AudioEncoderConfiguration.token)
                    .Select(p2 => p2.First()).ToList();

                // Select only one profile per audio source configuration since Omnicast uses device io cfgs instead of profile
                // Prefer device io cfgs not used in profiles
                Profile profileToUse;
                // AAC wins over G711 for a source. Within the codec, the first profile not used
                // for video is chosen, otherwise the first one. For example, AAC profiles P1, used
                // for video, and P4 give P4; with P1 alone, P1 is still used.
                if (aac.Any())
                {
                    profileToUse = aac.FirstOrDefault(p => !m_usedProfileTokesForVideo.Contains(p.token));
                    toCreate.Add(profileToUse ?? aac.FirstOrDefault());
                }
                else if (g711.Any())
                {
                    profileToUse = g711.FirstOrDefault(p => !m_usedProfileTokesForVideo.Contains(p.token));
                    toCreate.Add(profileToUse ?? g711.FirstOrDefault());
                }
            }

            // A source whose audio is neither AAC nor G711 adds nothing, so units with only other
            // codecs end up here.
            if (!toCreate.Any())
            {
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Audio not supported for device.");
                DebugTrace.Warning(TRACE_ID, m_unitGuid, "GetAudioEncoderCaps: Audio not supported for device.");
                yield break;
            }

            List<EntityCapsConfiguration> encodersCaps = null;
            // Built without any unit request, since everything comes from the profiles already
            // loaded.
            encodersCaps = BuildAudioEncodersCaps(toCreate);
            if (encodersCaps == null || encodersCaps.Count == 0)
            {
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Unable to create audio encoder caps.");
                DebugTrace.Warning(TRACE_ID, m_unitGuid, "GetAudioEncoderCaps: Unable to create audio encoder caps.");
                yield break;
            }

            // Remove Audio Encoder Caps
            m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(
                    item => item.Type == EntityType.AudioEncoder);

            // Add audio encoder caps
            m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.AddRange(encodersCaps);

            DebugTrace.Info(TRACE_ID, m_unitGuid, "GetAudioEncoderCaps: Exit.");
        }

        /// <summary>
        /// Copies the audio template once per chosen profile and fills the copy from the profile's
        /// audio encoder configuration. Names are numbered from 1 in the order of the list given.
        /// </summary>
        private List<EntityCapsConfiguration> BuildAudioEncodersCaps(IEnumerable<Profile> profileToMapList)
        {
            DebugTrace.Info(TRACE_ID, m_unitGuid, "BuildAudioEncodersCaps: Entry.");

            var encoderCapsList = new List<EntityCapsConfiguration>();

            EntityCapsConfiguration defaultAudioEncoder = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.AudioEncoder);
            if (defaultAudioEncoder == null)
                return encoderCapsList;

            bool isMulticastSupported = OnvifMediaHelpers.IsMulticastSupported(m_capabilities != null ? m_capabilities.Media : null);
            foreach (var profile in profileToMapList)
            {
                EntityCapsConfiguration audioEncoder = new EntityCapsConfiguration(defaultAudioEncoder)
                {
                     Name = string.Format("ONVIF Basic Audio Input {0}", encoderCapsList.Count + 1),
                };

                DebugTrace.Info(TRACE_ID, m_unitGuid, "BuildAudioEncodersCaps: Building caps for encoder: ", audioEncoder.Name, ".");
                
                var capabilities = audioEncoder.Capabilities;
                // Without multicast support in the media capabilities, the multicast connection
                // type is taken off the copied entity's choices.
                if (!isMulticastSupported)
                {
                    OnvifMediaHelpers.RemoveAudioConnectionType(capabilities, "multicast_udp");
                }
                
                // These internal values tie the entity back to the unit: the profile token, the
                // encoder configuration token, and the audio source configuration's own token
                // rather than its source token.
                audioEncoder.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ONVIF_ProfileToken, profile.token);
                audioEncoder.InternalCapabilities.UpdateOrAdd(ParameterType.ConfigurationToken, profile.AudioEncoderConfiguration.token);
                audioEncoder.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ONVIF_AudioInput_SourceToken, profile.AudioSourceConfiguration.token);

                // Only AAC and G711 reach here, because GetAudioEncoderCaps selects only those
                // encodings.
                if (profile.AudioEncoderConfiguration.Encoding == AudioEncoding.AAC)
                    capabilities.UpdateOrAdd(ParameterType.AudioCodec, "aac");
                else if (profile.AudioEncoderConfiguration.Encoding == AudioEncoding.G711)
                    capabilities.UpdateOrAdd(ParameterType.AudioCodec, "g711");

                // Bitrate goes through the same rate conversion helper as the sampling rate, with
                // a factor the helper derives from the value itself.
                capabilities.UpdateOrAdd(ParameterType.AudioBitrate,
                    OnvifMediaHelpers.UnitToOmnicastSampleRate(profile.AudioEncoderConfiguration.Bitrate, OnvifMediaHelpers.GetRateMultiplicationFactor(profile.AudioEncoderConfiguration.Bitrate)));

                //Sampling is in kHz, need to be converted in bits/sec (hz) to be conform with unit sampling
                capabilities.UpdateOrAdd(ParameterType.AudioInput_SamplingRate,
                    OnvifMediaHelpers.UnitToOmnicastSampleRate(profile.AudioEncoderConfiguration.SampleRate, OnvifMediaHelpers.GetRateMultiplicationFactor(profile.AudioEncoderConfiguration.SampleRate)));

                encoderCapsList.Add(audioEncoder);
            }

            DebugTrace.Info(TRACE_ID, m_unitGuid, "BuildAudioEncodersCaps: Exit.");

            return encoderCapsList;
        }

        #endregion

        #region Network Settings Caps

        /// <summary>
        /// Reads the unit's IPv4 settings into the caps: the DHCP flag, address and subnet mask,
        /// then the default gateway. The interface found is kept in m_networkInterface for later
        /// set-config and ping calls.
        /// </summary>
        protected IEnumerator<ITask> GetNetworkSettingsCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(TRACE_ID, m_unitGuid, "GetNetworkSettingsCaps: Entry.");
            NetworkInterface networkInterface = null;
            yield return m_deviceService.GetNetworkInterfacesCcr(new GetNetworkInterfaces()).Choice(
                result =>
                {
                    // Only the first interface that is enabled and has an IPv4 configuration is
                    // considered; any others are ignored.
                    networkInterface = result != null ? result.FirstOrDefault(nic => nic.Enabled && nic.IPv4 != null && nic.IPv4.Config != null) : null;
                },
                    exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    });

            System.Net.IPAddress unitIpV4 = null;
            bool reportCannotQueryNetworkSettings = false;
            if (networkInterface != null && responseMsg.IsOk())
            {
                m_networkInterface = networkInterface;

                // The DHCP flag is written even if no usable address is found afterwards.
                bool dhcpActive = networkInterface.IPv4.Config.DHCP;
                m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.Dhcp, dhcpActive);

                // With DHCP on, the DHCP-assigned address is used only if it parses as an IP
                // address; the parsed value serves only as that check.
                if (dhcpActive && networkInterface.IPv4.Config.FromDHCP != null &&
                    !string.IsNullOrEmpty(networkInterface.IPv4.Config.FromDHCP.Address) &&
                    System.Net.IPAddress.TryParse(networkInterface.IPv4.Config.FromDHCP.Address, out unitIpV4) && unitIpV4 != null)
                {
                    m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.IpAddress, networkInterface.IPv4.Config.FromDHCP.Address);
                    // The prefix length becomes dotted notation; for example, 24 gives
                    // 255.255.255.0.
                    System.Net.IPAddress unitSubnetMask = MsgHelpers.ConvertFromPrefixLenghtToSubnetMaskNotation(networkInterface.IPv4.Config.FromDHCP.PrefixLength);
                    m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.SubnetMask, unitSubnetMask.ToString());
                }
                else if (!dhcpActive && networkInterface.IPv4.Config.Manual != null)
                {
                    // With DHCP off, the first manual entry whose address parses is used.
                    var configToUse = networkInterface.IPv4.Config.Manual.FirstOrDefault(item => !string.IsNullOrEmpty(item.Address) &&
                                                                                                 System.Net.IPAddress.TryParse(item.Address, out unitIpV4) && unitIpV4 != null);
                    
                    if (configToUse != null)
                    {
                        m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.IpAddress, configToUse.Address);
                        System.Net.IPAddress unitSubnetMask = MsgHelpers.ConvertFromPrefixLenghtToSubnetMaskNotation(configToUse.PrefixLength);
                        m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.SubnetMask, unitSubnetMask.ToString());
                    }
                    else
                    {
                        DebugTrace.Warning(TRACE_ID, m_unitGuid, "GetNetworkSettingsCaps: DHCP is disabled but cannot found a manual address.");
                        reportCannotQueryNetworkSettings = true;
                    }
                }
                else
                {
                    DebugTrace.Warning(TRACE_ID, m_unitGuid, "GetNetworkSettingsCaps: No DHCP or manual address found.");
                    reportCannotQueryNetworkSettings = true;
                }
            }
            else
            {
                DebugTrace.Warning(TRACE_ID, m_unitGuid, "GetNetworkSettingsCaps: No enabled network interface card with IPv4 configuration found.");
                reportCannotQueryNetworkSettings = true;
            }

            // Any of the three misses ends the step here with an error, after DhcpLocked and
            // IpLocked are set to false; GetCapabilities treats that error as a warning.
            if (reportCannotQueryNetworkSettings)
            {
                responseMsg.SetErrorInfo(StatusCode.UnitError, "Unable to query network interface. Will not support network configuration.");
                DebugTrace.Warning(TRACE_ID, m_unitGuid, "GetNetworkSettingsCaps: Unable to query network interface. Will not support network configuration.");
            
                // network settings will be disabled
                // no need to break the process on account of netsettings
                m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.DhcpLocked, false);
                m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.IpLocked, false);
                yield break;
            }

            NetworkGateway gateway = null;
            // A gateway fault is recorded in the status, which GetCapabilities resets; the address
            // settings written above are kept either way.
            yield return m_deviceService.GetNetworkDefaultGatewayCcr(new GetNetworkDefaultGateway()).Choice(
                    result =>
                    {
                        gateway = result != null ? result.NetworkGateway: null;
                    },
                    exception =>
                        {
                            SoapFaultHelper.HandleServiceException(responseMsg, exception);
                        });

            if (gateway != null && gateway.IPv4Address != null)
            {
                // Only the first IPv4 gateway that parses is written; IPv6 gateways are not read
                // here.
                var gatewayVal = gateway.IPv4Address.FirstOrDefault(addr =>
                    !string.IsNullOrEmpty(addr) &&
                    System.Net.IPAddress.TryParse(addr, out unitIpV4) && unitIpV4 != null);

                if (!string.IsNullOrEmpty(gatewayVal))
                    m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.Gateway, gatewayVal);
            }

            DebugTrace.Info(TRACE_ID, m_unitGuid, "GetNetworkSettingsCaps: Exit.");
        }

        #endregion

        #region General Caps

        /// <summary>
        /// Writes the manufacturer, model and firmware version into the unit caps. A failed request
        /// is replaced by generic manufacturer and model names with an empty firmware, and the
        /// status is reset, so this step does not fail discovery. A null reply with no fault leaves
        /// all three empty.
        /// </summary>
        protected IEnumerator<ITask> GetGeneralCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(TRACE_ID, m_unitGuid, "GetGeneralCaps: Entry.");

            string manufacturer = "";
            string modelname = "";
            string firmware = "";
            yield return  m_deviceService.GetDeviceInformationCcr(new GetDeviceInformation()).Choice(
                result =>
                {
                    if (result != null)
                    {
                        manufacturer = result.Manufacturer;
                        modelname = result.Model;
                        firmware = result.FirmwareVersion;
                    }
                    
                },
                    exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    });
             
            if (!responseMsg.IsOk())
            {
                manufacturer = "Unknown Manufacturer";
                modelname = "Generic Onvif Device";
                responseMsg.ResetToOkStatus();
                DebugTrace.Warning(TRACE_ID, m_unitGuid, "GetGeneralCaps: Unable to query device for manufacturer and modelname info.");
            }

            m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.Manufacturer, manufacturer);
            m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.Brand_ModelName, modelname);
            m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.Unit_FirmwareVersion, firmware);

            DebugTrace.Info(TRACE_ID, m_unitGuid, "GetGeneralCaps: Exit.");
        }

        #endregion

        #region Ptz Caps

        /// <summary>
        /// Sets up PTZ only when there is a PTZ template, the device advertised a PTZ service
        /// address, and some profile has a PTZ node token; the first such profile drives every PTZ
        /// request. Missing prerequisites give NotImplemented and a missing profile gives
        /// UnitError, and GetCapabilities turns either into a warning.
        /// </summary>
        protected virtual IEnumerator<ITask> GetPtzCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(TRACE_ID, m_unitGuid, "GetPtzCaps: Entry.");

            EntityCapsConfiguration capConfiguration = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.PtzMotor);
            if (capConfiguration != null && capConfiguration.Capabilities != null && m_profilesDict != null && m_capabilities != null &&
                m_capabilities.PTZ != null && !string.IsNullOrEmpty(m_capabilities.PTZ.XAddr))
            {
                Profile profile = m_profilesDict.Values.FirstOrDefault(p => p != null && p.PTZConfiguration != null && !string.IsNullOrEmpty(p.PTZConfiguration.NodeToken));

                if (profile != null)
                {
                    // Instanciate Ptz
                    PTZClientCcr ptzClient = new PTZClientCcr(m_dispatcherQueue, m_connectParams as OnvifConnectParams, m_capabilities.PTZ.XAddr, false);
                    // Assigned before Initialize runs, so the field stays set even if
                    // initialization fails below.
                    m_ptz = new OnvifProfileSPtz(ptzClient, profile);

                    // Initialize Ptz
                    yield return new SafeIterativeTask(() => m_ptz.Initialize(responseMsg));
                    if (!responseMsg.IsOk())
                    {
                        DebugTrace.Warning(TRACE_ID, m_unitGuid, "GetPtzCaps: Unable to initialize Ptz");
                        yield break;
                    }

                    // Pan and tilt share one flag, as do exact and continuous zoom; the
                    // relative-move preset maximum is filled from the number of auxiliary
                    // commands.
                    capConfiguration.Capabilities.UpdateOrAdd(ParameterType.Tilt, m_ptz.IsContinuousPanTiltSupported);
                    capConfiguration.Capabilities.UpdateOrAdd(ParameterType.Pan, m_ptz.IsContinuousPanTiltSupported);
                    capConfiguration.Capabilities.UpdateOrAdd(ParameterType.ZoomExact, m_ptz.IsContinuousZoomSupported);
                    capConfiguration.Capabilities.UpdateOrAdd(ParameterType.Zoom, m_ptz.IsContinuousZoomSupported);
                    capConfiguration.Capabilities.UpdateOrAdd(ParameterType.PresetCount, m_ptz.MaximumNumberOfPresets);
                    capConfiguration.Capabilities.UpdateOrAdd(ParameterType.RelativeMovePresetMax, m_ptz.NumberOfAuxiliaryCommands);
                    capConfiguration.Capabilities.UpdateOrAdd(ParameterType.HomePositionSupported, m_ptz.IsHomeSupported);
                    capConfiguration.Capabilities.UpdateOrAdd(ParameterType.NativeHomePositionSupport, true);

                    // Initialize Presets
                    yield return new SafeIterativeTask(() => m_ptz.InitializePresets(responseMsg));
                    if (!responseMsg.IsOk())
                    {
                        // If it fails to initialize preset (because of an error or because of priority)
                        // ptz is still fully usable, but preset are not managed by omni
                        capConfiguration.Capabilities.UpdateOrAdd(ParameterType.InternalPresetSupport, false);
                        capConfiguration.Capabilities.UpdateOrAdd(ParameterType.InternalPresetOneBasedNumbering, false);
                        capConfiguration.Capabilities.UpdateOrAdd(ParameterType.DoNotForceInternalPresetsOnCapChange, false);

                        // Reset so the PTZ entity is still built, with the internal preset flags
                        // turned off.
                        responseMsg.ResetToOkStatus();
                    }
                    
                    // One PTZ motor per unit, whatever the number of PTZ profiles.
                    capConfiguration.NumberOfInstances = 1;
                }
                else
                {
                    DebugTrace.Warning(TRACE_ID, m_unitGuid, "GetPtzCaps: Unable to find a profile that supports ptz.");
                    responseMsg.SetErrorInfo(StatusCode.UnitError, "Unable to find a profile that supports ptz.");
                    yield break;
                }
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "No ptz capabilities.");
                DebugTrace.Warning(TRACE_ID, m_unitGuid, "GetPtzCaps: No ptz capabilities.");
                yield break;
            }

            DebugTrace.Info(TRACE_ID, m_unitGuid, "GetPtzCaps: Exit.");
        }

        #endregion

        #endregion

        #region Set Config Request

        /// <summary>
        /// Routes a set-config request by its target entity: the unit itself when the GUID matches
        /// its caps, otherwise a sub-entity. Video streams go to SetConfig_VideoStream, and any
        /// other entity is scanned for network parameters.
        /// </summary>
        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            DebugTrace.Info(TRACE_ID, m_unitGuid, "DoSetConfig: Entry.");

            EntityCaps entityCaps = m_Caps.Guid == setConfigParams.EntityGuid ? Caps : Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
            if (entityCaps == null)
            {
                responseMsg.SetErrorInfo(StatusCode.UnitError, "Entity capabilities are null");
                DebugTrace.Error(TRACE_ID, m_unitGuid, "DoSetConfig: Entity capabilities are null");
            }
            else
            {
                var entityType = entityCaps.Type;
                switch (entityType)
                {
                    case EntityType.VideoStream:
                        yield return new SafeIterativeTask(() => SetConfig_VideoStream(responseMsg, setConfigParams));

                        break;

                    default:
                        // Handle network settings
                        bool handledNetworkSettings = false;
                        // DHCP, address and mask are applied in one call that reads all of them
                        // from the parameters, so the flag stops a second call once one succeeds;
                        // after a failure, the next such parameter tries again. Each Gateway
                        // parameter triggers its own gateway call, and other parameters are
                        // ignored.
                        foreach (var param in setConfigParams.Params)
                        {
                            var currentParam = param.ParamEnum;
                            switch (currentParam)
                            {
                                case ParameterType.Dhcp:
                                case ParameterType.IpAddress:
                                case ParameterType.SubnetMask:
                                    if (!handledNetworkSettings)
                                    {
                                        yield return new SafeIterativeTask(() => SetConfig_NetworkSettings(responseMsg, setConfigParams));
                                        if (responseMsg.IsOk())
                                        {
                                            handledNetworkSettings = true;
                                        }
                                    }
                                    break;

                                case ParameterType.Gateway:
                                    yield return new SafeIterativeTask(() => SetConfig_NetworkDefaultGatewaySettings(responseMsg, setConfigParams));
                                    break;
                            }
                        }
                        
                        break;
                }

                DebugTrace.Info(TRACE_ID, m_unitGuid, "DoSetConfig: Exit.");
            }
        }

        /// <summary>
        /// Builds the new interface settings from the parameters and the stored interface, then
        /// sends them for that interface's token. Relies on m_networkInterface having been set by
        /// GetNetworkSettingsCaps.
        /// </summary>
        protected IEnumerator<ITask> SetConfig_NetworkSettings(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            DebugTrace.Info(TRACE_ID, m_unitGuid, "SetConfig_NetworkSettings: Entry.");

            NetworkInterfaceSetConfiguration newNetworkSettings = OnvifDeviceHelpers.BuildNetworkInterfaceSetConfiguration(setConfigParams, ref m_networkInterface, true);

            bool rebootNeeded = false;
            yield return m_deviceService.SetNetworkInterfacesCcr(new SetNetworkInterfaces() 
                    { InterfaceToken = m_networkInterface.token, NetworkInterface = newNetworkSettings }).Choice(
                result =>
                {
                    rebootNeeded = result != null && result.RebootNeeded;
                },
                exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    });

            // When the unit says a reboot is needed, the response asks the caller to restart
            // streams. ResponseParams is cast directly, so it must be an OnSetConfigParams here.
            if (rebootNeeded)
            {
                ((OnSetConfigParams)responseMsg.ResponseParams).StreamNeedsToBeRestarted = true;

                DebugTrace.Info(TRACE_ID, m_unitGuid, "SetConfig_NetworkSettings: Network configuration successful. Streams need to be restarted.");
            }
            else if (!responseMsg.IsOk())
            {
                DebugTrace.Error(TRACE_ID, m_unitGuid, "SetConfig_NetworkSettings: Unable to change network settings.");
                yield break;
            }

            DebugTrace.Info(TRACE_ID, m_unitGuid, "SetConfig_NetworkSettings: Exit.");
        }

        /// <summary>
        /// Reads the current gateway first so its IPv6 addresses can be sent back unchanged, then
        /// replaces the IPv4 list with the single requested address. Without a Gateway parameter
        /// nothing is sent, and the status is left as the read left it.
        /// </summary>
        protected IEnumerator<ITask> SetConfig_NetworkDefaultGatewaySettings(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            DebugTrace.Info(TRACE_ID, m_unitGuid, "SetConfig_NetworkSettings: Entry.");

            NetworkGateway networkGateway = null;
            yield return m_deviceService.GetNetworkDefaultGatewayCcr(new GetNetworkDefaultGateway()).Choice(
                result =>
                {
                    networkGateway = result != null ? result.NetworkGateway : null;
                },
                    exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    });

            if (networkGateway != null)
            {
                // A one-slot array filled with the requested address, so any other IPv4 gateways
                // the unit had are not sent back.
                string[] ips = new string[] { string.Empty };
                var gateway = setConfigParams.Params.GetPairOfType(ParameterType.Gateway);
                if (gateway != null)
                {
                    ips[0] = gateway.Value;
                    yield return m_deviceService.SetNetworkDefaultGatewayCcr(new SetNetworkDefaultGateway()
                        {
                            IPv4Address = ips,
                            IPv6Address = networkGateway.IPv6Address,
                        }).Choice(Resp => { },
                            exception =>
                            {
                                SoapFaultHelper.HandleServiceException(responseMsg, exception);
                            });

                    if (!responseMsg.IsOk())
                    {
                        DebugTrace.Error(TRACE_ID, m_unitGuid, "SetConfig_NetworkSettings: Unable to set Network Default Gateway.");
                        responseMsg.SetErrorInfo(StatusCode.UnitError, "Unable to set Network Default Gateway.");
                        yield break;
                    }
                }
            }
            else
            {
                DebugTrace.Error(TRACE_ID, m_unitGuid, "SetConfig_NetworkSettings: Unable to get current Network Default Gateway.");
                responseMsg.SetErrorInfo(StatusCode.UnitError, "Unable to get current Network Default Gateway.");
                yield break;
            }
            
            DebugTrace.Info(TRACE_ID, m_unitGuid, "SetConfig_NetworkSettings: Exit.");
        }
        
        /// <summary>
        /// Applies requested stream settings to the encoder configuration of the stream's profile.
        /// The profile token stored in the stream's internal parameters selects the profile in
        /// m_profilesDict. When the helper reports a change, the options are fetched, the
        /// configuration is capped to them and then sent; without options nothing is sent and only
        /// a warning is logged.
        /// </summary>
        protected virtual IEnumerator<ITask> SetConfig_VideoStream(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            DebugTrace.Info(TRACE_ID, m_unitGuid, "SetConfig_VideoStream: Entry.");

            // Clears any status left by earlier steps of the same request, so only this stream's
            // result is reported.
            responseMsg.ResetToOkStatus();

            OnSetConfigParams respParams = responseMsg.ResponseParams as OnSetConfigParams;

            EntityCaps entityCaps = Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
            
            if (entityCaps == null || entityCaps.Type != EntityType.VideoStream)
            {
                DebugTrace.Warning(TRACE_ID, m_unitGuid, "SetConfig_VideoStream: Trying to set VideoStream configuration but unable to get entity caps.");
                responseMsg.SetErrorInfo(StatusCode.UnitError, "Trying to set VideoStream configuration but unable to get entity caps.");
                yield break;
            }

            DebugTrace.Info(TRACE_ID, m_unitGuid, "SetConfig_VideoStream: Setting config for " + entityCaps.Name + ".");

            string token = entityCaps.InternalParams[ParameterType.Internal_ONVIF_ProfileToken].Value;

            VideoEncoderConfiguration vec = m_profilesDict[token].VideoEncoderConfiguration;

            var vecToken = vec != null ? vec.token : null;
            if (vec != null && respParams != null)
            {
                // The helper returns whether the configuration should be sent; false skips all
                // unit requests, and the method ends with OK.
                if (OnvifMediaHelpers.BuildVideoEncoderConfiguration(entityCaps, setConfigParams, ref vec))
                {
                    VideoEncoderConfigurationOptions vecOptions = null;
                    
                    yield return m_mediaService.GetVideoEncoderConfigurationOptionsCcr(
                                    new GetVideoEncoderConfigurationOptions() { ConfigurationToken = vecToken })
                                        .Choice(result => { vecOptions = result != null ? result.Options : null; },
                                                    exception =>
                                                    {
                                                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                                    });

                    if (!responseMsg.IsOk())
                    {
                        DebugTrace.Error(TRACE_ID, m_unitGuid, "SetConfig_VideoStream: " +
                            string.Format("Unable to get specific video encoder configuration options for vec : {0}",
                                          vecToken));

                        yield break;
                    }

                    if (vecOptions != null)
                    {
                        // Capping happens just before sending, so the unit receives values within
                        // the ranges it advertised.
                        OnvifMediaHelpers.CapVECAccordingToVECOptions(vecOptions, ref vec);

                        yield return m_mediaService.SetVideoEncoderConfigurationCcr(new SetVideoEncoderConfiguration()
                        {
                            Configuration = vec,
                        }).Choice(
                                response => { },
                                exception =>
                                {
                                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                });

                        if (!responseMsg.IsOk())
                        {
                            DebugTrace.Error(TRACE_ID, m_unitGuid, "SetConfig_VideoStream: Unable to set video encoder configuration with specific video encoder configuration options.");
                            yield break;
                        }
                    }
                    else
                    {
                        // Just warn ... we can not capped following the onvif recommandations
                        DebugTrace.Warning(TRACE_ID, m_unitGuid, "SetConfig_VideoStream: " + string.Format("Unable to get video encoder configuration options for video encoder configuration: {0}.", vec.token));
                    }
                }
                
                DebugTrace.Info(TRACE_ID, m_unitGuid, "SetConfig_VideoStream: Codec: " +
                    vec.Encoding +
                    " Profile: " +
                    entityCaps.InternalParams[ParameterType.Internal_ONVIF_ProfileToken].Value +
                    " VEC: " + vec.token + ".");
               
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.UnitError, "Video encoder configuration " + vecToken + " is null");
                DebugTrace.Error(TRACE_ID, m_unitGuid, "SetConfig_VideoStream: Video encoder configuration: " + vecToken + " is null");

                yield break;
            }

            DebugTrace.Info(TRACE_ID, m_unitGuid, "SetConfig_VideoStream: Exit.");
        }

        #endregion

        #region Send Command Requests

        /// <summary>
        /// Asks the media service for the URI of one stream's profile, using the transport named by
        /// the VideoConnectionType parameter. The URI is accepted only if it is absolute and well
        /// formed. Any path that leaves no URI, including a missing stream entity or a missing
        /// connection type, ends with the invalid-URI error at the end.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(TRACE_ID, m_unitGuid, "DoSendCommand_GetStreamUri: Entry.");

            ParamValuePairResponse getUriResponse = new ParamValuePairResponse() { ParamEnum = ParameterType.StreamURI };

            EntityCaps videoStreamCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
           
            // Request a specific stream uri
            if (videoStreamCaps != null)
            {
                DebugTrace.Info(TRACE_ID, m_unitGuid, "DoSendCommand_GetStreamUri: " + 
                    string.Format("Requesting Stream Uri for {0}: {1}.", videoStreamCaps.ParentCaps.Name, videoStreamCaps.Name));
                
                string profileToken = string.Empty;
                if (videoStreamCaps.InternalParams.Contains(ParameterType.Internal_ONVIF_ProfileToken))
                {
                    profileToken = videoStreamCaps.InternalParams[ParameterType.Internal_ONVIF_ProfileToken].Value;
                }
                else
                {
                    DebugTrace.Error(TRACE_ID, m_unitGuid, "DoSendCommand_GetStreamUri: Profile token is missing in stream caps. Unable to send a GetStreamUri request.");
                    responseMsg.SetErrorInfo(StatusCode.UnitError, "Profile token is missing in stream caps. Unable to send a GetStreamUri request.");
                    yield break;
                }

                // Build StreamSetup
                if (sendCommandParams.Params.Contains(ParameterType.VideoConnectionType) &&
                    !string.IsNullOrEmpty(profileToken))
                {
                    // The supported connection types map to ONVIF stream setups: unicast_udp is
                    // RTP over UDP, rtsp_http is RTP over RTSP over HTTP, rtsp_tcp is RTP over
                    // RTSP, and multicast_udp is RTP multicast over UDP.
                    StreamSetup streamSetup = new StreamSetup();
                    switch (sendCommandParams.Params.GetPairOfType(ParameterType.VideoConnectionType).Value)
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

                            // Other types are not supported - fail the request
                        default:
                            DebugTrace.Error(TRACE_ID, m_unitGuid, "DoSendCommand_GetStreamUri: Omnicast is using an unsupported connection type.");
                            responseMsg.SetErrorInfo(StatusCode.UnitError, "Omnicast is using an unsupported connection type.");
                            yield break;
                    }

                    // Get Specific Uri From Unit
                    MediaUri mediaUri = null;
                    yield return m_mediaService.GetStreamUriCcr(new GetStreamUri()
                            {
                                ProfileToken = profileToken,
                                StreamSetup = streamSetup
                            }).Choice(
                            result =>
                            {
                                mediaUri = result != null ? result.MediaUri : null;
                            },
                                exception =>
                                {
                                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                }
                            );

                    // Verify uri
                    if (mediaUri != null && Uri.IsWellFormedUriString(mediaUri.Uri, UriKind.Absolute))
                    {
                        // For unicast, the host returned by the unit is replaced by the IPv4 the
                        // driver connects with; the scheme, port and path stay as returned.
                        var uriBuilder = new UriBuilder(mediaUri.Uri);

                        // For multicast - don't replace IP because address could be different
                        if (streamSetup.Stream != StreamType.RTPMulticast)
                            uriBuilder.Host = m_connectParams.IPv4;

                        getUriResponse.Value = uriBuilder.Uri.ToString();
                    }
               
                    // Checked after the URI handling, so a fault ends the request here with the
                    // SOAP error instead of the invalid-URI message.
                    if (!responseMsg.IsOk())
                    {
                        DebugTrace.Error(TRACE_ID, m_unitGuid, "DoSendCommand_GetStreamUri: Failed during GetStreamUri Soap request.");
                        yield break;
                    }
                }
            }

            DebugTrace.Info(TRACE_ID, m_unitGuid, "DoSendCommand_GetStreamUri: " +
                   string.Format("Stream uri returned by unit is {0}.", getUriResponse.Value));

            var respParams = responseMsg.ResponseParams as OnCommand;
            // Success needs both an OnCommand response to attach to and a non-empty URI.
            if (respParams != null && !string.IsNullOrEmpty(getUriResponse.Value))
            {
                respParams.Params.Add(getUriResponse);
                respParams.StatusCode = StatusCode.OK;

                DebugTrace.Info(TRACE_ID, m_unitGuid, "DoSendCommand_GetStreamUri: Exit.");
            }
            else
            {
                DebugTrace.Error(TRACE_ID, m_unitGuid, "DoSendCommand_GetStreamUri: Stream uri obtained from unit is invalid.");
                responseMsg.SetErrorInfo(StatusCode.UnitError, "Stream uri obtained from unit is invalid.");
            }
        }

        /// <summary>
        /// Confirms the unit is reachable. With UsernameToken authentication it first reads the
        /// unit's clock and stores the offset in the connect parameters, and success there ends the
        /// ping. Otherwise it falls back to listing network interfaces and compares the first
        /// enabled one's hardware address with the one stored at discovery.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(TRACE_ID, m_unitGuid, "DoSendCommand_Ping: Entry.");

            if (m_connectParams != null && m_connectParams is OnvifConnectParams &&
                (m_connectParams as OnvifConnectParams).AuthMethod == AuthenticationMethod.UsernameToken)
            {
                // Temporary approach :
                // 1.5 security may not work with existing DeviceClients, so create a new one specifically for this call
                var connectParams = new OnvifConnectParams(m_connectParams);
                var deviceServiceAddress = OnvifCommonHelpers.BuildDeviceServiceAddress(m_connectParams);


                SystemDateTime unitOnvifDT = null;
                // The temporary client is disposed as soon as the reply is in, and m_deviceService
                // is left untouched.
                using (var deviceService = new DeviceClientCcr(m_dispatcherQueue, connectParams, deviceServiceAddress, false))
                {
                    yield return deviceService.GetSystemDateAndTimeCcr(new GetSystemDateAndTime()).Choice(
                        result =>
                        {
                            unitOnvifDT = result != null ? result.SystemDateAndTime : null;
                        },
                        exception =>
                            SoapFaultHelper.HandleServiceException(responseMsg, exception));
                }
                
                if (unitOnvifDT != null && unitOnvifDT.UTCDateTime != null)
                {
                    var now = ONVIFCommunicationLayer.ServiceWrappers.ServiceHelper.ConvertOnvifDateTimeToSystemDateTime(unitOnvifDT.UTCDateTime);
                    // TimeDiff is the unit time minus local UTC: a unit clock 30 seconds ahead
                    // gives +30 s, and a time that cannot be converted gives zero.
                    var tsDiff = now.HasValue ? (now.Value - DateTime.UtcNow) : TimeSpan.Zero;
                    (m_connectParams as OnvifConnectParams).TimeDiff = tsDiff;
                }
                
                // A clock fault is reset, and the interface check below is used instead.
                if (!responseMsg.IsOk())
                {
                    // Device might not support GetSystemDateAndTime method , so do not fail and try to get device information
                    DebugTrace.Warning(TRACE_ID, m_unitGuid, "DoSendCommand_Ping: Failed to synchronize time with unit during ping. Fallback to standard ping mechanism.");
                    responseMsg.ResetToOkStatus();
                }
                else
                {
                    DebugTrace.Info(TRACE_ID, m_unitGuid, "DoSendCommand_Ping: Successfully synchronized time with unit during ping.");
                    DebugTrace.Info(TRACE_ID, m_unitGuid, "DoSendCommand_Ping: Exit.");
                    yield break;
                }
            }
            
            NetworkInterface[] networkInterfaces = null;
            yield return m_deviceService.GetNetworkInterfacesCcr(new GetNetworkInterfaces()).Choice(
                result =>
                {
                    networkInterfaces = result;
                },
                    exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    });
            
            if (networkInterfaces != null && networkInterfaces.Any())
            {
                NetworkInterface currentNetworkInterface = networkInterfaces.FirstOrDefault(nic => nic != null && nic.Enabled && nic.Info != null);
                if (currentNetworkInterface != null && m_networkInterface != null && m_networkInterface.Info != null)
                {
                    // A different hardware address only logs a warning; the ping still succeeds.
                    if (currentNetworkInterface.Info.HwAddress != m_networkInterface.Info.HwAddress)
                    {
                        // This is a warning, not an error, informing the user the configuration has changed => requires configuring the unit again
                        DebugTrace.Warning(TRACE_ID, m_unitGuid, string.Format("DoSendCommand_Ping: When pinging unit {0}, responding unit had a different mac address. Unit responded with mac address:{1}.",
                            responseMsg.UnitGuid, currentNetworkInterface.Info.HwAddress));
                    }
                    else
                    {
                        DebugTrace.Info(TRACE_ID, m_unitGuid, "DoSendCommand_Ping: Succesfully pinged and validated mac address of unit.");
                    }
                }
                else
                {
                    DebugTrace.Warning(TRACE_ID, m_unitGuid, string.Format("DoSendCommand_Ping: Unable to validate Mac address for unit {0}, information not available in response message.", responseMsg.UnitGuid));
                }
            }
            else
            {
                DebugTrace.Warning(TRACE_ID, m_unitGuid, string.Format("DoSendCommand_Ping: Unit {0} did not return any network interface.", responseMsg.UnitGuid));         
            }

            // Only a fault on the interface request fails the ping; missing or mismatched
            // interface data does not.
            if (!responseMsg.IsOk())
            {
                // The onvif device might not respond to the getNetworkInterfaces request and fail the entire request
                DebugTrace.Error(TRACE_ID, m_unitGuid, "DoSendCommand_Ping: Unable to get a valid response to our ping request.");
            }
            else
            {
                DebugTrace.Info(TRACE_ID, m_unitGuid, "DoSendCommand_Ping: Exit.");
            }
        }

        /// <summary>
        /// Sends the reboot request; the reply content is not used, and a fault is recorded in the
        /// status.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_RebootUnit(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(TRACE_ID, m_unitGuid, "DoSendCommand_RebootUnit: Entry.");

            yield return m_deviceService.SystemRebootCcr(new SystemReboot()).Choice(
                result =>
                {
                    DebugTrace.Info(TRACE_ID, m_unitGuid, "DoSendCommand_RebootUnit: Successfully sent a Reboot command to the unit.");                        
                },
                    exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    });

            DebugTrace.Info(TRACE_ID, m_unitGuid, "DoSendCommand_RebootUnit: Exit.");
        }

        // Ptz Commands
        public override IEnumerator<ITask> DoSendCommand_Ptz(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Hands the command to the PTZ helper. Without a helper, the method returns with the
            // status untouched, so a PTZ command on a unit without PTZ is not reported as an
            // error.
            DebugTrace.Info(TRACE_ID, m_unitGuid, "DoSendCommand_Ptz: Entry.");

            if (m_ptz == null)
            {
                DebugTrace.Warning(TRACE_ID, m_unitGuid, "DoSendCommand_Ptz: PTZ command received but no PTZ present.");
                yield break;
            }

            DebugTrace.Info(TRACE_ID, m_unitGuid, string.Format("DoSendCommand_Ptz: Sending command of type: {0}.", sendCommandParams.CommandType));
            
            yield return new SafeIterativeTask(() => m_ptz.ExecutePtzCommand(responseMsg, sendCommandParams));
            if (!responseMsg.IsOk())
            {
                DebugTrace.Error(TRACE_ID, m_unitGuid, string.Format("DoSendCommand_Ptz: Failed to send the command of type: {0}.", sendCommandParams.CommandType));
                yield break;
            }

            DebugTrace.Info(TRACE_ID, m_unitGuid, "DoSendCommand_Ptz: Exit.");
        }

        #endregion
    }
}
