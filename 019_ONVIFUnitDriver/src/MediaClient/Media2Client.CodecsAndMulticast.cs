/*
 * Applies codec changes to a video encoder's streams, starts and stops multicast streaming for a
 * media profile, and gathers audio-source data. Each method is a CCR iterator: it yields a device
 * request and resumes when the reply or fault arrives. Every device call goes through
 * m_mediaClient, and SoapFaultHelper writes any fault into the shared ResponseMsg, so several
 * steps test responseMsg.IsOk() after a call. ChangeCodecs reads and updates the encoder state
 * held in m_videoState, then writes the codec configuration that was actually applied back into
 * the caller's parameters.
 */
using Cameras.Common.Driver.Common;
using ONVIFCommunicationLayer.Media2;
using ONVIFCommunicationLayer.ServiceWrappers;
using ONVIFUnitDriver.MediaClient.Media2Helpers;
using Microsoft.Ccr.Core;
using OnvifServicesLatest;
using OnvifServicesLatest.Media2;
using System;
using System.Collections.Generic;
using UnitDriverBase;
using UnitDriverCommon;
using System.Linq;

namespace ONVIFUnitDriver.MediaClient
{
    public partial class Media2Client : IMediaClient, IDisposable
    {
        #region Set codec

        /// <summary>
        /// Returns an updated codec configuration through changeParams rather than a return value.
        /// Per-stream failures are recorded on responseMsg as warnings or errors, and the loop
        /// moves on to the next stream.
        /// </summary>
        public IEnumerator<ITask> ChangeCodecs(ResponseMsg responseMsg, SetConfigParams changeParams, EntityCaps caps)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::ChangeCodecs: Entry.");
            CodecConfig codecConfig = null;
            // The parameter must be present and must deserialize. Otherwise the method stops with
            // a warning before any device call.
            if (!changeParams.Params.TryGetValue(ParameterType.VideoInput_CodecConfiguration, out ParamValuePair paramValuePair) || CodecCapabilitiesHelper.DeserializeConfig(paramValuePair.Value, out codecConfig) != ErrorCode.NoError)
            {
                DebugTrace.Error("ONVIF", m_unitGuid, "Media2Client::ChangeCodecs: this is not a valid codecConfiguration.");
                responseMsg.SetErrorInfo(StatusCode.Warning, "Invalid codecConfiguration!");
                yield break;
            }
            else
            {
                // The caps must describe a VideoEncoder that carries the internal video source
                // token. That token is the key used to find the encoder state below.
                if (caps == null ||
                    caps.Type != EntityType.VideoEncoder ||
                    !caps.InternalParams.TryGetValue(ParameterType.InternalVideoSourceToken, out paramValuePair) ||
                    paramValuePair?.Value == null)
                {
                    DebugTrace.Warning("ONVIF", m_unitGuid, "Media2Client::ChangeCodecs: unable to get VideoEncoder entity caps.");
                    responseMsg.SetErrorInfo(StatusCode.UnknownError, "Media2Client::ChangeCodecs: unable to get VideoEncoder entity caps.");
                    yield break;
                }

                var videoEncoder = m_videoState.GetEncoder(TokenType.VideoSource, paramValuePair.Value);
                if (!videoEncoder.VerifyCodecConfiguration(codecConfig))
                {
                    DebugTrace.Warning("ONVIF", m_unitGuid, "Media2Client::ChangeCodecs: this is not a valid codecConfiguration.");
                    responseMsg.SetErrorInfo(StatusCode.Warning, "This codec configuration does not respect capabilities.");
                    // On rejection, changeParams is overwritten with the encoder's current
                    // configuration, so the caller sees the codecs still in effect rather than the
                    // ones it asked for.
                    if (CodecCapabilitiesHelper.SerializeConfig(videoEncoder.CodecConfiguration, out string currentConfigSerialized) == ErrorCode.NoError)
                    {
                        changeParams.Params.UpdateOrAdd(ParameterType.VideoInput_CodecConfiguration, currentConfigSerialized);
                    }
                    else
                    {
                        DebugTrace.Warning("ONVIF", m_unitGuid, "Media2Client::ChangeCodecs: Failed to serialize config.");
                        responseMsg.SetErrorInfo(StatusCode.Warning, "This codec configuration is not valid.");
                    }

                    yield break;
                }

                // Only entries whose stream and codec pair differs from the current configuration
                // are applied. For example, current {A: H264, B: H264} and requested {A: H265, B:
                // H264} yield just A. ToList takes a snapshot of the keys first, because the loop
                // body writes back into codecConfig.
                foreach (var streamId in codecConfig.Except(videoEncoder.CodecConfiguration).Select(kvp => kvp.Key).ToList())
                {
                    codecConfig.TryGetValue(streamId, out string changedCodec);
                    var targetVec = OnvifObjectHelpers.ConvertOurCodecToEncoding(changedCodec);
                    videoEncoder.StreamIDToVecToken.TryGetValue(streamId, out string targetConfigToken);
                    // A codec with no matching encoding, or a stream with no encoder configuration
                    // token, is skipped. Its requested value stays in codecConfig.
                    if (string.IsNullOrEmpty(targetVec) || string.IsNullOrEmpty(targetConfigToken))
                        continue;

                    videoEncoder.InitializedStreamConfigurations.TryGetValue(targetConfigToken, out var targetVideoConfiguration);

                    var streamOptions = new List<VideoEncoder2ConfigurationOptions>();
                    // Fetches the options in a nested iterator that runs as its own task before
                    // this loop continues. If the fetch faults, the error goes onto responseMsg
                    // and streamOptions stays empty.
                    IEnumerator<ITask> GetStreamOptions()
                    {
                        yield return m_mediaClient.GetVideoEncoderConfigurationOptionsCcr(new GetConfiguration() { ConfigurationToken = targetConfigToken, ProfileToken = videoEncoder.ProfileTokens[targetConfigToken] })
                            .Choice(
                                result => streamOptions.AddRange(result),
                                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                    }
                    yield return new SafeIterativeTask(GetStreamOptions);

                    // Three outcomes are possible. If both flags are true, the new configuration
                    // is sent to the device. If didUpdate is false, the stream is reverted. If
                    // didUpdate is true but updateTried is false, no call is made and the
                    // requested codec stays in codecConfig.
                    var didUpdate = OnvifObjectHelpers.UpdateVideoEncoderConfiguration(targetVec, streamOptions, targetVideoConfiguration, out var updatedVideoConfiguration, out var updateTried);
                    if (didUpdate && updateTried)
                    {
                        var setFailed = false;
                        yield return
                            m_mediaClient.SetVideoEncoderConfigurationCcr(
                                    new SetVideoEncoderConfiguration()
                                    {
                                        Configuration = updatedVideoConfiguration
                                    })
                                .Choice(
                                    setVideoEncoderResult => { /* No result expected */ },
                                    exception =>
                                    {
                                        setFailed = true;
                                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                    });

                        // The captured flag is the only way to tell a failed set here, because the
                        // fault handler runs inside the Choice.
                        if (setFailed)
                        {
                            // Reverts this stream's entry to the encoding the device still uses,
                            // so the configuration stored below matches the unit.
                            codecConfig[streamId] = OnvifObjectHelpers.ConvertEncodingToOurCodec(targetVideoConfiguration.Encoding);
                            DebugTrace.Warning("ONVIF", m_unitGuid, $"Media2Client::ChangeCodecs: error on SetVideoEncoderConfiguration {updatedVideoConfiguration.token}.");
                            // Clears the status the fault handler just recorded, so the response
                            // ends with this codec-change error.
                            responseMsg.ResetToOkStatus();
                            responseMsg.SetErrorInfo(StatusCode.UnknownError, "SetVideoEncoderConfiguration error on codec change");
                        }
                        else
                        {
                            // Caches the configuration the device accepted, so later changes start
                            // from it.
                            videoEncoder.InitializedStreamConfigurations[targetVideoConfiguration.token] = updatedVideoConfiguration;
                        }
                    }
                    else if (!didUpdate)
                    {
                        // The update could not be built from the options, so the entry is reverted
                        // to the device's current encoding.
                        codecConfig[streamId] = OnvifObjectHelpers.ConvertEncodingToOurCodec(targetVideoConfiguration.Encoding);
                        DebugTrace.Warning("ONVIF", m_unitGuid, "Media2Client::ChangeCodecs: couldn't update the video settings, something may be wrong with the unit.");
                        responseMsg.SetErrorInfo(StatusCode.Warning, "This codec configuration is not valid.");
                    }
                }

                // The stored configuration now holds the requested codecs plus any reverted
                // entries. It is serialized back so changeParams mirrors it.
                videoEncoder.CodecConfiguration = codecConfig;
                if (CodecCapabilitiesHelper.SerializeConfig(videoEncoder.CodecConfiguration, out string serializedConfig) == ErrorCode.NoError)
                {
                    changeParams.Params.UpdateOrAdd(ParameterType.VideoInput_CodecConfiguration, serializedConfig);
                }
                else
                {
                    DebugTrace.Warning("ONVIF", m_unitGuid, "Media2Client::ChangeCodecs: Failed to serialize config.");
                    responseMsg.SetErrorInfo(StatusCode.Warning, "This codec configuration is not valid.");
                }
                DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::ChangeCodecs: Exit.");
                yield break;
            }
        }
        #endregion Set codec

