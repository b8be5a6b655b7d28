/*
 * Sets up and changes a camera's audio and video encoders over the ONVIF Media2 service, and looks
 * up the URI used to pull a stream. Every public method is a CCR iterator that yields device calls
 * or nested SafeIterativeTask steps and reports success or failure through the shared ResponseMsg,
 * which callers check after each yield. GetAudioEncoderCaps matches each audio source to a usable
 * audio profile and fills m_initializedAudioEncoders, m_audioProfileTokens and the AudioEncoder
 * sub-entities of m_capsBuilder. SetConfig_AudioEncoder then reads and updates that encoder cache.
 * SetConfig_VideoStream reads encoder state from m_videoState and writes device-accepted
 * configurations back into it.
 */
namespace ONVIFUnitDriver.MediaClient
{
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Linq;

    using Cameras.Common.Parameters;

    using Microsoft.Ccr.Core;

    using ONVIFCommunicationLayer.Media2;
    using ONVIFCommunicationLayer.ServiceWrappers;
    using ONVIFUnitDriver.MediaClient.Media2Helpers;

    using OnvifServicesLatest;
    using OnvifServicesLatest.Media2;

    using UnitDriverBase;
    using UnitDriverCommon;

    using Encoder = ONVIFUnitDriver.MediaClient.Media2Helpers.Encoder;

    public partial class Media2Client : IMediaClient, System.IDisposable
    {
        #region Audio Encoder Caps

        /// <summary>
        /// Read information about audio encoder capabilities and configurations to determine if we can configure audio encoders on this unit.
        ///
        /// Once this function has finished, the following part of the capListToBeUpdated heirarchy will be available:
        /// AudioEncoders (Entity)
        ///  - AudioEncoder (Entity)
        ///    - TryGetCodecs (Method)
        /// </summary>
        public IEnumerator<ITask> GetAudioEncoderCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::GetAudioEncoderCaps: Entry.");

            // ---------- INITIALIZE VARIABLES ---------------------------------------------------------------------------

            ReferenceWrapper<EntityCapsConfiguration> defaultAudioEncoderConfigRef = new ReferenceWrapper<EntityCapsConfiguration>(null);
            // The reference holders and the two lists are filled by GetAudioEntities. Iterator
            // methods cannot take ref or out parameters, so results come back through these shared
            // objects.
            ReferenceWrapper<AudioSourceConfigurationOptions> audioScoRef = new ReferenceWrapper<AudioSourceConfigurationOptions>(null);
            List<AudioSourceConfiguration> audioSc = new List<AudioSourceConfiguration>();
            List<MediaProfile> profiles = new List<MediaProfile>();

            // ---------- GET ENTITIES CAPABILITIES ----------------------------------------------------------------------

            yield return new SafeIterativeTask(() => GetAudioEntities(responseMsg, defaultAudioEncoderConfigRef, audioScoRef, audioSc, profiles));

            // When reading the audio entities fails, the method ends here. The AudioEncoder
            // entries already in m_capsBuilder are then left as they were.
            if (!responseMsg.IsOk())
            {
                yield break;
            }

            KeepCurrentSessionTransactionAlive(responseMsg);

            EntityCapsConfiguration defaultAudioEncoderConfig = defaultAudioEncoderConfigRef.Reference;
            AudioSourceConfigurationOptions c = audioScoRef.Reference;
            // The distinct input tokens act as a checklist: each source that ends up with a
            // working encoder is removed from it further down, and whatever is left gets logged.
            // For example, inputs [A, A, B] become [A, B]; if only A succeeds, the warning reports
            // 1 remaining source.
            List<string> sourceTokens = c.InputTokensAvailable.Distinct().ToList();

            // Keeps one source configuration per physical source, namely the first one in device
            // order. For example, two configurations that both point at source A yield a single
            // entry for A.
            var sourceConfigMap = audioSc.GroupBy(sc => sc.SourceToken).Select(asg => asg.FirstOrDefault());
            // A profile is usable only if it is not marked fixed (the flag is absent or false),
            // its name contains the audio prefix, and it carries both an audio source and an audio
            // encoder configuration. The query is lazy, so it is run again against the current
            // contents of profiles at each lookup in the loop.
            var audioProfiles = profiles.Where(p => p != null && (!p.fixedSpecified || !p.@fixed) && p.Name?.Contains(OnvifObjectHelpers.ProfileNameAudioPrefix) == true && p.Configurations?.AudioSource != null && p.Configurations.AudioEncoder != null);

