/*
 * Video steps of a Media1 client, written as CCR iterators that yield SOAP calls and record errors
 * in a ResponseMsg instead of throwing. First, profiles are paired with free video encoder
 * configurations, optionally narrowed by the unit's compatibility list. Then, for each stream in
 * the encoder caps, its profile is created if unknown and given the stream's video source and
 * encoder configurations. The steps share m_mediaService, m_profilesDict and
 * m_videoEncoderConfigList, and they are virtual so derived clients can replace them.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesLatest;
using OnvifServicesLatest.Media;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFUnitDriver.MediaClient
{
    /// <summary>
    /// The video steps IterativeGetVideoStreamSpecificCaps calls (and derived clients override):
    /// matching profiles to the unit's encoder configurations and setting the streams up on the unit.
    /// </summary>
    public partial class Media1Client
    {
        public MediaApiVersion ApiVersion { get { return MediaApiVersion.Media1; } }

        /// <summary>
        /// Reflects whatever media capabilities were stored last. It stays false until they include
        /// streaming capabilities.
        /// </summary>
        public bool StreamingSupported { get { return m_mediaCapabilities != null && m_mediaCapabilities.StreamingCapabilities != null; } }

        public IEnumerator<ITask> GetServiceCapabilities(RetrievedMediaCapabilities mediaCapabilities)
        {
            var responseMsg = new ResponseMsg();
            // On success, the reply's capabilities are read, or null when the reply is null. An
            // error is handled into a local ResponseMsg, and mediaCapabilities is left untouched.
            yield return m_mediaService.GetServiceCapabilitiesCcr(new GetServiceCapabilities())
                .Choice(result => mediaCapabilities.Read(result?.Capabilities), exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
        }

        /// <summary>
        /// Gives each profile one of the unit's video encoder configurations, each used once: one of
        /// the profile's encoding first, else any left (taking the profile's encoding). Profiles
        /// left without one are dropped from the list.
        /// </summary>
        protected virtual IEnumerator<ITask> MapProfilesToCompatibleVideoEncoderConfigurations(List<Profile> refProfileList, bool queryUnitForCompatibility = false)
        {
            // The list copy is shallow: removals leave m_videoEncoderConfigList as it is, but the
            // configuration objects are shared. A null list becomes empty, so every profile is
            // then dropped.
            var freeConfigs = new List<VideoEncoderConfiguration>(m_videoEncoderConfigList ?? new List<VideoEncoderConfiguration>());
            var mapped = new List<Profile>();
            foreach (var profile in refProfileList)
            {
                IEnumerable<VideoEncoderConfiguration> candidates = freeConfigs;
                // Only profiles already known in m_profilesDict are sent to the unit for a
                // compatibility list.
                if (queryUnitForCompatibility && m_profilesDict.ContainsKey(profile.token))
                {
                    VideoEncoderConfiguration[] compatible = null;
                    var response = new ResponseMsg();
                    yield return m_mediaService.GetCompatibleVideoEncoderConfigurationsCcr(new GetCompatibleVideoEncoderConfigurations { ProfileToken = profile.token })
                        .Choice(result => compatible = result, exception => SoapFaultHelper.HandleServiceException(response, exception));
                    // When the call fails, compatible stays null and all free configurations
                    // remain candidates.
                    if (compatible != null)
                        candidates = freeConfigs.Where(vec => compatible.Any(c => c.token == vec.token)).ToList();
                }

                // Requires every profile to already carry a VideoEncoderConfiguration, or this
                // line throws NullReferenceException.
                var encoding = profile.VideoEncoderConfiguration.Encoding;
                // A configuration with the profile's encoding is preferred. With free
                // configurations [JPEG A, H264 B], an H264 profile gets B; with only [JPEG A]
                // left, it gets A.
                var chosen = candidates.FirstOrDefault(vec => vec.Encoding == encoding) ?? candidates.FirstOrDefault();
                if (chosen == null)
                    continue;
                // Changes a configuration object that m_videoEncoderConfigList also holds, since
                // both lists share the same objects.
                chosen.Encoding = encoding;
                profile.VideoEncoderConfiguration = chosen;
                freeConfigs.Remove(chosen);
                mapped.Add(profile);
            }

            // Fills the caller's list in place with the mapped profiles in their original order.
            refProfileList.Clear();
            refProfileList.AddRange(mapped);
        }

        /// <summary>
        /// Makes each stream's profile exist on the unit with the stream's video source and encoder
        /// configurations; stops at the first failure, which is left in responseMsg.
        /// </summary>
        protected virtual IEnumerator<ITask> UpdateUnitInitialVideoConfig(ResponseMsg responseMsg, List<EntityCapsConfiguration> encodersCaps)
        {
            // Goes over the sub-entities (streams) of every encoder, one encoder after another.
            foreach (var stream in encodersCaps.SelectMany(encoder => encoder.SubEntitiesCapsConfiguration))
            {
                var profileToken = stream.InternalCapabilities.GetPairOfType(ParameterType.Internal_ONVIF_ProfileToken)?.Value;
                var sourceConfigToken = stream.InternalCapabilities.GetPairOfType(ParameterType.Internal_VideoSourceConfigToken)?.Value;
                var encoderConfigToken = stream.InternalCapabilities.GetPairOfType(ParameterType.VideoEncoderToken)?.Value;
                // Streams without a profile token are skipped.
                if (string.IsNullOrEmpty(profileToken))
                    continue;

                Profile profile;
                // The local profile stays null after CreateMediaProfile. The null-conditional
                // comparisons below then differ, so both configurations are added to the new
                // profile.
                if (!m_profilesDict.TryGetValue(profileToken, out profile))
                {
                    yield return new SafeIterativeTask(() => CreateMediaProfile(responseMsg, profileToken));
                    if (!responseMsg.IsOk())
                        yield break;
                }

                // The source configuration is added only when the stream names one and the profile
                // does not already use it.
                if (!string.IsNullOrEmpty(sourceConfigToken) && profile?.VideoSourceConfiguration?.token != sourceConfigToken)
                {
                    yield return m_mediaService.AddVideoSourceConfigurationCcr(new AddVideoSourceConfiguration { ProfileToken = profileToken, ConfigurationToken = sourceConfigToken })
                        .Choice(CcrServiceBase.EmptyHandler, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
                }

                // The encoder configuration is skipped when adding the source failed, and added
                // only when it differs from the profile's own.
                if (responseMsg.IsOk() && !string.IsNullOrEmpty(encoderConfigToken) && profile?.VideoEncoderConfiguration?.token != encoderConfigToken)
                {
                    yield return new SafeIterativeTask(() => AddVideoEncoderConfiguration(profileToken, encoderConfigToken, responseMsg));
                }

                // The first error ends the whole loop and leaves its details in responseMsg.
                if (!responseMsg.IsOk())
                    yield break;
            }
        }

        /// <summary>
        /// Records an error in responseMsg instead of throwing. Success posts nothing.
        /// </summary>
        protected virtual IEnumerator<ITask> AddVideoEncoderConfiguration(string profileToken, string videoEncoderConfigToken, ResponseMsg responseMsg)
        {
            yield return m_mediaService.AddVideoEncoderConfigurationCcr(new AddVideoEncoderConfiguration { ProfileToken = profileToken, ConfigurationToken = videoEncoderConfigToken })
                .Choice(CcrServiceBase.EmptyHandler, exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
        }
    }
}