        #region Multicast

        /// <summary>
        /// Acts only when the command's entity resolves to a video stream or an audio encoder that
        /// carries an ONVIF profile token. Any other entity returns with responseMsg left
        /// untouched.
        /// </summary>
        public IEnumerator<ITask> StartMulticastStreaming(ResponseMsg responseMsg,
            UnitDriverCommon.Command sendCommandParams, EntityCaps caps)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, $"Media2Client::StartMulticastStreaming: Entry.");

            var entityCaps = caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            if (entityCaps != null && (entityCaps.Type == EntityType.VideoStream || entityCaps.Type == EntityType.AudioEncoder) &&
                    entityCaps.InternalParams.TryGetValue(ParameterType.Internal_ONVIF_ProfileToken, out var paramValue)
                        && paramValue?.Value != null)
            {
                // The device reply carries no data, so only a fault matters. The fault is recorded
                // on responseMsg.
                yield return m_mediaClient.StartMulticastStreamingCcr(new StartStopMulticastStreaming { ProfileToken = paramValue.Value })
                .Choice(
                    nonimportantvalue => { /* we don't care because this should return nothing */},
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                // A failure is traced here, and the error already stored on responseMsg is what
                // reaches the caller.
                if (!responseMsg.IsOk())
                {
                    DebugTrace.Error("ONVIF", m_unitGuid, $"StartMulticastStreaming: Unable to start the multicast stream for {entityCaps.Name}.");
                    yield break;
                }
            }
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::StartMulticastStreaming: Exit.");
            yield break;
        }

