/*
 * Links ONVIF Media2 profiles to audio input and audio output configurations inside the partial
 * Media2Client. The two CreateOrFind methods get a profile for a given number. They do this by
 * creating one that holds the audio source or output, or by falling back to a fixed profile that
 * no video encoder uses. AddAudioEncoder and AddAudioDecoder then attach an unclaimed encoder or
 * decoder configuration to that profile and collect its options. Every device call is a CCR
 * iterator step: yield return waits for the SOAP reply, and a fault is passed to SoapFaultHelper
 * with the shared responseMsg, whose IsOk status gates the later steps. The initialized encoder
 * and decoder dictionaries keep a configuration from being claimed twice, and
 * BuildAudioDecoderCaps turns a finished output profile into caps holding its tokens.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;

using Cameras.Common.Parameters;

using Microsoft.Ccr.Core;

using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.Media2;
using ONVIFCommunicationLayer.ServiceWrappers;

using OnvifCommon;

using OnvifServicesLatest;
using OnvifServicesLatest.Media2;
using ONVIFUnitDriver.MediaClient.Media2Helpers;

using UnitDriverBase;

using UnitDriverCommon;

using AudioEncoder2Configuration = OnvifServicesLatest.AudioEncoder2Configuration;
using AudioOutputConfiguration = OnvifServicesLatest.AudioOutputConfiguration;
using MediaProfile = OnvifServicesLatest.Media2.MediaProfile;
#endregion

namespace ONVIFUnitDriver.MediaClient
{
    public partial class Media2Client : IMediaClient
    {
        #region Audio

        #region Decoders
        /// <summary>
        /// Picks the first decoder configuration that is not yet in m_initializedAudioDecoders and
        /// whose options list a supported audio-out encoding. It appends those options to adco and
        /// adds the configuration to the profile on the device. If nothing qualifies, both the
        /// profile and adco are left unchanged.
        /// </summary>
        private IEnumerator<ITask> AddAudioDecoder(ResponseMsg responseMsg, MediaProfile aProfile, List<AudioEncoder2ConfigurationOptions> adco)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::AddAudioDecoder: Entry.");

            AudioDecoderConfiguration[] adcs = null;
            // Passing ProfileToken asks the device only for decoder configurations that are
            // compatible with this profile.
            yield return m_mediaClient.GetAudioDecoderConfigurationsCcr(new GetConfiguration { ProfileToken = aProfile.token }).Choice(
                result => adcs = result,
                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (responseMsg.IsOk() && adcs != null)
            {
                // This query is deferred, so m_initializedAudioDecoders is read when the foreach
                // runs, not when the query is declared.
                var adcNotInUse = from a in adcs
                                  where !m_initializedAudioDecoders.ContainsKey(a.token)
                                  select a;

                AudioDecoderConfiguration adc = null;
                foreach (var audioDecoderConfiguration in adcNotInUse)
                {
                    AudioEncoder2ConfigurationOptions[] audioDecoderConfigurationOptions = null;
                    yield return m_mediaClient.GetAudioDecoderConfigurationOptionsCcr(
                        new GetConfiguration { ConfigurationToken = audioDecoderConfiguration.token, ProfileToken = aProfile.token })
                        .Choice(
                        result => audioDecoderConfigurationOptions = result,
                        exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                    // Null options count as unusable, and the break keeps the first qualifying
                    // candidate rather than the last.
                    if (responseMsg.IsOk() && audioDecoderConfigurationOptions != null && IsAudioOutSupported(audioDecoderConfigurationOptions))
                    {
                        adco.AddRange(audioDecoderConfigurationOptions);
                        adc = audioDecoderConfiguration;
                        break;
                    }
                }

                if (adc != null)
                {
                    yield return m_mediaClient.AddConfigurationCcr(
                        new AddConfiguration
                        {
                            ProfileToken = aProfile.token,
                            Configuration = new[] { new ConfigurationRef { Token = adc.token, Type = "AudioDecoder" } }
                        })
                        .Choice(result => { }, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                    // The local profile object is only updated once the device has accepted the
                    // AddConfiguration call, so it matches the device state.
                    if (responseMsg.IsOk())
                    {
                        aProfile.Configurations.AudioDecoder = adc;
                    }
                }
            }
            else
            {
                // Also reached when the configurations query faulted, because responseMsg is then
                // not OK even if adcs was set.
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media2Client::AddAudioDecoder: Failed to get AudioDecoderConfigurations. Audio out will not be supported.");
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::AddAudioDecoder: Exit.");
        }


        /// <summary>
        /// Creates or finds a profile for the audio output configuration
        /// </summary>
        private IEnumerator<ITask> CreateOrFindCompatibleAudioOutProfile(ResponseMsg responseMsg, List<MediaProfile> profiles, ReferenceWrapper<MediaProfile> aProfileRef, AudioOutputConfiguration audioOutputConfig, int decoderNum)
        {
            // Reuses a profile already carrying the numbered audio name before creating one, so
            // repeated runs do not create duplicate profiles. It falls back to a free fixed
            // profile when creation fails.
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::CreateOrFindCompatibleAudioOutProfile: Entry.");

            // For example, decoderNum 2 gives the audio prefix followed by "2", so each output
            // number maps to its own profile name.
            var profileName = $"{OnvifObjectHelpers.ProfileNameAudioPrefix}{decoderNum}";

            aProfileRef.Reference = profiles.FirstOrDefault(p => p.Name == profileName);

            if (aProfileRef.Reference == null)
            {
                CreateProfileResponse createResponse = null;
                yield return m_mediaClient.CreateProfileCcr(new CreateProfile
                {
                    Name = profileName,
                    Configuration = new[] { new ConfigurationRef { Token = audioOutputConfig.token, Type = "AudioOutput" } }
                })
                .Choice(
                    result => createResponse = result,
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                if (responseMsg.IsOk())
                {
                    // A missing or empty token leaves Reference null, which sends control into the
                    // fixed-profile fallback below.
                    if (!string.IsNullOrEmpty(createResponse?.Token))
                    {
                        // Only a local mirror of the new profile is built; it is not added to
                        // profiles.
                        aProfileRef.Reference = new MediaProfile { Name = profileName, token = createResponse.Token, Configurations = new ConfigurationSet { AudioOutput = audioOutputConfig } };
                    }
                }
            }

            if (aProfileRef.Reference == null)
            {
                // The fallback candidate must be a fixed profile, must not appear in any video
                // encoder's ProfileTokens, and must have no decoder or one not already
                // initialized. A fault from the failed creation still sits in responseMsg at this
                // point.
                aProfileRef.Reference = profiles.FirstOrDefault(
                p => m_videoState.GetAllEncoders().Any(e => e.ProfileTokens.Values.Contains(p.token)) == false
                    && p.fixedSpecified
                    && p.@fixed
                    && (p.Configurations == null
                        || p.Configurations.AudioDecoder == null
                        || !m_initializedAudioDecoders.ContainsKey(p.Configurations.AudioDecoder.token)));
            }
            // A profile that already has an audio output configuration is used as is; only a
            // profile without one gets the output added.
            if (aProfileRef.Reference != null && (aProfileRef.Reference.Configurations == null || aProfileRef.Reference.Configurations.AudioOutput == null))
            {
                yield return m_mediaClient.AddConfigurationCcr(
                    new AddConfiguration
                    {
                        ProfileToken = aProfileRef.Reference.token,
                        Configuration = new[] { new ConfigurationRef { Type = "AudioOutput", Token = audioOutputConfig.token } }
                    }).Choice(result => { }, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                if (responseMsg.IsOk())
                {
                    aProfileRef.Reference.Configurations = aProfileRef.Reference.Configurations ?? new ConfigurationSet();
                    aProfileRef.Reference.Configurations.AudioOutput = audioOutputConfig;
                    // Removing the profile from the shared list stops later calls for other
                    // numbers from selecting it again. This happens only when the output was added
                    // here.
                    profiles.Remove(aProfileRef.Reference);
                }
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::CreateOrFindCompatibleAudioOutProfile: Exit.");
        }

        #endregion

        #region Encoders
        /// <summary>
        /// Tries the cheap path first: unclaimed encoder configurations are sorted by the codec
        /// preference order, and the first whose own Encoding is supported is taken. The
        /// per-configuration options query runs only if none matches. The options are appended to
        /// aeco only on that second path.
        /// </summary>
        private IEnumerator<ITask> AddAudioEncoder(ResponseMsg responseMsg, MediaProfile aProfile, List<AudioEncoder2ConfigurationOptions> aeco)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::AddAudioEncoder: Entry.");

            AudioEncoder2Configuration[] aecs = null;
            yield return m_mediaClient.GetAudioEncoderConfigurationsCcr(new GetConfiguration { ProfileToken = aProfile.token }).Choice(
                 result => aecs = result,
                 exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (responseMsg.IsOk() && aecs != null)
            {
                var aecNotInUse = from a in aecs
                                  where !m_initializedAudioEncoders.ContainsKey(a.token)
                                  select a;

                // The sort fixes which supported codec wins when several unclaimed configurations
                // qualify; FirstOrDefault returns null if none is supported.
                var aec = aecNotInUse.OrderBy(ae => ae.Encoding, new OnvifObjectHelpers.AudioCodecComparator()).FirstOrDefault(ae => OnvifObjectHelpers.IsAudioInEncodingSupported(ae.Encoding));

                if (aec == null)
                {
                    // if we didn't get the preferred encoding, check the options of the rest
                    foreach (var audioEncoderConfiguration in aecNotInUse)
                    {
                        AudioEncoder2ConfigurationOptions[] audioEncoderConfigurationOptions = null;
                        yield return m_mediaClient.GetAudioEncoderConfigurationOptionsCcr(
                            new GetConfiguration { ConfigurationToken = audioEncoderConfiguration.token, ProfileToken = aProfile.token })
                            .Choice(
                            result => audioEncoderConfigurationOptions = result,
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                        // Because the loop breaks on success, the reset below runs only after a
                        // candidate that faulted or had no supported encoding.
                        if (responseMsg.IsOk() && audioEncoderConfigurationOptions != null && IsAudioInSupported(audioEncoderConfigurationOptions))
                        {
                            aec = audioEncoderConfiguration;
                            aeco.AddRange(audioEncoderConfigurationOptions);
                            break;
                        }
                        // Clearing the status lets the next candidate's reply be judged on its
                        // own. It also means that exhausting every candidate leaves responseMsg OK
                        // with no encoder attached.
                        responseMsg.ResetToOkStatus();
                    }
                }

                if (aec != null)
                {
                    yield return m_mediaClient.AddConfigurationCcr(
                        new AddConfiguration
                        {
                            ProfileToken = aProfile.token,
                            Configuration = new[] { new ConfigurationRef { Token = aec.token, Type = "AudioEncoder" } }
                        })
                        .Choice(result => { }, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                    if (responseMsg.IsOk())
                    {
                        // The local profile mirrors the device only after the add succeeded.
                        aProfile.Configurations.AudioEncoder = aec;
                    }
                }
            }
            else
            {
                // Also reached when the configurations query faulted, because IsOk is false even
                // if aecs was set.
                DebugTrace.Warning("ONVIF", m_unitGuid, "AddAudioEncoder::AddAudioEncoder: Failed to get AudioEncoderConfigurations. Audio in will not be supported.");
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::AddAudioEncoder: Exit.");
        }

        /// <summary>
        /// Creates or finds an audio profile that can support a configuration with this audio source
        /// </summary>
        private IEnumerator<ITask> CreateOrFindCompatibleAudioInProfile(ResponseMsg responseMsg, List<MediaProfile> profiles, ReferenceWrapper<MediaProfile> aProfileRef, AudioSourceConfiguration audioSourceConfig, int encoderNum)
        {
            // Unlike the output path, this one does not look up an existing profile by name; it
            // always attempts creation first and only then falls back to a free fixed profile.
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::CreateOrFindCompatibleAudioInProfile: Entry.");

            CreateProfileResponse createResponse = null;
            yield return m_mediaClient.CreateProfileCcr(new CreateProfile
            {
                Name = $"{OnvifObjectHelpers.ProfileNameAudioPrefix}{encoderNum}",
                Configuration = new[] { new ConfigurationRef { Token = audioSourceConfig.token, Type = "AudioSource" } }
            }).Choice(
                result => createResponse = result,
                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // Either a fault or an empty token leads to the fallback. The fault remains in
            // responseMsg for the caller.
            if (!responseMsg.IsOk() || string.IsNullOrEmpty(createResponse?.Token))
            {
                aProfileRef.Reference = profiles.FirstOrDefault(
                    p => m_videoState.GetAllEncoders().Any(e => e.ProfileTokens.Values.Contains(p.token)) == false && p.fixedSpecified == true && p.@fixed == true
                    && (p.Configurations?.AudioEncoder == null || m_initializedAudioEncoders?.ContainsKey(p.Configurations.AudioEncoder.token) != true)
                    ); //fixed profiles only

                // A found profile that already has an audio source is returned unchanged;
                // otherwise the source is added on the device first.
                if (aProfileRef.Reference != null && aProfileRef.Reference.Configurations?.AudioSource == null)
                {
                    yield return m_mediaClient.AddConfigurationCcr(new AddConfiguration
                    {
                        ProfileToken = aProfileRef.Reference.token,
                        Configuration = new[] { new ConfigurationRef { Type = "AudioSource", Token = audioSourceConfig.token } }
                    })
                    .Choice(result => { }, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                    if (responseMsg.IsOk())
                    {
                        aProfileRef.Reference.Configurations = aProfileRef.Reference.Configurations ?? new ConfigurationSet();
                        aProfileRef.Reference.Configurations.AudioSource = audioSourceConfig;
                        // Removal keeps this fixed profile from being chosen again for another
                        // encoder number.
                        profiles.Remove(aProfileRef.Reference);
                    }
                }
            }
            else
            {
                // The local mirror carries the token and source, but unlike the output path it
                // gets no Name.
                aProfileRef.Reference = new MediaProfile { token = createResponse.Token, Configurations = new ConfigurationSet { AudioSource = audioSourceConfig } };
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::CreateOrFindCompatibleAudioInProfile: Exit.");
        }

        #endregion

        #region Caps
        /// <summary>
        /// Builds the caps of an audio decoder.
        /// </summary>
        private EntityCapsConfiguration BuildAudioDecoderCaps(MediaProfile profile, IEnumerable<AudioEncoder2ConfigurationOptions> adco, EntityCapsConfiguration defaultAudioDecoderConfig, int decoderNum)
        {
            // Copies the default decoder entity, names it after decoderNum, and drops multicast
            // UDP when the device does not support multicast. It stores the profile, decoder and
            // output tokens as internal capabilities. The profile must already hold both
            // AudioDecoder and AudioOutput, because their tokens are read without null checks.
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::BuildAudioDecodersCaps: Entry.");

            var result = new EntityCapsConfiguration(defaultAudioDecoderConfig) { Name = $"ONVIF Audio Output {decoderNum}" };
            var audioCaps = result.Capabilities;
            if (!m_isMulticastSupported)
            {
                // Without multicast support, offering this connection type would advertise a
                // transport the device cannot serve.
                OnvifMediaHelpers.RemoveAudioConnectionType(audioCaps, "multicast_udp");
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::BuildAudioDecodersCaps: Building caps for decoder: ", result.Name, ".");

            // UpdateOrAdd overwrites any token inherited from the default configuration, so each
            // decoder entry points at its own profile.
            result.InternalCapabilities.UpdateOrAdd(ParameterType.Media2_AudioDecoder_AudioOutProfileToken, profile.token);
            result.InternalCapabilities.UpdateOrAdd(ParameterType.Media2_AudioDecoder_AudioOutDecoderToken, profile.Configurations.AudioDecoder.token);
            result.InternalCapabilities.UpdateOrAdd(ParameterType.Media2_AudioDecoder_AudioOutOutputToken, profile.Configurations.AudioOutput.token);

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::BuildAudioDecodersCaps: Exit.");

            return result;
        }
        #endregion


        /// <summary>
        /// Returns true when any option set's encoding passes the audio-out check. A null list or
        /// an empty one gives false. A null option passes a null encoding to the helper, which then
        /// decides.
        /// </summary>
        private bool IsAudioOutSupported(IEnumerable<AudioEncoder2ConfigurationOptions> audioDco)
        {
            if (audioDco == null)
                return false;

            return audioDco.Any(option => OnvifObjectHelpers.IsAudioOutEncodingSupported(option?.Encoding));
        }

        /// <summary>
        /// Null option sets are skipped here rather than handed to the helper, so a list holding
        /// only nulls gives false.
        /// </summary>
        private bool IsAudioInSupported(IEnumerable<AudioEncoder2ConfigurationOptions> audioEco)
        {
            if (audioEco == null)
                return false;

            return audioEco.Any(option => option != null && OnvifObjectHelpers.IsAudioInEncodingSupported(option.Encoding));
        }

        #endregion
    }
}
