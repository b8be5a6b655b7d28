/*
 * Extends the base ONVIF media client so units with an extended JPEG2000 encoder service can be
 * discovered, given profiles and stream caps, and configured. GetVideoEntities runs the base
 * discovery, probes whether the unit accepts 30 fps with a temporary profile, then loads the
 * extended encoder options and configuration list into fields. CanCreateStream, caps building and
 * encoder mapping read those fields later, so that discovery step has to succeed first. Profiles
 * are created through the extended service so they carry an extension, and GetProfilesToCreate
 * adds JPEG2000 profiles to the standard codec profiles. SetConfig_VideoStream sends JPEG2000
 * settings through the extended service, caches the requested configuration per token, and
 * rebuilds the profile when its extension must change.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using OnvifServicesLatest;
using OnvifServicesLatest.Media;
using ONVIFUnitDriver.MediaClient;
using UnitDriverBase;
using UnitDriverCommon;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.ServiceWrappers;
using ONVIFDriverHelpers;
using NormetorMedia = NordaDex.NormetorMedia;
using Capabilities = OnvifServicesLatest.Media.Capabilities;

namespace NordaDex.MediaClient
{
    /// <summary>
    /// Media client for units that add a JPEG2000 encoder on top of the standard media service.
    /// Non-JPEG2000 streams go through the base ONVIF handling, and JPEG2000 streams go through the
    /// extended service held in m_normetorMediaService.
    /// </summary>
    public class NormetorMedia1Client : Media1Client
    {
        /// <summary>
        /// Name and token of a temporary profile that GetVideoEntities deletes, creates with a 30
        /// fps extension, and deletes again to probe the frame rate the unit accepts.
        /// </summary>
        private const string TestProfileName = "LantedorTestProfile";
        /// <summary>
        /// Starts at 25 and becomes 30 only when the probe profile is created without a fault. A
        /// later failed probe never lowers it again. It caps frame rates in stream caps and in
        /// BuildVideoEncoderConfiguration.
        /// </summary>
        private int m_maxFrameRate = 25;
        /// <summary>
        /// Client for the extended media service at the same address as the standard one. It is
        /// created in each constructor and disposed in Dispose.
        /// </summary>
        private NormetorMedia.NormetorMediaClientCcr m_normetorMediaService;
        /// <summary>
        /// General extended encoder options, queried without a configuration token in
        /// GetVideoEntities. They stay null until then, and CanCreateStream and
        /// BuildNormetorVideoStreamCaps read them without a null check.
        /// </summary>
        private NormetorMedia.NormetorVideoEncoderConfigurationOptions m_normetorVideoEncoderConfigurationOptions;
        /// <summary>
        /// Extended encoder configurations reported by the unit during GetVideoEntities.
        /// MapProfilesToCompatibleVideoEncoderConfigurations copies this list into its pool of
        /// candidates.
        /// </summary>
        private List<NormetorMedia.NormetorVideoEncoderConfiguration> m_normetorVideoEncoderConfigList;
        /// <summary>
        /// JPEG2000 stream caps template picked in PrepareDefaultVideoConfigs.
        /// GetNormetorVideoStreamConfigByEncoding builds each JPEG2000 stream's caps from it, and
        /// it stays null when the default encoder config has no JPEG2000 stream.
        /// </summary>
        private EntityCapsConfiguration m_defaultJPEG2000VideoStreamConfig;
        /// <summary>
        /// Ensures the extended service is disposed at most once. base.Dispose is still called on
        /// every call.
        /// </summary>
        private bool m_isDisposed;

        /// <summary>
        /// Last configuration built by SetConfig_VideoStream, keyed by VEC token. A later call for
        /// the same token starts from this entry instead of asking the unit. An entry is written
        /// before the set request is sent, so it records the requested values whether or not the
        /// unit accepted them.
        /// </summary>
        private readonly Dictionary<string, NormetorMedia.NormetorVideoEncoderConfiguration> m_desiredNormetorVECDict =
        new Dictionary<string, NormetorMedia.NormetorVideoEncoderConfiguration>();

        /// <summary>
        /// Hands every argument to the base, then opens the extended service on the same dispatcher
        /// queue, connection parameters and media service address.
        /// </summary>
        public NormetorMedia1Client(
            Guid unitGuid,
            EntityCapsBuilder capsBuilder,
            DispatcherQueue dispatcherQueue,
            OnvifConnectParams connectParams,
            MediaCapabilities mediaCapabilities,
            KeepCurrentSessionTransactionAliveDelegate keepCurrentSessionTransactionAlive)
        : base(
        unitGuid, capsBuilder, dispatcherQueue, connectParams, mediaCapabilities, keepCurrentSessionTransactionAlive)
        {
            m_normetorMediaService = new NormetorMedia.NormetorMediaClientCcr(
            dispatcherQueue,
            connectParams,
            mediaCapabilities.XAddr,
            false
            );
        }

        /// <summary>
        /// Overload for callers that pass the service address separately. The extended service is
        /// opened on that same XAddr.
        /// </summary>
        public NormetorMedia1Client(
            Guid unitGuid,
            EntityCapsBuilder capsBuilder,
            DispatcherQueue dispatcherQueue,
            OnvifConnectParams connectParams,
            string XAddr,
            Capabilities mediaCapabilities,
            KeepCurrentSessionTransactionAliveDelegate keepCurrentSessionTransactionAlive)
        : base(
        unitGuid, capsBuilder, dispatcherQueue, connectParams, XAddr, mediaCapabilities, keepCurrentSessionTransactionAlive)
        {
            m_normetorMediaService = new NormetorMedia.NormetorMediaClientCcr(
            dispatcherQueue,
            connectParams,
            XAddr,
            false);
        }

        /// <summary>
        /// The extended service is released only on the first call and only when disposing is true.
        /// A finalizer-path call (disposing false) still marks the object disposed without touching
        /// it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_normetorMediaService != null)
                    {
                        m_normetorMediaService.Dispose();
                    }
                }

                m_isDisposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the base's profile cache itself rather than a copy. Changes made through it are
        /// seen by SetConfig_VideoStream and AddVideoEncoderConfiguration.
        /// </summary>
        public Dictionary<string, Profile> ProfilesDictionary
        {
            get { return m_profilesDict; }
        }

        /// <summary>
        /// The status is reset first so an earlier error on the shared message cannot fail this
        /// call. A JPEG2000 stream resolves its profile and VEC, lets
        /// BuildVideoEncoderConfiguration apply the requested parameters, and sends the result,
        /// retrying once with values capped to the VEC's own options. The profile extension is then
        /// updated if requested. When BuildVideoEncoderConfiguration returns false, nothing is sent
        /// and the call ends with an OK status.
        /// </summary>
        public override IEnumerator<ITask> SetConfig_VideoStream(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps)
        {
            responseMsg.ResetToOkStatus();

            // This is null when ResponseParams is of another type. Only the JPEG2000 path checks
            // it, together with vec and profile further down.
            OnSetConfigParams onSetConfigParams = responseMsg.ResponseParams as OnSetConfigParams;
            EntityCaps videoStreamCaps = caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
            // Covers both a GUID that is not among the caps and one that names a different entity
            // type.
            if (videoStreamCaps == null || videoStreamCaps.Type != EntityType.VideoStream)
            {
                DebugTrace.Warning("Normetor", m_unitGuid,
                                   "NormetorMedia1Client::SetConfig_VideoStream: Trying to set VideoStream configuration but unable to get entity caps.");

                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Trying to set VideoStream configuration but unable to get entity caps.");
                yield break;
            }

            DebugTrace.Info("Normetor", m_unitGuid,
                            "NormetorMedia1Client::SetConfig_VideoStream: Setting config for " + videoStreamCaps.Name + ".");

            // Streams other than JPEG2000 use the standard ONVIF configuration.
            if (XmlInterfaceHelpers.ConvertXmlCodecToCodecType(videoStreamCaps.Params[ParameterType.VideoInputCodec].Value) !=
                CodecType.JPEG2000)
            {
                // The whole request, including its status, is handled by the base implementation.
                yield return new SafeIterativeTask(() => base.SetConfig_VideoStream(responseMsg, setConfigParams, caps));
                yield break;
            }

            // Both tokens were stored in the stream caps by BuildNormetorVideoStreamCaps. Caps
            // built any other way may lack them.
            string profileToken = videoStreamCaps.InternalParams[ParameterType.Internal_ProfileToken].Value;
            // The VEC token keys both the desired-VEC cache and the unit queries below.
            string vecToken = videoStreamCaps.InternalParams[ParameterType.Internal_VideoEncoderConfigToken].Value;
            NormetorMedia.NormetorVideoEncoderConfiguration vec = null;
            Profile profile = null;

            // Query VEC and Profile before we mess with it.
            if (m_profilesDict.ContainsKey(profileToken))
            {
                // A cached profile is used without asking the unit. ForceUpdateProfileDict is what
                // refreshes the whole cache.
                profile = m_profilesDict[profileToken];
            }
            else
            {
                // A fault sets an error on responseMsg and stops here. A response without a
                // profile leaves profile null, which the check after the VEC lookup reports
                // instead.
                yield return m_mediaService.GetProfileCcr(new GetProfile { ProfileToken = profileToken })
                                           .Choice(result => profile = result != null ? result.Profile : null,
                                                   exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                if (!responseMsg.IsOk())
                {
                    DebugTrace.Error("Normetor", m_unitGuid,
                                     "NormetorMedia1Client::SetConfig_VideoStream: Unable to query profile: \"" + profileToken + "\" from unit!");
                    yield break;
                }

                if (profile != null)
                {
                    // Only non-null profiles are cached, so a later call retries the query for a
                    // token that returned nothing.
                    m_profilesDict[profileToken] = profile;
                }
            }

            if (m_desiredNormetorVECDict.ContainsKey(vecToken))
            {
                // A cache hit skips the unit's current VEC, so the previous call's requested
                // values are the base for the new ones.
                vec = m_desiredNormetorVECDict[vecToken];
            }
            else
            {
                // Get full VEC
                yield return m_normetorMediaService.NormetorGetVideoEncoderConfigurationCcr(
                        new NormetorMedia.NormetorGetVideoEncoderConfiguration
                        {
                            ConfigurationToken = vecToken,
                        })
                        .Choice(result => vec = result != null ? result.Configuration : null,
                                                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
            }

            // A faulted VEC query is not checked by itself. It leaves vec null and ends here, and
            // the message names the VEC even when the profile or onSetConfigParams is what is
            // missing.
            if (vec == null
                || onSetConfigParams == null
                || profile == null)
            {
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Normetor Video encoder configuration " + vecToken + " is null");
                DebugTrace.Error("Normetor", m_unitGuid,
                                 "NormetorMedia1Client::SetConfig_VideoStream: Video encoder configuration: " + vecToken + " is null");
                yield break;
            }

            // Set by the helper when the profile's extension settings changed and the profile has
            // to be rebuilt after the VEC is applied.
            bool setProfileExtension = false;
            // vec and profile are passed by ref, so the helper edits or replaces the objects used
            // by the requests below. The true result means there is something to send to the unit.
            if (NormetorMediaHelpers.BuildVideoEncoderConfiguration(videoStreamCaps, setConfigParams,
                                                                    m_normetorVideoEncoderConfigurationOptions, m_maxFrameRate, ref vec, ref profile, out setProfileExtension))
            {
                m_desiredNormetorVECDict[vecToken] = NormetorMediaHelpers.PartialDeepCopy(vec);

                // The restart flag is raised before the set request, so it stays set even when
                // both set attempts fail.
                onSetConfigParams.StreamNeedsToBeRestarted = true;

                // First attempt sends the configuration as built, without checking it against the
                // VEC's specific options.
                yield return m_normetorMediaService.NormetorSetVideoEncoderConfigurationCcr(new NormetorMedia.NormetorSetVideoEncoderConfiguration { Configuration = vec })
                                                    .Choice(CommonHandlers.IgnoreResponse,
                                                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                // On failure, the VEC's own options are fetched by token and the configuration is
                // capped to them before one more attempt.
                if (!responseMsg.IsOk())
                {
                    // Get VEC options and retry with a configuration capped to them.
                    responseMsg.ResetToOkStatus();
                    NormetorMedia.NormetorVideoEncoderConfigurationOptions veco = null;
                    yield return m_normetorMediaService.NormetorGetVideoEncoderConfigurationOptionsCcr(
                        new NormetorMedia.NormetorGetVideoEncoderConfigurationOptions { ConfigurationToken = vecToken })
                        .Choice(result => veco = result != null ? result.Options : null,
                                                        exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                    // The error from the options query stays on responseMsg and ends the call.
                    if (!responseMsg.IsOk())
                    {
                        DebugTrace.Error("Normetor", m_unitGuid, "NormetorMedia1Client::SetConfig_VideoStream: " +
                                                                string.Format(
                                                                    "Unable to get specific video encoder configuration options for vec : {0}", vecToken));
                        yield break;
                    }

                    if (veco != null)
                    {
                        // Brings the values of vec within the ranges in veco before the second
                        // attempt.
                        NormetorMediaHelpers.CapVECAccordingToVECOptions(veco, ref vec);

                        yield return m_normetorMediaService.NormetorSetVideoEncoderConfigurationCcr(new NormetorMedia.NormetorSetVideoEncoderConfiguration()
                        {
                            Configuration = vec,
                        }).Choice(CommonHandlers.IgnoreResponse,
                                  exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                        // A second failure keeps its error on responseMsg, and the profile
                        // extension is not updated.
                        if (!responseMsg.IsOk())
                        {
                            DebugTrace.Error("Normetor", m_unitGuid,
                                "NormetorMedia1Client::SetConfig_VideoStream: Unable to set video encoder configuration with specific video encoder configuration options.");
                            yield break;
                        }
                    }
                    else
                    {
                        // Without options there is no retry, and the call reports failure.
                        DebugTrace.Warning("Normetor", m_unitGuid,
                            "NormetorMedia1Client::SetConfig_VideoStream: " +
                            string.Format("Normetor Unable to get video encoder configuration options for video encoder configuration: {0}.", vec.token));
                        // This error is set explicitly, because the status was reset before the
                        // options query returned nothing.
                        responseMsg.SetErrorInfo(StatusCode.UnknownError, "Unable to get video encoder configuration options for video encoder configuration: " + vec.token);
                        yield break;
                    }
                }

                // The extension update runs only after the VEC step succeeded.
                if (setProfileExtension)
                {
                    // UpdateMediaProfileExtension resets the status after a failed profile delete,
                    // so only a failed re-create reaches this check.
                    yield return new SafeIterativeTask(() => UpdateMediaProfileExtension(responseMsg, profile));
                    if (!responseMsg.IsOk())
                    {
                        DebugTrace.Error("Normetor", m_unitGuid,
                                         "NormetorMedia1Client::SetConfig_VideoStream: Unable to set profile extension settings.");
                        yield break;
                    }
                }
            }

            // Also reached when BuildVideoEncoderConfiguration returned false and nothing was sent
            // to the unit.
            DebugTrace.Info("Normetor", m_unitGuid,
                            "NormetorMedia1Client::SetConfig_VideoStream: Codec: " + vec.Encoding +
                            " Profile: " + videoStreamCaps.InternalParams[ParameterType.Internal_ProfileToken].Value +
                            " VEC: " + vec.token +
                            ".");

            DebugTrace.Info("Normetor", m_unitGuid, "NormetorMedia1Client::SetConfig_VideoStream: Exit.");
        }

        /// <summary>
        /// Calls the base UpdateUnitInitialVideoConfig directly, so the override below that keeps
        /// only the first H264 encoder is bypassed and every encoder to allocate is passed on. The
        /// null case returns without setting an error.
        /// </summary>
        internal IEnumerator<ITask> ApplyVideoConfiguration(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            IEnumerable<EntityCapsConfiguration> encodersCapsToAllocate = setConfigParams.CapsToAllocate.Values;
            if (encodersCapsToAllocate == null)
            {
                DebugTrace.Error("ONVIF", m_unitGuid,
                                 "NormetorMedia1Client::ApplyVideoConfiguration: Unable to retrieve entity capabilities");
                yield break;
            }

            // Each encoder has a custom name that corresponds to the needed video input/aggregation.
            yield return new SafeIterativeTask(() => base.UpdateUnitInitialVideoConfig(responseMsg, encodersCapsToAllocate.ToList()));
        }

        /// <summary>
        /// Reads all profiles from the unit and passes them to UpdateProfileDict. A fault leaves an
        /// error on responseMsg and the cache unchanged.
        /// </summary>
        internal IEnumerator<ITask> ForceUpdateProfileDict(ResponseMsg responseMsg)
        {
            GetProfiles profiles = new GetProfiles();
            Profile[] profileToCreateList = null;
            yield return m_mediaService.GetProfilesCcr(profiles)
                                       .Choice(result => profileToCreateList = result,
                                           exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (profileToCreateList != null)
            {
                UpdateProfileDict(profileToCreateList);
            }
        }

        /// <summary>
        /// Only the first non-null video source configuration is used, and profiles are planned for
        /// it alone. If the list holds only nulls or is empty, the delegate receives an empty list.
        /// </summary>
        protected override IEnumerator<ITask> GetProfilesToCreate(List<VideoSourceConfiguration> videoSourceConfigList, GetProfilesToCreateReturnDelegate profileToCreateReturn)
        {
            List<Profile> profileToCreateList = new List<Profile>();

            VideoSourceConfiguration vsConfig = videoSourceConfigList.FirstOrDefault(videoSource => videoSource != null);
            if (vsConfig != null)
            {
                GetGuaranteedNumberOfVideoEncoderInstancesResponse numberOfVEInstances = null;
                // Faults are ignored, so a failed query leaves its response null for
                // GetNumberOfStreams to handle.
                yield return m_mediaService.GetGuaranteedNumberOfVideoEncoderInstancesCcr(
                    new GetGuaranteedNumberOfVideoEncoderInstances
                    {
                        ConfigurationToken = vsConfig.token
                    })
                .Choice(result => numberOfVEInstances = result,
                        CommonHandlers.IgnoreException);

                NormetorMedia.NormetorGetGuaranteedNumberOfVideoEncoderInstancesResponse normetorNumberOfVEInstances = null;

                // Same source token asked of the extended service, which reports the JPEG2000
                // instance count.
                yield return m_normetorMediaService.NormetorGetGuaranteedNumberOfVideoEncoderInstancesCcr(
                    new NormetorMedia.NormetorGetGuaranteedNumberOfVideoEncoderInstances
                    {
                        ConfigurationToken = vsConfig.token
                    })
                .Choice(result => normetorNumberOfVEInstances = result,
                        CommonHandlers.IgnoreException);

                int h264Streams;
                int mpeg4Streams;
                int jpegStreams;
                int jpeg2000Streams;
                // Folds both responses into per-codec stream counts. The JPEG count is forced to
                // zero there.
                GetNumberOfStreams(numberOfVEInstances, normetorNumberOfVEInstances, out h264Streams, out mpeg4Streams, out jpegStreams, out jpeg2000Streams);

                List<Profile> profileList;
                // Creates profileList with the standard codec profiles.
                OnvifCommon.OnvifMediaHelpers.MapProfilesToVideoSourceConfiguration(vsConfig, 1, h264Streams, mpeg4Streams, jpegStreams, out profileList);
                // Appends JPEG2000 profiles to the same list through ref.
                NormetorMediaHelpers.MapProfilesToVideoSourceConfiguration(vsConfig, 1, jpeg2000Streams, ref profileList);

                // The delegate is still called afterwards, with an empty list in this case.
                if (profileList == null || !profileList.Any())
                {
                    DebugTrace.Warning("Normetor", m_unitGuid,
                                       "NormetorMedia1Client::GetProfilesToCreate: Should have at least one stream to create per input.");
                }
                else
                {
                    profileToCreateList.AddRange(profileList);
                }
            }

            if (profileToCreateReturn != null)
            {
                profileToCreateReturn(profileToCreateList);
            }
        }

        /// <summary>
        /// Creates the profile through the extended service so it carries an extension with default
        /// parameters. Name and token are both profileToken. On a fault or an empty response, the
        /// delegate receives null and a fault also leaves an error on responseMsg.
        /// </summary>
        protected override IEnumerator<ITask> CreateProfile(ResponseMsg responseMsg, string profileToken, CreateProfileReturnDelegate createProfileReturn)
        {
            Profile profile = null;

            ProfileExtension2 profileExt = new ProfileExtension2();
            NormetorMediaHelpers.SetDefaultParameters(profileExt);

            yield return m_normetorMediaService.CreateProfileCcr(
                    new NormetorMedia.CreateProfile()
                    {
                        Name = profileToken,
                        Token = profileToken,
                        Extension = profileExt
                    })
                    .Choice(result => profile = result != null ? result.Profile : null,
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (createProfileReturn != null)
            {
                createProfileReturn(profile);
            }
        }

        /// <summary>
        /// Applies a changed extension by deleting the profile and creating it again with the
        /// extension taken from updatedProfile, then re-adding each configuration the profile held.
        /// The order is audio encoder, audio source, extended VEC, PTZ, then video source. A failed
        /// re-add is only logged and its status reset, so the re-create is the only step whose
        /// failure reaches the caller.
        /// </summary>
        private IEnumerator<ITask> UpdateMediaProfileExtension(ResponseMsg responseMsg, Profile updatedProfile)
        {
            // Returns without changes when the profile has no extension to apply.
            if (!NormetorMediaHelpers.IsExtensionsSet(updatedProfile))
            {
                yield break;
            }

            // Delete profile
            yield return m_mediaService.DeleteProfileCcr(
                    new DeleteProfile
                    {
                        ProfileToken = updatedProfile.token
                    }).Choice(CommonHandlers.IgnoreResponse,
                         exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // A failed delete leaves the profile as it was. The status is reset, so the caller
            // sees success.
            if (!responseMsg.IsOk())
            {
                responseMsg.ResetToOkStatus();
                DebugTrace.Error("Normetor", m_unitGuid,
                                 "NormetorMedia1Client::UpdateMediaProfile: " +
                                 string.Format("Unable to delete profile : {0}", updatedProfile.token));
                yield break;
            }

            // Create profile
            yield return m_normetorMediaService.CreateProfileCcr(new NormetorMedia.CreateProfile
            {
                Name = updatedProfile.token,
                Token = updatedProfile.token,
                Extension = updatedProfile.Extension.Extension,
            }).Choice((result) => { },
                       exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // At this point the old profile is already deleted and the new one was not created.
            // The error stays on responseMsg.
            if (!responseMsg.IsOk())
            {
                DebugTrace.Error("Normetor", m_unitGuid,
                                 "NormetorMedia1Client::UpdateMediaProfileExtension: " +
                                 string.Format("Unable to delete profile : {0}", updatedProfile.token));
                yield break;
            }

            // Each re-add uses the configuration token held in updatedProfile, because the
            // recreated profile starts without configurations.
            if (updatedProfile.AudioEncoderConfiguration != null)
            {
                yield return m_mediaService.AddAudioEncoderConfigurationCcr(
                    new AddAudioEncoderConfiguration
                    {
                        ConfigurationToken = updatedProfile.AudioEncoderConfiguration.token,
                        ProfileToken = updatedProfile.token,
                    })
                                           .Choice(CommonHandlers.IgnoreResponse,
                                               exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                if (!responseMsg.IsOk())
                {
                    responseMsg.ResetToOkStatus();
                    DebugTrace.Warning("Normetor", m_unitGuid,
                                       "NormetorMedia1Client::UpdateMediaProfileExtension: Failed to link audio encoder config to profile " +
                                       updatedProfile.token);
                }
            }
            // Re-adds the audio source configuration, if the profile had one.
            if (updatedProfile.AudioSourceConfiguration != null)
            {
                yield return m_mediaService.AddAudioSourceConfigurationCcr(
                    new AddAudioSourceConfiguration()
                    {
                        ConfigurationToken = updatedProfile.AudioSourceConfiguration.token,
                        ProfileToken = updatedProfile.token,
                    })
                                           .Choice(CommonHandlers.IgnoreResponse,
                                               exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                if (!responseMsg.IsOk())
                {
                    responseMsg.ResetToOkStatus();
                    DebugTrace.Warning("Normetor", m_unitGuid,
                                       "NormetorMedia1Client::UpdateMediaProfileExtension: Failed to link audio source config to profile " +
                                       updatedProfile.token + ".");
                }
            }
            // The VEC re-added is the extended one returned by the helper, not
            // updatedProfile.VideoEncoderConfiguration.
            if (NormetorMediaHelpers.IsNormetorVECSet(updatedProfile))
            {
                yield return m_mediaService.AddVideoEncoderConfigurationCcr(
                    new AddVideoEncoderConfiguration
                    {
                        ProfileToken = updatedProfile.token,
                        ConfigurationToken = NormetorMediaHelpers.GetVideoEncoderConfiguration(updatedProfile).token,
                    })
                                           .Choice(CommonHandlers.IgnoreResponse,
                                               exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                if (!responseMsg.IsOk())
                {
                    responseMsg.ResetToOkStatus();
                    DebugTrace.Warning("Normetor", m_unitGuid,
                                       "NormetorMedia1Client::UpdateMediaProfileExtension: Failed to link video encoder config to profile " +
                                       updatedProfile.token + ".");
                }
            }
            // Re-adds the PTZ configuration, if the profile had one.
            if (updatedProfile.PTZConfiguration != null)
            {
                yield return m_mediaService.AddPTZConfigurationCcr(
                    new AddPTZConfiguration
                    {
                        ConfigurationToken = updatedProfile.PTZConfiguration.token,
                        ProfileToken = updatedProfile.token,
                    })
                                           .Choice(CommonHandlers.IgnoreResponse,
                                               exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                if (!responseMsg.IsOk())
                {
                    responseMsg.ResetToOkStatus();
                    DebugTrace.Warning("Normetor", m_unitGuid,
                                       "NormetorMedia1Client::UpdateMediaProfileExtension: Unable to add ptz configuration to profile " +
                                       updatedProfile.token + ".");
                }
            }
            // The video source configuration is re-added last, after the other configurations.
            if (updatedProfile.VideoSourceConfiguration != null)
            {
                yield return m_mediaService.AddVideoSourceConfigurationCcr(
                    new AddVideoSourceConfiguration
                    {
                        ProfileToken = updatedProfile.token,
                        ConfigurationToken = updatedProfile.VideoSourceConfiguration.token,
                    })
                                           .Choice(CommonHandlers.IgnoreResponse,
                                               exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                if (!responseMsg.IsOk())
                {
                    responseMsg.ResetToOkStatus();
                    DebugTrace.Warning("Normetor", m_unitGuid,
                                       "NormetorMedia1Client::UpdateMediaProfileExtension: Failed to link video source config to profile: " +
                                       updatedProfile.token + ".");
                }
            }
        }


        /// <summary>
        /// The base discovery's status is not checked before the steps below run. A later failure
        /// sets its own error, and the 30 fps probe never fails the call.
        /// </summary>
        protected override IEnumerator<ITask> GetVideoEntities(ResponseMsg responseMsg)
        {
            yield return new SafeIterativeTask(() => base.GetVideoEntities(responseMsg));

            var profile = new Profile
            {
                Name = TestProfileName,
                token = TestProfileName,
            };
            // Removes any test profile left from an earlier run so the create below does not
            // collide with its token. Both outcomes are ignored because the profile is often
            // absent.
            yield return m_mediaService.DeleteProfileCcr(new DeleteProfile { ProfileToken = profile.token })
                                        .Choice(CommonHandlers.IgnoreResponse,
                                                CommonHandlers.IgnoreException);

            ProfileExtension2 extension = new ProfileExtension2();
            NormetorMediaHelpers.SetDefaultParameters(extension);
            // The probe asks for 30 fps. If the unit accepts the profile, 30 becomes the maximum
            // frame rate.
            NormetorMediaHelpers.SetFPS(extension, 30);
            // Any fault leaves m_maxFrameRate unchanged, so a unit that rejects 30 fps keeps 25 on
            // a first discovery.
            yield return m_normetorMediaService.CreateProfileCcr(new NormetorMedia.CreateProfile { Name = profile.Name, Token = profile.token, Extension = extension })
                                              .Choice(result => m_maxFrameRate = 30,
                                                      CommonHandlers.IgnoreException);

            DebugTrace.Info("Normetor", m_unitGuid, "NormetorMedia1Client::GetVideoEntities: Using a maximum frame rate of " + m_maxFrameRate);

            // Cleans up the test profile whatever the probe's outcome. Errors are again ignored.
            yield return m_mediaService.DeleteProfileCcr(new DeleteProfile { ProfileToken = profile.token })
                .Choice(CommonHandlers.IgnoreResponse,
                        CommonHandlers.IgnoreException);

            // No configuration token is given, so these are the unit's general extended options
            // rather than those of one VEC.
            yield return m_normetorMediaService.NormetorGetVideoEncoderConfigurationOptionsCcr(
                new NormetorMedia.NormetorGetVideoEncoderConfigurationOptions())
                .Choice(result => m_normetorVideoEncoderConfigurationOptions = result != null ? result.Options : null,
                                                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // CanCreateStream and BuildNormetorVideoStreamCaps dereference these options, so
            // discovery stops here when they are null.
            if (m_normetorVideoEncoderConfigurationOptions == null)
            {
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Normetor Video encoder configuration options is null.");
                DebugTrace.Error("Normetor", m_unitGuid, "NormetorMedia1Client::GetVideoEntities: " +
                                                        "Normetor Video encoder configuration options is null.");
                yield break;
            }

            // An empty array becomes an empty list, and the check below reports it the same as a
            // null response.
            yield return m_normetorMediaService.NormetorGetVideoEncoderConfigurationsCcr(
                new NormetorMedia.NormetorGetVideoEncoderConfigurations())
                .Choice(result => m_normetorVideoEncoderConfigList = result != null ? result.ToList() : null,
                        exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (m_normetorVideoEncoderConfigList == null || m_normetorVideoEncoderConfigList.Count == 0)
            {
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Normetor Unit did not return any video encoder configuration.");
                DebugTrace.Error("Normetor", m_unitGuid,
                                 "NormetorMedia1Client::GetVideoEntities: Normetor Unit did not return any video encoder configuration.");
                yield break;
            }
        }

        /// <summary>
        /// Builds one encoder caps entry per profile that has a video source configuration, each
        /// holding at most one stream (stream id 1). Encoder names are numbered from the list's
        /// count before the add. With three profiles where the second yields no stream, the first
        /// is "ONVIF Camera 1" and the second and third are both named "ONVIF Camera 2", but only
        /// the third is kept.
        /// </summary>
        protected override IEnumerator<ITask> BuildVideoEncodersCaps(IEnumerable<Profile> profileToCreateList, List<EntityCapsConfiguration> encoderCapsList)
        {
            if (encoderCapsList == null)
            {
                DebugTrace.Error("ONVIF", m_unitGuid,
                                 "NormetorMedia1Client::BuildVideoEncodersCaps: Caps list is empty, unable to return entities to caller.");
                yield break;
            }
            // The caller's list is refilled from scratch, so earlier contents are dropped.
            encoderCapsList.Clear();

            // Prepare caps for each encoder.
            if (!PrepareDefaultVideoConfigs())
            {
                // Without default templates no caps can be built, and the caller gets the cleared,
                // empty list.
                yield break;
            }

            bool multicastSupported = OnvifCommon.OnvifMediaHelpers.IsMulticastSupported(m_mediaCapabilities);
            bool isRtspOverTcp = OnvifCommon.OnvifMediaHelpers.IsRtspOverTcpSupported(m_mediaCapabilities);

            foreach (Profile profile in profileToCreateList.Where(p => p != null && p.VideoSourceConfiguration != null))
            {
                // This is the name of the actual aggregator.
                var encoderCaps = new EntityCapsConfiguration(m_defaultVideoEncoderConfig)
                {
                    Name = String.Format("ONVIF Camera {0}", encoderCapsList.Count + 1)
                };
                // The copy of the default encoder arrives with its template streams. They are
                // removed so only the stream built from this profile is attached.
                encoderCaps.SubEntitiesCapsConfiguration.Clear();

                List<EntityCapsConfiguration> entitiesStreamCaps = new List<EntityCapsConfiguration>();

                DebugTrace.Info("Normetor", m_unitGuid,
                                "NormetorMedia1Client::BuildVideoEncodersCaps: Building caps for encoder: " + encoderCaps.Name + ".");
                
                // Returns null when the profile has neither a standard nor an extended VEC, or
                // when no template matches its encoding.
                EntityCapsConfiguration streamCaps = BuildNormetorVideoStreamCaps(profile, 1, multicastSupported, isRtspOverTcp);
                if (streamCaps != null)
                {
                    entitiesStreamCaps.Add(streamCaps);
                }

                if (entitiesStreamCaps.Count > 0)
                {
                    VideoSourceConfiguration videoSourceConfiguration = profile.VideoSourceConfiguration;
                    encoderCaps.SubEntitiesCapsConfiguration = entitiesStreamCaps;
                    // Records the physical source token so the encoder can be tied back to its
                    // video input.
                    encoderCaps.InternalCapabilities.UpdateOrAdd(ParameterType.VideoSourceToken, videoSourceConfiguration.SourceToken);
                    encoderCapsList.Add(encoderCaps);
                }
                else
                {
                    DebugTrace.Warning("Normetor", m_unitGuid,
                                       "NormetorMedia1Client::BuildVideoEncodersCaps: Unable to build caps for encoder: " + encoderCaps.Name + ".");
                }

            }
            yield break;

        }

        /// <summary>
        /// Runs the base preparation, then reloads the default encoder config and picks the first
        /// sub-entity whose input codec is "jpeg2000", ignoring case. Returns true if the base
        /// succeeded or a JPEG2000 template exists. Returns false whenever the caps builder has no
        /// default encoder config, even if the base succeeded.
        /// </summary>
        protected override bool PrepareDefaultVideoConfigs()
        {
            var forcedPrepareDefault = base.PrepareDefaultVideoConfigs();

            m_defaultVideoEncoderConfig = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.VideoEncoder);
            if (m_defaultVideoEncoderConfig != null)
            {
                m_defaultJPEG2000VideoStreamConfig = m_defaultVideoEncoderConfig.SubEntitiesCapsConfiguration.FirstOrDefault(
                    item => item != null && item.Capabilities.Contains(ParameterType.VideoStreamCodec) && item.Capabilities.GetPairOfType(ParameterType.VideoInputCodec).Value.ToLower() == "jpeg2000");
                return forcedPrepareDefault || m_defaultJPEG2000VideoStreamConfig != null;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the caller's list in three passes. First, each profile with an extended VEC
        /// takes the first unclaimed VEC of the same encoding. Next, a remaining JPEG2000 profile
        /// takes the first VEC whose options offer JPEG2000. Last, profiles with a standard VEC go
        /// to the base mapping and are put at the front. Example: JPEG2000 profiles A and B and an
        /// H264 profile C, with a JPEG2000 VEC X and a VEC Y of another encoding that has JPEG2000
        /// options, end as [C, A→X, B→Y].
        /// </summary>
        protected override IEnumerator<ITask> MapProfilesToCompatibleVideoEncoderConfigurations(List<Profile> refProfileList, bool queryUnitForCompatibility = false)
        {
            List<Profile> initialProfileList = new List<Profile>(refProfileList);
            refProfileList.Clear();

            // Works on a copy, so assigned VECs can be removed without touching
            // m_normetorVideoEncoderConfigList.
            List<NormetorMedia.NormetorVideoEncoderConfiguration> normetorVideoEncoderConfigurations =
                new List<NormetorMedia.NormetorVideoEncoderConfiguration>(m_normetorVideoEncoderConfigList);

            // Try to find exact match.
            foreach (Profile profile in initialProfileList.Where(p => NormetorMediaHelpers.IsNormetorVECSet(p)))
            {
                // Pass one compares encodings only. Each VEC claimed is removed from the pool, so
                // no VEC is given to two profiles.
                NormetorMedia.NormetorVideoEncoderConfiguration vec = normetorVideoEncoderConfigurations.FirstOrDefault(candidate => candidate.Encoding == NormetorMediaHelpers.GetVideoEncoderConfiguration(profile).Encoding);
                if (vec != null)
                {
                    NormetorMediaHelpers.SetVideoEncoderConfiguration(profile, vec);
                    refProfileList.Add(profile);
                    normetorVideoEncoderConfigurations.Remove(vec);
                }
            }

            // Drops the matched profiles so pass two sees only the rest.
            initialProfileList.RemoveAll(refProfileList.Contains);

            // Second pass, over the profiles with an extended VEC that pass one left unmatched.
            foreach (Profile profile in initialProfileList.Where(p => NormetorMediaHelpers.IsNormetorVECSet(p)))
            {
                NormetorMedia.NormetorVideoEncoderConfiguration vecToRemove = null;
                foreach (NormetorMedia.NormetorVideoEncoderConfiguration videoEncoderConfiguration in normetorVideoEncoderConfigurations)
                {
                    if (videoEncoderConfiguration != null
                        && !String.IsNullOrEmpty(videoEncoderConfiguration.token))
                    {
                        // Each options query has its own message, so a fault only skips that
                        // candidate and never reaches the caller.
                        ResponseMsg responseMsg = new ResponseMsg();

                        NormetorMedia.NormetorVideoEncoderConfigurationOptions veco = null;
                        yield return m_normetorMediaService.NormetorGetVideoEncoderConfigurationOptionsCcr(
                            new NormetorMedia.NormetorGetVideoEncoderConfigurationOptions { ConfigurationToken = videoEncoderConfiguration.token })
                            .Choice(result => veco = result != null ? result.Options : null,
                                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                        // The options are fetched for every candidate before the encoding test, so
                        // a non-JPEG2000 profile costs one query per candidate and still matches
                        // nothing.
                        if (responseMsg.IsOk()
                            && veco != null
                            && NormetorMediaHelpers.GetVideoEncoderConfiguration(profile).Encoding == NormetorMedia.NormetorVideoEncoding.JPEG2000
                            && veco.JPEG2000 != null)
                        {
                            vecToRemove = videoEncoderConfiguration;
                            // The candidate VEC is relabelled with the profile's encoding before
                            // assignment. This also changes the object shared with
                            // m_normetorVideoEncoderConfigList.
                            videoEncoderConfiguration.Encoding = NormetorMediaHelpers.GetVideoEncoderConfiguration(profile).Encoding;
                            NormetorMediaHelpers.SetVideoEncoderConfiguration(profile, videoEncoderConfiguration);
                            refProfileList.Add(profile);
                            break;
                        }
                    }
                }

                // Takes the claimed VEC out of the pool so later profiles in this pass cannot
                // claim it.
                if (vecToRemove != null)
                {
                    normetorVideoEncoderConfigurations.Remove(vecToRemove);
                    vecToRemove = null;
                }
            }

            // Drops the profiles matched in pass two.
            initialProfileList.RemoveAll(refProfileList.Contains);

            // Let's keep those that did not have matching encodings, they are still good to try to match with their resolution.
            initialProfileList.RemoveAll(p => p.VideoEncoderConfiguration == null);
            // Unit compatibility queries are turned off here whatever the caller asked for.
            yield return new SafeIterativeTask(() => base.MapProfilesToCompatibleVideoEncoderConfigurations(initialProfileList, false));

            // Standard-VEC profiles go before the extended ones. Profiles matched by no pass are
            // not in the result.
            refProfileList.InsertRange(0, initialProfileList);
        }

        /// <summary>
        /// Skips the add only when the cached profile already holds an extended VEC with this
        /// token. An uncached profile, or a different token, still goes through the base.
        /// </summary>
        protected override IEnumerator<ITask> AddVideoEncoderConfiguration(string profileToken, string videoEncoderConfigToken, ResponseMsg responseMsg)
        {
            // A video configuration might be already set on the Onvif profile, we work with the custom ones to make sure we can
            // validate and set options.
            if (!m_profilesDict.ContainsKey(profileToken) || !NormetorMediaHelpers.IsNormetorVECSet(m_profilesDict[profileToken]) ||
                NormetorMediaHelpers.GetVideoEncoderConfiguration(m_profilesDict[profileToken]).token != videoEncoderConfigToken)
            {
                // Links the requested VEC to the profile through the standard base call.
                yield return new SafeIterativeTask(() => base.AddVideoEncoderConfiguration(profileToken, videoEncoderConfigToken, responseMsg));
            }
        }

        protected override bool CanCreateStream()
        {
            // The base is asked first, and the extended options are read only when it returns
            // false.
            return base.CanCreateStream() || m_normetorVideoEncoderConfigurationOptions.JPEG2000 != null;
        }

        /// <summary>
        /// Encoders are matched by a case-insensitive "h264" input codec. When none has one, the
        /// base receives an empty list.
        /// </summary>
        protected override IEnumerator<ITask> UpdateUnitInitialVideoConfig(ResponseMsg responseMsg, List<EntityCapsConfiguration> encodersCaps)
        {
            DebugTrace.Info("ONVIF", m_unitGuid,
                            "NormetorMedia1Client::UpdateUnitInitialVideoConfig: Entry.");
            // Only the first encoder holding an H264 stream is processed.
            List<EntityCapsConfiguration> encodersCapsToProcess = new List<EntityCapsConfiguration>();
            // Picks the first encoder that has at least one stream whose input codec is "h264",
            // ignoring case.
            EntityCapsConfiguration entityCaps = encodersCaps.FirstOrDefault(encoderCaps => encoderCaps.SubEntitiesCapsConfiguration.Any(streamCaps => streamCaps.Capabilities.GetPairOfType(ParameterType.VideoInputCodec).Value.ToLower() == "h264"));
            if (entityCaps != null)
            {
                encodersCapsToProcess.Add(entityCaps);
            }

            // Only the selected encoder, or none, is handed to the base for its initial
            // configuration.
            yield return new SafeIterativeTask(() => base.UpdateUnitInitialVideoConfig(responseMsg, encodersCapsToProcess));

            DebugTrace.Info("ONVIF", m_unitGuid,
                            "NormetorMedia1Client::UpdateUnitInitialVideoConfig: Exit.");
        }

        /// <summary>
        /// The base fills the standard counts, JPEG is then forced to zero, and the JPEG2000 count
        /// uses the JPEG2000 field when it is specified and TotalNumber otherwise, minus one.
        /// Example: JPEG2000 specified as 3 gives 2, and an unspecified field with TotalNumber 4
        /// gives 3.
        /// </summary>
        private void GetNumberOfStreams(GetGuaranteedNumberOfVideoEncoderInstancesResponse numberOfVEInstances, NormetorMedia.NormetorGetGuaranteedNumberOfVideoEncoderInstancesResponse normetorNumberOfVEInstances, out int h264Streams, out int mpeg4Streams, out int jpegStreams, out int jpeg2000Streams)
        {
            base.GetNumberOfStreams(numberOfVEInstances, out h264Streams, out mpeg4Streams, out jpegStreams);
            // No JPEG profiles are planned for this unit, whatever the standard response reported.
            jpegStreams = 0;

            // When the extended instance query failed, its response is null and no JPEG2000
            // streams are planned.
            if (normetorNumberOfVEInstances == null)
            {
                jpeg2000Streams = 0;
                return;
            }

            jpeg2000Streams = normetorNumberOfVEInstances.JPEG2000Specified
                ? normetorNumberOfVEInstances.JPEG2000
                : normetorNumberOfVEInstances.TotalNumber;

            // A reported count of zero yields -1 here.
            jpeg2000Streams -= 1;
        }

        /// <summary>
        /// A profile with a standard VEC gets caps from the base helper. Its frame rate is then
        /// overwritten with the single value m_maxFrameRate. A profile with an extended JPEG2000
        /// VEC gets a copy of the JPEG2000 template filled from the extended options and tagged
        /// with the tokens SetConfig_VideoStream needs. Anything else yields null.
        /// </summary>
        private EntityCapsConfiguration BuildNormetorVideoStreamCaps(Profile profile, int streamId, bool isMulticastSupported, bool isRtspOverTcp)
        {
            if (profile.VideoEncoderConfiguration != null)
            {
                EntityCapsConfiguration streamCapsCfg = OnvifCommon.OnvifMediaHelpers.BuildVideoStreamCaps(profile, m_videoEncoderConfigurationOptions, GetVideoStreamConfigByEncoding(profile.VideoEncoderConfiguration.Encoding), streamId, isMulticastSupported, isRtspOverTcp);
                // The base helper's result is used without a null check.
                streamCapsCfg.Capabilities.UpdateOrAdd(ParameterType.VideoInputFrameRate, m_maxFrameRate);

                return streamCapsCfg;
            }

            // Past this point the caps are built from the extended VEC held in the profile.
            if (!NormetorMediaHelpers.IsNormetorVECSet(profile))
            {
                return null;
            }

            NormetorMedia.NormetorVideoEncoding encoding = NormetorMediaHelpers.GetVideoEncoderConfiguration(profile).Encoding;
            EntityCapsConfiguration streamCaps = GetNormetorVideoStreamConfigByEncoding(encoding);
            if (streamCaps == null)
            {
                return null;
            }
            // Example: a JPEG2000 VEC with stream id 1 gives "JPEG2000 Onvif Video Stream 1".
            streamCaps.Name = String.Format("{0} Onvif Video Stream {1}", encoding, streamId);
            DebugTrace.Info("Normetor", m_unitGuid,
                            "NormetorMedia1Client::BuildVideoEncodersCaps: Building caps for stream: " + streamCaps.Name + ".");
            var paramsCollection = streamCaps.Capabilities;
            // Connection types the unit does not support are removed from the template's list.
            if (!isMulticastSupported)
            {
                OnvifCommon.OnvifMediaHelpers.RemoveVideoInputConnectionType(paramsCollection, "multicast_udp");
            }
            if (!isRtspOverTcp)
            {
                OnvifCommon.OnvifMediaHelpers.RemoveVideoInputConnectionType(paramsCollection, "rtsp_tcp");
            }

            // Use custom code to be able to extract the custom unit's values.
            string framerates = NormetorMediaHelpers.ExtractAndConvertFramerateRangeToList(encoding, m_normetorVideoEncoderConfigurationOptions, m_maxFrameRate);
            paramsCollection.UpdateOrAdd(ParameterType.VideoInputFrameRate, framerates);

            // Aspect ratio should be mimicked by input size.
            string inputSizes = NormetorMediaHelpers.ConvertOnvifResolutionToList(encoding, m_normetorVideoEncoderConfigurationOptions);
            paramsCollection.UpdateOrAdd(ParameterType.VideoInputSize, inputSizes);

            // Quality bounds are stored only when the options give a range. Example: Min 1 and Max
            // 5 on a JPEG2000 stream also enable adaptive streaming, while Min equal to Max leaves
            // it off.
            if (m_normetorVideoEncoderConfigurationOptions.QualityRange != null)
            {
                streamCaps.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_QualityMin, m_normetorVideoEncoderConfigurationOptions.QualityRange.Min);
                streamCaps.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_QualityMax, m_normetorVideoEncoderConfigurationOptions.QualityRange.Max);

                if (encoding == NormetorMedia.NormetorVideoEncoding.JPEG2000 && m_normetorVideoEncoderConfigurationOptions.QualityRange.Min != m_normetorVideoEncoderConfigurationOptions.QualityRange.Max)
                {
                    paramsCollection.UpdateOrAdd(ParameterType.VideoInputEnableAdaptiveStreaming, true);
                }
            }

            streamCaps.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ProfileToken, profile.token);
            streamCaps.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_VideoEncoderConfigToken, NormetorMediaHelpers.GetVideoEncoderConfiguration(profile).token);
            // VideoSourceConfiguration is dereferenced without a check. BuildVideoEncodersCaps
            // only passes profiles where it is set.
            streamCaps.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_VideoSourceConfigToken, profile.VideoSourceConfiguration.token);

            return streamCaps;
        }

        /// <summary>
        /// Only JPEG2000 has a template. Any other encoding, or a missing template, yields null,
        /// which drops the stream.
        /// </summary>
        private EntityCapsConfiguration GetNormetorVideoStreamConfigByEncoding(NormetorMedia.NormetorVideoEncoding videoEncoding)
        {
            EntityCapsConfiguration streamCfg = null;
            // Looking for corresponding stream capabilities based on encoding.
            if (videoEncoding == NormetorMedia.NormetorVideoEncoding.JPEG2000
                && m_defaultJPEG2000VideoStreamConfig != null)
            {
                // Each call builds a new configuration from the template rather than handing out
                // the template itself, because the caller renames it and edits its capabilities.
                streamCfg = new EntityCapsConfiguration(m_defaultJPEG2000VideoStreamConfig);
            }

            return streamCfg;
        }
    }
}
