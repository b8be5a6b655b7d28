/*
 * Tracks, for one video source, which Media2 video encoder configurations have been taken into use
 * and how much stream budget is left. InitializeStream admits a configuration, records it with its
 * profile token and spends one unit of the overall RemainingStreams budget and one of its
 * encoding's RemainingQuantities budget. InitializeCodecQuantities and RemainingStreams must be
 * set first, or every admission fails. UpdateOrAddStreamOptions stores options per configuration
 * token, which GetSupportedEncodings reads. ActivateStream binds a stream id to an initialized
 * configuration, and VerifyCodecConfiguration checks a proposed codec per stream against the
 * per-stream lists and per-codec limits.
 */
using Cameras.Common.Driver.Common;
using OnvifServicesLatest;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ONVIFUnitDriver.MediaClient.Media2Helpers
{
    public class Encoder
    {
        #region Public properties
        public string Name { get; internal set; }
        public string SourceConfigurationToken { get; internal set; }
        public string SourceToken { get; internal set; }
        /// <summary>
        /// Maps each stream id to the codec name set by ActivateStream.
        /// </summary>
        public CodecConfig CodecConfiguration { get; set; } = new CodecConfig();
        /// <summary>
        /// Per-codec stream limit, keyed by the driver's codec name, set by
        /// InitializeCodecQuantities and read by VerifyCodecConfiguration.
        /// </summary>
        public CodecCapabilities CodecCapabilities { get; private set; } = new CodecCapabilities();
        /// <summary>
        /// Per stream id, the codec names that stream is allowed to use, filled by EccManipulator
        /// as streams are built.
        /// </summary>
        public CodecCapabilitiesByStream CodecCapabilitiesByStream { get; private set; } = new CodecCapabilitiesByStream();
        /// <summary>
        /// Kept as the inverse of StreamIDToVecToken by ActivateStream.
        /// </summary>
        public Dictionary<string, int> VecTokenToStreamID { get; private set; } = new Dictionary<string, int>();
        public Dictionary<int, string> StreamIDToVecToken { get; private set; } = new Dictionary<int, string>();
        /// <summary>
        /// Remaining initializable streams per ONVIF encoding name, with the four Encoding
        /// constants as keys.
        /// </summary>
        public Dictionary<string, int> RemainingQuantities { get; set; }
        public Dictionary<string, VideoEncoder2Configuration> InitializedStreamConfigurations { get; set; } = new Dictionary<string, VideoEncoder2Configuration>();
        public Dictionary<string, string> ProfileTokens { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, VideoEncoder2ConfigurationOptions[]> StreamConfigurationOptions { get; private set; } = new Dictionary<string, VideoEncoder2ConfigurationOptions[]>();
        public readonly int ARCHIVER_MAX_STREAMS_LIMIT = 5;
        private int m_remainingStreams;
        /// <summary>
        /// Setting 8 stores 5, while values at or below 5, including negatives, are stored as
        /// given.
        /// </summary>
        public int RemainingStreams { get { return m_remainingStreams; } set { m_remainingStreams = value < ARCHIVER_MAX_STREAMS_LIMIT ? value : ARCHIVER_MAX_STREAMS_LIMIT; } }
        #endregion

        #region Constructors
        public Encoder(string sourceToken, string configurationToken, string name)
        {
            SourceToken = sourceToken;
            SourceConfigurationToken = configurationToken;
            Name = name;
            m_remainingStreams = 0;
            // All four encodings start with no budget until InitializeCodecQuantities runs.
            RemainingQuantities = new Dictionary<string, int>();
            RemainingQuantities[Encoding.HEVC] = 0;
            RemainingQuantities[Encoding.H264] = 0;
            RemainingQuantities[Encoding.MPEG4] = 0;
            RemainingQuantities[Encoding.MJPEG] = 0;
        }
        #endregion

        #region Public api
        public void ActivateStream(int id, VideoEncoder2Configuration configuration)
        {
            // Ignores configurations without a token or encoding, and tokens not admitted by
            // InitializeStream.
            if (configuration?.token != null && configuration.Encoding != null)
            {
                if (InitializedStreamConfigurations?.ContainsKey(configuration.token) ?? false)
                {
                    CodecConfiguration[id] = OnvifObjectHelpers.ConvertEncodingToOurCodec(configuration.Encoding);
                    VecTokenToStreamID[configuration.token] = id;
                    StreamIDToVecToken[id] = configuration.token;
                }
            }
        }

        public void UpdateOrAddStreamOptions(string token, VideoEncoder2ConfigurationOptions[] options)
        {
            if (token != null)
            {
                StreamConfigurationOptions[token] = options;
            }
        }

        /// <summary>
        /// Forms the union of encodings across the stored options of every initialized
        /// configuration, and replaces a null set passed in with a new one. Configurations without
        /// stored options contribute nothing.
        /// </summary>
        public void GetSupportedEncodings(ref HashSet<string> encodings)
        {
            if (encodings == null)
            {
                encodings = new HashSet<string>();
            }

            foreach (VideoEncoder2Configuration configuration in InitializedStreamConfigurations.Values)
            {
                VideoEncoder2ConfigurationOptions[] options;
                if (configuration?.token != null && StreamConfigurationOptions.TryGetValue(configuration.token, out options))
                {
                    encodings.UnionWith(options?.Where(o => o?.Encoding != null).Select(o => o.Encoding) ?? Enumerable.Empty<string>());
                }
            }
        }

        /// <summary>
        /// Chooses the first token, in sortedVecTokens order, that is in compatibleVecs, has
        /// options in indexedVecos and offers an encoding with budget left. Among that token's
        /// encodings, the first in VideoCodecComparator order wins. Budgets are only read here, not
        /// spent, and when RemainingStreams is 0 or less it returns false with both outputs null.
        /// </summary>
        public bool ChooseBestCompatibleEncoding(List<string> sortedVecTokens, Dictionary<string, VideoEncoder2ConfigurationOptions[]> indexedVecos, IEnumerable<string> compatibleVecs, out string chosenVecToken, out string chosenEncoding)
        {
            List<string> compatibleEncodings = new List<string>();
            if (sortedVecTokens != null && indexedVecos != null && compatibleVecs != null)
            {
                foreach (string token in sortedVecTokens)
                {
                    if (compatibleVecs.Contains(token) && indexedVecos.ContainsKey(token))
                    {
                        foreach (string encoding in indexedVecos[token].Where(v => v?.Encoding != null).Select(v => v.Encoding).Distinct())
                        {
                            if (RemainingQuantities.ContainsKey(encoding) && RemainingQuantities[encoding] > 0 && RemainingStreams > 0)
                            {
                                compatibleEncodings.Add(encoding);
                            }
                        }

                        // The list can only be non-empty here for the current token, because any
                        // earlier token that added encodings has already returned.
                        if (compatibleEncodings.Any())
                        {
                            chosenVecToken = token;
                            chosenEncoding = compatibleEncodings.OrderBy(e => e, new OnvifObjectHelpers.VideoCodecComparator()).FirstOrDefault() ?? "";
                            return true;
                        }
                    }
                }
            }
            chosenEncoding = null;
            chosenVecToken = null;
            return false;
        }

        public bool HasActivableStream()
        {
            // True once any configuration has been initialized, whether or not it has been
            // activated.
            return InitializedStreamConfigurations.Any();
        }

        public bool HasRemainingInitializableStream()
        {
            if (RemainingStreams > 0)
            {
                return RemainingQuantities.Any(v => v.Value > 0);
            }
            return false;
        }

        public bool HasRemainingInitializableStream(string encoding)
        {
            // The name check runs first, so the RemainingQuantities indexer is only reached for
            // its four keys.
            return (encoding == Encoding.HEVC || encoding == Encoding.H264 || encoding == Encoding.MPEG4 || encoding == Encoding.MJPEG) && (RemainingStreams > 0 && RemainingQuantities[encoding] > 0);
        }

        public void InitializeCodecQuantities(int maxValue)
        {
            foreach (string encoding in RemainingQuantities.Keys.ToList())
            {
                // For example, maxValue 2 lets each of the four encodings take two streams, still
                // bounded overall by RemainingStreams.
                RemainingQuantities[encoding] = CodecCapabilities[OnvifObjectHelpers.ConvertEncodingToOurCodec(encoding)] = maxValue;
            }
        }

        /// <summary>
        /// For example, with a limit of 1 for a codec, two stream ids both set to it fail on the
        /// second, whose count becomes 2. An empty configuration passes.
        /// </summary>
        public bool VerifyCodecConfiguration(CodecConfig codecConfiguration)
        {
            Dictionary<string, int> streamCodecConfigurationQuantities = new Dictionary<string, int>();

            foreach (var stream in codecConfiguration)
            {
                // Each stream id must already list the codec it is set to.
                if (!CodecCapabilitiesByStream.Any(kvp => kvp.Key == stream.Key && kvp.Value.Any(v => v == stream.Value)))
                {
                    return false;
                }

                streamCodecConfigurationQuantities[stream.Value] = streamCodecConfigurationQuantities.ContainsKey(stream.Value) ? streamCodecConfigurationQuantities[stream.Value] + 1 : 1;

                int value;
                if (!CodecCapabilities.TryGetValue(stream.Value, out value) || value < streamCodecConfigurationQuantities[stream.Value])
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Internal methods
        internal bool InitializeStream(string profileToken, VideoEncoder2Configuration configuration)
        {
            bool result = false;
            if (profileToken != null && configuration?.token != null && configuration?.Encoding != null && IsValidConfiguration(configuration) && HasRemainingInitializableStream(configuration.Encoding))
            {
                // A token that is already initialized, or a null dictionary, returns false without
                // spending budget.
                if (!(InitializedStreamConfigurations?.ContainsKey(configuration.token) ?? true))
                {
                    InitializedStreamConfigurations[configuration.token] = configuration;
                    ProfileTokens[configuration.token] = profileToken;                    
                    // Budgets only go down here, and only InitializeCodecQuantities and the
                    // RemainingStreams setter raise them again.
                    RemainingQuantities[configuration.Encoding]--;
                    RemainingStreams--;
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// The only field required is a resolution.
        /// </summary>
        private bool IsValidConfiguration(VideoEncoder2Configuration configuration)
        {
            return configuration?.Resolution != null;
        }
        #endregion
    }

    /// <summary>
    /// ONVIF encoding names used as RemainingQuantities keys and compared against configuration
    /// encodings.
    /// </summary>
    class Encoding
    {
        public const string H264 = "H264";
        public const string HEVC = "H265";
        public const string MJPEG = "JPEG";
        public const string MPEG4 = "mpeg4-generic";
    }
}