        /// <summary>
        /// Same lookup and error handling as StartMulticastStreaming, but it sends the stop request
        /// for the resolved profile token.
        /// </summary>
        public IEnumerator<ITask> StopMulticastStreaming(ResponseMsg responseMsg,
                            UnitDriverCommon.Command sendCommandParams, EntityCaps caps)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::StopMulticastStreaming: Entry.");

            var entityCaps = caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            if (entityCaps != null && (entityCaps.Type == EntityType.VideoStream || entityCaps.Type == EntityType.AudioEncoder) &&
                    entityCaps.InternalParams.TryGetValue(ParameterType.Internal_ONVIF_ProfileToken, out var paramValue)
                        && paramValue?.Value != null)
            {
                yield return m_mediaClient.StopMulticastStreamingCcr(new StartStopMulticastStreaming { ProfileToken = paramValue.Value })
                .Choice(
                    nonimportantvalue => { /* we don't care because this should return nothing */},
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                if (!responseMsg.IsOk())
                {
                    DebugTrace.Error("ONVIF", m_unitGuid, $"StopMulticastStreaming: Unable to stop the multicast stream for {entityCaps.Name}.");
                    yield break;
                }
            }
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::StopMulticastStreaming: Exit.");
            yield break;
        }
        #endregion

        #region Audio Sources

