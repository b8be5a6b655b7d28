using System;
using System.Collections.Generic;
using System.Linq;
using UnitDriverCommon;
using UnitDriversInterfaces;
using OnvifCommon;
using OnvifServicesLatest.Media2;
using OnvifServicesLatest;
using UnitDriverBase;
using Microsoft.Ccr.Core;
using Cameras.Common;
using ONVIFCommunicationLayer.Media;
using ONVIFCommunicationLayer.ServiceWrappers;
using ONVIFUnitDriver.MediaClient.Media2Helpers;
using ONVIFCommunicationLayer.Media2;

namespace ONVIFUnitDriver.MediaClient
{
    public partial class Media2Client : IMediaClient, IDisposable
    {
        //AEC - Audio Encoder Configuration
        //AECO - Audio Encoder Configuration Options
        //VEC - Video Encoder Configuration.
        //VECO - Video Encoder Configuration Options.

        private EntityCapsConfiguration BuildAudioEncoderCaps(MediaProfile profile, List<AudioEncoder2ConfigurationOptions> aeco, EntityCapsConfiguration defaultAudioEncoderConfig, int encoderNum)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::BuildAudioEncodersCaps: Entry.");
            var result = new EntityCapsConfiguration(defaultAudioEncoderConfig);
            result.Name = string.Format("ONVIF Audio Input {0}", encoderNum);
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::BuildAudioEncodersCaps: Building caps for encoder: ", result.Name, ".");

            var config = result.Capabilities;

            if (!m_isMulticastSupported)
            {
                OnvifMediaHelpers.RemoveAudioConnectionType(config, "multicast_udp");
            }

            result.InternalCapabilities.UpdateOrAdd(ParameterType.AudioEncoderProfileToken, profile.token);
            result.InternalCapabilities.UpdateOrAdd(ParameterType.AudioEncoderConfigurationToken, profile.Configurations.AudioEncoder.token);
            result.InternalCapabilities.UpdateOrAdd(ParameterType.AudioSourceConfigurationToken, profile.Configurations.AudioSource.token);
            result.InternalCapabilities.UpdateOrAdd(ParameterType.AudioSourceToken, profile.Configurations.AudioSource.SourceToken);

            var encodings = new List<string>();
            var audioCodec = aeco.FirstOrDefault(aecOption => OnvifObjectHelpers.ConvertAudioEncodingToDataFormat(aecOption.Encoding) == "aac"); //we need to understand what support the unit can do regarding aac

            if (audioCodec != null)
            {
                encodings.Add("aac");
            }

            //g711
            if(aeco.Any(option => OnvifObjectHelpers.ConvertAudioEncodingToDataFormat(option.Encoding) == "g711"))
            {
                encodings.Add("g711");
            }

            config.UpdateOrAdd(ParameterType.AudioDataFormat, string.Join(",", encodings));
            if (audioCodec != null)
            {
                var res = OnvifMediaHelpers.CreateSampleRateListCaps(audioCodec.SampleRateList, ref m_sampleRateMultiplicationFactor);
                config.UpdateOrAdd(ParameterType.SampleRateList, res ?? string.Empty);
                config.UpdateOrAdd(ParameterType.SampleRateListEnabled, !string.IsNullOrEmpty(res));
                var bitRateList = OnvifMediaHelpers.CreateBitRateListCaps(audioCodec.BitrateList, out m_bitRateMultiplicationFactor);
                config.UpdateOrAdd(ParameterType.BitRateList, bitRateList ?? string.Empty);
                config.UpdateOrAdd(ParameterType.BitRateListEnabled, !string.IsNullOrEmpty(bitRateList));
            }
            else
            {
                config.UpdateOrAdd(ParameterType.BitRateListEnabled, false);
                config.UpdateOrAdd(ParameterType.SampleRateListEnabled, false);
            }
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::BuildAudioEncodersCaps: Exit.");
            return result;
        }

