using OnvifCommon;
using Cameras.Common;
using UnitDriverBase;
using UnitDriverCommon;
using ONVIFUnitDriver.MediaClient.Media2Helpers;

using Microsoft.Ccr.Core;

using ONVIFCommunicationLayer.Media2;
using ONVIFCommunicationLayer.ServiceWrappers;

using OnvifServicesLatest;
using OnvifServicesLatest.Media2;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ONVIFUnitDriver.MediaClient
{
    public partial class Media2Client : IMediaClient, IDisposable
    {
        #region Stream Caps

        /// <summary>
        /// This command requests a synchronization point for the profile of a video stream.
        /// </summary>
        /// <param name="responseMsg">The response message which will be returned.</param>
        /// <param name="sendCommandParams">The command parameters.</param>
        /// <param name="streamCaps">Contains the source id of the profile that needs a synchronization point.</param>
        public IEnumerator<ITask> SetSynchronizationPoint(ResponseMsg responseMsg, Command sendCommandParams, EntityCaps streamCaps)
        {
            DebugTrace.Info(DebugTrace.locOnvif, m_unitGuid, "Media2Client::SetSynchronizationPoint: Entry.");

            ParamValuePair sourceIdPvp;
            // Only a video stream with a non-null SourceId is handled. That value is sent as the
            // profile token. Any other input skips the request, and the method just logs entry and
            // exit.
            if (streamCaps != null && streamCaps.Type == EntityType.VideoStream && streamCaps.InternalParams.TryGetValue(ParameterType.SourceId, out sourceIdPvp) && sourceIdPvp?.Value != null)
            {
                yield return m_mediaClient.SetSynchronizationPointCcr(new SetSynchronizationPoint() { ProfileToken = sourceIdPvp.Value }).Choice(
                    delegate (global::OnvifServicesLatest.Media2.SetSynchronizationPointResponse result)
                    {
                        DebugTrace.Info(DebugTrace.locOnvif, m_unitGuid, "Media2Client::SetSynchronizationPoint: Successfully requested a synchronization point.");
                    },
                    delegate (Exception exception)
                    {
                        // A failed request is only logged. responseMsg is left unchanged, so the
                        // caller still sees the status it had before.
                        DebugTrace.Warning(DebugTrace.locOnvif, m_unitGuid, "Media2Client::SetSynchronizationPoint: Failed to request a synchronization point.");
                    });
            }

            DebugTrace.Info(DebugTrace.locOnvif, m_unitGuid, "Media2Client::SetSynchronizationPoint: Exit.");
        }

        // Left out of the build: Start/StopMulticastStreaming are built once, from Media2Client.CodecsAndMulticast.cs (same signatures), which does the work; these two did nothing.
#if REPEAT_BUILT_ELSEWHERE
        /// <summary>
        /// This function starts streaming of all multicast streams
        /// </summary>
        /// <param name="responseMsg">The response message which will be returned.</param>
        /// <param name="sendCommandParams"> Contains data needed to start Media streaming.</param>
        /// <param name="caps"> Contains data needed to start Media streaming.</param>
        /// <returns> gives status for starting streaming.</returns>
        public IEnumerator<ITask> StartMulticastStreaming(ResponseMsg responseMsg, Command sendCommandParams, EntityCaps caps)
        {
            // This does nothing and yields no task, so callers get an immediately finished
            // iterator.
            yield break;
        }

        /// <summary>
        /// This function stops streaming of multicast streams
        /// </summary>
        /// <param name="responseMsg">The response message which will be returned.</param>
        /// <param name="sendCommandParams"> Contains data needed for stopping Media streaming.</param>
        /// <param name="caps"> Contains data needed for stopping Media streaming..</param>
        /// <returns> gives status for stopping streaming.</returns>
        public IEnumerator<ITask> StopMulticastStreaming(ResponseMsg responseMsg, Command sendCommandParams, EntityCaps caps)
        {
            // This does nothing and yields no task, so callers get an immediately finished
            // iterator.
            yield break;
        }
#endif

        /// <summary>
        /// Returns metadata entity caps for this device.
        /// </summary>
        /// <param name="responseMsg">The response message which will be returned.</param>
        public IEnumerator<ITask> GetMetadataStreamCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(DebugTrace.locOnvif, m_unitGuid, "Media2Client::GetMetadataStreamCaps: Entry.");

            EntityCapsConfiguration defaultMetadataConfig = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.MetadataStream);
            // Returning here leaves the existing Metadata caps entries untouched, because the
            // RemoveAll below is never reached.
            if (defaultMetadataConfig == null)
            {
                DebugTrace.Warning(DebugTrace.locOnvif, m_unitGuid, "Media2Client::GetMetadataStreamCaps: No default configuration for Metadata stream in caps.");
                yield break;
            }

            List<MediaProfile> metadataProfiles = new List<MediaProfile>();
            List<MediaProfile> excludedProfiles = new List<MediaProfile>();

            // This fills metadataProfiles with the prefixed profiles and excludedProfiles with all
            // the others. If the profile query fails, both lists stay empty, so every source goes
            // straight to profile creation.
            yield return new SafeIterativeTask(() => GetPrefixedProfiles(responseMsg, OnvifObjectHelpers.ProfileNameMetadataPrefix, metadataProfiles, excludedProfiles, media2Client: m_mediaClient));

            List<EntityCapsConfiguration> metadataCapsList = new List<EntityCapsConfiguration>();

            var videoSources = this.m_videoState.GetAllEncoders();
            // Numbering is 1-based and is incremented before the token check. An encoder without a
            // token still uses up a number. For encoders A (no token) and B, B gets the prefix
            // plus "2", so names stay tied to encoder position.
            int videoSourceNum = 0;
            foreach (var vs in videoSources)
            {
                videoSourceNum++;

                var videoSourceConfigToken = vs?.SourceConfigurationToken;
                if (!string.IsNullOrEmpty(videoSourceConfigToken))
                {
                    var profileName = $"{OnvifObjectHelpers.ProfileNameMetadataPrefix}{videoSourceNum}";

                    var metadataProfile = metadataProfiles.FirstOrDefault(p => p.Name == profileName);
                    string metadataProfileToken = null;
                    bool profileCreated = false;

                    if (metadataProfile != null)
                    {
                        metadataProfileToken = metadataProfile.token;
                        // An existing profile is reused only if it already carries a metadata
                        // configuration and is bound to this exact video source configuration.
                        // Otherwise it is deleted and rebuilt under the same name.
                        if (metadataProfile.Configurations?.Metadata == null || metadataProfile.Configurations.VideoSource?.token != videoSourceConfigToken)
                        {

                            yield return m_mediaClient.DeleteProfileCcr(new DeleteProfile() { Token = metadataProfile.token }).Choice(
                                delegate (global::OnvifServicesLatest.Media2.DeleteProfileResponse result)
                                {
                                },
                                delegate (Exception exception)
                                {
                                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                });

                            metadataProfile = null;
                        }
                    }

                    // The new profile is created with only the video source configuration.
                    // Metadata is attached further down.
                    if (metadataProfile == null)
                    {
                        responseMsg.ResetToOkStatus();
                        CreateProfileResponse createResponse = null;
                        yield return m_mediaClient.CreateProfileCcr(new CreateProfile()
                        {
                            Name = profileName,
                            Configuration = new ConfigurationRef[] { new ConfigurationRef() { Token = videoSourceConfigToken, Type = "VideoSource" } }
                        }).Choice(
                            delegate (CreateProfileResponse result)
                            {
                                createResponse = result;
                            },
                            delegate (Exception exception)
                            {
                                SoapFaultHelper.HandleServiceException(responseMsg, exception);
                            });

                        // The created token is adopted only when the status is OK. profileCreated
                        // records that this pass owns the profile, so it can be deleted again if
                        // attaching metadata fails.
                        if (responseMsg.IsOk())
                        {
                            metadataProfileToken = createResponse?.Token;
                            profileCreated = true;
                        }
                    }

                    // As a fallback, this looks for a non-prefixed profile that no encoder
                    // references, that appears in m_audioProfileTokens and that uses this video
                    // source configuration. A candidate that already has metadata is preferred
                    // over any other match.
                    if (string.IsNullOrEmpty(metadataProfileToken))
                    {
                        var vsProfiles = excludedProfiles
                            .Where(p => !videoSources.Any(vs2 => vs2.ProfileTokens.Values.Contains(p.token))
                                && this.m_audioProfileTokens.Contains(p.token) // If this audio profile was saved in (see: GetAudioEntities)...
                                && p?.Configurations?.VideoSource?.token == videoSourceConfigToken); // ...and has the same video source token our video source uses => it is ours.

                        metadataProfile = vsProfiles.FirstOrDefault(p => p.Configurations.Metadata != null);
                        if (string.IsNullOrEmpty(metadataProfile?.token))
                        {
                            metadataProfile = vsProfiles.FirstOrDefault();
                        }

                        metadataProfileToken = metadataProfile?.token;
                    }

                    if (!string.IsNullOrEmpty(metadataProfileToken))
                    {
                        // This is reached for a freshly created profile, or for a fallback profile
                        // without metadata. The first configuration the device lists as compatible
                        // with the profile is attached.
                        if (metadataProfile?.Configurations?.Metadata == null)
                        {
                            MetadataConfiguration[] metadataConfigs = null;
                            yield return m_mediaClient.GetMetadataConfigurationsCcr(new GetConfiguration() { ProfileToken = metadataProfileToken })
                                .Choice(
                                delegate (MetadataConfiguration[] result)
                                {
                                    metadataConfigs = result;
                                },
                                delegate (Exception exception)
                                {
                                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                });

                            MetadataConfiguration metadataConfig = metadataConfigs?.FirstOrDefault();
                            if (responseMsg.IsOk() && !string.IsNullOrEmpty(metadataConfig?.token))
                            {
                                AddConfigurationResponse addMetadataResponse = null;
                                yield return m_mediaClient.AddConfigurationCcr(new AddConfiguration()
                                {
                                    ProfileToken = metadataProfileToken,
                                    Configuration = new ConfigurationRef[] { new ConfigurationRef() { Token = metadataConfig.token, Type = "Metadata" } }
                                })
                                    .Choice(
                                    delegate (AddConfigurationResponse result)
                                    {
                                        addMetadataResponse = result;
                                    },
                                    delegate (Exception exception)
                                    {
                                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                    });

                                if (responseMsg.IsOk())
                                {
                                    // A minimal local profile holding only the token and the
                                    // attached configuration is enough for the check below and for
                                    // building caps.
                                    metadataProfile = new MediaProfile() { token = metadataProfileToken, Configurations = new ConfigurationSet() { Metadata = metadataConfig } };
                                }
                                else if (profileCreated)
                                {
                                    // Only a profile created in this pass is removed. A profile
                                    // that was found and reused is left on the device even if
                                    // attaching metadata failed.
                                    yield return m_mediaClient.DeleteProfileCcr(new DeleteProfile() { Token = metadataProfileToken }).Choice(
                                        delegate (global::OnvifServicesLatest.Media2.DeleteProfileResponse result)
                                        {
                                        },
                                        delegate (Exception exception)
                                        {
                                            SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                        });

                                    metadataProfile = null;
                                }
                            }

                            // The status is reset so that a failure for one video source does not
                            // block the next one. The caller never sees these errors.
                            responseMsg.ResetToOkStatus();
                        }
                    }

                    if (!string.IsNullOrEmpty(metadataProfile?.token) && metadataProfile?.Configurations?.Metadata != null)
                    {
                        // An event filter in the configuration is cleared and written back to the
                        // device before the caps are built. Whether the write succeeds is ignored,
                        // because the status is reset right after.
                        if (metadataProfile?.Configurations?.Metadata?.Events?.Filter != null)
                        {
                            // Not supported
                            metadataProfile.Configurations.Metadata.Events.Filter = null;
                            yield return m_mediaClient.SetMetadataConfigurationCcr(new SetMetadataConfiguration()
                            {
                                Configuration = metadataProfile.Configurations.Metadata
                            }).Choice(
                            delegate (global::OnvifServicesLatest.Media2.SetConfigurationResponse result)
                            {
                            },
                            delegate (Exception exception)
                            {
                                SoapFaultHelper.HandleServiceException(responseMsg, exception);
                            });
                        }

                        responseMsg.ResetToOkStatus();
                        // videoSourceNum links each metadata caps entry to the same 1-based
                        // encoder index used in the profile name.
                        metadataCapsList.Add(OnvifMediaHelpers.BuildMetadataCaps(metadataProfile.token, defaultMetadataConfig, videoSourceNum));
                    }
                    else
                    {
                        DebugTrace.Warning(DebugTrace.locOnvif, m_unitGuid, $"Media2Client::GetMetadataStreamCaps: Couldn't create or find an appropriate Metadata profile for this video source: {videoSourceConfigToken}");
                        responseMsg.ResetToOkStatus();
                    }

                    metadataProfileToken = null;
                }
            }

            // All Metadata entries are replaced, even when the list is empty. A source with no
            // usable profile therefore loses its metadata caps.
            m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(item => item.Type == EntityType.MetadataStream);
            m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.AddRange(metadataCapsList);

            DebugTrace.Info(DebugTrace.locOnvif, m_unitGuid, "Media2Client::GetMetadataStreamCaps: Exit.");

            yield break;
        }

        /// <summary>
        /// This splits the profiles into those whose Name starts with the prefix (outProfiles) and
        /// all the others (excludedProfiles). Both lists are cleared first, so old contents never
        /// survive. If inputProfiles is given, the device is not queried. If neither inputProfiles
        /// nor a client is given, both lists are left empty.
        /// </summary>
        static IEnumerator<ITask> GetPrefixedProfiles(ResponseMsg responseMsg, string prefix, List<MediaProfile> outProfiles, List<MediaProfile> excludedProfiles, Media2ClientCcr media2Client = null, MediaProfile[] inputProfiles = null)
        {
            outProfiles.Clear();
            excludedProfiles.Clear();

            if (inputProfiles == null && media2Client != null)
            {
                yield return media2Client.GetProfilesCcr(new GetProfiles()).Choice(
                delegate (MediaProfile[] result)
                {
                    inputProfiles = result;
                },
                delegate (Exception exception)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });
            }

            // A failed query leaves inputProfiles null. Both lists then stay empty, and the
            // failure is visible only through responseMsg.
            if (inputProfiles == null) yield break;

            foreach (var p in inputProfiles)
            {
                // This uses string.StartsWith(string), which is a culture-sensitive comparison.
                if (p.Name.StartsWith(prefix))
                {
                    outProfiles.Add(p);
                }
                else
                {
                    excludedProfiles?.Add(p);
                }
            }
        }

        /// <summary>
        /// Results come back through wrappers and lists because an iterator cannot have out
        /// parameters. Any failure sets an error status and stops. The lists may already be partly
        /// filled, because audioOc is filled before the profiles are fetched.
        /// </summary>
        IEnumerator<ITask> GetAudioOutputEntities(ResponseMsg responseMsg, ReferenceWrapper<EntityCapsConfiguration> defaultAudioDecoderConfigRef, ReferenceWrapper<AudioOutputConfigurationOptions> audioOcoRef, List<AudioOutputConfiguration> audioOc, List<MediaProfile> profiles)
        {
            DebugTrace.Info(DebugTrace.locOnvif, m_unitGuid, "Media2Client::GetAudioOutputEntities: Entry.");

            defaultAudioDecoderConfigRef.Reference = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.AudioDecoder);
            if (defaultAudioDecoderConfigRef.Reference == null)
            {
                DebugTrace.Warning(DebugTrace.locOnvif, m_unitGuid, "Media2Client::GetAudioOutputEntities: No default configuration for audio decoder in caps.");
                // A missing decoder default is reported as OPERATION_IGNORED. The matching
                // audio-in case reports OPERATION_NOT_SUPPORTED.
                responseMsg.SetErrorInfo(StatusCode.Warning, "No default configuration for audio decoder in caps.");
                yield break;
            }

            yield return m_mediaClient.GetAudioOutputConfigurationOptionsCcr(new GetConfiguration()).Choice(
                delegate (GetAudioOutputConfigurationOptionsResponse result)
                {
                    audioOcoRef.Reference = result?.Options;
                },
                delegate (Exception exception)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });

            // An options object with no output tokens counts as no audio-out support, the same as
            // a failed call.
            if (!responseMsg.IsOk() || audioOcoRef.Reference == null || !audioOcoRef.Reference.OutputTokensAvailable.Any())
            {
                DebugTrace.Warning(DebugTrace.locOnvif, m_unitGuid, "Media2Client::GetAudioOutputEntities: Unable to get AudioOutputConfigurationOptions. Audio-out cannot be supported.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Unable to get AudioOutputConfigurationOptions. Audio-out cannot be supported.");
                yield break;
            }

            AudioOutputConfiguration[] audioOutputConfigurations = null;
            yield return m_mediaClient.GetAudioOutputConfigurationsCcr(new GetConfiguration()).Choice(
                delegate (AudioOutputConfiguration[] result)
                {
                    audioOutputConfigurations = result;
                },
                delegate (Exception exception)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });

            // An empty configuration list is treated as unsupported, even though the call
            // succeeded.
            if (!responseMsg.IsOk() || audioOutputConfigurations == null || !audioOutputConfigurations.Any())
            {
                DebugTrace.Warning(DebugTrace.locOnvif, m_unitGuid, "Media2Client::GetAudioOutputEntities: Unable to get AudioOutputConfigurations. Audio-out cannot be supported.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Unable to get AudioOutputConfigurations. Audio-out cannot be supported.");
                yield break;
            }

            audioOc.AddRange(audioOutputConfigurations);

            MediaProfile[] mediaProfiles = null;
            // Type "All" requests every profile regardless of which configurations it holds. An
            // empty array is accepted here, unlike the configuration list above.
            yield return m_mediaClient.GetProfilesCcr(new GetProfiles() { Type = new[] { "All" } }).Choice(
                delegate (MediaProfile[] result)
                {
                    mediaProfiles = result;
                },
                delegate (Exception exception)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });

            if (!responseMsg.IsOk() || mediaProfiles == null)
            {
                DebugTrace.Warning(DebugTrace.locOnvif, m_unitGuid, "Media2Client::GetAudioOutputEntities: Unable to get profiles. Audio-out cannot be supported.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Unable to get profiles. Audio-out cannot be supported.");
                yield break;
            }

            profiles.AddRange(mediaProfiles);
           
            DebugTrace.Info(DebugTrace.locOnvif, m_unitGuid, "Media2Client::GetAudioOutputEntities: Exit.");
        }
        /// <summary>
        /// This mirrors GetAudioOutputEntities for audio input, using the encoder default and the
        /// source options. On failure it sets OPERATION_NOT_SUPPORTED and stops, possibly leaving
        /// audioSc filled but profiles empty.
        /// </summary>
        IEnumerator<ITask> GetAudioEntities(ResponseMsg responseMsg, ReferenceWrapper<EntityCapsConfiguration> defaultAudioEncoderConfigRef, ReferenceWrapper<AudioSourceConfigurationOptions> audioScoRef, List<AudioSourceConfiguration> audioSc, List<MediaProfile> profiles)
        {
            DebugTrace.Info(DebugTrace.locOnvif, m_unitGuid, "Media2Client::GetAudioEntities: Entry.");

            defaultAudioEncoderConfigRef.Reference = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.AudioEncoder);
            if (defaultAudioEncoderConfigRef.Reference == null)
            {
                DebugTrace.Warning(DebugTrace.locOnvif, m_unitGuid, "Media2Client::GetAudioEntities: No default configuration for audio encoder in caps.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "No default configuration for audio encoder in caps.");
                yield break;
            }

            yield return m_mediaClient.GetAudioSourceConfigurationOptionsCcr(new GetConfiguration()).Choice(
                delegate (GetAudioSourceConfigurationOptionsResponse result)
                {
                    audioScoRef.Reference = result?.Options;
                },
                delegate (Exception exception)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });

            // Options with no input tokens mean audio-in cannot be offered, the same as when the
            // options call fails.
            if (!responseMsg.IsOk() || audioScoRef.Reference == null || !audioScoRef.Reference.InputTokensAvailable.Any())
            {
                DebugTrace.Warning(DebugTrace.locOnvif, m_unitGuid, "Media2Client::GetAudioEntities: Unable to get AudioSourceConfigurationOptions. Audio-in cannot be supported.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Unable to get AudioSourceConfigurationOptions. Audio-in cannot be supported.");
                yield break;
            }

            AudioSourceConfiguration[] audioSourceConfigurations = null;
            yield return m_mediaClient.GetAudioSourceConfigurationsCcr(new GetConfiguration()).Choice(
                delegate (AudioSourceConfiguration[] result)
                {
                    audioSourceConfigurations = result;
                },
                delegate (Exception exception)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });

            // An empty configuration list is treated as unsupported, even though the call
            // succeeded.
            if (!responseMsg.IsOk() || audioSourceConfigurations == null || !audioSourceConfigurations.Any())
            {
                DebugTrace.Warning(DebugTrace.locOnvif, m_unitGuid, "Media2Client::GetAudioEntities: Unable to get AudioSourceConfigurations. Audio-in cannot be supported.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Unable to get AudioSourceConfigurations. Audio-in cannot be supported.");
                yield break;
            }

            audioSc.AddRange(audioSourceConfigurations);

            MediaProfile[] mediaProfiles = null;
            // Type "All" requests every profile regardless of which configurations it holds. An
            // empty result still counts as success.
            yield return m_mediaClient.GetProfilesCcr(new GetProfiles() { Type = new[] { "All" } }).Choice(
                delegate (MediaProfile[] result)
                {
                    mediaProfiles = result;
                },
                delegate (Exception exception)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                });

            if (!responseMsg.IsOk() || mediaProfiles == null)
            {
                DebugTrace.Warning(DebugTrace.locOnvif, m_unitGuid, "Media2Client::GetAudioEntities: Unable to get profiles. Audio-in cannot be supported.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Unable to get profiles. Audio-in cannot be supported.");
                yield break;
            }

            profiles.AddRange(mediaProfiles);

            DebugTrace.Info(DebugTrace.locOnvif, m_unitGuid, "Media2Client::GetAudioEntities: Exit.");
        }

        #endregion
    }
}