        /// <summary>
        /// Iterators cannot take out or ref parameters, so results come back through the reference
        /// wrappers and the two lists. Both lists must be supplied for a run to reach its end,
        /// because results are appended to them and never cleared.
        /// </summary>
        private IEnumerator<ITask> GetAudioEntities(UnitDriverCommon.ReferenceWrapper<OnvifServicesLatest.AudioSourceConfigurationOptions> audioScoRef,
            ResponseMsg responseMsg, UnitDriverCommon.ReferenceWrapper<UnitDriverCommon.EntityCapsConfiguration> defaultAudioEncoderConfigRef,
            List<AudioSourceConfiguration> audioSc = null, List<MediaProfile> profiles = null)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, $"Media2Client::GetAudioEntities: Entry.");

            // Without a default audio-encoder caps configuration there is nothing to build audio
            // entities from, so the method stops before any device call.
            defaultAudioEncoderConfigRef.Reference = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.AudioEncoder);
            if (defaultAudioEncoderConfigRef.Reference == null)
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media2Client::GetAudioEntities: No default configuration for audio encoder in caps.");
                responseMsg.SetErrorInfo(StatusCode.Warning, "No default configuration for audio encoder in caps.");
                yield break;
            }

            yield return m_mediaClient.GetAudioSourceConfigurationOptionsCcr(new GetConfiguration())
                .Choice(
                    result => audioScoRef.Reference = result?.Options,
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // Fails when a fault was recorded or the device lists no available input tokens. If
            // the options or the token list are null, the comparison with false is not true, so
            // the method continues.
            if (!responseMsg.IsOk() || audioScoRef.Reference?.InputTokensAvailable?.Any() == false)
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media2Client::GetAudioEntities: Unable to get AudioSourceConfigurationOptions. Audio-in cannot be supported.");
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Unable to get AudioSourceConfigurationOptions. Audio-in cannot be supported.");
                yield break;
            }

            OnvifServicesLatest.AudioSourceConfiguration[] audioSourceConfigs = null;
            yield return m_mediaClient.GetAudioSourceConfigurationsCcr(new GetConfiguration())
                .Choice(
                    result => audioSourceConfigs = result,
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // Unlike the options step, an empty configuration array also ends the method, because
            // audio-in needs at least one source.
            if (!responseMsg.IsOk() || audioSourceConfigs == null || !audioSourceConfigs.Any())
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media2Client::GetAudioEntities: Unable to get AudioSourceConfigurations. Audio-in cannot be supported.");
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Unable to get AudioSourceConfigurations. Audio-in cannot be supported.");
                yield break;
            }
            audioSc.AddRange(audioSourceConfigs);

            MediaProfile[] mediaProfiles = null;
            // Asks for every configuration type in each profile, so the profiles returned carry
            // their audio parts as well as video.
            yield return
                 m_mediaClient.GetProfilesCcr(new GetProfiles() { Type = new string[] { "All" } })
                    .Choice(
                         result => mediaProfiles = result,
                         exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // Only a missing array stops the method here. An empty profile array still succeeds
            // and adds nothing to profiles.
            if (!responseMsg.IsOk() || mediaProfiles == null)
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media2Client::GetAudioEntities: Unable to get profiles. Audio-in cannot be supported.");
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Unable to get profiles. Audio-in cannot be supported.");
                yield break;
            }
            profiles.AddRange(mediaProfiles);

            DebugTrace.Info("ONVIF", m_unitGuid, $"Media2Client::GetAudioEntities: Exit.");
            yield break;
        }
        #endregion
    }
}
