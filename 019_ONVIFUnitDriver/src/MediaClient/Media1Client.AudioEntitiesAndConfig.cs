/*
 * Discovers a unit's audio input and output entities through the ONVIF Media service, decides
 * whether audio is usable, builds audio decoder capabilities per profile and pushes initial audio
 * configurations back to the device. The CCR iterators GetAudioEntities and GetAudioOutputEntities
 * fill the cached option and configuration fields in a fixed order. Each stops at the first failed
 * or empty answer and marks the shared ResponseMsg NotImplemented. IsAudioSupported and
 * IsAudioOutputSupported then read those same fields. The update iterators find configurations by
 * tokens stored in each entity's internal capabilities, so the matching fetch pass must run first.
 * Service errors are recorded on the ResponseMsg rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Microsoft.Ccr.Core;
using Cameras.Common.Parameters;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifCommon;
using OnvifMedia = OnvifServicesLatest.Media;
using OnvifServicesLatest;
using UnitDriverBase;
using UnitDriverBase.Helpers;
using UnitDriverCommon;

namespace ONVIFUnitDriver.MediaClient
{
    public partial class Media1Client : IMediaClient, IDisposable
    {
        /// <summary>
        /// Reports whether any audio encoder sub-entity in the unit's caps configuration lists G711
        /// or AAC among its encoding values. Results are OR-ed across encoders, so one encoder
        /// naming G711 is enough to set g711Supported. Encoders lacking the
        /// AudioEncodingConfigValues pair are filtered out. With no encoders at all, both outputs
        /// stay false.
        /// </summary>
        private void GetUnitConfigAudioEncodingSupported(out bool g711Supported, out bool aacSupported)
        {
            // Out parameters must be assigned before the loop, because an empty sequence never
            // enters it.
            g711Supported = false;
            aacSupported = false;

            foreach (var audioEncodingConfigValuesList in m_capsBuilder.Configuration.SubEntitiesCapsConfiguration
                    .FindAll(entity => entity.Type == EntityType.AudioEncoder)
                    .Select(enc => enc.Capabilities.GetPairOfType(ParameterType.AudioEncodingConfigValues))
                    .Where(pair => pair != null))
            {
                // The comparison with the enum name is case-insensitive, so "g711" in the value
                // list counts as G711.
                g711Supported = g711Supported || audioEncodingConfigValuesList.Value.Contains(AudioEncoding.G711.ToString(), StringComparison.InvariantCultureIgnoreCase);
                aacSupported = aacSupported || audioEncodingConfigValuesList.Value.Contains(AudioEncoding.AAC.ToString(), StringComparison.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Fetches, one after another, the audio encoder options, audio sources, audio source
        /// configurations and audio encoder configurations, and caches each in its field. Each step
        /// yields the service call to the CCR dispatcher and resumes once Choice has run either the
        /// result handler or the exception handler. The exception handler records the failure on
        /// responseMsg. The first failed or empty answer ends the iterator with NotImplemented, so
        /// later fields are not fetched. IsAudioSupported relies on all four being non-empty.
        /// </summary>
        private IEnumerator<ITask> GetAudioEntities(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::GetAudioEntities: Entry.");
            // GetAudioEncoderConfigurationOptions
            yield return m_mediaService
                    .GetAudioEncoderConfigurationOptionsCcr(new OnvifMedia.GetAudioEncoderConfigurationOptions())
                    .Choice(
                            result => m_audioEncoderConfigurationOptions = result?.Options,
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // Checks both the status set by the exception handler and the content, since a call
            // that succeeds can still return null or no options.
            if (!responseMsg.IsOk() || m_audioEncoderConfigurationOptions?.Options == null || !m_audioEncoderConfigurationOptions.Options.Any())
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media1Client::GetAudioEncoderCaps: Unable to get generic AudioEncoderConfigurationOptions. Audio-in cannot be supported.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Unable to get generic AudioEncoderConfigurationOptions. Audio-in cannot be supported.");
                // yield break ends the CCR iteration, and the caller learns the outcome only
                // through responseMsg.
                yield break;
            }

            // GetAudioSources
            yield return m_mediaService
                    .GetAudioSourcesCcr(new OnvifMedia.GetAudioSources())
                    .Choice(
                            result => m_audioSourceList = result?.ToList(),
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // Same guard as above: an empty list counts as a failure, because audio-in needs at
            // least one source.
            if (!responseMsg.IsOk() || m_audioSourceList == null || !m_audioSourceList.Any())
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media1Client::GetAudioEncoderCaps: Unable to get AudioSources. Audio-in cannot be supported.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Unable to get AudioSources. Audio-in cannot be supported.");
                yield break;
            }

            // GetAudioSourceConfigurations
            yield return m_mediaService
                    .GetAudioSourceConfigurationsCcr(new OnvifMedia.GetAudioSourceConfigurations())
                    .Choice(
                            result => m_audioSourceConfigList = result?.ToList(),
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (!responseMsg.IsOk() || m_audioSourceConfigList == null || !m_audioSourceConfigList.Any())
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media1Client::GetAudioEncoderCaps: Unable to get AudioSourceConfigurations. Audio-in cannot be supported.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Unable to get AudioSourceConfigurations. Audio-in cannot be supported.");
                yield break;
            }

            // GetAudioEncoderConfigurations
            yield return m_mediaService
                    .GetAudioEncoderConfigurationsCcr(new OnvifMedia.GetAudioEncoderConfigurations())
                    .Choice(
                            result => m_audioEncoderConfigList = result?.ToList(),
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (!responseMsg.IsOk() || m_audioEncoderConfigList == null || !m_audioEncoderConfigList.Any())
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media1Client::GetAudioEncoderCaps: Unable to get AudioEncoderConfigurations. Audio-in cannot be supported.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Unable to get AudioEncoderConfigurations. Audio-in cannot be supported.");
                yield break;
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::GetAudioEntities: Exit.");
        }

        /// <summary>
        /// Pushes an initial audio encoder configuration to the device for each encoder entity.
        /// Each entity is matched to a cached configuration from GetAudioEncoderConfigurations by
        /// the ConfigurationToken in its internal capabilities. Entities without a match are logged
        /// and skipped. The configuration is edited in place by BuildAudioEncoderConfiguration and
        /// sent only when that method reports a change. A failed set is recorded on responseMsg,
        /// and the loop still moves on to the next encoder.
        /// </summary>
        private IEnumerator<ITask> UpdateUnitInitialAudioConfig(ResponseMsg responseMsg, List<EntityCapsConfiguration> encodersCaps)
        {
            var entityType = EntityType.AudioEncoder.ToString();

            foreach (var encoderCaps in encodersCaps)
            {
                // Requires GetAudioEntities to have filled m_audioEncoderConfigList first.
                var audioEncoderConfiguration = m_audioEncoderConfigList.FirstOrDefault(
                                                                                aec => aec.token == encoderCaps.InternalCapabilities.GetPairOfType(ParameterType.ConfigurationToken)?.Value);
                if (audioEncoderConfiguration == null)
                {
                    DebugTrace.Error("ONVIF", m_unitGuid,
                            "Media1Client::UpdateUnitInitialAudioConfig: Failed to get audio config for {0}.",
                            encoderCaps.InternalCapabilities.GetPairOfType(ParameterType.ConfigurationToken)?.Value);
                    continue;
                }

                var setConfigParams = new SetConfigParams();

                // The entity caps are rebuilt for this unit so that the multicast and TTL checks
                // see its internal parameters. A false return means there is nothing to send.
                if (!BuildAudioEncoderConfiguration(new EntityCapsBuilder(encoderCaps).BuildEntityCaps(m_unitGuid), setConfigParams, ref audioEncoderConfiguration))
                    continue;

                // The set is awaited before the next encoder is handled, so calls reach the device
                // one at a time.
                yield return m_mediaService
                        .SetAudioEncoderConfigurationCcr(new OnvifMedia.SetAudioEncoderConfiguration(audioEncoderConfiguration))
                        .Choice(
                                _ => DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::UpdateUnitInitialAudioConfig: UpdateUnitInitialAudioConfig succeeded for {0} {1}",
                                    entityType, encoderCaps.Name),
                                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
            }

            // Runs once after the loop, so a failure from any encoder produces a single warning
            // with the stored status code.
            if (!responseMsg.IsOk())
            {
                DebugTrace.Warning("ONVIF", m_unitGuid,
                        "Media1Client::UpdateUnitInitialAudioConfig: Failed to update initial audio confiuration for {0}. Error code: {1}",
                        entityType, responseMsg.ResponseParams.StatusCode.ToString());
            }
        }

        /// <summary>
        /// Edits aec in place to match the requested settings and unit defaults, and returns true
        /// when a change needs to be sent. A value is applied only when its parameter is present,
        /// parses and differs from the current one, so repeating a call with the same settings
        /// returns false. Renaming and the final adjustment against the device options do not set
        /// the flag on their own.
        /// </summary>
        private bool BuildAudioEncoderConfiguration(EntityCaps currentEntityCaps, SetConfigParams setConfigParams, ref OnvifServicesLatest.AudioEncoderConfiguration aec)
        {
            // A configuration still named "[TEMP]" gets a generated name from the shared counter.
            // For example, the first becomes OmniAEC0 and the counter moves to 1 for the next one.
            // The match is case-sensitive.
            if (aec.Name != null && aec.Name.Equals("[TEMP]", StringComparison.InvariantCulture))
            {
                aec.Name = string.Format("OmniAEC{0}", m_aecNumber++);
            }

            bool modified = false;
            ParamValuePair aecPair = null;

            // The requested data format is translated into an ONVIF encoding and written only when
            // it differs from the current encoding.
            if (setConfigParams.Params.TryGetValue(ParameterType.AudioDataFormat, out aecPair))
            {
                var encoding = OnvifCommon.OnvifMediaHelpers.ConvertDataFormatToAudioEncoding(aecPair.Value);
                if (aec.Encoding != encoding)
                {
                    aec.Encoding = encoding;
                    modified = true;
                }
            }

            // The device value is converted to the unit-side scale with the multiplication factor
            // before the comparison, and the requested value is converted back when written, so
            // both sides are compared in the same units.
            int omniBitRate;
            if (setConfigParams.Params.TryGetValue(ParameterType.AudioBitRateCodec1, out aecPair) &&
                    Int32.TryParse(aecPair.Value, out omniBitRate) &&
                    OnvifCommon.OnvifMediaHelpers.UnitToOmnicastSampleRate(aec.SampleRate, m_sampleRateMultiplicationFactor) != omniBitRate)
            {
                aec.SampleRate = OnvifCommon.OnvifMediaHelpers.OmnicastToUnitSampleRate(omniBitRate, m_sampleRateMultiplicationFactor);
                modified = true;
            }

            // Same compare-in-one-scale pattern, using the bit-rate multiplication factor.
            int omniSampleRate;
            if (setConfigParams.Params.TryGetValue(ParameterType.AudioBitRateCodec2, out aecPair) &&
                    Int32.TryParse(aecPair.Value, out omniSampleRate) &&
                    OnvifCommon.OnvifMediaHelpers.UnitToOmnicastBitRate(aec.Bitrate, m_bitRateMultiplicationFactor) != omniSampleRate)
            {
                aec.Bitrate = OnvifCommon.OnvifMediaHelpers.OmnicastToUnitBitRate(omniSampleRate, m_bitRateMultiplicationFactor);
                modified = true;
            }

            // When the current multicast block is not valid and the entity declares multicast
            // support, a default multicast configuration replaces it.
            if (!OnvifCommon.OnvifMediaHelpers.IsMulticastValid(aec.Multicast) &&
                    currentEntityCaps.InternalParams.CheckParameter(ParameterType.MultiCastSupported, (bool param) => param))
            {
                aec.Multicast = OnvifCommon.OnvifMediaHelpers.CreateDefaultMulticastConfiguration();
                modified = true;
            }

            // Both address and port must be requested; either one alone leaves multicast
            // untouched. Missing Multicast and Address objects are created first, so the
            // assignments below never dereference null.
            if (setConfigParams.Params.Contains(ParameterType.MulticastAddressIP) &&
                    setConfigParams.Params.Contains(ParameterType.Network_MulticastPort))
            {
                if (aec.Multicast == null)
                {
                    aec.Multicast = new OnvifServicesLatest.MulticastConfiguration();
                }

                if (aec.Multicast.Address == null)
                {
                    aec.Multicast.Address = new OnvifServicesLatest.IPAddress();
                }

                aec.Multicast.Address.IPv4Address = setConfigParams.Params.GetPairOfType(ParameterType.MulticastAddressIP).Value;
                int port = 0;

                // If the port value does not parse, the existing port is kept while the address is
                // still replaced.
                if (setConfigParams.Params.GetPairOfType(ParameterType.Network_MulticastPort).TryGetIntValue(ref port))
                {
                    aec.Multicast.Port = port;
                }

                // The entity's MaxMulticastTTL wins when present, so 64 gives a TTL of 64.
                // Otherwise a TTL of zero or below becomes 128, and a positive one, such as 5, is
                // kept.
                int defaultTTL = 128;

                if (currentEntityCaps.InternalParams.CheckParameter(ParameterType.MaxMulticastTTL, (int param) =>
                        {
                            defaultTTL = param;
                            return true;
                        }))
                {
                    aec.Multicast.TTL = defaultTTL;
                }
                else if (aec.Multicast.TTL <= 0)
                {
                    aec.Multicast.TTL = 128;
                }

                // Set unconditionally, because the address and TTL writes above are not compared
                // with the previous values.
                modified = true;
            }

            // Runs on every call, after all edits, and brings aec in line with the cached encoder
            // options. It can change aec without making the method return true.
            OnvifCommon.OnvifMediaHelpers.CapAECAccordingToAECOptions(m_audioEncoderConfigurationOptions, ref aec);

            return modified;
        }

        /// <summary>
        /// True only when the device offers a G711 or AAC encoder option and GetAudioEntities found
        /// at least one source, one source configuration and one encoder configuration. Null
        /// entries in the options list are ignored.
        /// </summary>
        private bool IsAudioSupported()
        {
            return m_audioEncoderConfigurationOptions?.Options != null &&
                    m_audioEncoderConfigurationOptions.Options.Any(option => option != null && (option.Encoding == AudioEncoding.G711 || option.Encoding == AudioEncoding.AAC)) &&
                    m_audioSourceList != null && m_audioSourceList.Any() &&
                    m_audioSourceConfigList != null && m_audioSourceConfigList.Any() &&
                    m_audioEncoderConfigList != null && m_audioEncoderConfigList.Any();
        }

        /// <summary>
        /// Creates one audio decoder entity per profile, each a copy of the unit's base
        /// AudioDecoder caps. The profile, decoder configuration and output configuration tokens go
        /// into internal capabilities, where UpdateUnitInitialAudioOutputConfig later looks them
        /// up. Returns an empty list when the unit has no AudioDecoder base caps. Each profile must
        /// carry an Extension with both audio configurations, because they are read without null
        /// checks.
        /// </summary>
        private List<EntityCapsConfiguration> BuildAudioDecodersCaps(IEnumerable<OnvifServicesLatest.Profile> profileToCreateList)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::BuildAudioDecodersCaps: Entry.");

            var resultList = new List<EntityCapsConfiguration>();

            var baseCaps = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.AudioDecoder);
            if (baseCaps == null)
                return resultList;

            // Computed once from the media capabilities stored by SetMediaCapabilities. When
            // false, the multicast connection type is removed from every new entity's caps.
            var isMulticastSupported = OnvifCommon.OnvifMediaHelpers.IsMulticastSupported(m_mediaCapabilities);

            foreach (var profile in profileToCreateList)
            {
                // The name uses the count before Add, so three profiles give "ONVIF Audio Output
                // 1", "2" and "3".
                var newCap = new EntityCapsConfiguration(baseCaps)
                {
                    Name = "ONVIF Audio Output " + (resultList.Count + 1)
                };

                DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::BuildAudioDecodersCaps: Building caps for decoder: ", newCap.Name, ".");

                var caps = newCap.Capabilities;

                if (!isMulticastSupported)
                {
                    OnvifCommon.OnvifMediaHelpers.RemoveAudioConnectionType(caps, "multicast_udp");
                }

                newCap.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ONVIF_ProfileToken, profile.token);
                newCap.InternalCapabilities.UpdateOrAdd(ParameterType.AudioDecoderConfigurationToken, profile.Extension.AudioDecoderConfiguration.token);
                newCap.InternalCapabilities.UpdateOrAdd(ParameterType.AudioOutputConfigurationToken, profile.Extension.AudioOutputConfiguration.token);

                resultList.Add(newCap);
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::BuildAudioDecodersCaps: Exit.");

            return resultList;
        }

        /// <summary>
        /// Audio-out counterpart of GetAudioEntities. It fetches decoder options, audio outputs,
        /// output configurations and decoder configurations in that order, caches each, and ends
        /// with NotImplemented at the first failure. Unlike the other steps, the decoder options
        /// are checked only for null, not for content. IsAudioOutputSupported later requires their
        /// G711 options.
        /// </summary>
        private IEnumerator<ITask> GetAudioOutputEntities(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::GetAudioOutputEntities: Entry.");
            // GetAudioDecoderConfigurationOptions
            yield return m_mediaService
                    .GetAudioDecoderConfigurationOptionsCcr(new OnvifMedia.GetAudioDecoderConfigurationOptions())
                    .Choice(
                            result => m_audioDecoderConfigurationOptions = result?.Options,
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (!responseMsg.IsOk() || m_audioDecoderConfigurationOptions == null)
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media1Client::GetAudioEncoderCaps: Unable to get AudioDecoderConfigurationOptions. Audio-out cannot be supported.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Unable to get AudioDecoderConfigurationOptions. Audio-out cannot be supported.");
                yield break;
            }

            // GetAudioOutputs
            yield return m_mediaService
                    .GetAudioOutputsCcr(new OnvifMedia.GetAudioOutputs())
                    .Choice(
                            result => m_audioOutputList = result?.ToList(),
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (!responseMsg.IsOk() || m_audioOutputList == null || !m_audioOutputList.Any())
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media1Client::GetAudioEncoderCaps: Unable to get AudioOutputs. Audio-out cannot be supported.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Unable to get AudioOutputs. Audio-out cannot be supported.");
                yield break;
            }

            // GetAudioOutputConfigurations
            yield return m_mediaService
                    .GetAudioOutputConfigurationsCcr(new OnvifMedia.GetAudioOutputConfigurations())
                    .Choice(
                            result => m_audioOutputConfigList = result?.ToList(),
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (!responseMsg.IsOk() || m_audioOutputConfigList == null || !m_audioOutputConfigList.Any())
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media1Client::GetAudioEncoderCaps: Unable to get AudioOutputConfigurations. Audio-out cannot be supported.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Unable to get AudioOutputConfigurations. Audio-out cannot be supported.");
                yield break;
            }

            // GetAudioDecoderConfigurations
            yield return m_mediaService
                    .GetAudioDecoderConfigurationsCcr(new OnvifMedia.GetAudioDecoderConfigurations())
                    .Choice(
                            result => m_audioDecoderConfigList = result?.ToList(),
                            exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (!responseMsg.IsOk() || m_audioDecoderConfigList == null || !m_audioDecoderConfigList.Any())
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media1Client::GetAudioEncoderCaps: Unable to get AudioDecoderConfigurations. Audio-out cannot be supported.");
                responseMsg.SetErrorInfo(StatusCode.NotImplemented, "Unable to get AudioDecoderConfigurations. Audio-out cannot be supported.");
                yield break;
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::GetAudioOutputEntities: Exit.");
        }

        /// <summary>
        /// Brings each decoder entity's output and decoder configurations to the settings the
        /// driver needs, and sends both when anything changed. The send primacy is forced to the
        /// half-duplex server URI. A decoder on RTP multicast keeps its setup when its multicast
        /// block is valid. Otherwise it is switched to RTP unicast and the block is cleared.
        /// </summary>
        private IEnumerator<ITask> UpdateUnitInitialAudioOutputConfig(ResponseMsg responseMsg, List<EntityCapsConfiguration> decodersCaps)
        {
            var entityType = EntityType.AudioDecoder.ToString();

            foreach (var decoderCaps in decodersCaps)
            {
                var audioDecoderConfiguration = m_audioDecoderConfigList.FirstOrDefault(
                                                                                adc => adc.token == decoderCaps.InternalCapabilities.GetPairOfType(ParameterType.AudioDecoderConfigurationToken)?.Value);
                var audioOutputConfiguration = m_audioOutputConfigList.FirstOrDefault(
                                                                                aoc => aoc.token == decoderCaps.InternalCapabilities.GetPairOfType(ParameterType.AudioOutputConfigurationToken)?.Value);
                // Both configurations must be found in the lists cached by GetAudioOutputEntities;
                // if either is missing, the entity is skipped.
                if (audioDecoderConfiguration == null || audioOutputConfiguration == null)
                {
                    DebugTrace.Error("ONVIF", m_unitGuid,
                            "Media1Client::UpdateUnitInitialAudioOutputConfig: Failed to get audio config for {0}.",
                            decoderCaps.InternalCapabilities.GetPairOfType(ParameterType.ConfigurationToken)?.Value);
                    continue;
                }

                bool modified = false;

                if (audioOutputConfiguration.SendPrimacy != "www.onvif.org/ver20/HalfDuplex/Server")
                {
                    DebugTrace.Warning("ONVIF", m_unitGuid,
                            "Media1Client::UpdateUnitInitialAudioOutputConfig: Invalid SendPrimacy for {0} {1}",
                            entityType, decoderCaps.Name);
                    audioOutputConfiguration.SendPrimacy = "www.onvif.org/ver20/HalfDuplex/Server";
                    modified = true;
                }

                if (audioDecoderConfiguration.ConnectionType == AudioConnectionType.RTPMulticast)
                {
                    if (OnvifCommon.OnvifMediaHelpers.IsMulticastValid(audioDecoderConfiguration.Multicast))
                    {
                        DebugTrace.Warning("ONVIF", m_unitGuid,
                                "Media1Client::UpdateUnitInitialAudioOutputConfig: Multicast has already been configured for {0} {1}. Skipping.",
                                entityType, decoderCaps.Name);
                        // continue skips the rest of this iteration, so nothing is sent for this
                        // entity, including a send primacy change made just above.
                        continue;
                    }
                    else
                    {
                        DebugTrace.Warning("ONVIF", m_unitGuid,
                                "Media1Client::UpdateUnitInitialAudioOutputConfig: Multicast wasn't configured for {0} {1}. Switching back to UDP.",
                                entityType, decoderCaps.Name);
                        audioDecoderConfiguration.Multicast = null;
                        audioDecoderConfiguration.ConnectionType = AudioConnectionType.RTPUnicast;
                        modified = true;
                    }
                }

                // Nothing is sent for entities that are already in the required state.
                if (!modified)
                    continue;

                // Both configurations are sent, output first, even when only one was edited. A
                // failure in the first call does not stop the second.
                yield return m_mediaService
                        .SetAudioOutputConfigurationCcr(new OnvifMedia.SetAudioOutputConfiguration(audioOutputConfiguration))
                        .Choice(
                                _ => DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::UpdateUnitInitialAudioOutputConfig: UpdateUnitInitialAudioOutputConfig succeeded for {0} {1}",
                                    entityType, decoderCaps.Name),
                                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                yield return m_mediaService
                        .SetAudioDecoderConfigurationCcr(new OnvifMedia.SetAudioDecoderConfiguration(audioDecoderConfiguration))
                        .Choice(
                                _ => DebugTrace.Info("ONVIF", m_unitGuid, "Media1Client::UpdateUnitInitialAudioOutputConfig: UpdateUnitInitialAudioOutputConfig succeeded for {0} {1}",
                                    entityType, decoderCaps.Name),
                                exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
            }

            if (!responseMsg.IsOk())
            {
                DebugTrace.Warning("ONVIF", m_unitGuid,
                        "Media1Client::UpdateUnitInitialAudioOutputConfig: Failed to update initial audio confiuration for {0}. Error code: {1}",
                        entityType, responseMsg.ResponseParams.StatusCode.ToString());
            }
        }

        /// <summary>
        /// True only when the decoder options include G711 decoding and GetAudioOutputEntities
        /// found at least one output, one output configuration and one decoder configuration. Other
        /// decoder options are not considered.
        /// </summary>
        private bool IsAudioOutputSupported()
        {
            return m_audioDecoderConfigurationOptions != null && m_audioDecoderConfigurationOptions.G711DecOptions != null &&
                    m_audioOutputList != null && m_audioOutputList.Any() &&
                    m_audioOutputConfigList != null && m_audioOutputConfigList.Any() &&
                    m_audioDecoderConfigList != null && m_audioDecoderConfigList.Any();
        }

        /// <summary>
        /// Copies the profile's current video encoder settings into the stream entity's
        /// capabilities as its starting values. Quality is rescaled from the stream's internal
        /// min/max quality range onto 0 to 100, and the cast to int drops any fraction. Resolution,
        /// frame rate and bit-rate limits are written only when their blocks exist. The GOV length
        /// comes from the MPEG4 or H264 block that matches the encoding. Nothing is written if the
        /// profile has no video encoder configuration or the stream has no caps.
        /// </summary>
        protected virtual void BuildVideoStreamInitialConfiguration(OnvifServicesLatest.Profile profile, EntityCapsConfiguration stream)
        {
            var encoder = profile.VideoEncoderConfiguration;
            var caps = stream.Capabilities;

            if (encoder == null || caps == null)
                return;

            var minQuality = OnvifCommon.OnvifMediaHelpers.GetMinQuality(stream.InternalCapabilities);
            var maxQuality = OnvifCommon.OnvifMediaHelpers.GetMaxQuality(stream.InternalCapabilities);

            var unitQuality = (int)MsgHelpers.ConvertDriverRangeToExtensionRangeValue((float)minQuality, (float)maxQuality, 0f,
                    100f, (float)encoder.Quality);

            caps.UpdateOrAdd(ParameterType.VideoInput_Stream_Quality, unitQuality);

            if (encoder.Resolution != null)
            {
                caps.UpdateOrAdd(ParameterType.VideoInput_Stream_Resolution, VideoResolutionsHelpers.ConvertResolutionToParamValue(encoder.Resolution.Width, encoder.Resolution.Height));
            }

            if (encoder.RateControl != null)
            {
                caps.UpdateOrAdd(ParameterType.VideoInput_Stream_FrameRate, encoder.RateControl.FrameRateLimit);
                caps.UpdateOrAdd(ParameterType.VideoInput_Stream_MaxBitRate, encoder.RateControl.BitrateLimit);
            }

            if (encoder.Encoding == VideoEncoding.MPEG4 && encoder.MPEG4 != null)
            {
                caps.UpdateOrAdd(ParameterType.DeviceGovLen, encoder.MPEG4.GovLength);
            }

            if (encoder.Encoding == VideoEncoding.H264 && encoder.H264 != null)
            {
                caps.UpdateOrAdd(ParameterType.DeviceGovLen, encoder.H264.GovLength);
            }
        }

        /// <summary>
        /// Stores a copy of the media service address and streaming capabilities for later
        /// multicast checks. When the device reports no streaming capabilities, nothing is assigned
        /// and any earlier value stays. Only the three transport flags and their Specified
        /// companions are copied.
        /// </summary>
        private void SetMediaCapabilities(string XAddr, OnvifServicesLatest.Media.Capabilities mediaCapabilities)
        {
            if (mediaCapabilities.StreamingCapabilities != null)
            {
                // Copy StreamingCapabilities to avoid storing client and webservice classes together.
                m_mediaCapabilities = new MediaCapabilities
                {
                    XAddr = XAddr,
                    StreamingCapabilities = new RealTimeStreamingCapabilities
                    {
                        RTPMulticast = mediaCapabilities.StreamingCapabilities.RTPMulticast,
                        RTPMulticastSpecified = mediaCapabilities.StreamingCapabilities.RTPMulticastSpecified,
                        RTP_RTSP_TCP = mediaCapabilities.StreamingCapabilities.RTP_RTSP_TCP,
                        RTP_RTSP_TCPSpecified = mediaCapabilities.StreamingCapabilities.RTP_RTSP_TCPSpecified,
                        RTP_TCP = mediaCapabilities.StreamingCapabilities.RTP_TCP,
                        RTP_TCPSpecified = mediaCapabilities.StreamingCapabilities.RTP_TCPSpecified,
                    }
                };
            }
        }
    }
}
