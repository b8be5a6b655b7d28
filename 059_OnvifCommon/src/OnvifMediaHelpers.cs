/*
 * Translates between ONVIF media objects (profiles, encoder configurations and their option sets,
 * sources and outputs) and the parameter containers the driver uses for capabilities and settings.
 * Discovery runs one way: sources are paired with source configurations, DistributeVideoStreams
 * decides how many streams of each codec to create, profiles are built per source, and
 * BuildVideoStreamCaps fills each stream's capabilities from the device options. Setting a
 * configuration runs the other way: BuildVideoEncoderConfiguration applies requested values to an
 * encoder configuration, and CapVECAccordingToVECOptions clamps one to what the device allows.
 * Tokens and ranges written into internal capabilities during discovery are the shared state that
 * the set and validation steps read back. Several mapping methods remove items from the lists
 * passed to them as they use them up.
 */
using Cameras.Common.Parameters;
using OnvifServicesLatest;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnitDriverBase;
using UnitDriverCommon;

namespace OnvifCommon
{
    public static class OnvifMediaHelpers
    {
        /// <summary>
        /// Bit flags, so values combine: H264 | Jpeg gives 0x05, and None is the empty set.
        /// </summary>
        [Flags]
        public enum CodecSupport
        {
            None = 0x00,
            H264 = 0x01,
            Mpeg4 = 0x02,
            Jpeg = 0x04
        }

        /// <summary>
        /// Produces a comma-separated "WxH" list of the resolutions the options allow for one
        /// codec, in the device's order, so 1920x1080 and 640x480 become "1920x1080,640x480". A
        /// null resolution array gives an empty string, and so does an encoding outside the three
        /// handled cases.
        /// </summary>
        public static string ConvertOnvifResolutionToList(VideoEncoding codec, VideoEncoderConfigurationOptions veco)
        {
            VideoResolution[] resolutions = null;
            string listResolutions = string.Empty;
            switch (codec)
            {
                case VideoEncoding.H264:
                    resolutions = veco.H264.ResolutionsAvailable;
                    break;
                case VideoEncoding.MPEG4:
                    resolutions = veco.MPEG4.ResolutionsAvailable;
                    break;
                case VideoEncoding.JPEG:
                    resolutions = veco.JPEG.ResolutionsAvailable;
                    break;
            }
            if (resolutions != null)
            {
                listResolutions = string.Join(",", resolutions.Select(resolution => $"{resolution.Width}x{resolution.Height}"));
            }

            return listResolutions;
        }