            // Its Count plus one serves as the 1-based number given to the next profile or encoder
            // entity. For example, after two encoders have been built, the next one is number 3.
            var encoderCapsList = new List<EntityCapsConfiguration>();
            foreach (var audioSourceConfig in sourceConfigMap)
            {
                // Stays true unless a usable, unclaimed profile already exists for this source.
                bool createProfile = true;
                var aProfile = audioProfiles.FirstOrDefault(ap => ap.Configurations.AudioSource.SourceToken == audioSourceConfig.SourceToken);

                // Corrupted profile (does not have a supported encoding or its encoder is already initialized). Need to delete it and create a new one
                if (aProfile != null && (!OnvifObjectHelpers.IsAudioInEncodingSupported(aProfile.Configurations.AudioEncoder.Encoding) || m_initializedAudioEncoders.ContainsKey(aProfile.Configurations.AudioEncoder.token)))
                {
                    // A profile counts as corrupted when its encoding is not supported or its
                    // encoder token was already claimed by another source. Once it is deleted,
                    // createProfile remains true, so a replacement profile is created below.
                    DebugTrace.Warning("ONVIF", m_unitGuid, string.Format("Media2Client::GetAudioEncoderCaps: This profile is corrupted, deleting... {0}", aProfile.token));
                    var deleteProfile = m_mediaClient.DeleteProfileCcr(new DeleteProfile
                    {
                        Token = aProfile.token
                    });
                    yield return deleteProfile.Choice(
                        result => { },
                        exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                    // A failed delete is only logged; the loop still goes on to create a profile
                    // for this source.
                    if (!responseMsg.IsOk())
                    {
                        DebugTrace.Warning("ONVIF", m_unitGuid, string.Format("Media2Client::GetAudioEncoderCaps: Failed to delete profile: {0}", aProfile.token));
                    }
                }
                else if (aProfile != null)
                {
                    // An existing valid profile is reused as is. Its options are not known yet and
                    // are fetched further down.
                    createProfile = false;
                }

                // Stays empty unless AddAudioEncoder fills it. An empty list is the signal to
                // fetch the options from the device further down.
                List<AudioEncoder2ConfigurationOptions> aeco = new List<AudioEncoder2ConfigurationOptions>();
                if (createProfile)
                {
                    var aProfileRef = new ReferenceWrapper<MediaProfile>(null);
                    // The profile that is found or created comes back through aProfileRef. It may
                    // be null, in which case this source is skipped by the check below.
                    yield return new SafeIterativeTask(() => CreateOrFindCompatibleAudioInProfile(responseMsg, profiles, aProfileRef, audioSourceConfig, encoderCapsList.Count + 1));
                    aProfile = aProfileRef.Reference;

                    // An encoder is added only when the profile has no encoder yet.
                    // AddAudioEncoder also fills aeco with the options for the new encoder.
                    if (aProfile?.Configurations != null && aProfile.Configurations.AudioEncoder == null)
                    {
                        yield return new SafeIterativeTask(() => AddAudioEncoder(responseMsg, aProfile, aeco));
                    }
                }

                // A source whose profile still lacks a source or an encoder is skipped here, so
                // its token stays in sourceTokens.
                if (aProfile?.Configurations?.AudioSource != null && aProfile.Configurations.AudioEncoder != null)
                {
                    // options are not known yet for an already present encoder
                    if (aeco == null || !aeco.Any())
                    {
                        // get ceco via configuration
                        var getCeco = this.m_mediaClient.GetAudioEncoderConfigurationOptionsCcr(new GetConfiguration
                        {
                            ConfigurationToken = aProfile.Configurations.AudioEncoder.token,
                            ProfileToken = aProfile.token,
                        });

                        // A null result sets aeco to null, which sends the code into the fallback
                        // below just as a fault does.
                        yield return getCeco.Choice(
                            result => aeco = result != null ? result.ToList() : null,
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                        // options could not be read, fall back to the present configuration
                        if (!responseMsg.IsOk() || aeco == null || !aeco.Any())
                        {
                            DebugTrace.Warning("ONVIF", m_unitGuid, "Media2Client::GetAudioEncoderCaps: Unable to get generic AudioEncoderConfigurationOptions. Using already present config.");

                            // The fallback offers exactly the current settings. For example, an
                            // encoder running at one bitrate and one sample rate produces caps
                            // with a single value in each list.
                            aeco = new List<AudioEncoder2ConfigurationOptions>()
                            {
                                new AudioEncoder2ConfigurationOptions()
                                {
                                    BitrateList = new []{ aProfile.Configurations.AudioEncoder.Bitrate },
                                    Encoding = aProfile.Configurations.AudioEncoder.Encoding,
                                    SampleRateList = new []{ aProfile.Configurations.AudioEncoder.SampleRate },
                                },
                            };
                        }
                    }

                    // When the options are judged not to support audio in, the source is not
                    // registered, but the status is still reset to OK further down.
                    if (this.IsAudioInSupported(aeco))
                    {
                        // Records which device encoding string stands for each data format. If two
                        // options map to the same format, the later one overwrites the earlier.
                        aeco?.ForEach(o => m_audioDataFormatToEncoding[OnvifObjectHelpers.ConvertAudioEncodingToDataFormat(o.Encoding)] = o.Encoding);
                        // reset status to OK state since optional operation is not supported or there was no encoding option to set so it is ok
                        responseMsg.ResetToOkStatus();

                        // set the encoder config
                        if (!OnvifObjectHelpers.IsAudioInEncodingSupported(aProfile.Configurations.AudioEncoder.Encoding))
                        {
                            // The encoder is written to the device only when its current encoding
                            // is not supported.
                            yield return new SafeIterativeTask(() => SetAudioEncoderConfigOrCap(aProfile.Configurations.AudioEncoder, responseMsg));
                        }

                        // Registration happens only when the optional write above succeeded or was
                        // not needed.
                        if (responseMsg.IsOk())
                        {
                            EntityCapsConfiguration entityCapsConfiguration = BuildAudioEncoderCaps(aProfile, aeco, defaultAudioEncoderConfig, encoderCapsList.Count + 1);
                            encoderCapsList.Add(entityCapsConfiguration);
                            // Marks this encoder token as claimed. On a later run, a profile that
                            // uses this token is treated as corrupted and deleted.
                            m_initializedAudioEncoders.Add(aProfile.Configurations.AudioEncoder.token, aProfile.Configurations.AudioEncoder);
                            sourceTokens.Remove(audioSourceConfig.SourceToken);

                            // populate list of audioProfileTokens
                            if (!m_audioProfileTokens.Contains(aProfile.token))
                            {
                                // Checked first so that repeated runs do not store the same
                                // profile token twice.
                                m_audioProfileTokens.Add(aProfile.token);
                            }
                        }
                    }

                    // Resets the status so that a failure on one source does not fail the next
                    // source or the method as a whole.
                    responseMsg.ResetToOkStatus();
                }
            }

            // Leftover tokens are only logged; the method still finishes with the encoders it did
            // build.
            if (sourceTokens.Any())
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, $"Media2Client::GetAudioEncoderCaps: Not all audio sources could be initialized. Remaining number of audio sources: {sourceTokens.Count}");
            }