        //We build here the audio encoder configuration that should be sent in the SetAudioEncoderConfiguration request.
        private bool BuildAudioEncoderConfiguration(EntityCaps currentEntityCaps, SetConfigParams setConfigParams, ref AudioEncoder2Configuration aec)
        {
            bool foundConfigurationToSet = false;
            ParamValuePair encoding;
            if (setConfigParams.Params.TryGetValue(ParameterType.AudioDataFormat, out encoding))
            {
                string e = OnvifObjectHelpers.ConvertDataFormatToAudioEncoding(encoding.Value, m_audioDataFormatToEncoding);

                if (aec.Encoding != e)
                {
                    aec.Encoding = e;
                    foundConfigurationToSet = true;
                }
            }

            ParamValuePair sampleRate;
            int partialValue = 0;
            if (setConfigParams.Params.TryGetValue(ParameterType.SampleRate, out sampleRate) && sampleRate.TryGetIntValue(ref partialValue))
            {
                if (aec.SampleRate != partialValue)
                {
                    aec.SampleRate = OnvifMediaHelpers.OmnicastToUnitSampleRate(partialValue, m_sampleRateMultiplicationFactor);
                    foundConfigurationToSet = true;
                }
            }

            ParamValuePair bitRate;
            partialValue = 0;
            if (setConfigParams.Params.TryGetValue(ParameterType.BitRate, out bitRate) && bitRate.TryGetIntValue(ref partialValue))
            {
                if (aec.Bitrate != partialValue)
                {
                    aec.Bitrate = OnvifMediaHelpers.OmnicastToUnitSampleRate(partialValue, m_bitRateMultiplicationFactor);
                    foundConfigurationToSet = true;
                }
            }

            if (!OnvifMediaHelpers.IsMulticastValid(aec.Multicast) && currentEntityCaps.InternalParams.Contains(ParameterType.MulticastType))
            {
                aec.Multicast = OnvifMediaHelpers.CreateDefaultMulticastConfiguration();
                foundConfigurationToSet = true;
            }

            ParamValuePair multicastAddress;
            ParamValuePair multicastPort;
            if (setConfigParams.Params.TryGetValue(ParameterType.MulticastAddress, out multicastAddress) && setConfigParams.Params.TryGetValue(ParameterType.Network_MulticastPort, out multicastPort))
            {
                if (aec.Multicast == null)
                {
                    aec.Multicast = new MulticastConfiguration();
                }
                if (aec.Multicast.Address == null)
                {
                    aec.Multicast.Address = new IPAddress();
                }

                aec.Multicast.Address.IPv4Address = multicastAddress.Value;

                int port = 0;
                if (multicastPort.TryGetIntValue(ref port))
                {
                    aec.Multicast.Port = port;
                }

                const int defaultTTL = 20;
                if (currentEntityCaps.InternalParams.CheckParameter(ParameterType.MulticastTTLSupport, (value) => value == 0))
                {
                    aec.Multicast.TTL = defaultTTL;
                }
                else
                {
                    if (aec.Multicast.TTL <= 0)
                    {
                        aec.Multicast.TTL = defaultTTL;
                    }
                }
                foundConfigurationToSet = true;
            }

            return foundConfigurationToSet;
        }

