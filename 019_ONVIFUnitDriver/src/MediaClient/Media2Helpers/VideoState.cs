using OnvifServicesLatest;
using OnvifServicesLatest.Media2;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ONVIFUnitDriver.MediaClient.Media2Helpers
{

    /// <summary>
    /// This class keeps track of the hardware capacities that are used on the device
    /// </summary>
    public class VideoState
    {

        List<MediaProfile> m_remainingProfiles = new List<MediaProfile>();

        Dictionary<string, Encoder> m_encoders = new Dictionary<string, Encoder>();
        HashSet<Encoder> m_encodersSet = new HashSet<Encoder>();

        List<MediaProfile> m_foundCustomProfiles = new List<MediaProfile>();

        public Queue<MediaProfile> ProfilesToDelete { get; set; } = new Queue<MediaProfile>();
        private void AddEncoder(TokenType type, string token, Encoder encoder)
        {
            // Key prefixes the type name so equal tokens of different types do not collide.
            m_encoders[type.ToString("G") + token] = encoder;
            // The set keeps each encoder once although it is registered under several keys.
            m_encodersSet.Add(encoder);
        }
        public Encoder GetEncoder(TokenType type, string token)
        {
            Encoder encoder = null;
            m_encoders.TryGetValue(type.ToString("G") + token, out encoder);
            return encoder;
        }

        public IEnumerable<string> GetFixedVecTokens()
        {
            // Can yield null for profiles without a video encoder configuration.
            return m_remainingProfiles.Select(p => p?.Configurations?.VideoEncoder?.token);
        }

        public IEnumerable<Encoder> GetAllEncoders()
        {
            // Ordered by name so iteration order is stable, e.g. E1, E2.
            return m_encodersSet.OrderBy(e => e.Name);
        }
        /// <summary>
        /// Remove the VideoEncoder configuration gotten on GetCompatibleVideoEncoderConfiguration
        /// if a video source configuration exist for it.
        /// Recycling those Video Encoder Configuration that are attached to no video source is allowed.
        /// </summary>
        /// <param name="videoEncoderConfigurations">Video encoder configurations returned from GetCompatibleVideoEncoderConfiguration</param>
        public void RemoveUsedVideoEncoderConfigurations(List<VideoEncoder2Configuration> videoEncoderConfigurations)
        {
            HashSet<string> usedVecsTokens = new HashSet<string>();
            foreach (var encoder in GetAllEncoders())
            {
                // Any configuration token already bound to a stream on some encoder counts as
                // used.
                usedVecsTokens.UnionWith(encoder.InitializedStreamConfigurations.Keys);
            }
            videoEncoderConfigurations.RemoveAll(vec => usedVecsTokens.Contains(vec.token));
        }
        public void InitializeEncoders(HashSet<string> sourceTokens, List<VideoSourceConfiguration> configurations)
        {
            var usedVideoSources = GetAllEncoders().Select(e => e.SourceToken);
            // Only sources without an encoder get one here.
            var videoSourceConfigurationNotUsed = sourceTokens.Except(usedVideoSources).ToList();
            List<string> sourceConfigToRemove = new List<string>();
            var configToKeep = new List<VideoSourceConfiguration>();
            //We start at the back, because we favor camera with more sourceConfigurations. Coupled with recycling that is useless at this point all sourceConfigurations could be used remove much of the risk
            for (var i = configurations.Count - 1; i >= 0; i--)
            {
                if (configurations[i] != null)
                {
                    if (videoSourceConfigurationNotUsed.Contains(configurations[i].SourceToken))
                    {
                        InitializeEncoder(configurations[i]);
                        sourceConfigToRemove.Add(configurations[i].SourceToken);
                        videoSourceConfigurationNotUsed.Remove(configurations[i].SourceToken);
                    }
                    else
                        configToKeep.Add(configurations[i]);
                }
            }
            // On return configurations holds only those not given an encoder, and sourceTokens
            // holds the sources that got one.
            configurations.Clear();
            configurations.AddRange(configToKeep);
            sourceTokens.Clear();
            sourceTokens.UnionWith(sourceConfigToRemove);
        }
        public void InitializeEncoder(VideoSourceConfiguration configuration)
        {
            if (configuration != null)
            {
                // Name numbering relies on the encoder count, e.g. a third encoder is named E3.
                var encoder = new Encoder(configuration.SourceToken, configuration.token, $"E{GetAllEncoders().Count() + 1}");
                AddEncoder(TokenType.VideoSourceConfiguration, configuration.token, encoder);
                // Registered under both the configuration token and source token so either can
                // find it.
                AddEncoder(TokenType.VideoSource, configuration.SourceToken, encoder);
            }
        }
        /// <summary>
        /// Initialize Encoder's token bank
        /// </summary>
        /// <param name="type">TokenType, a video source token else a video source configuration token</param>
        public void UpdateStreamLimits(TokenType type, string token, EncoderInstanceInfo streamLimits)
        {
            var encoder = GetEncoder(type, token);
            if (encoder != null)
            {
                // Falls back to 5 streams when the device reports no limits.
                var total = streamLimits?.Total ?? 5;
                if (streamLimits?.Codec != null)
                {
                    foreach (var enc in streamLimits.Codec)
                    {
                        //Those two dictionaries lives separately because when we initialize a profile we want to decrease the quantity of a specific codec without affecting the available codec in the big picture
                        ((Dictionary<string, int>)encoder.CodecCapabilities)[OnvifObjectHelpers.ConvertEncodingToOurCodec(enc.Encoding)] = enc.Number;
                        // Keyed by the raw device encoding, unlike CodecCapabilities which uses
                        // converted codec names.
                        encoder.RemainingQuantities[enc.Encoding] = enc.Number;
                    }
                }
                else
                    encoder.InitializeCodecQuantities(total);
                encoder.RemainingStreams = total;
            }
        }
        public bool InitializeStream(MediaProfile profile)
        {
            var initializedStream = false;
            var encoder = GetEncoder(TokenType.VideoSource, profile?.Configurations?.VideoSource?.SourceToken);
            if (encoder != null)
            {
                if (encoder.InitializeStream(profile.token, profile.Configurations?.VideoEncoder))
                {
                    // Registers the encoder under the encoder configuration token so that token
                    // also finds it.
                    AddEncoder(TokenType.VideoEncoderConfiguration, profile.Configurations.VideoEncoder.token, encoder);
                    initializedStream = true;
                }
            }
            return initializedStream;
        }
        public int InitializeStreams<T>(T profiles) where T : IEnumerable<MediaProfile>
        {
            int streamsInitialized = 0;
            if (profiles != null)
            {
                foreach (var profile in profiles)
                {
                    if (InitializeStream(profile))
                        streamsInitialized++;
                }
            }
            return streamsInitialized;
        }
        public int InitializeStreams()
        {
            var ret = InitializeStreams(m_remainingProfiles);
            // Remaining profiles are consumed once; a second call initializes nothing.
            m_remainingProfiles.Clear();
            return ret;
        }

        public bool IsEncoderWithValidStreamPresent()
        {
            return GetAllEncoders().Any(c => c.HasActivableStream());
        }

        /// <summary>
        /// Looks for the custom profile with this name on the encoder's source. Custom profiles sorted up to it are queued for deletion.
        /// </summary>
        /// <param name="profileName"></param>
        /// <param name="encoder"></param>
        /// <param name="foundProfile"></param>
        public bool FindProfile(string profileName, Encoder encoder, out MediaProfile foundProfile)
        {
            bool wasFound = false;
            foundProfile = null;
            // Expects m_foundCustomProfiles sorted by name, as OrganizeProfilesForStreams leaves
            // it.
            if (m_foundCustomProfiles.Any())
            {
                var profile = m_foundCustomProfiles.Where(
                    p =>
                        p.Name == profileName
                            && p?.Configurations?.VideoSource?.SourceToken == encoder.SourceToken
                            && p?.Configurations?.VideoSource?.token == encoder.SourceConfigurationToken).FirstOrDefault(); ;

                if (profile != null)
                {
                    wasFound = true;
                    // Profiles sorting at or before the requested name, on any source, are queued
                    // for deletion; the match itself is kept.
                    foreach (var notWanted in m_foundCustomProfiles.Where(p => p != profile && string.Compare(p.Name, profileName) <= 0))
                    {
                        ProfilesToDelete.Enqueue(notWanted);
                    }
                    // Also drops the match so it cannot be returned twice.
                    m_foundCustomProfiles.RemoveAll(p => string.Compare(p.Name, profileName) <= 0);
                    foundProfile = profile;
                }
                else //For this source no profile exist on the device with this name, so the remaining custom profiles are deleted
                {
                    foreach (var p in m_foundCustomProfiles)
                        ProfilesToDelete.Enqueue(p);
                    m_foundCustomProfiles.Clear();
                }
            }
            return wasFound;
        }
        /// <summary>
        /// Fixed profiles are not organized in this function
        /// </summary>
        /// <param name="profiles"></param>
        public void OrganizeProfilesForStreams(MediaProfile[] profiles)
        {
            // Throws if any profile has a null Name.
            foreach (var profile in profiles)
            {
                //Filter
                if (!profile.Name.Contains(OnvifObjectHelpers.ProfileNameVideoPrefix))
                {
                    // Unprefixed profiles are deleted unless marked fixed; fixed ones are kept as
                    // remaining profiles.
                    if (!profile.fixedSpecified || !profile.@fixed)
                    {
                        ProfilesToDelete.Enqueue(profile);
                        continue;
                    }
                }
                //Organize
                if (profile.Name.Contains(OnvifObjectHelpers.ProfileNameVideoPrefix))
                    m_foundCustomProfiles.Add(profile);
                else
                    m_remainingProfiles.Add(profile);
            }
            // Name order lets FindProfile discard everything up to a requested name in one pass.
            m_foundCustomProfiles = m_foundCustomProfiles.OrderBy(p => p.Name).ToList();
        }
    }
}
