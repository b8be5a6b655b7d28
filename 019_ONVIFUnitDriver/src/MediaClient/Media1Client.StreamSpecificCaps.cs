/*
 * Builds the video encoder capabilities offered for new streams on an ONVIF Media 1 unit, and
 * applies requested audio encoder settings to the unit. IterativeGetVideoStreamSpecificCaps is a
 * CCR iterator. It gathers video entities, maps sources to compatible configurations, picks the
 * profiles to create and matches them to video encoder configurations. It then builds encoder
 * caps, falling back to the unit's existing profiles when none result, and swaps those caps into
 * m_capsBuilder.Configuration. SetConfig_AudioEncoder starts from a cached or fetched audio
 * encoder configuration, applies the requested values and, if the unit rejects them, resends once
 * after capping them to the unit's options. Both methods report failures through the shared
 * ResponseMsg and rely on instance state such as m_profilesDict and m_desiredAECDict.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Ccr.Core;
using ONVIFUnitDriver;
using UnitDriverBase;
using UnitDriverCommon;
using OnvifCommon;
using OnvifServicesLatest;
using OnvifServicesLatest.Media;
using OnvifServicesLatest.Device;
using Cameras.Common.Parameters;

namespace ONVIFUnitDriver.MediaClient
{
    public partial class Media1Client : IMediaClient, IDisposable
    {
        /// <summary>
        /// Treats two profiles as equal when their video encoding and video source token match, so
        /// Distinct keeps one profile per codec and input pair. Both configurations are
        /// dereferenced, so callers must first drop profiles where either one is null.
        /// </summary>
        private class ProfileComparerByCodecAndInput : IEqualityComparer<Profile>
        {
            public bool Equals(Profile p1, Profile p2)
            {
                return p1.VideoEncoderConfiguration.Encoding == p2.VideoEncoderConfiguration.Encoding && 
                    p1.VideoSourceConfiguration.SourceToken == p2.VideoSourceConfiguration.SourceToken;
            }

            /// <summary>
            /// Hashes the same two fields used by Equals, so profiles that compare equal land in
            /// the same bucket as IEqualityComparer requires.
            /// </summary>
            public int GetHashCode(Profile p)
            {
                var hashedConcatenation = new KeyValuePair<string, string>( p.VideoEncoderConfiguration.Encoding.ToString(), p.VideoSourceConfiguration.SourceToken);
                return hashedConcatenation.GetHashCode();
            }
        }

        /// <summary>
        /// Mutates the encoder's sub-entity list in place, dropping every stream for which
        /// HasValidProfile finds no matching profile in m_profilesDict.
        /// </summary>
        private void FilterUnusableAudioEncoders(EntityCapsConfiguration encoder)
        {
            encoder.SubEntitiesCapsConfiguration.RemoveAll((EntityCapsConfiguration stream) => { return !OnvifMediaHelpers.HasValidProfile(stream, m_profilesDict); });
        }

        /// <summary>
        /// Each yield return suspends the iterator until that task finishes, so the steps run
        /// strictly in order and later steps can read the lists and responseMsg filled by earlier
        /// ones. When there is no configuration or it has no sub-entities, only the optional
        /// profile deletion at the end runs.
        /// </summary>
        public IEnumerator<ITask> IterativeGetVideoStreamSpecificCaps(ResponseMsg responseMsg)
        {
            List<Profile> profileList;
            List<VideoSourceConfiguration> videoSourceConfigList;
            bool queryUnit;
            List<EntityCapsConfiguration> encodersCaps;

            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::GetVideoStreamSpecificCaps: Entry.");

            if (m_capsBuilder.Configuration != null && m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.Count > 0)
            {
                PrepareDefaultVideoConfigs();
                var getVideoEntitiesIteratorTask = new SafeIterativeTask(
                    delegate()
                    {
                        return GetVideoEntities(responseMsg);
                    });
                // responseMsg must only be inspected after this task completes, because
                // GetVideoEntities reports its failures through it.
                yield return getVideoEntitiesIteratorTask;

                if (!responseMsg.IsOk())
                {
                    responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "Unit did not return minimum data needed to create a video stream.");
                    DebugTrace.Error("ONVIF", m_unitGuid, "Media1Client::GetVideoStreamSpecificCaps: Unit did not return minimum data needed to create a video stream.");
                    yield break;
                }

                if (!CanCreateStream())
                {
                    responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "Unit does not support any codec, unable to create a video stream.");
                    DebugTrace.Error("ONVIF", m_unitGuid, "Media1Client::GetVideoStreamSpecificCaps: Unit does not support any codec, unable to create a video stream.");
                    yield break;
                }

                // Only video source configurations compatible with the reported sources survive.
                // An empty result means no stream can be built, so the method stops here.
                OnvifMediaHelpers.MapVideoSourcesToCompatibleConfigurations(m_videoSourceList, m_videoSourceConfigList, out videoSourceConfigList);
                if (videoSourceConfigList == null || videoSourceConfigList.Count == 0)
                {
                    responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "Should have at least one video source and one video source config.");
                    DebugTrace.Error("ONVIF", m_unitGuid, "Media1Client::GetVideoStreamSpecificCaps: Should have at least one video source and one video source config.");
                    yield break;
                }
                // Replaces the stored list so that later steps, and later calls, see only the
                // compatible configurations.
                m_videoSourceConfigList = videoSourceConfigList;

                profileList = new List<Profile>();

                yield return new SafeIterativeTask(
                    delegate()
                    {
                        return GetProfilesToCreate(
                            videoSourceConfigList,
                            delegate(List<Profile> _profileList)
                            {
                                // A null callback argument leaves the empty list in place, so
                                // profileList is never null when the sort below runs.
                                if (_profileList != null)
                                {
                                    profileList = _profileList;
                                }
                            });
                    });

                // Sorts by the last character of each token only. For example, tokens "A_10" and
                // "B_0" both sort under "0", and their relative order then comes from OrderBy
                // being stable.
                profileList = profileList.OrderBy(profile => profile.token.Substring(profile.token.Length - 1)).ToList();

                // Whether the unit is queried while mapping encoders defaults to false. It becomes
                // true only if the internal capability exists and parses as true.
                queryUnit = false;
                ParamValuePair pair;
                if (m_capsBuilder.Configuration.InternalCapabilities.TryGetValue(ParameterType.GetUnitCapabilitiesForNewStream, out pair))
                {
                    pair.TryGetBoolValue(ref queryUnit);
                }

                yield return new SafeIterativeTask(
                    delegate()
                    {
                        return MapProfilesToCompatibleVideoEncoderConfigurations(profileList, queryUnit);
                    });

                // An empty list here only logs a warning. The fallback below then builds caps from
                // the existing profiles instead.
                if (profileList == null || profileList.Count == 0)
                {
                    DebugTrace.Warning("ONVIF", m_unitGuid, "Media1Client::GetVideoStreamSpecificCaps: Could not map any profile to a video encoder configuration.");
                }

                encodersCaps = new List<EntityCapsConfiguration>();
                if (profileList != null && profileList.Count > 0)
                {
                    yield return new SafeIterativeTask(delegate()
                    {
                        return BuildVideoEncodersCaps(
                            profileList,
                            encodersCaps);
                    });

                    yield return new SafeIterativeTask(delegate()
                    {
                        return UpdateUnitInitialVideoConfig(responseMsg, encodersCaps);
                    });

                    // A failure with new profiles is not fatal. The status is reset and partial
                    // caps are cleared so that the fallback starts from a clean state.
                    if (!responseMsg.IsOk() || encodersCaps == null || encodersCaps.Count == 0)
                    {
                        responseMsg.ResetToOkStatus();
                        encodersCaps.Clear();
                        DebugTrace.Warning("ONVIF", m_unitGuid, "Media1Client::GetVideoStreamSpecificCaps: No encoder caps were created for new profiles. Will try again with existing profiles.");
                    }
                }

                if (encodersCaps == null || encodersCaps.Count == 0)
                {
                    // Fallback input: existing profiles that carry both a video encoder and a
                    // video source configuration, reduced to one per codec and input. For example,
                    // two H264 profiles on source token "VS1" collapse to the first one
                    // encountered.
                    profileList = m_profilesDict.Values.Where(p => p.VideoEncoderConfiguration != null && p.VideoSourceConfiguration != null).Distinct(new ProfileComparerByCodecAndInput()).ToList();

                    yield return new SafeIterativeTask(delegate()
                    {
                        return BuildVideoEncodersCaps(
                            profileList,
                            encodersCaps);
                    });

                    yield return new SafeIterativeTask(
                        delegate()
                        {
                            return UpdateUnitInitialVideoConfig(responseMsg, encodersCaps);
                        });

                    // Unlike the first attempt, failure with existing profiles ends the method
                    // with an error, and the capability list is left unchanged.
                    if (!responseMsg.IsOk() || encodersCaps == null || encodersCaps.Count == 0)
                    {
                        responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "Unable to create encoder caps for existing profiles.");
                        DebugTrace.Error("ONVIF", m_unitGuid, "Media1Client::GetVideoStreamSpecificCaps: Unable to create encoder caps for existing profiles.");
                        yield break;
                    }
                }

                // Old video encoder entries are removed before the new ones are inserted at index
                // 0, so video encoders come first and are never duplicated.
                m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(item => item.Type == EntityType.VideoEncoder);

                if (encodersCaps != null)
                {
                    m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.InsertRange(0, encodersCaps);
                }
            }

            // Reached whether or not caps were built. Profile deletion runs only when this
            // parameter is present and parses as true.
            ParamValuePair paramDeleteUnusedProfiles = m_capsBuilder.Configuration == null ? null : m_capsBuilder.Configuration.InternalCapabilities[ParameterType.DeleteUnusedProfilesAfterGetVideoStreamSpecificCaps];
            bool deleteUnusedProfiles = false;
            if (paramDeleteUnusedProfiles != null && paramDeleteUnusedProfiles.TryGetBoolValue(ref deleteUnusedProfiles) && deleteUnusedProfiles)
            {
                yield return new SafeIterativeTask(
                    delegate()
                    {
                        return DeleteUnusedProfiles(responseMsg);
                    });
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::GetVideoStreamSpecificCaps: Exit.");
        }

        #region Audio

        /// <summary>
        /// Applies the requested settings to the audio encoder configuration behind the entity
        /// named by setConfigParams.EntityGuid. On success it flags the stream for restart through
        /// OnSetConfigParams.
        /// </summary>
        private IEnumerator<ITask> SetConfig_AudioEncoder(SetConfigParams setConfigParams, ResponseMsg responseMsg, EntityCaps caps)
        {
            AudioEncoderConfiguration aec;
            EntityCaps aecEntity;
            string tokenValue;
            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::SetConfig_AudioEncoder: Entry.");
            aecEntity = caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);

            // The GUID must resolve to an audio encoder entity. Any other type is treated as an
            // internal error rather than a unit fault.
            if (aecEntity == null || aecEntity.Type != EntityType.AudioEncoder)
            {
                DebugTrace.Error("ONVIF", m_unitGuid, "Media1Client::SetConfig_AudioEncoder: Trying to set Audio Encoder configuration but unable to get entity caps.");
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Trying to set Audio Encoder configuration but unable to get entity caps.");
                yield break;
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::SetConfig_AudioEncoder: Setting config for " + aecEntity.Name + ".");
            tokenValue = aecEntity.InternalParams[ParameterType.AudioEncoderConfigToken].Value;
            aec = null;
            // A desired configuration stored by an earlier call takes priority over what the unit
            // currently reports, so successive changes build on each other.
            if (m_desiredAECDict.ContainsKey(tokenValue))
            {
                aec = m_desiredAECDict[tokenValue];
            }
            else
            {
                yield return PortSetExtensions.Choice(
                    m_mediaService.GetAudioEncoderConfigurationCcr(new GetAudioEncoderConfiguration() { ConfigurationToken = tokenValue }),
                    delegate(GetAudioEncoderConfigurationResponse result)
                    {
                        // A null response leaves aec null, and the error branch below then reports
                        // the configuration as null.
                        aec = result == null ? null : result.Configuration;
                    },
                    delegate(Exception exception)
                    {
                        ONVIFCommunicationLayer.ServiceWrappers.SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    });
            }

            OnSetConfigParams onSetConfigParams = responseMsg.ResponseParams as OnSetConfigParams;
            // This error branch also runs when ResponseParams is not OnSetConfigParams, even if
            // aec was found. When BuildAudioEncoderConfiguration returns false, nothing is sent
            // and the method exits normally.
            if (aec != null && onSetConfigParams != null)
            {
                if (BuildAudioEncoderConfiguration(aecEntity, setConfigParams, ref aec))
                {
                    // The copy is cached before sending, so the cache keeps the requested values
                    // even if the unit rejects them. Capping below edits aec, not this copy.
                    m_desiredAECDict[tokenValue] = OnvifMediaHelpers.PartialDeepCopy(aec);
                    onSetConfigParams.StreamNeedsToBeRestarted = true;
                    yield return PortSetExtensions.Choice(
                        m_mediaService.SetAudioEncoderConfigurationCcr(new SetAudioEncoderConfiguration() { Configuration = aec }),
                        delegate(SetAudioEncoderConfigurationResponse _) { },
                        delegate(Exception exception)
                        {
                            ONVIFCommunicationLayer.ServiceWrappers.SoapFaultHelper.HandleServiceException(responseMsg, exception);
                        });

                    // A rejected set is retried once: the fault is cleared, the options for this
                    // token are fetched, the values are capped to them and the configuration is
                    // resent.
                    if (!responseMsg.IsOk())
                    {
                        responseMsg.ResetToOkStatus();
                        AudioEncoderConfigurationOptions specificOptions = null;
                        yield return PortSetExtensions.Choice(
                            m_mediaService.GetAudioEncoderConfigurationOptionsCcr(new GetAudioEncoderConfigurationOptions() { ConfigurationToken = tokenValue }),
                            delegate(GetAudioEncoderConfigurationOptionsResponse result)
                            {
                                specificOptions = result == null ? null : result.Options;
                            },
                            delegate(Exception exception)
                            {
                                ONVIFCommunicationLayer.ServiceWrappers.SoapFaultHelper.HandleServiceException(responseMsg, exception);
                            });

                        if (!responseMsg.IsOk())
                        {
                            DebugTrace.Error("ONVIF", m_unitGuid, "Media1Client::SetConfig_AudioEncoder: " + string.Format("Unable to get specific audio encoder configuration options for aec : {0}."
                                , tokenValue));
                            yield break;
                        }

                        if (specificOptions != null)
                        {
                            // Capping adjusts aec in place through ref, so the resend carries
                            // values within the unit's advertised options.
                            OnvifMediaHelpers.CapAECAccordingToAECOptions(specificOptions, ref aec);
                            yield return PortSetExtensions.Choice(
                                m_mediaService.SetAudioEncoderConfigurationCcr(new SetAudioEncoderConfiguration() { Configuration = aec }),
                                delegate(SetAudioEncoderConfigurationResponse _){},
                                delegate(Exception exception)
                                {
                                    ONVIFCommunicationLayer.ServiceWrappers.SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                });

                            if (!responseMsg.IsOk())
                            {
                                DebugTrace.Error("ONVIF", m_unitGuid, "Media1Client::SetConfig_AudioEncoder: " + "Unable to set audio encoder configuration with specific audio encoder configuration options.");
                                yield break;
                            }
                        }
                        else
                        {
                            responseMsg.SetErrorInfo(StatusCode.DriverInternalError, string.Format("Unable to get audio encoder configuration options for audio encoder configuration {0}.", aec.token));
                            DebugTrace.Error("ONVIF", m_unitGuid, "Media1Client::SetConfig_AudioEncoder: " + string.Format("Unable to get audio encoder configuration options for audio encoder configuration {0}.", aec.token));
                            yield break;
                        }
                    }
                }
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Audio encoder configuration " + tokenValue + " is null.");
                DebugTrace.Error("ONVIF", m_unitGuid, "Media1Client::SetConfig_AudioEncoder: " + "Audio encoder configuration " + tokenValue + " is null.");
                yield break;
            }

            // Reached after a successful set, after a successful retry, or when
            // BuildAudioEncoderConfiguration made no change. The profile token is read from the
            // entity's internal parameters.
            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::SetConfig_AudioEncoder: " + "Profile: " + aecEntity.InternalParams[ParameterType.Internal_ONVIF_ProfileToken].Value + " AEC: " + aec.token + ".");

            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::SetConfig_AudioEncoder: Exit.");         
        }

        #endregion Audio
    }
}