        /// <summary>
        /// Expands the codec's frame-rate range into every integer from Min to Max inclusive, so
        /// Min 1 and Max 5 give "1,2,3,4,5", and Min equal to Max gives just that value. An absent
        /// range, a range with Min above Max, or an encoding not handled by the switch returns an
        /// empty string.
        /// </summary>
        public static string ExtractAndConvertFramerateRangeToList(VideoEncoding codec,
            VideoEncoderConfigurationOptions veco)
        {
            IntRange frameRateRange = null;

            switch (codec)
            {
                case VideoEncoding.H264:
                    if (veco.H264.FrameRateRange != null)
                    {
                        frameRateRange = veco.H264.FrameRateRange;
                    }

                    break;
                case VideoEncoding.MPEG4:
                    if (veco.MPEG4.FrameRateRange != null)
                    {
                        frameRateRange = veco.MPEG4.FrameRateRange;
                    }

                    break;
                case VideoEncoding.JPEG:
                    if (veco.JPEG.FrameRateRange != null)
                    {
                        frameRateRange = veco.JPEG.FrameRateRange;
                    }

                    break;
            }

            StringBuilder sb = new StringBuilder();
            if (frameRateRange != null && frameRateRange.Min <= frameRateRange.Max)
            {
                // The loop stops before Max and each value carries its own comma, so appending Max
                // afterwards closes the list without a trailing separator.
                for (int i = frameRateRange.Min; i < frameRateRange.Max; i++)
                {
                    sb.Append(i + ",");
                }

                sb.Append(frameRateRange.Max);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Lists the MPEG4 or H264 profiles the options report, each followed by a comma, so two
        /// H264 profiles give "Baseline,Main," with a trailing comma. JPEG, any other codec, and an
        /// absent or empty profile array return an empty string. The trailing empty item does not
        /// affect ConvertToH264CodecProfiles or ConvertToMpeg4CodecProfiles, because it matches
        /// none of their cases.
        /// </summary>
        public static string ExtractAndConvertCodecProfilesToList(VideoEncoding codec, VideoEncoderConfigurationOptions veco)
        {
            ArrayList codecs = null;
            switch (codec)
            {
                case VideoEncoding.MPEG4:
                    if (veco.MPEG4.Mpeg4ProfilesSupported != null)
                    {
                        // ArrayList takes either typed profile array, so the loop below handles
                        // both codecs the same way, appending each enum by its name.
                        codecs = new ArrayList(veco.MPEG4.Mpeg4ProfilesSupported);
                    }

                    break;
                case VideoEncoding.H264:
                    if (veco.H264.H264ProfilesSupported != null)
                    {
                        codecs = new ArrayList(veco.H264.H264ProfilesSupported);
                    }
                    break;
            }

            if (codecs == null || codecs.Count <= 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            foreach (var item in codecs)
            {
                sb.Append(item);
                sb.Append(",");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Parses a comma-separated profile list into H264 profiles in the order given, matching
        /// case-insensitively through ToLower. Unknown names and empty items, such as the one after
        /// a trailing comma, are skipped, so "Main,High," yields [Main, High] and duplicates are
        /// kept. A null or empty string gives an empty list, never null.
        /// </summary>
        public static List<H264Profile> ConvertToH264CodecProfiles(string value)
        {
            List<H264Profile> h264Profiles = new List<H264Profile>();
            if (!string.IsNullOrEmpty(value))
            {
                string[] profilesStrings = value.Split(',');
                foreach (var profile in profilesStrings)
                {
                    switch (profile.ToLower())
                    {
                        case "baseline":
                            h264Profiles.Add(H264Profile.Baseline);
                            break;
                        case "main":
                            h264Profiles.Add(H264Profile.Main);
                            break;
                        case "extended":
                            h264Profiles.Add(H264Profile.Extended);
                            break;
                        case "high":
                            h264Profiles.Add(H264Profile.High);
                            break;
                    }
                }
            }

            return h264Profiles;
        }

        /// <summary>
        /// Uses the same parsing as the H264 version but recognises only "sp" and "asp" in any
        /// case, so "SP,ASP," yields [SP, ASP] and anything else is dropped.
        /// </summary>
        public static List<Mpeg4Profile> ConvertToMpeg4CodecProfiles(string value)
        {
            List<Mpeg4Profile> mpeg4Profiles = new List<Mpeg4Profile>();
            if (!string.IsNullOrEmpty(value))
            {
                string[] profilesStrings = value.Split(',');
                foreach (var profile in profilesStrings)
                {
                    switch (profile.ToLower())
                    {
                        case "sp":
                            mpeg4Profiles.Add(Mpeg4Profile.SP);
                            break;
                        case "asp":
                            mpeg4Profiles.Add(Mpeg4Profile.ASP);
                            break;
                    }
                }
            }

            return mpeg4Profiles;
        }

        /// <summary>
        /// Maps the driver's codec names to ONVIF encodings with an exact, case-sensitive match, so
        /// "H264" does not match "h264". Any unrecognised value ends up as JPEG, the same result as
        /// "mjpeg", so JPEG is the fallback codec.
        /// </summary>
        public static VideoEncoding ConvertCodecToVideoEncoding(string value)
        {
            switch (value)
            {
                case "h264":
                    return VideoEncoding.H264;
                case "mpeg4":
                    return VideoEncoding.MPEG4;
                case "mjpeg":
                    return VideoEncoding.JPEG;
            }

            return VideoEncoding.JPEG;
        }

        /// <summary>
        /// Splits totalStreams between the codecs without exceeding any codec's maximum. A first
        /// pass gives up to one stream to H264, one to MPEG4 only when H264 got none, and one to
        /// MJPEG. The remaining streams go to H264 until its budget runs out, then to MPEG4 (again
        /// only if H264 got none), then to MJPEG, and finally to MPEG4 when the other two budgets
        /// are spent. Example: 4 streams with maxima 2, 2, 2 give H264 2, MPEG4 0, MJPEG 2, and 3
        /// streams with maxima 0, 1, 5 give 0, 1, 2.
        /// </summary>
        public static void DistributeVideoStreams(int totalStreams, int maxH264Streams, int maxMpeg4Streams,
            int maxMjpegStreams, out int h264Streams, out int mpeg4Streams, out int mjpegStreams)
        {
            // Math.Min(1, max) limits the first pass to one stream per codec, and the outer Min
            // keeps it within what is left, so a total of zero gives zero everywhere.
            h264Streams = Math.Min(totalStreams, Math.Min(1, maxH264Streams));
            totalStreams = totalStreams - h264Streams;
            maxH264Streams = maxH264Streams - h264Streams;

            // The 1 - h264Streams term is always 1 here, because this branch only runs when
            // h264Streams is 0.
            mpeg4Streams = h264Streams > 0 ? 0 : Math.Min(totalStreams, Math.Min((1 - h264Streams), maxMpeg4Streams));
            totalStreams = totalStreams - mpeg4Streams;
            maxMpeg4Streams = maxMpeg4Streams - mpeg4Streams;

            mjpegStreams = Math.Min(totalStreams, Math.Min(1, maxMjpegStreams));
            totalStreams = totalStreams - mjpegStreams;
            maxMjpegStreams = maxMjpegStreams - mjpegStreams;

            // Each pass uses up one stream. When no branch can take it, break leaves totalStreams
            // above zero, and the out values then add up to less than the request.
            while (totalStreams > 0)
            {
                if (maxH264Streams > 0)
                {
                    h264Streams++;
                    maxH264Streams--;
                }
                else if (maxMpeg4Streams > 0 && h264Streams == 0)
                {
                    mpeg4Streams++;
                    maxMpeg4Streams--;
                }
                else if (maxMjpegStreams > 0)
                {
                    mjpegStreams++;
                    maxMjpegStreams--;
                }
                else if (maxMpeg4Streams > 0 && maxH264Streams == 0 && maxMjpegStreams == 0)
                {
                    // Through this path MPEG4 can still be used alongside H264, once the H264 and
                    // MJPEG budgets are both exhausted.
                    mpeg4Streams++;
                    maxMpeg4Streams--;
                }
                else
                {
                    break;
                }

                totalStreams--;
            }
        }


        /// <summary>
        /// Pairs each video source with a source configuration. A first pass keeps, in source
        /// order, a configuration that already names that source's token; a second pass points
        /// leftover configurations, in list order, at the sources still unmatched. Each
        /// configuration taken is removed from initialVideoSourceConfigList, so the caller's list
        /// ends up holding only unused ones, and sources beyond the supply of configurations get
        /// none. The output holds the matched configurations first, then the re-pointed ones.
        /// </summary>
        public static void MapVideoSourcesToCompatibleConfigurations(List<VideoSource> videoSources, List<VideoSourceConfiguration> initialVideoSourceConfigList,
            out List<VideoSourceConfiguration> outVideoSourceConfigList)
        {
            // Working on a copy lets matched sources be pruned without touching the caller's
            // videoSources list.
            List<VideoSource> remainingVideoSourcesList = new List<VideoSource>();
            remainingVideoSourcesList.AddRange(videoSources);

            List<VideoSourceConfiguration> videoSourceConfigList = new List<VideoSourceConfiguration>();

            // The query is lazy and runs inside the foreach below, so each FirstOrDefault sees the
            // list after earlier removals, and two sources sharing a token cannot claim the same
            // configuration.
            var compatibleVideoSourceConfigurations = videoSources.Select(videoSource => initialVideoSourceConfigList.FirstOrDefault(vsc => vsc.SourceToken == videoSource.token)).Where(compatibleVSC => compatibleVSC != null);
            foreach (var compatibleVSC in compatibleVideoSourceConfigurations)
            {
                videoSourceConfigList.Add(compatibleVSC);
                initialVideoSourceConfigList.Remove(compatibleVSC);
            }

            //Eliminate used VideoSources
            remainingVideoSourcesList.RemoveAll(videoSource => videoSourceConfigList.FirstOrDefault(vsc => vsc.SourceToken == videoSource.token) != null);

            foreach (var videoSource in remainingVideoSourcesList)
            {
                VideoSourceConfiguration initialVSC = initialVideoSourceConfigList.FirstOrDefault();
                if (initialVSC != null)
                {
                    // SourceToken is rewritten on the configuration object itself, so the change
                    // shows through every other reference to that object.
                    initialVSC.SourceToken = videoSource.token;
                    videoSourceConfigList.Add(initialVSC);
                    initialVideoSourceConfigList.Remove(initialVSC);
                }
            }

            outVideoSourceConfigList = videoSourceConfigList;
        }

        /// <summary>
        /// Builds the profiles for one video source: h264Streams H264 profiles, then the MPEG4
        /// ones, then the JPEG ones. All of them reference the same videoSourceConfig object, and
        /// each gets a new encoder configuration with only Encoding set. A token combines a fixed
        /// prefix, the source number, the codec and a counter that starts at 1 for each codec, so
        /// source 2 with two H264 streams and one JPEG stream gives OmniV4I2H264S1, OmniV4I2H264S2
        /// and OmniV4I2JPEGS1. A count of zero or less adds no profiles for that codec.
        /// </summary>
        public static void MapProfilesToVideoSourceConfiguration(VideoSourceConfiguration videoSourceConfig,
            int videoSourceNumber, int h264Streams, int mpeg4Streams, int jpegStreams, out List<Profile> outProfileList)
        {
            outProfileList = new List<Profile>();

            // The builder holds the prefix for this source and is interpolated into every token
            // below.
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("OmniV4");
            stringBuilder.Append("I");
            stringBuilder.Append(videoSourceNumber);

            int streamCounter;
            Profile profile;
            for (streamCounter = 1; streamCounter <= h264Streams; streamCounter++)
            {
                profile = new Profile();
                profile.token = $"{stringBuilder}H264S{streamCounter}";

                profile.VideoEncoderConfiguration = new VideoEncoderConfiguration { Encoding = VideoEncoding.H264 };
                profile.VideoSourceConfiguration = videoSourceConfig;

                outProfileList.Add(profile);
            }

            for (streamCounter = 1; streamCounter <= mpeg4Streams; streamCounter++)
            {
                profile = new Profile();
                profile.token = $"{stringBuilder}MPEG4S{streamCounter}";
                profile.VideoEncoderConfiguration = new VideoEncoderConfiguration { Encoding = VideoEncoding.MPEG4 };
                profile.VideoSourceConfiguration = videoSourceConfig;

                outProfileList.Add(profile);
            }

            for (streamCounter = 1; streamCounter <= jpegStreams; streamCounter++)
            {
                profile = new Profile();
                profile.token = $"{stringBuilder}JPEGS{streamCounter}";

                profile.VideoEncoderConfiguration = new VideoEncoderConfiguration { Encoding = VideoEncoding.JPEG };
                profile.VideoSourceConfiguration = videoSourceConfig;

                outProfileList.Add(profile);
            }
        }


        /// <summary>
        /// Fills one stream's capability container from its profile and the device's encoder
        /// options, writing into streamCaps and returning that same object, or null when streamCaps
        /// is null. It names the stream, removes connection types the device lacks, lists the frame
        /// rates and resolutions, and estimates a maximum bitrate when none is set. It then stores
        /// the codec profiles and the quality range in internal capabilities and works out whether
        /// GOP, frame-rate limits and bitrate limits are supported. The profile, encoder and
        /// source-configuration tokens written last are what HasValidProfile later compares with
        /// the device's current profiles.
        /// </summary>
        public static EntityCapsConfiguration BuildVideoStreamCaps(Profile profile, VideoEncoderConfigurationOptions veco, EntityCapsConfiguration streamCaps, int streamId,
            bool isMulticastSupported, bool isRtspOverTcp)
        {
            VideoEncoding codec = profile.VideoEncoderConfiguration.Encoding;

            if (streamCaps == null)
            {
                return null;
            }

            // For example, stream 3 of an H264 profile is named "H264 Onvif Video Stream 3".
            streamCaps.Name = $"{codec} Onvif Video Stream {streamId}";

            var caps = streamCaps.Capabilities;
            if (!isMulticastSupported)
            {
                RemoveVideoInputConnectionType(caps, "multicast_udp");
            }
            if (!isRtspOverTcp)
            {
                RemoveVideoInputConnectionType(caps, "rtsp_tcp");
            }

            string frameRateRange = ExtractAndConvertFramerateRangeToList(codec, veco);
            caps.UpdateOrAdd(ParameterType.VideoInputFps, frameRateRange);

            string ressList = ConvertOnvifResolutionToList(codec, veco);
            caps.UpdateOrAdd(ParameterType.VideoInputResolution, ressList);

            //We will check MaxBitrate too in order not to override any manual values since the driver doesn't have control over this parameter
            ParamValuePair maxBitRatePair = new ParamValuePair();
            if (!caps.TryGetValue(ParameterType.VideoInputMaxBitRate, out maxBitRatePair))
            {
                // The estimate uses the largest resolution by pixel count: 1920x1080 is 2073600
                // pixels, or 2073 after integer division by 1000, which gives 20730 for H264 and
                // MPEG4 and 41460 for JPEG.
                VideoResolution highestResolution = GetHighestResolution(codec, veco);
                int maxBitRate = 15000; //15 Mbits by default
                if (highestResolution != null)
                {
                    //Calculate MaxSamples. We just need a ballpark estimation of maxBitRate -> we'll go with the number of pixels
                    int maxSamples = highestResolution.Height * highestResolution.Width / 1000; /* kpixels */
                    switch (codec)
                    {
                        case VideoEncoding.H264:
                        case VideoEncoding.MPEG4:
                            maxBitRate = maxSamples * 10; // 5 Mbit for VGA; maxSamplesPerSecond(kilobytes)
                            break;
                        case VideoEncoding.JPEG:
                            maxBitRate = maxSamples * 20; // 10 Mbit for VGA; maxSamplesPerSecond(kilobytes)
                            break;
                    }
                }
                caps.UpdateOrAdd(ParameterType.VideoInputMaxBitRate, maxBitRate);
            }

            //Internal Caps 
            string profiles = ExtractAndConvertCodecProfilesToList(codec, veco);
            // The string keeps its trailing comma; BuildVideoEncoderConfiguration reads it back
            // and parses it with ConvertToH264CodecProfiles or ConvertToMpeg4CodecProfiles.
            streamCaps.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_VideoInput_Stream_Codec_SupportedProfiles, profiles);

            if (veco.QualityRange != null)
            {
                // GetMinQuality and GetMaxQuality read these bounds back to scale a requested
                // quality into the device's range.
                streamCaps.InternalCapabilities.UpdateOrAdd(ParameterType.MinQuality, veco.QualityRange.Min); //lower value means lower quality
                streamCaps.InternalCapabilities.UpdateOrAdd(ParameterType.MaxQuality, veco.QualityRange.Max); //higher value means greater quality

                // A range with Min equal to Max leaves nothing to adjust, so quality is marked as
                // supported only when the two differ.
                if (veco.QualityRange.Min != veco.QualityRange.Max)
                {
                    bool supported = true;
                    streamCaps.UpdateNegativeSupportCheck(ParameterType.VideoInputQuality, ref supported);
                }
            }

            IntRange gopSize = null;
            IntRange bitRate = null;

            // The per-codec branches record the current GOP length when the profile has codec
            // settings and mark GOP unsupported when it does not; JPEG does neither. The range
            // check below can turn support back on, and a null RateControl after that turns it off
            // again, so the order of these writes decides the final flag.
            switch (codec)
            {
                case VideoEncoding.JPEG:
                    if (veco.Extension != null && veco.Extension.JPEG != null)
                    {
                        bitRate = veco.Extension.JPEG.BitrateRange;
                    }

                    break;
                case VideoEncoding.MPEG4:
                    if (veco.MPEG4 != null)
                    {
                        gopSize = veco.MPEG4.GovLengthRange;

                    }

                    if (veco.Extension != null && veco.Extension.MPEG4 != null)
                    {
                        bitRate = veco.Extension.MPEG4.BitrateRange;
                    }

                    if (profile.VideoEncoderConfiguration.MPEG4 != null)
                    {
                        caps.UpdateOrAdd(ParameterType.VideoInputGopSize, profile.VideoEncoderConfiguration.MPEG4.GovLength);
                    }
                    else
                    {
                        caps.UpdateOrAdd(ParameterType.VideoInputGopSizeSupported, false);
                    }
                    break;
                case VideoEncoding.H264:
                    if (veco.H264 != null)
                    {
                        gopSize = veco.H264.GovLengthRange;
                    }

                    if (veco.Extension != null && veco.Extension.H264 != null)
                    {
                        bitRate = veco.Extension.H264.BitrateRange;
                    }
                    if (profile.VideoEncoderConfiguration.H264 != null)
                    {
                        caps.UpdateOrAdd(ParameterType.VideoInputGopSize, profile.VideoEncoderConfiguration.H264.GovLength);
                    }
                    else
                    {
                        caps.UpdateOrAdd(ParameterType.VideoInputGopSizeSupported, false);
                    }
                    break;
            }

            if (gopSize != null)
            {
                // Only a real range, with Min strictly below Max, marks GOP as adjustable; equal
                // bounds leave whatever the codec branch wrote.
                if (gopSize.Min < gopSize.Max)
                {
                    caps.UpdateOrAdd(ParameterType.VideoInputGopSizeSupported, true);

                    caps.UpdateOrAdd(ParameterType.VideoInputMinGopSize, gopSize.Min);
                    caps.UpdateOrAdd(ParameterType.VideoInputMaxGopSize, gopSize.Max);
                }
            }

            if (profile.VideoEncoderConfiguration.RateControl != null)
            {
                caps.UpdateOrAdd(ParameterType.VideoInputFpsLimit, profile.VideoEncoderConfiguration.RateControl.FrameRateLimit);
            }
            else
            {
                caps.UpdateOrAdd(ParameterType.VideoInputFpsLimitSupported, false);
                caps.UpdateOrAdd(ParameterType.VideoInputBitRateLimitSupported, false);
                caps.UpdateOrAdd(ParameterType.VideoInputGopSizeSupported, false);
            }

            // Support defaults to true when the pair is absent or not a bool, so bitrate bounds
            // are written unless the flag is false, for instance after the null RateControl branch
            // above.
            var limitSupported = caps.GetPairOfType(ParameterType.VideoInputBitRateLimitSupported);
            bool isLimitSupported = true;
            limitSupported?.TryGetBoolValue(ref isLimitSupported);
            if (isLimitSupported)
            {
                if (bitRate != null)
                {
                    if (bitRate.Min <= bitRate.Max)
                    {
                        caps.UpdateOrAdd(ParameterType.VideoInputBitRateLimitMin, bitRate.Min);
                        caps.UpdateOrAdd(ParameterType.VideoInputBitRateLimitMax, bitRate.Max);
                    }
                }
            }
            else
            {
                // When limits are unsupported, any bitrate bounds already in the container are
                // removed rather than left next to the false flag.
                caps.RemoveAll(pair => pair.ParamEnum == ParameterType.VideoInputBitRateLimitMin
                        || pair.ParamEnum == ParameterType.VideoInputBitRateLimitMax);
            }

            // Records the encoder's current resolution in the same WxH form as the resolution
            // list.
            caps.UpdateOrAdd(ParameterType.VideoInputOriginalResolution, $"{profile.VideoEncoderConfiguration.Resolution.Width}x{profile.VideoEncoderConfiguration.Resolution.Height}");

            //Internal params needed by the driver in SetConfig
            streamCaps.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ONVIF_ProfileToken, profile.token);
            streamCaps.InternalCapabilities.UpdateOrAdd(ParameterType.VideoEncoderToken, profile.VideoEncoderConfiguration.token);
            streamCaps.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_VideoSourceConfigToken, profile.VideoSourceConfiguration.token);

            return streamCaps;
        }


        /// <summary>
        /// Reports RTP multicast support. The result is the device's value only when the
        /// capabilities, their streaming section and the RTPMulticastSpecified flag are all
        /// present, and false otherwise, because the Specified flag separates an omitted value from
        /// an explicit one.
        /// </summary>
        public static bool IsMulticastSupported(MediaCapabilities mediaCapabilities)
        {
            bool isSupported = false;
            if (mediaCapabilities != null)
            {
                if (mediaCapabilities.StreamingCapabilities != null)
                {
                    if (mediaCapabilities.StreamingCapabilities.RTPMulticastSpecified)
                    {
                        isSupported = mediaCapabilities.StreamingCapabilities.RTPMulticast;
                    }
                }
            }
            return isSupported;
        }

        /// <summary>
        /// Uses the same rule for RTP over RTSP over TCP, based on RTP_RTSP_TCPSpecified.
        /// </summary>
        public static bool IsRtspOverTcpSupported(MediaCapabilities mediaCapabilities)
        {
            bool isSupported = false;
            if (mediaCapabilities != null)
            {
                if (mediaCapabilities.StreamingCapabilities != null)
                {
                    if (mediaCapabilities.StreamingCapabilities.RTP_RTSP_TCPSpecified)
                    {
                        isSupported = mediaCapabilities.StreamingCapabilities.RTP_RTSP_TCP;
                    }
                }
            }
            return isSupported;
        }

        /// <summary>
        /// Picks the allowed resolution closest to the desired one, preferring the same aspect
        /// ratio. Among same-ratio resolutions it takes the largest that does not exceed the
        /// desired pixel count, or else the smallest above it; only when no resolution has the same
        /// ratio does it apply that rule to all of them. Example: for 1280x720 out of 1920x1080,
        /// 1280x960, 640x360 and 800x600, the same-ratio candidates are 1920x1080 and 640x360, and
        /// 640x360 wins as the largest at or below 921600 pixels. Null inputs or an empty array
        /// return null.
        /// </summary>
        public static VideoResolution GetNearestResolution(VideoResolution desiredResolution, VideoResolution[] videoResolutions)
        {
            if (desiredResolution == null || videoResolutions == null || videoResolutions.Count() == 0)
            {
                return null;
            }

            int currentPixels = desiredResolution.Height * desiredResolution.Width;
            // The list is sorted largest first, so FirstOrDefault with <= finds the largest
            // candidate not above the target, and LastOrDefault with > finds the smallest
            // candidate above it.
            var resolutionSorts = videoResolutions
                .Select(r => new { Resolution = r, Pixels = r.Height * r.Width })
                .OrderByDescending(item => item.Pixels);
            // Ratios are compared after rounding to three decimals, so 1920x1080 and 1280x720 both
            // give 1.778; zero heights are excluded so nothing is divided by zero.
            var sameAspectRatioSorts = resolutionSorts
                .Where(r => r.Resolution.Height != 0 && desiredResolution.Height != 0
                && (Math.Round((double)r.Resolution.Width / (double)r.Resolution.Height,3) == Math.Round((double)desiredResolution.Width /(double)desiredResolution.Height,3)));
            VideoResolution nearestResolution = null;
            var sortedResolution = sameAspectRatioSorts.FirstOrDefault(item => item.Pixels <= currentPixels)
                ?? sameAspectRatioSorts.LastOrDefault(item => item.Pixels > currentPixels)
                ?? resolutionSorts.FirstOrDefault(item => item.Pixels <= currentPixels)
                ?? resolutionSorts.LastOrDefault(item => item.Pixels > currentPixels);

            if (sortedResolution != null)
            {
                nearestResolution = sortedResolution.Resolution;
            }

            return nearestResolution;
        }

        /// <summary>
        /// Clamps a requested GOP length to the VideoInputMinGopSize and VideoInputMaxGopSize
        /// entries in the stream's parameters, using MsgHelpers.CapValueToRange. If either entry is
        /// missing or is not an int, the value comes back unchanged.
        /// </summary>
        public static int CapGopSizeAccordingToRangeFromCaps(EntityCaps currentEntityCaps, int govLenght)
        {
            int minGovLength = 0;
            int maxGovLength = 0;
            ParamValuePair minGopPair, maxGopPair;
            if (currentEntityCaps.Params.TryGetValue(ParameterType.VideoInputMinGopSize, out minGopPair) && minGopPair.TryGetIntValue(ref minGovLength) &&
                currentEntityCaps.Params.TryGetValue(ParameterType.VideoInputMaxGopSize, out maxGopPair) && maxGopPair.TryGetIntValue(ref maxGovLength))
            {
                govLenght = MsgHelpers.CapValueToRange(govLenght, minGovLength, maxGovLength);
            }

            return govLenght;
        }

        /// <summary>
        /// Returns the device's lowest quality as stored by BuildVideoStreamCaps, or the default
        /// below when the pair is missing.
        /// </summary>
        public static int GetMinQuality(ParamValuePairContainer internalParams)
        {
            int minQuality = 0; // lowest quality, highest compression
            ParamValuePair pair;
            if (internalParams.TryGetValue(ParameterType.MinQuality, out pair))
            {
                pair.TryGetIntValue(ref minQuality);
            }
            return minQuality;
        }

        /// <summary>
        /// Counterpart of GetMinQuality for the upper bound; together the two defaults form the
        /// range used when the device reported none.
        /// </summary>
        public static int GetMaxQuality(ParamValuePairContainer internalParams)
        {
            int maxQuality = 100; // highest quality, lowest compression
            ParamValuePair pair;
            if (internalParams.TryGetValue(ParameterType.MaxQuality, out pair))
            {
                pair.TryGetIntValue(ref maxQuality);
            }
            return maxQuality;
        }

        /// <summary>
        /// Applies the requested settings in setConfigParams to vec in place and returns true when
        /// something changed that the device must be told about. The codec comes from the stream's
        /// current parameters. Quality, GOP length, frame-rate and bitrate limits, resolution and
        /// multicast come from the request, each only when present and parsable. Beyond scaling the
        /// quality and capping the GOP length, nothing is clamped here; CapVECAccordingToVECOptions
        /// can fit the result to the device options afterwards.
        /// </summary>
        public static bool BuildVideoEncoderConfiguration(EntityCaps currentEntityCaps, SetConfigParams setConfigParams, ref VideoEncoderConfiguration vec)
        {
            bool configChanged = false;
            // An unrecognised codec name falls back to JPEG through ConvertCodecToVideoEncoding.
            VideoEncoding requestedVideoCodec = ConvertCodecToVideoEncoding(currentEntityCaps.Params.GetPairOfType(ParameterType.VideoInputCodec).Value);
            if (vec.Encoding != requestedVideoCodec)
            {
                vec.Encoding = requestedVideoCodec;
                configChanged = true;
            }

            //Picture quality(extended range)
            int maxQuality = GetMaxQuality(currentEntityCaps.InternalParams);
            int minQuality = GetMinQuality(currentEntityCaps.InternalParams);
            int quality = 0;

            if (setConfigParams.Params.Contains(ParameterType.VideoInputQuality))
            {
                if (setConfigParams.Params.GetPairOfType(ParameterType.VideoInputQuality).TryGetIntValue(ref quality))
                {
                    // The 0 to 100 request is scaled into the device's minQuality..maxQuality
                    // range, and the comparison is made with the scaled value, so a request that
                    // scales to the current quality changes nothing.
                    quality = MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 100, minQuality, maxQuality, quality);
                    if (quality != vec.Quality)
                    {
                        vec.Quality = quality;
                        configChanged = true;
                    }
                }
            }

            //Gop size

            int gopMax = 0;
            // Starting from the current GOP length means a codec switch, for example from MPEG4 to
            // H264, carries the old GovLength into the new codec settings unless a new length is
            // requested.
            if (vec.H264 != null)
            {
                gopMax = vec.H264.GovLength;
            }
            else if (vec.MPEG4 != null)
            {
                gopMax = vec.MPEG4.GovLength;
            }

            if (setConfigParams.Params.Contains(ParameterType.VideoInputGopSize))
            {
                // A requested value that is not an int leaves gopMax at the current value.
                if (setConfigParams.Params.GetPairOfType(ParameterType.VideoInputGopSize).TryGetIntValue(ref gopMax))
                {
                    gopMax = CapGopSizeAccordingToRangeFromCaps(currentEntityCaps, gopMax);
                }
            }

            string profilesList = string.Empty;
            // JPEG has no profile list, so profilesList stays empty and no profile is chosen for
            // it.
            if (requestedVideoCodec != VideoEncoding.JPEG)
            {
                if (currentEntityCaps.InternalParams.Contains(ParameterType.Internal_VideoInput_Stream_Codec_SupportedProfiles))
                {
                    profilesList = currentEntityCaps.InternalParams.GetPairOfType(ParameterType.Internal_VideoInput_Stream_Codec_SupportedProfiles).Value;
                }
            }

            switch (requestedVideoCodec)
            {
                // Only the settings block of the requested codec is kept; the blocks for the other
                // codecs are set to null.
                case VideoEncoding.JPEG:
                    vec.MPEG4 = null;
                    vec.H264 = null;
                    break;

                case VideoEncoding.H264:
                    vec.MPEG4 = null;
                    if (vec.H264 == null)
                    {
                        vec.H264 = new H264Configuration();
                        vec.H264.GovLength = gopMax;
                        configChanged = true;
                    }
                    else
                    {
                        if (vec.H264.GovLength != gopMax)
                        {
                            vec.H264.GovLength = gopMax;
                            configChanged = true;
                        }
                    }
                    var h264Profiles = ConvertToH264CodecProfiles(profilesList);
                    // When the current profile is not in the reported list, the first listed
                    // profile replaces it; an empty list leaves the profile as it is.
                    if (h264Profiles.Count > 0 && !h264Profiles.Contains(vec.H264.H264Profile))
                    {
                        vec.H264.H264Profile = h264Profiles.First();
                    }

                    break;

                case VideoEncoding.MPEG4:
                    vec.H264 = null;
                    if (vec.MPEG4 == null)
                    {
                        vec.MPEG4 = new Mpeg4Configuration();
                        vec.MPEG4.GovLength = gopMax;
                        configChanged = true;
                    }
                    else
                    {
                        if (vec.MPEG4.GovLength != gopMax)
                        {
                            vec.MPEG4.GovLength = gopMax;
                            configChanged = true;
                        }
                    }
                    var mpeg4Profiles = ConvertToMpeg4CodecProfiles(profilesList);
                    if (mpeg4Profiles.Count > 0 && !mpeg4Profiles.Contains(vec.MPEG4.Mpeg4Profile))
                    {
                        vec.MPEG4.Mpeg4Profile = mpeg4Profiles.First();
                    }

                    break;
            }

            //Framerate limit
            VideoRateControl rateControl = vec.RateControl;
            // Frame-rate and bitrate limits are applied only when the configuration already has
            // rate control; none is created here.
            if (rateControl != null)
            {
                int fpsLimit = 0;
                if (setConfigParams.Params.Contains(ParameterType.VideoInputFpsLimit))
                {
                    if (setConfigParams.Params.GetPairOfType(ParameterType.VideoInputFpsLimit).TryGetIntValue(ref fpsLimit))
                    {
                        if (rateControl.FrameRateLimit != fpsLimit)
                        {
                            rateControl.FrameRateLimit = fpsLimit;

                            configChanged = true;
                        }
                    }
                }
                int bitRateLimit = 0;
                if (setConfigParams.Params.Contains(ParameterType.VideoInputBitRateLimit))
                {
                    if (setConfigParams.Params.GetPairOfType(ParameterType.VideoInputBitRateLimit).TryGetIntValue(ref bitRateLimit))
                    {
                        if (rateControl.BitrateLimit != bitRateLimit)
                        {
                            rateControl.BitrateLimit = bitRateLimit;

                            configChanged = true;
                        }
                    }
                }

                vec.RateControl = rateControl;
            }

            //Resolution
            int width, height;
            if (setConfigParams.Params.Contains(ParameterType.VideoInputResolution))
            {
                if (VideoResolutionsHelpers.TryConvertParamValuePairResolution(setConfigParams.Params.GetPairOfType(ParameterType.VideoInputResolution), out width, out height))
                {
                    // vec.Resolution must be non-null here, because it is edited in place rather
                    // than replaced.
                    if (vec.Resolution.Width != width || vec.Resolution.Height != height)
                    {
                        vec.Resolution.Width = width;
                        vec.Resolution.Height = height;

                        configChanged = true;
                    }
                }
            }

            //Multicast config
            if (!IsMulticastValid(vec.Multicast))
            {
                if (currentEntityCaps.InternalParams.CheckParameter(ParameterType.MultiCastSupported, (bool param) => param))
                {
                    // Camera supports multicast, but the profile doesn't have a valid multicast configuration
                    // We'll create one since it won't be initialized (we don't do this in GetConfig)
                    vec.Multicast = CreateDefaultMulticastConfiguration();
                    configChanged = true;
                }
            }

            // Both the address and the port must be requested. The address string is stored as
            // given, the port only if it parses as an int, and configChanged is set even when the
            // values match the old ones.
            if (setConfigParams.Params.Contains(ParameterType.VideoInputMulticastIpAddress) &&
                setConfigParams.Params.Contains(ParameterType.VideoInputMulticastPort))
            {
                if (vec.Multicast == null)
                {
                    vec.Multicast = new MulticastConfiguration();
                }
                if (vec.Multicast.Address == null)
                {
                    vec.Multicast.Address = new IPAddress();
                }
                vec.Multicast.Address.IPv4Address = setConfigParams.Params.GetPairOfType(ParameterType.VideoInputMulticastIpAddress).Value;

                int multicastPort = 0;
                if (setConfigParams.Params.GetPairOfType(ParameterType.VideoInputMulticastPort).TryGetIntValue(ref multicastPort))
                {
                    vec.Multicast.Port = multicastPort;
                }
                int defaultTTL = 128;
                // The predicate assigns the configured value to defaultTTL, so a positive
                // DefaultMulticastTTL is used. Otherwise an existing positive TTL is kept, and a
                // zero or negative one becomes 128.
                if (currentEntityCaps.InternalParams.CheckParameter(ParameterType.DefaultMulticastTTL, (int param) => (defaultTTL = param) > 0))
                {
                    vec.Multicast.TTL = defaultTTL;
                }
                else if (vec.Multicast.TTL <= 0)
                {
                    vec.Multicast.TTL = 128;
                }

                configChanged = true;
            }

            return configChanged;
        }


        /// <summary>
        /// Removes one connection type from two comma-separated lists kept in parallel, SDK names
        /// and display names, where the same index in each list describes the same type. Example:
        /// with SDK types "rtsp_tcp,multicast_udp" and display names "A,B", removing
        /// "multicast_udp" leaves "rtsp_tcp" and "A". Nothing is written when either list is
        /// missing, the name is empty, or the two lists differ in length.
        /// </summary>
        public static void RemoveVideoInputConnectionType(ParamValuePairContainer container, string connectionType)
        {
            List<string> sdkTypes;
            container.TryGetValueList(ParameterType.VideoInputConnectionSDKType, out sdkTypes);

            List<string> displayTypes;
            container.TryGetValueList(ParameterType.VideoInputConnectionDisplayType, out displayTypes);

            if (displayTypes != null && sdkTypes != null)
            {
                if (!string.IsNullOrEmpty(connectionType))
                {
                    if (displayTypes.Count() == sdkTypes.Count())
                    {
                        int idx = sdkTypes.IndexOf(connectionType);
                        if (idx >= 0)
                        {
                            displayTypes.RemoveAt(idx);
                            sdkTypes.RemoveAt(idx);
                        }

                        // Both lists are written back even when the type was not found, in which
                        // case they are joined again unchanged.
                        container.UpdateOrAdd(ParameterType.VideoInputConnectionSDKType, string.Join(",", sdkTypes.ToArray()));
                        container.UpdateOrAdd(ParameterType.VideoInputConnectionDisplayType, string.Join(",", displayTypes.ToArray()));
                    }
                }
            }
        }


        /// <summary>
        /// Clamps an encoder configuration in place to the device's options for its current codec:
        /// quality, resolution, frame-rate limit, encoding interval, bitrate limit, GOP length and
        /// codec profile. Each clamp runs only when the device reports the matching option, so
        /// missing options leave values untouched. For instance, a FrameRateLimit of 60 against a
        /// range of 1 to 30 becomes 30, and a quality of -5 against a range of 0 to 10 becomes 0.
        /// </summary>
        public static void CapVECAccordingToVECOptions(VideoEncoderConfigurationOptions veco, ref VideoEncoderConfiguration vec)
        {
            //Check quality range
            if (veco.QualityRange != null)
            {
                if (vec.Quality > veco.QualityRange.Max || vec.Quality < veco.QualityRange.Min)
                {
                    // Math.Min(Max, Math.Max(Min, v)) clamps v into the range; if Min were above
                    // Max, the result would be Max.
                    vec.Quality = Math.Min(veco.QualityRange.Max, Math.Max(veco.QualityRange.Min, vec.Quality));
                }
            }

            VideoResolution[] resolutionsAvailable = null;
            IntRange encodingIntervalRange = null;
            IntRange frameRateRange = null;
            IntRange govLengthRange = null;
            IntRange bitrateRange = null;
            // Collects the ranges for the active codec. JPEG has no GOP range, so its GOP length
            // is never clamped.
            switch (vec.Encoding)
            {
                case VideoEncoding.JPEG:
                    if (veco.JPEG != null)
                    {
                        resolutionsAvailable = veco.JPEG.ResolutionsAvailable;
                        encodingIntervalRange = veco.JPEG.EncodingIntervalRange;
                        frameRateRange = veco.JPEG.FrameRateRange;
                    }
                    if (veco.Extension != null && veco.Extension.JPEG != null)
                    {
                        bitrateRange = veco.Extension.JPEG.BitrateRange;
                    }
                    break;

                case VideoEncoding.H264:
                    if (veco.H264 != null)
                    {
                        resolutionsAvailable = veco.H264.ResolutionsAvailable;
                        encodingIntervalRange = veco.H264.EncodingIntervalRange;
                        frameRateRange = veco.H264.FrameRateRange;
                        govLengthRange = veco.H264.GovLengthRange;
                    }
                    if (veco.Extension != null && veco.Extension.H264 != null)
                    {
                        bitrateRange = veco.Extension.H264.BitrateRange;
                    }
                    break;

                case VideoEncoding.MPEG4:
                    if (veco.MPEG4 != null)
                    {
                        resolutionsAvailable = veco.MPEG4.ResolutionsAvailable;
                        encodingIntervalRange = veco.MPEG4.EncodingIntervalRange;
                        frameRateRange = veco.MPEG4.FrameRateRange;
                        govLengthRange = veco.MPEG4.GovLengthRange;
                    }
                    if (veco.Extension != null && veco.Extension.MPEG4 != null)
                    {
                        bitrateRange = veco.Extension.MPEG4.BitrateRange;
                    }
                    break;
            }

            //Check resolution range
            VideoResolution nearestResolution = GetNearestResolution(vec.Resolution, resolutionsAvailable);
            // Snapping goes through GetNearestResolution, so a resolution the device does not
            // offer is replaced by the nearest offered one, same aspect ratio first; without a
            // list, the resolution stays as it is.
            if (nearestResolution != null)
            {
                vec.Resolution = nearestResolution;
            }

            //Check rateControl Frame rate limit, encoding interval, and bitrate limit
            if (vec.RateControl != null)
            {
                if (frameRateRange != null)
                {
                    vec.RateControl.FrameRateLimit = Math.Min(frameRateRange.Max, Math.Max(frameRateRange.Min, vec.RateControl.FrameRateLimit));
                }
                if (encodingIntervalRange != null)
                {
                    vec.RateControl.EncodingInterval = Math.Min(encodingIntervalRange.Max, Math.Max(encodingIntervalRange.Min, vec.RateControl.EncodingInterval));
                }
                if (bitrateRange != null)
                {
                    vec.RateControl.BitrateLimit = Math.Min(bitrateRange.Max, Math.Max(bitrateRange.Min, vec.RateControl.BitrateLimit));
                }
            }

            switch (vec.Encoding)
            {
                case VideoEncoding.H264:
                    if (vec.H264 != null)
                    {
                        if (govLengthRange != null)
                        {
                            vec.H264.GovLength = Math.Min(govLengthRange.Max, Math.Max(govLengthRange.Min, vec.H264.GovLength));
                        }
                        // As in BuildVideoEncoderConfiguration, a profile the device does not
                        // support is replaced by the first supported profile.
                        if (veco.H264 != null && veco.H264.H264ProfilesSupported != null &&
                            veco.H264.H264ProfilesSupported.Count() > 0 && !veco.H264.H264ProfilesSupported.Contains(vec.H264.H264Profile))
                        {
                            vec.H264.H264Profile = veco.H264.H264ProfilesSupported.First();
                        }
                    }

                    break;
                case VideoEncoding.MPEG4:
                    if (vec.MPEG4 != null)
                    {
                        if (govLengthRange != null)
                        {
                            vec.MPEG4.GovLength = Math.Min(govLengthRange.Max, Math.Max(govLengthRange.Min, vec.MPEG4.GovLength));
                        }

                        if (veco.MPEG4 != null && veco.MPEG4.Mpeg4ProfilesSupported != null &&
                            veco.MPEG4.Mpeg4ProfilesSupported.Count() > 0 && !veco.MPEG4.Mpeg4ProfilesSupported.Contains(vec.MPEG4.Mpeg4Profile))
                        {
                            vec.MPEG4.Mpeg4Profile = veco.MPEG4.Mpeg4ProfilesSupported.First();
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Copies an encoder configuration, giving the copy new objects for the codec settings,
        /// rate control and resolution, so editing those in the copy leaves the original unchanged.
        /// Multicast, Any and AnyAttr are assigned by reference, so the copy and the original share
        /// those objects, and an in-place edit of Multicast, such as the one
        /// BuildVideoEncoderConfiguration makes, reaches both.
        /// </summary>
        public static VideoEncoderConfiguration PartialDeepCopy(this VideoEncoderConfiguration original)
        {
            VideoEncoderConfiguration result = new VideoEncoderConfiguration();
            result.Any = original.Any;
            result.AnyAttr = original.AnyAttr;
            result.Multicast = original.Multicast;
            result.Encoding = original.Encoding;
            result.Name = original.Name;
            result.Quality = original.Quality;
            result.SessionTimeout = original.SessionTimeout;
            result.token = original.token;
            result.UseCount = original.UseCount;

            if (original.H264 != null)
            {
                result.H264 = new H264Configuration
                {
                    GovLength = original.H264.GovLength,
                    H264Profile = original.H264.H264Profile
                };
            }
            if (original.MPEG4 != null)
            {
                result.MPEG4 = new Mpeg4Configuration
                {
                    GovLength = original.MPEG4.GovLength,
                    Mpeg4Profile = original.MPEG4.Mpeg4Profile
                };
            }
            if (original.RateControl != null)
            {
                result.RateControl = new VideoRateControl
                {
                    BitrateLimit = original.RateControl.BitrateLimit,
                    EncodingInterval = original.RateControl.EncodingInterval,
                    FrameRateLimit = original.RateControl.FrameRateLimit
                };
            }
            if (original.Resolution != null)
            {
                result.Resolution = new VideoResolution
                {
                    Height = original.Resolution.Height,
                    Width = original.Resolution.Width
                };
            }

            return result;
        }

        /// <summary>
        /// Returns the codec's resolution with the most pixels, or the first such resolution in
        /// device order on a tie, or null when the array is missing or empty. BuildVideoStreamCaps
        /// uses it to estimate a maximum bitrate.
        /// </summary>
        public static VideoResolution GetHighestResolution(VideoEncoding codec, VideoEncoderConfigurationOptions veco)
        {
            VideoResolution[] resolutions = null;

            switch (codec)
            {
                case VideoEncoding.H264:
                    resolutions = veco.H264.ResolutionsAvailable;
                    break;
                case VideoEncoding.MPEG4:
                    resolutions = veco.MPEG4.ResolutionsAvailable;
                    break;
                case VideoEncoding.JPEG:
                    resolutions = veco.JPEG.ResolutionsAvailable;

                    break;
            }

            return resolutions == null ? null : resolutions
                .Select(r => new { Resolution = r, Pixels = r.Height * r.Width })
                .OrderByDescending(item => item.Pixels)
                .FirstOrDefault()
                ?.Resolution;
        }

        /// <summary>
        /// Maps the driver's audio format names to ONVIF encodings with an exact, case-sensitive
        /// match; any unrecognised value gives G711, the same result as "g711".
        /// </summary>
        public static AudioEncoding ConvertDataFormatToAudioEncoding(string value)
        {
            switch (value)
            {
                case "g711":
                    return AudioEncoding.G711;

                case "aac":
                    return AudioEncoding.AAC;

                case "g726":
                    return AudioEncoding.G726;
            }

            return AudioEncoding.G711;
        }


        /// <summary>
        /// Pairs audio sources with source configurations in the same two passes as the video
        /// mapping: configurations already naming a source's token first, then leftover
        /// configurations re-pointed at unmatched sources. Unlike the video version, it removes the
        /// first-pass matches from the caller's audioSources list itself, so afterwards that list
        /// holds only sources that no configuration named. Used configurations are removed from
        /// initialAudioSourceConfigList.
        /// </summary>
        public static void MapAudioSourcesToCompatibleConfigurations(List<AudioSource> audioSources, List<AudioSourceConfiguration> initialAudioSourceConfigList,
            out List<AudioSourceConfiguration> outAudioSourceConfigList)
        {
            List<AudioSourceConfiguration> audioSourceConfigList = new List<AudioSourceConfiguration>();

            // The query is lazy, as in the video mapping, so each lookup sees the configuration
            // list after earlier removals.
            var compatibleAudioSourceConfigurations = audioSources.Select(audioSource => initialAudioSourceConfigList.FirstOrDefault(asc => asc.SourceToken == audioSource.token)).Where(compatibleASC => compatibleASC != null);
            foreach (var compatibleASC in compatibleAudioSourceConfigurations)
            {
                audioSourceConfigList.Add(compatibleASC);
                initialAudioSourceConfigList.Remove(compatibleASC);
            }

            //Eliminate used AudioSources
            audioSources.RemoveAll(audioSource => audioSourceConfigList.FirstOrDefault(asc => asc.SourceToken == audioSource.token) != null);

            //Second pass: complete the AudioSourceConfiguration list, using whatever AudioSourceConfigurations are left, if any
            foreach (var audioSource in audioSources)
            {
                AudioSourceConfiguration initialASC = initialAudioSourceConfigList.FirstOrDefault();
                if (initialASC != null)
                {
                    initialASC.SourceToken = audioSource.token;
                    audioSourceConfigList.Add(initialASC);
                    initialAudioSourceConfigList.Remove(initialASC);
                }
            }
            outAudioSourceConfigList = audioSourceConfigList;
        }


        /// <summary>
        /// Uses the same two-pass pairing for audio outputs, matched on OutputToken. Matched
        /// outputs are removed from the caller's audioOutputs list, and used configurations from
        /// initialAudioOutputConfigList.
        /// </summary>
        public static void MapAudioOutputToCompatibleConfigurations(List<AudioOutput> audioOutputs, List<AudioOutputConfiguration> initialAudioOutputConfigList,
            out List<AudioOutputConfiguration> outAudioOutputConfigList)
        {
            List<AudioOutputConfiguration> audioOutputConfigList = new List<AudioOutputConfiguration>();

            var compatibleAudioOutputConfigurations = audioOutputs.Select(audioOutput => initialAudioOutputConfigList.FirstOrDefault(aoc => aoc.OutputToken == audioOutput.token)).Where(compatibleAOC => compatibleAOC != null);
            foreach (var compatibleAOC in compatibleAudioOutputConfigurations)
            {
                audioOutputConfigList.Add(compatibleAOC);
                initialAudioOutputConfigList.Remove(compatibleAOC);
            }

            //Elimminate used AudioOutputs
            audioOutputs.RemoveAll(audioSource => audioOutputConfigList.FirstOrDefault(aoc => aoc.OutputToken == audioSource.token) != null);

            //Second pass: complete the AudioOutputConfiguration list, using whatever AudioOutputConfigurations are left, if any
            foreach (var audioOutput in audioOutputs)
            {
                AudioOutputConfiguration initialAOC = initialAudioOutputConfigList.FirstOrDefault();
                if (initialAOC != null)
                {
                    // Points a leftover configuration at this output by rewriting its OutputToken.
                    initialAOC.OutputToken = audioOutput.token;
                    audioOutputConfigList.Add(initialAOC);
                    initialAudioOutputConfigList.Remove(initialAOC);
                }
            }
            outAudioOutputConfigList = audioOutputConfigList;
        }


        /// <summary>
        /// Creates one profile per audio source configuration, numbered from 1, with tokens such as
        /// OmniV4C1Audio and OmniV4C2Audio. Each profile's encoder configuration carries only
        /// Encoding G711, which MapProfilesToCompatibleAudioEncoderConfigurations later compares
        /// with the device encoders.
        /// </summary>
        public static void MapProfilesToAudioSourceConfigurations(List<AudioSourceConfiguration> audioSourceConfigs, out List<Profile> outProfileList)
        {
            outProfileList = new List<Profile>();

            int streamCounter = 0;

            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("OmniV4");
            stringBuilder.Append("C");
            //No need to create unique profile based on the AId number

            foreach (var audioSourceConfig in audioSourceConfigs)
            {
                streamCounter++;

                var profile = new Profile();

                // The counter is incremented before use, so numbering starts at 1.
                profile.token = $"{stringBuilder}{streamCounter}Audio";
                profile.AudioSourceConfiguration = audioSourceConfig;
                profile.AudioEncoderConfiguration = new AudioEncoderConfiguration { Encoding = AudioEncoding.G711 };

                outProfileList.Add(profile);
            }
        }


        /// <summary>
        /// Creates one profile per audio output configuration with the same token pattern, starting
        /// at OmniV4C1Audio, and stores the output configuration in a new ProfileExtension.
        /// MapProfilesToCompatibleAudioDecoderConfigurations later writes the decoder into that
        /// extension.
        /// </summary>
        public static void MapProfilesToAudioOutputConfigurations(List<AudioOutputConfiguration> audioOutputConfigs, out List<Profile> outProfileList)
        {
            outProfileList = new List<Profile>();

            int streamCounter = 0;

            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("OmniV4");
            stringBuilder.Append("C");
            //No need to create unique profile based on the AId number

            foreach (var audioOutputConfig in audioOutputConfigs)
            {
                streamCounter++;

                var profile = new Profile();

                profile.token = $"{stringBuilder}{streamCounter}Audio";
                profile.Extension = new ProfileExtension { AudioOutputConfiguration = audioOutputConfig };

                outProfileList.Add(profile);
            }
        }


        /// <summary>
        /// Gives each profile its own encoder configuration from sortedAudioEncoderConfigList,
        /// removing each one used, and replaces refProfileList with only the profiles that got one.
        /// When not every encoding is supported, it prefers a configuration whose encoding equals
        /// the profile's placeholder encoding, and otherwise takes the first one and overwrites its
        /// encoding. When all encodings are supported, it takes configurations in list order.
        /// Example: three profiles and two configurations leave two profiles.
        /// </summary>
        public static void MapProfilesToCompatibleAudioEncoderConfigurations(IList<AudioEncoderConfiguration> sortedAudioEncoderConfigList, bool allEncodingSupported,
            ref List<Profile> refProfileList)
        {
            List<Profile> compatibleProfilesList = new List<Profile>();
            // The Where predicate runs lazily for each profile, after earlier iterations have
            // removed configurations, so once the list is empty the remaining profiles are
            // skipped.
            foreach (var profile in refProfileList.Where((profile) => sortedAudioEncoderConfigList.Any()))
            {
                AudioEncoderConfiguration compatibleAEC;
                if (!allEncodingSupported)
                {
                    //We only have 1 composite codec
                    compatibleAEC = sortedAudioEncoderConfigList.FirstOrDefault(aec => aec.Encoding == profile.AudioEncoderConfiguration.Encoding);
                    if (compatibleAEC == null)
                    {
                        compatibleAEC = sortedAudioEncoderConfigList.FirstOrDefault();
                        // The borrowed configuration's Encoding is changed in place to match the
                        // profile.
                        compatibleAEC.Encoding = profile.AudioEncoderConfiguration.Encoding; /* backwards compatibility */
                    }
                }
                else
                {
                    compatibleAEC = sortedAudioEncoderConfigList.FirstOrDefault();
                }

                if (compatibleAEC != null)
                {
                    profile.AudioEncoderConfiguration = compatibleAEC;
                    compatibleProfilesList.Add(profile);
                    sortedAudioEncoderConfigList.Remove(compatibleAEC);
                }
            }
            refProfileList = compatibleProfilesList;
        }

        /// <summary>
        /// Attaches the first non-null decoder configuration to each profile in turn and removes it
        /// from audioDecoderConfigurations, so no two profiles share one; only profiles that got a
        /// decoder are kept. Each profile needs a non-null Extension, which profiles built by
        /// MapProfilesToAudioOutputConfigurations have.
        /// </summary>
        public static void MapProfilesToCompatibleAudioDecoderConfigurations(List<AudioDecoderConfiguration> audioDecoderConfigurations,
            ref List<Profile> refProfileList)
        {
            List<Profile> compatibleProfilesList = new List<Profile>();

            foreach (var profile in refProfileList)
            {
                AudioDecoderConfiguration compatibleADC = audioDecoderConfigurations.FirstOrDefault(adc => adc != null);

                if (compatibleADC != null)
                {
                    profile.Extension.AudioDecoderConfiguration = compatibleADC;
                    compatibleProfilesList.Add(profile);
                    audioDecoderConfigurations.Remove(compatibleADC);
                }
            }
            refProfileList = compatibleProfilesList;
        }


        /// <summary>
        /// Snaps an encoder's bitrate and sample rate to values the options list for its encoding:
        /// the highest allowed value not above the current one, or the lowest allowed value when
        /// all are above it. Example: with allowed bitrates 32, 64 and 128, a current 100 gives 64
        /// and a current 16 gives 32. Non-positive entries are ignored, and nothing changes when
        /// the encoding has no option entry or its list has no positive values.
        /// </summary>
        public static void CapAECAccordingToAECOptions(AudioEncoderConfigurationOptions aeco, ref AudioEncoderConfiguration aec)
        {
            // A lambda cannot capture a ref parameter, so this local holds the same object for the
            // predicates below to read.
            AudioEncoderConfiguration configuration = aec;
            if (aeco.Options != null)
            {
                // Only the first option entry for the encoding is used.
                var encoderOption = aeco.Options.FirstOrDefault(option => option.Encoding == configuration.Encoding);

                if (encoderOption != null)
                {
                    var bitrateList = encoderOption
                        .BitrateList
                        .Where(bitrate => bitrate > 0)
                        .OrderByDescending(bitrate => bitrate);

                    if (bitrateList.Any())
                    {
                        aec.Bitrate = bitrateList
                            .FirstOrDefault(bitrate => bitrate <= configuration.Bitrate);

                        // FirstOrDefault returns 0 when no allowed value is at or below the
                        // current one; Last of the descending list is then the smallest allowed
                        // value.
                        if (aec.Bitrate == 0)
                        {
                            aec.Bitrate = bitrateList.Last();
                        }
                    }

                    var sampleRateList = encoderOption
                        .SampleRateList
                        .Where(samplerate => samplerate > 0)
                        .OrderByDescending(samplerate => samplerate);
                    if (sampleRateList.Any())
                    {
                        aec.SampleRate = sampleRateList
                            .FirstOrDefault(samplerate => samplerate <= configuration.SampleRate);

                        if (aec.SampleRate == 0)
                        {
                            aec.SampleRate = sampleRateList.Last();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Audio counterpart of RemoveVideoInputConnectionType, working on the audio SDK and
        /// display type lists with the same index alignment and the same conditions for writing
        /// back.
        /// </summary>
        public static void RemoveAudioConnectionType(ParamValuePairContainer container, string connectionType)
        {
            List<string> sdkTypes;
            container.TryGetValueList(ParameterType.AudioInputConnectionSdkType, out sdkTypes);

            List<string> displayTypes;
            container.TryGetValueList(ParameterType.AudioInputConnectionDisplayType, out displayTypes);

            if (displayTypes != null && sdkTypes != null)
            {
                if (!string.IsNullOrEmpty(connectionType))
                {
                    if (displayTypes.Count() == sdkTypes.Count())
                    {
                        int idx = sdkTypes.IndexOf(connectionType);
                        if (idx >= 0)
                        {
                            displayTypes.RemoveAt(idx);
                            sdkTypes.RemoveAt(idx);
                        }

                        container.UpdateOrAdd(ParameterType.AudioInputConnectionSdkType, string.Join(",", sdkTypes.ToArray()));
                        container.UpdateOrAdd(ParameterType.AudioInputConnectionDisplayType, string.Join(",", displayTypes.ToArray()));
                    }
                }
            }
        }
        /// <summary>
        /// Converts a rate in the unit the factor implies to an entry of
        /// OnvifDefines.AudioSampRate: the rate times 1000, divided by 10^factor, must land within
        /// 100 of that entry. So 48000 with factor 3 and 48 with factor 0 both become 48000 before
        /// matching. When no entry is close enough, the result is 0.
        /// </summary>
        public static int UnitToOmnicastSampleRate(int sampleRate, int multiplicationFactor)
        {
            return OnvifDefines.AudioSampRate.FirstOrDefault(sampRate =>
                Math.Abs(sampleRate * 1000 / Math.Pow(10, multiplicationFactor) - sampRate) <= 100);
        }

        /// <summary>
        /// Reverse direction: 48000 with factor 3 gives 48 * 1000 = 48000, and with factor 0 gives
        /// 48. Integer division drops the remainder, so 22050 with factor 3 comes back as 22000.
        /// </summary>
        public static int OmnicastToUnitSampleRate(int sampleRate, int multiplicationFactor)
        {
            return (sampleRate / 1000) * Convert.ToInt32(Math.Pow(10, multiplicationFactor));
        }

        /// <summary>
        /// Divides by 10^factor, so 128000 with factor 3 gives 128, and factor 0 leaves the value
        /// unchanged; remainders are dropped.
        /// </summary>
        public static int UnitToOmnicastBitRate(int bitRate, int multiplicationFactor)
        {
            return (bitRate) / Convert.ToInt32(Math.Pow(10, multiplicationFactor));
        }

        /// <summary>
        /// Multiplies by 10^factor, so 128 with factor 3 gives 128000.
        /// </summary>
        public static int OmnicastToUnitBitRate(int bitRate, int multiplicationFactor)
        {
            return (bitRate) * Convert.ToInt32(Math.Pow(10, multiplicationFactor));
        }

        /// <summary>
        /// Returns 0 for rates up to 1000 and 3 above that, so 1000 gives 0 and 1001 gives 3.
        /// </summary>
        public static int GetRateMultiplicationFactor(int currentRate)
        {
            return currentRate <= 1000 ? 0 : 3; /* Hz bits p/s                   kHz Kbits p/s */
        }

        /// <summary>
        /// Builds a comma-separated bitrate list for the capabilities, dropping non-positive
        /// entries and scaling every item by one factor chosen from the first remaining item.
        /// Example: 64000 and 128000 give factor 3 and "64,128", while 64 and 128 give factor 0 and
        /// "64,128". A null input, or one with no positive entry, gives an empty string and factor
        /// 0.
        /// </summary>
        public static string CreateBitRateListCaps(IEnumerable<int> bitRateList, out int outBitRateMultiplicationFactor)
        {
            var bitRateListCaps = string.Empty;
            outBitRateMultiplicationFactor = 0;

            if (bitRateList != null)
            {
                var bitRates = bitRateList.Where(bitrate => bitrate > 0);
                if (bitRates.Any())
                {
                    // The AI Driver expects all of the bitrate items to have the same unit ( it will alter our list of bitrates -> see0_eip4696)
                    // As a result, we will send them in the AI Driver accepted format -> Kbit/s
                    outBitRateMultiplicationFactor = bitRates.First() > 1000 ? 3 : 0; /* in order to display the max bitrate even in Hz(e.g. 128000Hz), we must keep the bitrates in the same unit*/
                    var factor = outBitRateMultiplicationFactor;

                    // The factor is copied into a local because a lambda cannot use an out
                    // parameter.
                    bitRateListCaps = string.Join(",", bitRates.Select(bitrate => UnitToOmnicastBitRate(bitrate, factor)));
                }
            }
            return bitRateListCaps;
        }

        /// <summary>
        /// Builds the sample rate list the same way, passing each value through
        /// UnitToOmnicastSampleRate, so each item becomes the matching AudioSampRate entry, or 0
        /// where none is close enough. The factor is a ref parameter and keeps the caller's value
        /// when the input is null or has no positive entry.
        /// </summary>
        public static string CreateSampleRateListCaps(IEnumerable<int> sampleRateList, ref int outSampleRateMultiplicationFactor)
        {
            var sampleRateListCaps = string.Empty;

            if (sampleRateList != null)
            {
                var sampleRates = sampleRateList.Where(samplerate => samplerate > 0);
                if (sampleRates.Any())
                {
                    // The AI Driver expects all of the samplerate items to have the same unit ( it will alter our list of sample rates -> see0_eip4696)
                    // As a result, we will send them in the AI Driver accepted format -> Khz
                    outSampleRateMultiplicationFactor = sampleRates.First() > 1000 ? 3 : 0; /* in order to display the max bitrate even in Hz(e.g. 48000Hz), we must keep the samplerates in the same unit*/
                    // A lambda cannot read the ref parameter, so its value is copied to this local
                    // first.
                    var factor = outSampleRateMultiplicationFactor;

                    sampleRateListCaps = string.Join(",", sampleRates.Select(sampleRate => UnitToOmnicastSampleRate(sampleRate, factor)));
                }
            }
            return sampleRateListCaps;
        }

        //Copies over all die properties of type AudioEncoderConfiguration
        public static AudioEncoderConfiguration PartialDeepCopy(this AudioEncoderConfiguration original)
        {
            // Every field is copied by assignment, so Multicast, Any and AnyAttr stay shared
            // between the copy and the original.
            var result = new AudioEncoderConfiguration
            {
                Any = original.Any,
                AnyAttr = original.AnyAttr,
                Multicast = original.Multicast,
                Bitrate = original.Bitrate,
                Encoding = original.Encoding,
                Name = original.Name,
                SampleRate = original.SampleRate,
                SessionTimeout = original.SessionTimeout,
                UseCount = original.UseCount,
                token = original.token
            };
            return result;
        }

        /// <summary>
        /// Checks that a stream still matches a device profile: its stored profile token must be a
        /// key in profilesDict, and that profile's video source and encoder configuration tokens
        /// must equal the ones BuildVideoStreamCaps stored. A missing profile, or a null source or
        /// encoder configuration, returns false.
        /// </summary>
        public static bool HasValidProfile(EntityCapsConfiguration stream, Dictionary<string, Profile> profilesDict)
        {
            Profile profile;
            return profilesDict.TryGetValue(stream.InternalCapabilities[ParameterType.Internal_ONVIF_ProfileToken].Value, out profile) &&
                   profile.VideoSourceConfiguration != null &&
                   profile.VideoSourceConfiguration.token == stream.InternalCapabilities[ParameterType.Internal_VideoSourceConfigToken].Value &&
                   profile.VideoEncoderConfiguration != null &&
                   profile.VideoEncoderConfiguration.token == stream.InternalCapabilities[ParameterType.VideoEncoderToken].Value;
        }

        /// <summary>
        /// Builds a metadata stream entry from defaultMetadataConfig through its constructor. The
        /// entry is named after encoderNum, stores the profile token internally and exposes
        /// encoderNum as the public offset, so encoder 2 gives "ONVIF Metadata stream 2" with
        /// offset 2.
        /// </summary>
        public static EntityCapsConfiguration BuildMetadataCaps(string profileToken, EntityCapsConfiguration defaultMetadataConfig, int encoderNum)
        {
            EntityCapsConfiguration metadataCaps = new EntityCapsConfiguration(defaultMetadataConfig)
            {
                Name = $"ONVIF Metadata stream {encoderNum}"
            };
            metadataCaps.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ONVIF_ProfileToken, profileToken);
            metadataCaps.Capabilities.UpdateOrAdd(ParameterType.MetaDataStreamPublicOffset, encoderNum);

            return metadataCaps;
        }

        public static MulticastConfiguration CreateDefaultMulticastConfiguration()
        {
            MulticastConfiguration defaultMulticast = new MulticastConfiguration();
            defaultMulticast.TTL = 10;
            defaultMulticast.Address = new IPAddress();
            defaultMulticast.Address.IPv4Address = "0.0.0.0";
            defaultMulticast.Address.Type = IPType.IPv4;
            defaultMulticast.Port = 47806;
            return defaultMulticast;
        }
        public static bool IsMulticastValid(MulticastConfiguration config)
        {
            return config == null ||
                    !(config.TTL == 1 &&
                    config.Port == 0 &&
                    config.Address != null && config.Address.IPv4Address == "0.0.0.0");
        }

    }
}