            // REMOVE OLD AUDIO ENCODERS FROM CAPS
            m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(item => item.Type == EntityType.AudioEncoder);
            // Old AudioEncoder sub-entities are removed first and the new list is then appended,
            // so repeated runs do not pile up duplicates. If no source succeeded, the caps end up
            // with no audio encoders at all.
            m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.AddRange(encoderCapsList);

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::GetAudioEncoderCaps: Exit.");
        }

        #endregion

        #region Stream Uri

        /// <summary>
        /// Maps the driver's connection type to a Media2 transport name and asks the device for the
        /// stream URI of the given profile. The URI comes back through uri.Reference and is left
        /// unset if the device call faults.
        /// </summary>
        public IEnumerator<ITask> GetStreamUri(ResponseMsg responseMsg, string profileToken, string connectionType, ReferenceWrapper<string> uri)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::GetStreamUri: Entry.");

            string protocol;
            // For example, "rtsp_tcp" becomes "RTSP" and "rtsp_http" becomes "RtspOverHttp".
            // Matching is exact and case-sensitive.
            switch (connectionType)
            {
                case "unicast_udp":
                    protocol = "RtspUnicast";
                    break;
                case "rtsp_http":
                    protocol = "RtspOverHttp";
                    break;
                case "rtsp_tcp":
                    protocol = "RTSP";
                    break;
                case "multicast_udp":
                    protocol = "RtspMulticast";
                    break;
                default:
                    // An unknown connection type fails with DriverInternalError without contacting
                    // the device.
                    DebugTrace.Error("ONVIF", m_unitGuid, "Media2Client::GetStreamUri: unsupported connection type.");
                    responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "unsupported connection type");
                    yield break;
            }

            // A null result stores a null URI while keeping an OK status. A fault stores nothing
            // and sets the error on responseMsg.
            yield return this.m_mediaClient.GetStreamUriCcr(
                new GetStreamUri
                {
                    Protocol = protocol,
                    ProfileToken = profileToken,
                })
                .Choice(
                    result => uri.Reference = result?.Uri,
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::GetStreamUri: Exit.");
        }
        #endregion

        #region Video Caps

        /// <summary>
        /// Read information about video encoder capabilities and configurations to determine if we can configure video encoders on this unit.
        ///
        /// Once this function has finished, the following part of the capListToBeUpdated heirarchy will be available:
        /// VideoSource (Entity)
        ///  VideoEncoder (Entity)
        ///    TryGetCodecs (Method)
        ///    Resolutions (Parameter)
        ///  VideoStreams (Entity)
        ///  VideoStream (Entity)
        ///    Codec
        ///    Multicast
        ///
        /// AND
        /// Audio Source
        /// Video encoder capabilities
        ///
        /// </summary>
        public virtual IEnumerator<ITask> GetVideoStreamSpecificCaps(ResponseMsg responseMsg)
        {
            // The three steps run in sequence, each starting after the previous one has finished.
            // There is no status check between them, so a later step runs even if an earlier one
            // set an error.
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::GetVideoStreamSpecificCaps: Entry.");

            // ---------- FIND OUT WHICH ENCODERS ARE USED BY PROFILES ---------------------------------------------------

            yield return new SafeIterativeTask(() => InitializeEncoders(responseMsg));

            // Then reserve one encoder for each stream
            yield return new SafeIterativeTask(() => InitializeStreams(responseMsg));

            // Finally, we set the encoders
            yield return new SafeIterativeTask(() => ActivateEncoders(responseMsg));

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::GetVideoStreamSpecificCaps: Exit.");
        }

        #endregion

        #region SetConfig

        /// <summary>
        /// Configure audio encoder.
        /// </summary>
        public IEnumerator<ITask> SetConfig_AudioEncoder(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::SetConfig_AudioEncoder: Entry.");
            // The status is cleared first so that an error left on responseMsg by an earlier
            // operation does not make this call look failed.
            responseMsg.ResetToOkStatus();
            // The target entity is looked up by its GUID and must be an AudioEncoder. Null caps or
            // a missing entity end in DriverInternalError.
            var currentEntityCaps = caps?.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);

            if (currentEntityCaps?.Type != EntityType.AudioEncoder)
            {
                DebugTrace.Error("ONVIF", m_unitGuid, "Media2Client::SetConfig_AudioEncoder: Trying to set Audio Encoder configuration but unable to get entity caps.");
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Trying to set Audio Encoder configuration but unable to get entity caps.");
                yield break;
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::SetConfig_AudioEncoder: Setting config for " + currentEntityCaps.Name + ".");

            if (currentEntityCaps.InternalParams.TryGetValue(ParameterType.AudioEncoderToken, out var aecParam))
            {
                string aecToken = aecParam.Value;

                AudioEncoder2Configuration aec = null;
                // When the cache has no entry, or holds the null left by a failed commit, the
                // configuration is read from the device and the first one returned is used.
                if (!m_initializedAudioEncoders.TryGetValue(aecToken, out aec) || aec == null)
                {
                    yield return
                        this.m_mediaClient.GetAudioEncoderConfigurationsCcr(
                                new GetConfiguration
                                {
                                    ConfigurationToken = aecToken
                                })
                            .Choice(
                                result => aec = result != null ? result.FirstOrDefault() : null,
                                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                }

                // The restart flag can only be reported when ResponseParams is an
                // OnSetConfigParams. Without it, this path ends in the same "is null" error as a
                // missing configuration.
                var onSetConfigParams = responseMsg.ResponseParams as OnSetConfigParams;
                if (aec != null && onSetConfigParams != null)
                {
                    // When the builder returns true, the stream is flagged for restart and aec is
                    // sent to the device. When it returns false, nothing is sent and the call ends
                    // with an OK status.
                    if (BuildAudioEncoderConfiguration(currentEntityCaps, setConfigParams, ref aec))
                    {
                        // The flag is set before the commit, so it stays set even if the device
                        // rejects the change.
                        onSetConfigParams.StreamNeedsToBeRestarted = true;

                        // commit changes on server
                        yield return new SafeIterativeTask(() => SetAudioEncoderConfigOrCap(aec, responseMsg));

                        // The cache is updated only after the device accepted the commit, so it
                        // keeps matching the device. A cached copy changed in place above is
                        // emptied on failure, so the next call reads it from the device again.
                        if (responseMsg.IsOk())
                        {
                            m_initializedAudioEncoders[aecToken] = aec;
                        }
                        else if (m_initializedAudioEncoders.ContainsKey(aecToken))
                        {
                            m_initializedAudioEncoders[aecToken] = null;
                        }
                    }

                    DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::SetConfig_AudioEncoder: Profile: " + currentEntityCaps.InternalParams[ParameterType.Internal_ONVIF_ProfileToken].Value + " AEC: " + aec.token + ".");
                }
                else
                {
                    // This branch covers both a configuration that could not be found and a
                    // response that lacks OnSetConfigParams.
                    DebugTrace.Error("ONVIF", m_unitGuid, "Media2Client::SetConfig_AudioEncoder: Audio encoder configuration " + aecToken + " is null.");
                    responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Audio encoder configuration " + aecToken + " is null.");
                    yield break;
                }
            }
            else
            {
                // Without an AudioEncoderToken in the entity's internal parameters, there is no
                // configuration to look up.
                DebugTrace.Error("ONVIF", m_unitGuid, "Media2Client::SetConfig_AudioEncoder: Unable to get Audio encoder configuration token.");
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Unable to get Audio encoder configuration token.");
                yield break;
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::SetConfig_AudioEncoder: Exit.");
        }

        /// <summary>
        /// Take new video stream configuration that we need to set on device and upload it.
        /// </summary>
        /// <returns>Standard microsoft iterator.</returns>
        public virtual IEnumerator<ITask> SetConfig_VideoStream(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::SetConfig_VideoStream: Entry.");

            OnSetConfigParams onSetConfigParams = responseMsg.ResponseParams as OnSetConfigParams;
            // The entity is looked up by GUID and must be a VideoStream. Its parent entity must
            // carry the video source id used below.
            EntityCaps stream = caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);

            if (stream?.Type != EntityType.VideoStream)
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media2Client::SetConfig_VideoStream: Trying to set VideoStream configuration but unable to get entity caps.");
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Media2Client::SetConfig_VideoStream: Trying to set VideoStream configuration but unable to get entity caps.");
                yield break;
            }

            ParamValuePair vecToken = null, vsToken = null;
            // Needs a non-empty encoder token on the stream and a non-empty encoder id on its
            // parent. If either is missing, the method exits with only a warning and leaves the
            // status unchanged.
            if (stream.InternalParams.TryGetValue(ParameterType.VideoEncoderToken, out vecToken) && vecToken != null
                && !string.IsNullOrEmpty(vecToken.Value) && stream.ParentCaps.InternalParams.TryGetValue(ParameterType.VideoEncoderId, out vsToken) && vsToken != null
                && !string.IsNullOrEmpty(vsToken.Value))
            {
                VideoEncoder2Configuration targetVec = null;

                // Reads the stream's current configuration from the cached encoder state.
                // targetVec stays null if any link in this chain is missing.
                m_videoState?
                    .GetEncoder(TokenType.VideoSource, vsToken.Value)?
                    .InitializedStreamConfigurations?.TryGetValue(vecToken.Value, out targetVec);

                List<VideoEncoder2ConfigurationOptions> streamOptions = new List<VideoEncoder2ConfigurationOptions>();

                // Fills streamOptions from targetVec or from the device. If no options are found,
                // the method ends with only a warning.
                yield return new SafeIterativeTask(() => EfficientlyGetStreamOptions(responseMsg, targetVec, streamOptions));

                if (streamOptions.Count() > 0)
                {
                    VideoEncoder2Configuration updatedVideoConfiguration = null;

                    bool restartStreaming;
                    // Merges the requested parameters into the current configuration within the
                    // allowed options. It returns the new configuration and whether streaming must
                    // restart.
                    bool updateSucceeded = OnvifObjectHelpers.UpdateVideoEncoderConfiguration(
                        setConfigParams,
                        streamOptions,
                        targetVec,
                        out updatedVideoConfiguration,
                        stream,
                        out restartStreaming);

                    // The device is written only when the merge succeeded and a restart is needed.
                    // A successful merge with no restart sends nothing.
                    if (updateSucceeded && restartStreaming)
                    {
                        var svec = this.m_mediaClient.SetVideoEncoderConfigurationCcr(
                            new SetVideoEncoderConfiguration
                            {
                                Configuration = updatedVideoConfiguration
                            });
                        yield return svec.Choice(
                            result => { },
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                        if (!responseMsg.IsOk())
                        {
                            // The device fault is replaced by a generic UnitError. The reset
                            // clears the fault's status before the new error is set.
                            DebugTrace.Warning("ONVIF", m_unitGuid, $"Media2Client::SetConfig_VideoStream: error on SetVideoEncoderConfiguration {updatedVideoConfiguration.token}.");
                            responseMsg.ResetToOkStatus();
                            responseMsg.SetErrorInfo(StatusCode.UnitError, "SetVideoEncoderConfiguration error");
                        }
                        else
                        {
                            // The cached stream configuration is updated only after the device has
                            // accepted it.
                            Encoder enc = m_videoState?.GetEncoder(TokenType.VideoSource, vsToken.Value);
                            if (enc != null)
                            {
                                enc.InitializedStreamConfigurations[vecToken.Value] = updatedVideoConfiguration;
                            }

                            if (onSetConfigParams != null)
                            {
                                onSetConfigParams.StreamNeedsToBeRestarted = true;
                            }
                        }

                        // Refresh the options after the change in stream
                        yield return new SafeIterativeTask(() => UpdateStreamOptions(responseMsg, updatedVideoConfiguration.token));
                    }
                    else if (!updateSucceeded)
                    {
                        // A failed merge sets UnitError without contacting the device.
                        DebugTrace.Warning("ONVIF", m_unitGuid, "Media2Client::SetConfig_VideoStream: couldn't update the video settings, something may be wrong with the unit.");
                        responseMsg.SetErrorInfo(StatusCode.UnitError, "Couldn't update the video settings, something may be wrong with the unit.");
                    }
                }
                else
                {
                    // do not have any option for this stream
                    DebugTrace.Warning("ONVIF", m_unitGuid, "Media2Client::SetConfig_VideoStream: could not find options for this stream.");
                }
            }
            else
            {
                // No error status is set here, so the caller sees this call as successful even
                // though nothing was sent to the device.
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media2Client::SetConfig_VideoStream: missing VECToken or VSToken. Couldn't do a SetVideoEncoderConfiguration");
                yield break;
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::SetConfig_VideoStream: Exit.");
        }
        #endregion
    }

}