        private IEnumerator<ITask> SetAudioEncoderConfigOrCap(AudioEncoder2Configuration aec, ResponseMsg responseMsg)
        {
            DebugTrace.Info(ONVIFTraceLabels.INIT, m_unitGuid, "Media2Client::SetAudioEncoderConfigOrCap: Entry.");
            yield return m_mediaClient.SetAudioEncoderConfigurationCcr(new SetAudioEncoderConfiguration { Configuration = aec })
                .Choice(
                    result => responseMsg.ResetToOkStatus(),
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            DebugTrace.Info(ONVIFTraceLabels.INIT, m_unitGuid, "Media2Client::SetAudioEncoderConfigOrCap: Exit.");
            yield break;
        }
        // Left out of the build: ActivateEncoders is built once, from Media2Client.EncoderActivation.cs, the one GetVideoStreamSpecificCaps needs (it builds the video encoder caps).
#if REPEAT_BUILT_ELSEWHERE
        private IEnumerator<ITask> ActivateEncoders(ResponseMsg responseMsg)
        {
            DebugTrace.Info(ONVIFTraceLabels.ONVIF, m_unitGuid, "Media2Client::ActivateEncoders: Setting Audio Encoder Token to be USED(activated).");
            foreach (var audioEncoder in m_videoState.AudioEncoderProfiles)
            {
                yield return new SafeIterativeTask(() => SetAudioEncoderConfigOrCap(audioEncoder.Configurations.AudioEncoder, responseMsg));
                if (!responseMsg.IsOk())
                {
                    DebugTrace.Info(ONVIFTraceLabels.ONVIF, m_unitGuid, "Media2Client::ActivateEncoders: SetAudioEncoderConfigOrCap failed.");
                }
            }
            DebugTrace.Info(ONVIFTraceLabels.INIT, m_unitGuid, "Media2Client::ActivateEncoders: Exit.");
            yield break;
        }
#endif

        private IEnumerator<ITask> CreateStreamOnUnitAndInitializeStream(ResponseMsg responseMsg, Encoder encoder, List<string> sortedVecTokens, Dictionary<string, VideoEncoder2Configuration> indexedVecs, Dictionary<string, VideoEncoder2ConfigurationOptions[]> indexedVecos)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::CreateStreamsOnUnitAndInitializeStreams: Entry.");
            var profileName = string.Format("{0}{1}S{2}", OnvifObjectHelpers.ProfileNameVideoPrefix, encoder.Name, (encoder.InitializedStreamConfigurations.Count() + 1)); //Create a profile for the stream, being verbose in nomenclature.

            MediaProfile createdMediaProfile = null;
            if (m_videoState.FindProfile(profileName, encoder, out createdMediaProfile))
            {
                if (createdMediaProfile.Configurations.VideoEncoder != null)
                {
                    sortedVecTokens.Remove(createdMediaProfile.Configurations.VideoEncoder.token);
                    m_videoState.InitializeStream(createdMediaProfile);
                    yield break;
                }
            }

            // create the profile on unit
            createdMediaProfile = new MediaProfile { Name = profileName, token = "", Configurations = new ConfigurationSet() };

            if (m_videoState.ProfilesToDelete.Any())
            {
                yield return new SafeIterativeTask(() => DeleteProfiles(responseMsg));
            }

            //Keep Communication With Unit Alive.
            KeepCurrentSessionTransactionAlive(responseMsg);

            yield return m_mediaClient.CreateProfileCcr(new CreateProfile { Name = createdMediaProfile.Name, Configuration = new[] { new ConfigurationRef { Type = "VideoSource", Token = encoder.SourceConfigurationToken } } })
                .Choice(
                    result => { createdMediaProfile.token = result.Token; },
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (!responseMsg.IsOk())
            {
                DebugTrace.Info("ONVIF", m_unitGuid, string.Format("Media2Client::CreateStreamsOnUnitAndInitializeStreams: Creating a profile failed on encoder {0}.", encoder.Name));

                yield break;
            }

            createdMediaProfile.Configurations.VideoSource = new VideoSourceConfiguration { token = encoder.SourceConfigurationToken, SourceToken = encoder.SourceToken };

            yield return new SafeIterativeTask(() =>
                    AddCompatibleVecToProfile(responseMsg, encoder, createdMediaProfile, sortedVecTokens, indexedVecs, indexedVecos));

            if (!responseMsg.IsOk())
            {
                responseMsg.ResetToOkStatus();
                DebugTrace.Info("ONVIF", m_unitGuid, string.Format("Media2Client::CreateStreamsOnUnitAndInitializeStreams: deleting the profile {0}:{1}", createdMediaProfile.token, encoder.Name));
                var res = m_mediaClient.DeleteProfileCcr(new DeleteProfile { Token = createdMediaProfile.token });

                yield return res.Choice(
                    result => { },
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                if (!responseMsg.IsOk())
                {
                    DebugTrace.Error("ONVIF", m_unitGuid, string.Format("Media2Client::CreateStreamsOnUnitAndInitializeStreams: delete profile failed {0}:{1}", createdMediaProfile.token, createdMediaProfile.Name));
                }
                else
                {
                    responseMsg.SetErrorInfo(StatusCode.UnitError, "Couldn't create stream since profile deletion failed.");
                }
            }
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::CreateStreamsOnUnitAndInitializeStreams: Exit.");
            yield break;
        }

        private IEnumerator<ITask> RetrieveAndSortUnusedVecs(ResponseMsg responseMsg, List<string> sortedVecTokens, Dictionary<string, VideoEncoder2Configuration> indexedVecs, Dictionary<string, VideoEncoder2ConfigurationOptions[]> indexedVecos)
        {
            List<VideoEncoder2Configuration> retrievedVec = null;
            yield return m_mediaClient.GetVideoEncoderConfigurationsCcr(new GetConfiguration())
                .Choice(
                    result => { retrievedVec = result != null ? result.ToList() : null; },
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (!responseMsg.IsOk() || retrievedVec == null || !retrievedVec.Any())
            {
                DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::RetrieveAndSortVecs: couldn't retrieve VideoEncoderConfigurations.");
                responseMsg.ResetToOkStatus();
                yield break;
            }

            VecEvaluator vecEvaluator = new VecEvaluator();

            m_videoState.RemoveUsedVideoEncoderConfigurations(retrievedVec);

            foreach (var vec in retrievedVec)
            {
                VideoEncoder2ConfigurationOptions[] options = null;
                yield return m_mediaClient.GetVideoEncoderConfigurationOptionsCcr(new GetConfiguration { ConfigurationToken = vec.token })
                    .Choice(
                        result => { options = result; },
                        exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                vec.Profile = null; //clearing the profile.

                if (responseMsg.IsOk() && options != null && options.Any())
                {
                    vecEvaluator.Add(vec.token, options);
                    indexedVecos[vec.token] = options;
                }
                else
                {
                    responseMsg.ResetToOkStatus();
                    DebugTrace.Info("ONVIF", m_unitGuid, string.Format("Media2Client::RetrieveAndSortVecs: couldn't get VideoEncoderConfigurationOptions for {0}.", vec.token));
                }
            }

            //Keep Communication With Unit Alive.
            KeepCurrentSessionTransactionAlive(responseMsg);

            sortedVecTokens.AddRange(vecEvaluator.GetSortedVideoEncoderConfigurations(int.MaxValue));

            if (sortedVecTokens.Count() <= 0)
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media2Client::RetrieveAndSortVecs: couldn't sort VideoEncoderConfigurations. We couldn't retrieve the options.");
                yield break;
            }

            retrievedVec.ForEach(c => indexedVecs.Add(c.token, c));
        }

        private IEnumerator<ITask> AddCompatibleVecToProfile(ResponseMsg responseMsg, Encoder encoder, MediaProfile mediaProfile, List<string> sortedVecTokens, Dictionary<string, VideoEncoder2Configuration> indexedVecs, Dictionary<string, VideoEncoder2ConfigurationOptions[]> indexedVecos)
        {
            IEnumerable<string> compatibleVecs = null;

            yield return m_mediaClient.GetVideoEncoderConfigurationsCcr(new GetConfiguration { ProfileToken = mediaProfile.token })
                .Choice(
                    result => { compatibleVecs = result != null ? result.Select(v => v.token) : null; },
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            compatibleVecs = compatibleVecs?.Intersect(sortedVecTokens);

            if (responseMsg.IsOk())
            {
                if (compatibleVecs != null && compatibleVecs.Any())
                {
                    if (!encoder.ChooseBestCompatibleEncoding(sortedVecTokens, indexedVecos, compatibleVecs, out string chosenVecToken, out string chosenEncoding))
                    {
                        responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "couldn't choose a compatible encoding.");
                        yield break;
                    }

                    yield return m_mediaClient.AddConfigurationCcr(new AddConfiguration { ProfileToken = mediaProfile.token, Configuration = new[] { new ConfigurationRef { Type = "VideoEncoder", Token = chosenVecToken } } })
                           .Choice(
                               result => { },
                               exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                    if (!responseMsg.IsOk())
                    {
                        DebugTrace.Warning("ONVIF", m_unitGuid, string.Format("Media2Client::AddCompatibleVecToProfile: AddConfiguration failed for the profile {0}:{1} with VideoEncoderConfiguration {2}", mediaProfile.token, mediaProfile.Name, chosenVecToken));
                        yield break;
                    }

                    VideoEncoder2Configuration vec;
                    if (indexedVecs.TryGetValue(chosenVecToken, out vec))
                    {
                        if (vec?.Encoding != chosenEncoding || vec?.Name != mediaProfile.Name)
                        {
                            VideoEncoder2Configuration vecToSet;
                            bool keepResolutionAndFPS;
                            if (OnvifObjectHelpers.UpdateVideoEncoderConfiguration(chosenEncoding, indexedVecos[vec.token].ToList(), vec, out vecToSet, out keepResolutionAndFPS))
                            {
                                vecToSet.Name = mediaProfile.Name;
                                yield return m_mediaClient.SetVideoEncoderConfigurationCcr(new SetVideoEncoderConfiguration { Configuration = vecToSet })
                                            .Choice(
                                                result => { },
                                                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                                if (!responseMsg.IsOk())
                                {
                                    DebugTrace.Warning("ONVIF", m_unitGuid, string.Format("Media2Client::AddCompatibleVecToProfile: failed to change the codec for VideoEncoderConfiguration {0}:{1}", chosenVecToken, mediaProfile.Name));
                                    yield break;
                                }
                            }
                            else
                            {
                                DebugTrace.Warning("ONVIF", m_unitGuid, string.Format("Media2Client::AddCompatibleVecToProfile: failed the update for VideoEncoderConfiguration {0}:{1}", chosenVecToken, mediaProfile.Name));
                                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "couldn't update the video encoder configuration.");
                                yield break;
                            }
                        }
                    }
                    mediaProfile.Configurations.VideoEncoder = vec;

                    //initializing the stream.            
                    if (vec != null && m_videoState.InitializeStream(mediaProfile) && indexedVecos.ContainsKey(chosenVecToken))
                    {
                        encoder.UpdateOrAddStreamOptions(chosenVecToken, indexedVecos[chosenVecToken]); //we first know which token we want to use, and only then adding it's options.
                    }
                    else
                    {
                        DebugTrace.Error("ONVIF", m_unitGuid, "Media2Client::AddCompatibleVecToProfile: internal error couldn't initialize stream.");
                        responseMsg.SetErrorInfo(StatusCode.UnitError, "couldn't initialize stream.");
                    }
                    sortedVecTokens.Remove(chosenVecToken);
                    yield break;
                }
            }
            DebugTrace.Error("ONVIF", m_unitGuid, string.Format("Media2Client::AddCompatibleVecToProfile: no compatible VideoEncoderConfiguration found for the profile {0}", mediaProfile.token));
            if (responseMsg.IsOk())
            {
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "no compatible video encoder configuration found.");
            }
        }
    }
}
