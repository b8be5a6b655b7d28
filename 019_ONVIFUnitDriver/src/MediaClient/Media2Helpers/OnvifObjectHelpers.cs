/*
 * Converts audio and video encoding names between the driver's short codec names and ONVIF
 * encoding strings, ranks codecs by preference, and fits Media2 encoder configurations to what a
 * device reports it supports. Audio names are matched by case-insensitive prefix against the AAC,
 * G711 and G726 arrays. For video, Merge folds several per-stream option sets into one by widening
 * ranges and uniting lists. Both UpdateVideoEncoderConfiguration overloads build a new
 * configuration from the current one and then pass it to SanitizeUpdatedVideoEncoderConfiguration.
 * That method snaps each setting to the options through VideoSettingPicker and keeps a running
 * flag telling whether the result differs from the current configuration.
 */
using Cameras.Common.Parameters;
using OnvifCommon;
using OnvifServicesLatest;
using System;
using System.Collections.Generic;
using System.Linq;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFUnitDriver.MediaClient.Media2Helpers
{
    public static class OnvifObjectHelpers
    {
        /// <summary>
        /// Name prefixes for video, audio and metadata profiles, one per media kind, exposed as
        /// read-only statics.
        /// </summary>
        public static readonly string ProfileNameVideoPrefix = "OnvdV1Vid";
        public static readonly string ProfileNameAudioPrefix = "OnvdV1Aud";
        public static readonly string ProfileNameMetadataPrefix = "OnvdV1Met";

        /// <summary>
        /// Known encoding names per audio family. The first entry of each array is the name
        /// produced when a data format is converted to an encoding, while every entry is tried as a
        /// case-insensitive prefix when converting back or checking support.
        /// </summary>
        public static readonly string[] AAC = { "MP4A-LATM", "mpeg4-generic"};
        public static readonly string[] G711 = { "PCMU", "G711-0" };
	    public static readonly string[] G726 = { "G726" };

        /// <summary>
        /// The caller's map is consulted first, and the built-in switch is only a fallback.
        /// Example: with no map, "aac" gives "MP4A-LATM", and "g711" gives "PCMU".
        /// </summary>
        public static string ConvertDataFormatToAudioEncoding(string value, Dictionary<string,string> audioCodecToEncoding)
        {
            string encoding = null;
            // A value found in the map is kept as is, because the switch below matches none of its
            // cases unless the format is one of the three known ones.
            if (audioCodecToEncoding == null || !audioCodecToEncoding.TryGetValue(value, out encoding) || string.IsNullOrEmpty(value))
            {
                switch (value)
                {
                    case "g711":
                        encoding = G711.FirstOrDefault();
                        break;
                    case "aac":
                        encoding = AAC.FirstOrDefault();
                        break;
                    case "g726":
                        encoding = G726.FirstOrDefault();
                        break;
                }
            }

            // A format matched neither by the map nor by the switch yields an empty string, never
            // null.
            return encoding ?? String.Empty;
        }

        /// <summary>
        /// Maps an encoding back to a data format by prefix, trying AAC, then G711, then G726.
        /// Example: "pcmu" gives "g711", "MP4A-LATM" gives "aac", "G726-32" gives "g726", and null,
        /// empty or unknown names give an empty string.
        /// </summary>
        public static string ConvertAudioEncodingToDataFormat(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            if (AAC.Any(ae => value.StartsWith(ae, StringComparison.InvariantCultureIgnoreCase)))
            {
                return "aac";
            }

            if (G711.Any(ae => value.StartsWith(ae, StringComparison.InvariantCultureIgnoreCase)))
            {
                return "g711";
            }

            if (G726.Any(ae => value.StartsWith(ae, StringComparison.InvariantCultureIgnoreCase)))
            {
                return "g726";
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks if audio encoding is supported.
        /// </summary>
        /// <param name="value">Audio encoding</param>
        /// <returns></returns>
        public static bool IsAudioInEncodingSupported(string value)
        {
            // Input audio accepts AAC and G711 prefixes only, so a G726 name returns false here
            // even though ConvertAudioEncodingToDataFormat recognises it.
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            return AAC.Any(ae => value.StartsWith(ae, StringComparison.InvariantCultureIgnoreCase)) ||
                   G711.Any(ae => value.StartsWith(ae, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Checks if audio encoding is supported.
        /// </summary>
        /// <param name="value">Audio output encoding</param>
        /// <returns></returns>
        public static bool IsAudioOutEncodingSupported(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            // Output audio accepts only G711 names, so "MP4A-LATM" returns false.
            return G711.Any(ae => value.StartsWith(ae, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Exact, case-sensitive mapping from ONVIF video encoding to driver codec name, so "h264"
        /// or null gives "". ConvertOurCodecToEncoding below is the inverse over the same four
        /// pairs.
        /// </summary>
        public static string ConvertEncodingToOurCodec(string encoding)
        {
            switch (encoding)
            {
                case "H265":
                    return "hevc";
                case "H264":
                    return "h264";
                case "mpeg4-generic":
                    return "mpeg4";
                case "JPEG":
                    return "mjpeg";
                default:
                    return "";

            }
        }
        public static string ConvertOurCodecToEncoding(string codec)
        {
            switch (codec)
            {
                case "hevc":
                    return "H265";
                case "h264":
                    return "H264";
                case "mpeg4":
                    return "mpeg4-generic";
                case "mjpeg":
                    return "JPEG";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Ranks video encodings so that an ascending sort puts the preferred one first: H265, then
        /// H264, mpeg4-generic, JPEG, and any other name last.
        /// </summary>
        public class VideoCodecComparator : IComparer<string>
        {
            private enum EncodingPriority
            {
                HEVC,
                H264,
                MPEG4,
                MJPEG,
                NotSupported
            }

            public int Compare(string e1, string e2)
            {
                // The result is the difference of enum ordinals. Example: "H264" against "JPEG"
                // gives 1 - 3 = -2, so H264 sorts earlier, and two unknown names compare equal.
                return GetPriority(e1) - GetPriority(e2);
            }

            private static EncodingPriority GetPriority(string encoding)
            {
                // Matching is exact and case-sensitive, so null and unlisted names stay
                // NotSupported.
                EncodingPriority priority = EncodingPriority.NotSupported;

                switch (encoding)
                {
                    case "H265":    priority = EncodingPriority.HEVC;
                        break;
                    case "H264":    priority = EncodingPriority.H264;
                        break;
                    case "mpeg4-generic":    priority = EncodingPriority.MPEG4;
                        break;
                    case "JPEG":    priority = EncodingPriority.MJPEG;
                        break;
                }

                return priority;
            }
        }

        /// <summary>
        /// Ranks audio encodings for ascending sorts: AAC prefixes are 0, G711 prefixes are 1, and
        /// anything else, including G726, is 2.
        /// </summary>
        public class AudioCodecComparator : IComparer<string>
        {
            public int Compare(string e1, string e2)
            {
                return GetPriority(e1) - GetPriority(e2);
            }

            private static int GetPriority(string encoding)
            {
                int priority = 2;

                if (AAC.Any(ae => encoding.StartsWith(ae, StringComparison.InvariantCultureIgnoreCase)))
                {
                    priority = 0;
                }
                else if (G711.Any(ae => encoding.StartsWith(ae, StringComparison.InvariantCultureIgnoreCase)))
                {
                    priority = 1;
                }

                return priority;
            }
        }

        /// <summary>
        /// Keeps only the options whose encoding equals the configuration's encoding. At least one
        /// must match, because the inner Merge calls First and throws InvalidOperationException on
        /// an empty sequence.
        /// </summary>
        public static VideoEncoder2ConfigurationOptions Merge(IEnumerable<VideoEncoder2ConfigurationOptions> streamOptions, VideoEncoder2Configuration configuration)
        {
            return Merge(streamOptions.Where(so => so?.Encoding != null && so.Encoding == configuration?.Encoding));

        }

        /// <summary>
        /// Builds one option set from several of the same encoding. It takes the first entry's
        /// encoding, widens the quality and bitrate ranges to the overall minimum and maximum, and
        /// unites the resolution and frame rate lists. Every entry needs QualityRange and
        /// BitrateRange. Example: quality ranges 1..5 and 0..4 give 0..5.
        /// </summary>
        public static VideoEncoder2ConfigurationOptions Merge(IEnumerable<VideoEncoder2ConfigurationOptions> streamOptions)
        { 
            var result = new VideoEncoder2ConfigurationOptions();
                
            result.Encoding = streamOptions.First().Encoding;
            
            result.QualityRange = new FloatRange();
            result.QualityRange.Min = streamOptions.Min(so => so.QualityRange.Min);
            result.QualityRange.Max = streamOptions.Max(so => so.QualityRange.Max);
            
            result.ResolutionsAvailable = Merge(streamOptions.Select(so => so.ResolutionsAvailable));
            
            result.BitrateRange = new IntRange();
            result.BitrateRange.Min = streamOptions.Min(so => so.BitrateRange.Min);
            result.BitrateRange.Max = streamOptions.Max(so => so.BitrateRange.Max);
						
            // GOV length arrays are united as value sets and then reduced to their extremes, so
            // 1..30 and 10..60 give 1..60. Entries without a range are skipped; if all lack one,
            // the result's range stays null.
            var governed = streamOptions.Where(so => so.GovLengthRange != null);
            if (governed.Any())
            {
                result.GovLengthRange = new int[2];
                var lengths = Merge(governed.Select(so => so.GovLengthRange)).ToList();
                result.GovLengthRange[0] = lengths.Min();
                result.GovLengthRange[1] = lengths.Max();
            }

            if (streamOptions.Where(so => so.FrameRatesSupported != null).Any())
            {
                // Options without a frame rate list are skipped, and the lists of the rest are
                // merged.
                result.FrameRatesSupported = Merge(streamOptions.Where(so => so.FrameRatesSupported != null).Select(so => so.FrameRatesSupported));
            }

            // Constant bitrate support is copied from the first option that specifies it, and
            // later options are not consulted. With none specified, the result marks it
            // unspecified.
            var constantBitRateSupportedOptions = streamOptions.Where(so => so.ConstantBitRateSupportedSpecified);
            if (constantBitRateSupportedOptions.FirstOrDefault() != null)
            {
                result.ConstantBitRateSupportedSpecified = constantBitRateSupportedOptions.FirstOrDefault().ConstantBitRateSupportedSpecified;
                result.ConstantBitRateSupported = constantBitRateSupportedOptions.FirstOrDefault().ConstantBitRateSupported;
            }
            else
            {
                result.ConstantBitRateSupportedSpecified = false;
            }

            return result;
        }

        /// <summary>
        /// Points the configuration at the first token in VideoSourceTokensAvailable that is also
        /// in sourceTokens, so the device's order decides. Returns false and leaves the
        /// configuration untouched when no token is shared.
        /// </summary>
        public static bool UpdateVideoSourceConfiguration(HashSet<string> sourceTokens, VideoSourceConfiguration configuration, VideoSourceConfigurationOptions options)
        {
            var matchingToken = options.VideoSourceTokensAvailable.Intersect(sourceTokens).FirstOrDefault();
            bool changeMade = false;
            if (matchingToken != null)
            {
                configuration.SourceToken = matchingToken;
                changeMade = true;
            }

            return changeMade;
        }

        public static bool UpdateVideoEncoderConfiguration(string encoding, List<VideoEncoder2ConfigurationOptions> options,
               VideoEncoder2Configuration current, out VideoEncoder2Configuration updated, out bool configurationIsDifferent)
        {
            // updated is always assigned, even on the early false return, so callers get an empty
            // configuration rather than null.
            updated = new VideoEncoder2Configuration();
            configurationIsDifferent = false;
            if (encoding == null || options == null || current == null)
            {
                return false;
            }

            //we try to creae configuration we think wil work and then sanitize it
            updated.Name = current.Name;
            updated.token = current.token;
            updated.UseCount = 0;
            updated.Profile = current.Profile;
            updated.GovLengthSpecified = current.GovLengthSpecified;
            updated.Encoding = encoding;
            updated.GovLength = current.GovLength;
            // Resolution gets a new object, so later width and height changes leave
            // current.Resolution as it was. current.Resolution must be non-null here.
            updated.Resolution = new VideoResolution2(){ Width = current.Resolution.Width, Height = current.Resolution.Height};
            updated.RateControl = current.RateControl;
            updated.Multicast = current.Multicast;
            updated.Quality = current.Quality;
            // A change of encoding alone already marks the configuration as different.
            configurationIsDifferent = updated.Encoding != current.Encoding;
            return SanitizeUpdatedVideoEncoderConfiguration(options, current, ref updated, ref configurationIsDifferent);
        }
        
        /// <summary>
        /// Snaps updated to the options for its encoding, in the order resolution, rates, GOV
        /// length, quality. configurationIsDifferent is only ever OR-ed to true, never reset.
        /// Returns false only for a null configuration or when the picker cannot pick for this
        /// encoding; otherwise it returns true even if nothing was adjusted.
        /// </summary>
        private static bool SanitizeUpdatedVideoEncoderConfiguration(List<VideoEncoder2ConfigurationOptions> options, VideoEncoder2Configuration current, ref VideoEncoder2Configuration updated, ref bool configurationIsDifferent)
        {
            if (updated == null)
            {
                return false;
            }
            
            VideoSettingPicker settingPicker = new VideoSettingPicker(options, updated.Encoding);
            if (!settingPicker.CanPick)
            {
                return false;
            }

            //Fix resolution
            if (updated.Resolution == null)
            {
                // A missing resolution is replaced by a new one so the picker gets a value to
                // start from.
                updated.Resolution = new VideoResolution2();
            }
            Tuple<int, int> resolution = null;
            // On true, the picked size replaces the requested one; on false, the requested size
            // stays.
            if (settingPicker.PickResolution(new Tuple<int, int>(updated.Resolution.Width, updated.Resolution.Height), ref resolution))
            {
                updated.Resolution.Width = resolution.Item1;
                updated.Resolution.Height = resolution.Item2;
                configurationIsDifferent = configurationIsDifferent ||
                                           current.Resolution.Width != updated.Resolution.Width ||
                                           current.Resolution.Height != updated.Resolution.Height;
            }

            //Fix rates (frame rates and bitrate)
            if (current.RateControl != null && updated.RateControl != null)
            {
                //Fix frame rates
                float framerate = 0.0f;
                if (settingPicker.PickFramerate(updated.RateControl.FrameRateLimit, ref framerate))
                {
                    updated.RateControl.FrameRateLimit = framerate;
                    configurationIsDifferent =
                        configurationIsDifferent || updated.RateControl.FrameRateLimit != current.RateControl.FrameRateLimit;
                }

                //Fix bitrate
                int bitrate = 0;
                if (settingPicker.PickBitrate(updated.RateControl.BitrateLimit, ref bitrate))
                {
                    updated.RateControl.BitrateLimit = bitrate;
                    configurationIsDifferent =
                        configurationIsDifferent || updated.RateControl.BitrateLimit != current.RateControl.BitrateLimit;
                }
            }

            //Fix GoV length
            int govLength = 0;
            // When no GOV length is picked, GovLengthSpecified is cleared, so a previously
            // specified length becomes unspecified.
            if (settingPicker.PickGovLength(updated.GovLength, ref govLength))
            {
                updated.GovLength = govLength;
                updated.GovLengthSpecified = true;
                configurationIsDifferent = configurationIsDifferent ||
                                           updated.GovLength != current.GovLength;
            }
            else
            {
                updated.GovLengthSpecified = false;
            }

            //Fix quality
            var quality = 0.0f;
            // Quality changes count as a difference only when the picked value differs from
            // current.Quality.
            if (settingPicker.PickQuality(updated.Quality, ref quality))
            {
                updated.Quality = quality;
                configurationIsDifferent = configurationIsDifferent || updated.Quality != current.Quality;
            }

            return true;
        }
        
        /// <summary>
		/// Updates ONVIF Video encoder configuration from Media Service Profile according to new set parameters
		/// </summary>
		/// <param name="current"></param>
		/// <param name="updated"></param>
		/// <returns></returns>
		public static bool UpdateVideoEncoderConfiguration(SetConfigParams setConfigParams, List<VideoEncoder2ConfigurationOptions> options,
                VideoEncoder2Configuration current, out VideoEncoder2Configuration updated, EntityCaps stream, out bool configurationIsDifferent)
        {
            // Applies SetConfigParams onto a copy of current. Each parameter is used only when
            // present and parsable; otherwise the current value stays. current and its Resolution
            // must be non-null.
            bool success = true;            
            configurationIsDifferent = false;
            //Prepare configuration
            updated = new VideoEncoder2Configuration();
            updated.Name = current.Name;
            updated.token = current.token;
            //we try to create configuration we think wil work and then sanitize it
            updated.Encoding = current.Encoding;
            updated.UseCount = 0;
            updated.Profile = current.Profile;
            updated.GovLengthSpecified = current.GovLengthSpecified;
            updated.GovLength = current.GovLength;
            updated.Resolution = new VideoResolution2(){ Width = current.Resolution.Width, Height = current.Resolution.Height};
            // Unlike the encoding-only overload, rate control is copied field by field, so the
            // edits below and in sanitization leave current.RateControl unchanged.
            updated.RateControl = current.RateControl == null ? null : new VideoRateControl2()
            {
                BitrateLimit = current.RateControl.BitrateLimit,
                FrameRateLimit = current.RateControl.FrameRateLimit,
                ConstantBitRate = current.RateControl.ConstantBitRate,
                ConstantBitRateSpecified = current.RateControl.ConstantBitRateSpecified
            };

            // When Multicast is set, its Address must be non-null, since the copy reads Address
            // fields without checks.
            if (current.Multicast != null)
            {
                updated.Multicast = new MulticastConfiguration()
                {
                    Address = new IPAddress()
                    {
                        IPv4Address = current.Multicast.Address.IPv4Address,
                        IPv6Address = current.Multicast.Address.IPv6Address,
                        Type = current.Multicast.Address.Type
                    },
                    AutoStart = current.Multicast.AutoStart,
                    Port = current.Multicast.Port,
                    TTL = current.Multicast.TTL
                };
            }

            updated.Quality = current.Quality;

            //deconstruct dictionary
            int width, height;
            // Resolution changes only when the parameter exists and converts to a width and height
            // pair.
            if (setConfigParams.Params.Contains(ParameterType.VideoResolution) &&
                VideoResolutionsHelpers.TryConvertParamValuePairResolution(setConfigParams.Params.GetPairOfType(ParameterType.VideoResolution), out width, out height))
            {
                updated.Resolution.Width = width;
                updated.Resolution.Height = height;
            }

            // Frame rate and bitrate parameters are ignored when the current configuration has no
            // rate control, because updated.RateControl is null then.
            if (current.RateControl != null)
            {//possible rate options
                float framerate;
                if ( setConfigParams.Params.Contains(ParameterType.VideoInput_Stream_FrameRate) &&
                    float.TryParse(setConfigParams.Params.GetPairOfType(ParameterType.VideoInput_Stream_FrameRate).Value, out framerate) )
                {
                    updated.RateControl.FrameRateLimit = framerate;

                }
                int bitrate = 0;
                if (setConfigParams.Params.Contains(ParameterType.Bitrate) &&
                    int.TryParse(setConfigParams.Params.GetPairOfType(ParameterType.Bitrate).Value, out bitrate))
                {
                    updated.RateControl.BitrateLimit = bitrate;
                }
            }

            int govLength = 0;
            // A GOV length parameter is applied only when the current configuration already
            // specifies one.
            if (updated.GovLengthSpecified)
            {
                if (setConfigParams.Params.Contains(ParameterType.GovLength) &&
                    int.TryParse(setConfigParams.Params.GetPairOfType(ParameterType.GovLength).Value, out govLength))
                {
                    updated.GovLength = govLength;
                }
            }
            //possible multicast options
            if (setConfigParams.Params.Contains(ParameterType.MulticastIPv4Address) && setConfigParams.Params.Contains(ParameterType.Network_MulticastPort))
            {
                if (!OnvifMediaHelpers.IsMulticastValid(updated.Multicast))
                {
                    if (stream.InternalParams.CheckParameter(ParameterType.IsMulticastInitNeeded, param => param))
                    {
                        updated.Multicast = OnvifMediaHelpers.CreateDefaultMulticastConfiguration();
                        configurationIsDifferent = configurationIsDifferent || success;
                    }
                }
                // Missing objects are created so the address and port can be assigned below.
                if (updated.Multicast == null)
                {
                    updated.Multicast = new MulticastConfiguration();
                }
                if (updated.Multicast.Address == null)
                {
                    updated.Multicast.Address = new IPAddress();
                }
                updated.Multicast.Address.IPv4Address = setConfigParams.Params.GetPairOfType(ParameterType.MulticastIPv4Address).Value;
                int multicastPort;
                // A port that does not parse keeps the existing port.
                updated.Multicast.Port = int.TryParse(setConfigParams.Params.GetPairOfType(ParameterType.Network_MulticastPort).Value, out multicastPort)
                    ? multicastPort
                    : updated.Multicast.Port;
                // A positive DefaultMulticastTTL internal parameter overrides the TTL; the lambda
                // stores the value while testing it. Otherwise the existing TTL is kept unless it
                // is 0 or less. Example: no internal parameter and a TTL of 0 gives 10, while a
                // TTL of 5 stays 5.
                int defaultTTL = 10;
                if (stream.InternalParams.CheckParameter(ParameterType.DefaultMulticastTTL, param => (defaultTTL = param) > 0))
                {
                    updated.Multicast.TTL = defaultTTL;
                }
                else if (updated.Multicast.TTL <= 0)
                {
                    updated.Multicast.TTL = 10;
                }

                // A missing current multicast block always counts as different, since comparing a
                // value with null is unequal.
                configurationIsDifferent = configurationIsDifferent || (updated.Multicast.Address.IPv4Address != current.Multicast?.Address?.IPv4Address ||
                                                                        updated.Multicast.Port != current.Multicast?.Port ||
                                                                        updated.Multicast.TTL != current.Multicast?.TTL);
            }

            float quality;
		    // Quality is set only when the value, its minimum and its maximum all parse. It is
		    // then passed through MsgHelpers.ConvertExtensionRangeToDriverRangeValue with bounds 0
		    // and 100 and the given min and max.
		    if ( setConfigParams.Params.Contains(ParameterType.VEncQuality) &&
             float.TryParse(setConfigParams.Params.GetPairOfType(ParameterType.VEncQuality).Value, out quality) &&
                 setConfigParams.Params.Contains(ParameterType.VEncQualityMin) &&
             float.TryParse(setConfigParams.Params.GetPairOfType(ParameterType.VEncQualityMin).Value, out var min) &&
                 setConfigParams.Params.Contains(ParameterType.VEncQualityMax) &&
             float.TryParse(setConfigParams.Params.GetPairOfType(ParameterType.VEncQualityMax).Value, out var max) )
		    {
		        quality = MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0f, 100f, min, max, quality);
                updated.Quality = quality;
            }

            // Parameter values are now snapped to the device options, just as in the encoding-only
            // overload.
            return SanitizeUpdatedVideoEncoderConfiguration(options, current, ref updated, ref configurationIsDifferent);
        }

        /// <summary>
        /// Unites arrays in sequence order using default equality, keeping first occurrences and
        /// dropping duplicates. Example: {1,2} and {2,3} give {1,2,3}. An empty source gives an
        /// empty array, not null.
        /// </summary>
        private static T[] Merge<T>(IEnumerable<T[]> source)
        {
            T[] result = new T[0];
            foreach (var other in source)
            {
                result = result.Union(other).ToArray();
            }

            return result;
        }

        /// <summary>
        /// Adjusts aec in place to the first option whose encoding is a case-insensitive prefix of
        /// the configuration's encoding, or the reverse. Example: a configuration encoding "MP4A"
        /// matches an option "MP4A-LATM". No match, or null inputs, leaves aec unchanged.
        /// </summary>
        public static void CapAecAccordingToAecOptions(AudioEncoder2ConfigurationOptions[] aeco, AudioEncoder2Configuration aec)
        {
            AudioEncoder2Configuration configuration = aec;
            if ( aeco == null || configuration == null)
            {
                return;
            }
            
            AudioEncoder2ConfigurationOptions matchingOption = aeco.FirstOrDefault(option => option?.Encoding != null &&
            (option.Encoding.StartsWith(configuration.Encoding, StringComparison.InvariantCultureIgnoreCase) ||
                  configuration.Encoding.StartsWith(option.Encoding, StringComparison.InvariantCultureIgnoreCase) ) );
            if (matchingOption == null)
            {
                return;
            }

            // The configuration takes the option's exact spelling of the encoding.
            configuration.Encoding = matchingOption.Encoding;
            
            // Non-positive entries are dropped and the rest sorted from highest to lowest, so Last
            // gives the lowest supported value.
            var supportedBitrates = matchingOption?.BitrateList?.Where(bitrate => bitrate > 0)?.OrderByDescending(bitrate => bitrate);
            if (supportedBitrates != null && supportedBitrates.Any())
            {
                // Picks the highest supported bitrate not above the current one. Example: list
                // {128, 64, 32} and current 100 gives 64. A current value below every entry finds
                // no match, FirstOrDefault yields 0, and the next step falls back to the lowest
                // entry.
                configuration.Bitrate = supportedBitrates.FirstOrDefault(bitrate => bitrate <= configuration.Bitrate);
                if (configuration.Bitrate == 0)
                {
                    configuration.Bitrate = supportedBitrates.Last();
                }
            }

            var supportedSampleRates = matchingOption?.SampleRateList?.Where(samplerate => samplerate > 0)?.OrderByDescending(samplerate => samplerate);
            if (supportedSampleRates != null && supportedSampleRates.Any())
            {
                // Same rounding as for bitrate. Example: rates {48000, 16000, 8000} and current
                // 22050 give 16000. A current rate below every entry falls back to the lowest
                // rate.
                configuration.SampleRate = supportedSampleRates.FirstOrDefault(samplerate => samplerate <= configuration.SampleRate);
                if (configuration.SampleRate == 0)
                {
                    configuration.SampleRate = supportedSampleRates.Last();
                }
            }
        }
    }
}
