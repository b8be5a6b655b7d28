/*
 * Turns one ONVIF Media2 video encoder configuration into stream capability entries, one per
 * encoding offered by the options of the Encoder's initialized configurations. For each encoding,
 * BuildStream starts from the driver's default entry for that codec and writes the device's option
 * ranges into it. It then fills concrete settings either from the current configuration, when its
 * encoding matches, or from values chosen by VideoSettingPicker among the options for that
 * encoding. Along the way it records the codec under the stream id in the Encoder's
 * CodecCapabilitiesByStream, which Encoder.VerifyCodecConfiguration later checks, and stores the
 * profile, encoder and source tokens as internal capabilities.
 */
using Cameras.Common;
using Cameras.Common.Parameters;
using OnvifServicesLatest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFUnitDriver.MediaClient.Media2Helpers
{
    internal static class EccManipulator
    {
        #region Public api
        /// <summary>
        /// Every entry shares the same id, so each encoding that gets filled is appended to the
        /// same CodecCapabilitiesByStream list for that id.
        /// </summary>
        public static List<EntityCapsConfiguration> BuildStreams(DefaultEcc defaultConfigurations, VideoEncoder2Configuration configuration, Encoder encoder, IEnumerable<VideoEncoder2ConfigurationOptions> streamOptions, int id, bool isMulticastSupported, bool isRtspOverTcpSupported)
        {
            List<EntityCapsConfiguration> streams = new List<EntityCapsConfiguration>();
            HashSet<string> encodings = new HashSet<string>();

            // Only options stored for configurations that were initialized contribute encodings
            // here.
            encoder.GetSupportedEncodings(ref encodings);

            foreach (string encoding in encodings)
            {
                // BuildStream returns null when no default exists for the codec, and that null is
                // still added, so the list may hold null entries.
                streams.Add(BuildStream(defaultConfigurations, encoder, configuration, encoding, streamOptions, id, isMulticastSupported, isRtspOverTcpSupported));
            }
            
            return streams;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Returns null when defaultConfigurations has no non-null entry for the codec converted
        /// from encoding.
        /// </summary>
        private static EntityCapsConfiguration BuildStream(DefaultEcc defaultConfigurations, Encoder encoder, VideoEncoder2Configuration configuration, string encoding, IEnumerable<VideoEncoder2ConfigurationOptions> streamOptions, int id, bool isMulticastSupported, bool isRtspOverTcpSupported)
        {
            EntityCapsConfiguration stream = null;
            if (defaultConfigurations.Stream.TryGetValue(OnvifObjectHelpers.ConvertEncodingToOurCodec(encoding), out stream) && stream != null)
            {
                // The settings are written to a new instance built from the default entry, not to
                // the entry held in defaultConfigurations.
                stream = new EntityCapsConfiguration(stream);

                // Ranges come from the options merged with the current configuration. This must
                // run before either FillStreamConfiguration, because both read the MinQuality and
                // MaxQuality written here.
                FillStreamCapabilities(stream, configuration, OnvifObjectHelpers.Merge(streamOptions, configuration), id, isMulticastSupported, isRtspOverTcpSupported);

                VideoSettingPicker picker = new VideoSettingPicker(streamOptions.ToList(), encoding);

                // When this is the configuration's own encoding, the device's live settings are
                // reported as they are.
                if (configuration.Encoding == encoding)
                {
                    FillStreamConfiguration(encoder, stream, configuration, id);
                }
                else if (picker.CanPick)
                {
                    // For another encoding, values are picked from the options for that encoding,
                    // using the current settings as the request.
                    FillStreamConfiguration(encoder, stream, configuration, picker, id, encoding);
                }
                else
                {
                    // With nothing to pick from, only the flag is set, and the codec is not
                    // registered for this stream id.
                    stream.Capabilities.UpdateOrAdd(ParameterType.UseDefaultConfiguration, false);
                }

                // Throws KeyNotFoundException if configuration.token was never admitted by
                // Encoder.InitializeStream, which is where ProfileTokens is filled.
                stream.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ONVIF_ProfileToken, encoder.ProfileTokens[configuration.token]);
                stream.InternalCapabilities.UpdateOrAdd(ParameterType.VideoEncoderToken, configuration.token);
                stream.InternalCapabilities.UpdateOrAdd(ParameterType.VideoSourceToken, encoder.SourceToken);
            }

            return stream;
        }

        private static void FillStreamCapabilities(EntityCapsConfiguration stream, VideoEncoder2Configuration configuration, VideoEncoder2ConfigurationOptions streamOptions, int id, bool isMulticastSupported, bool isRtspOverTcpSupported)
        {
            // For example, id 2 with configuration name "Main" gives "Onvif Video Stream 2
            // (Main)".
            stream.Name = string.Format("Onvif Video Stream {0} ({1})", id, configuration.Name);

            // Connection types the device lacks are removed from this entry so they are not
            // offered.
            if (!isMulticastSupported)
            {
                OnvifCommon.OnvifMediaHelpers.RemoveVideoInputConnectionType(stream.Capabilities, "multicast_udp");
            }
            
            if (!isRtspOverTcpSupported)
            {
                OnvifCommon.OnvifMediaHelpers.RemoveVideoInputConnectionType(stream.Capabilities, "rtsp_tcp");
            }

            // The invariant culture keeps a dot as decimal separator, so frame rates 12.5 and 25
            // become "12.5,25".
            stream.Capabilities.UpdateOrAdd(ParameterType.AvailableFramerate, string.Join(",", streamOptions.FrameRatesSupported.Select(f => f.ToString(System.Globalization.CultureInfo.InvariantCulture))));
            // For example, 1920x1080 and 640x480 become "1920x1080,640x480".
            stream.Capabilities.UpdateOrAdd(ParameterType.AvailableResolution, string.Join(",", streamOptions.ResolutionsAvailable.Select(r => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}x{1}", r.Width, r.Height))));
            stream.InternalCapabilities.UpdateOrAdd(ParameterType.MinQuality, streamOptions.QualityRange.Min);
            stream.InternalCapabilities.UpdateOrAdd(ParameterType.MaxQuality, streamOptions.QualityRange.Max);
            // Quality counts as adjustable only when the range has more than one value, so a range
            // of 5..5 gives false.
            stream.Capabilities.UpdateOrAdd(ParameterType.SupportQuality, streamOptions.QualityRange.Min != streamOptions.QualityRange.Max);

            // A single GOP value is not treated as a range, so nothing is written and the GOP
            // capabilities keep the default entry's values.
            if(streamOptions.GovLengthRange != null && streamOptions.GovLengthRange.Count() > 1)
            {
                stream.Capabilities.UpdateOrAdd(ParameterType.SupportGOPLength, true);
                // Sorts the options' own array in place. For example, {60, 1, 30} becomes {1, 30,
                // 60}, giving min 1 and max 60.
                System.Array.Sort(streamOptions.GovLengthRange);
                stream.Capabilities.UpdateOrAdd(ParameterType.MinGOPLength, streamOptions.GovLengthRange[0]);
                stream.Capabilities.UpdateOrAdd(ParameterType.MaxGOPLength, streamOptions.GovLengthRange[streamOptions.GovLengthRange.Count() - 1]);
            }
            
            // Bitrate bounds are written only when the device reports them.
            if (streamOptions.BitrateRange != null)
            {
                stream.Capabilities.UpdateOrAdd(ParameterType.MinBitrate, streamOptions.BitrateRange.Min);
                stream.Capabilities.UpdateOrAdd(ParameterType.MaxBitrate, streamOptions.BitrateRange.Max);
            }
        }

        private static void FillStreamConfiguration(Encoder encoder, EntityCapsConfiguration stream, VideoEncoder2Configuration configuration, int streamId)
        {
            int minQuality = OnvifCommon.OnvifMediaHelpers.GetMinQuality(stream.InternalCapabilities);
            int maxQuality = OnvifCommon.OnvifMediaHelpers.GetMaxQuality(stream.InternalCapabilities);
            // Rescales the device quality from the range written by FillStreamCapabilities onto
            // 0..100 for the stream parameter.
            int q = (int)MsgHelpers.ConvertDriverRangeToExtensionRangeValue(minQuality, maxQuality, 0, 100, configuration.Quality);
            stream.Capabilities.UpdateOrAdd(ParameterType.VideoInput_Stream_Quality, q);
            stream.Capabilities.UpdateOrAdd(ParameterType.VideoInput_Stream_Resolution, VideoResolutionsHelpers.ConvertResolutionToParamValue(configuration.Resolution.Width, configuration.Resolution.Height));

            // Without RateControl, framerate and bitrate keep the default entry's values.
            if (configuration.RateControl != null)
            {
                stream.Capabilities.UpdateOrAdd(ParameterType.Framerate, configuration.RateControl.FrameRateLimit);
                stream.Capabilities.UpdateOrAdd(ParameterType.Bitrate, configuration.RateControl.BitrateLimit);
            }

            if(configuration.GovLengthSpecified)
            {
                stream.Capabilities.UpdateOrAdd(ParameterType.GovLength, configuration.GovLength);
            }

            // Appends the codec to this stream id's list, creating the list when the id is absent
            // or maps to null. Repeated calls can append the same codec again.
            if(encoder?.CodecCapabilitiesByStream != null)
            {
                List<string> list = null;
                if(encoder.CodecCapabilitiesByStream.TryGetValue(streamId, out list) && list != null)
                {
                    list.Add(OnvifObjectHelpers.ConvertEncodingToOurCodec(configuration.Encoding));
                }
                else
                {
                    encoder.CodecCapabilitiesByStream[streamId] = new List<string>() { OnvifObjectHelpers.ConvertEncodingToOurCodec(configuration.Encoding) };
                }
            }

            // True marks the values as the device's current configuration.
            stream.Capabilities.UpdateOrAdd(ParameterType.UseDefaultConfiguration, true);
        }

        /// <summary>
        /// Any setting the picker cannot match keeps the default entry's value, and each picked
        /// output is only used when its Pick call returns true.
        /// </summary>
        private static void FillStreamConfiguration(Encoder encoder, EntityCapsConfiguration stream, VideoEncoder2Configuration configuration, VideoSettingPicker picker, int streamId, string encoding)
        {
            float pickedQuality = 0, pickedFramerate = 0;
            
            if (picker.PickQuality(configuration.Quality, ref pickedQuality))
            {
                int minQuality = OnvifCommon.OnvifMediaHelpers.GetMinQuality(stream.InternalCapabilities);
                int maxQuality = OnvifCommon.OnvifMediaHelpers.GetMaxQuality(stream.InternalCapabilities);

                // Skips the mapping when the stored bounds are inverted, for example min 10 and
                // max 0.
                if (minQuality <= maxQuality)
                {
                    int q = (int)MsgHelpers.ConvertDriverRangeToExtensionRangeValue(minQuality, maxQuality, 0, 100, pickedQuality);
                    stream.Capabilities.UpdateOrAdd(ParameterType.VideoInput_Stream_Quality, q);
                }
            }

            Tuple<int, int> pickedRes = null;
            
            if (picker.PickResolution(new Tuple<int, int>(configuration.Resolution.Width, configuration.Resolution.Height), ref pickedRes))
            {
                stream.Capabilities.UpdateOrAdd(ParameterType.VideoInput_Stream_Resolution, VideoResolutionsHelpers.ConvertResolutionToParamValue(pickedRes.Item1, pickedRes.Item2));
            }

            // Framerate and bitrate are only picked when the current configuration carries rate
            // control values to start from.
            if (configuration.RateControl != null)
            {
                if(picker.PickFramerate(configuration.RateControl.FrameRateLimit, ref pickedFramerate))
                {
                    stream.Capabilities.UpdateOrAdd(ParameterType.Framerate, pickedFramerate);
                }

                int bitrate = 0;
                if (picker.PickBitrate(configuration.RateControl.BitrateLimit, ref bitrate))
                {
                    stream.Capabilities.UpdateOrAdd(ParameterType.Bitrate, bitrate);
                }
            }
            
            if (configuration.GovLengthSpecified)
            {
                int gop = 0;
                if (picker.PickGovLength(configuration.GovLength, ref gop))
                {
                    stream.Capabilities.UpdateOrAdd(ParameterType.GovLength, gop);
                }
            }

            // Registers the target encoding rather than the configuration's current one, so this
            // stream id is listed as able to use it.
            if (encoder?.CodecCapabilitiesByStream != null)
            {
                List<string> list = null;
                if (encoder.CodecCapabilitiesByStream.TryGetValue(streamId, out list) && list != null)
                {
                    list.Add(OnvifObjectHelpers.ConvertEncodingToOurCodec(encoding));
                }
                else
                {
                    encoder.CodecCapabilitiesByStream[streamId] = new List<string>() { OnvifObjectHelpers.ConvertEncodingToOurCodec(encoding) };
                }
            }

            // False marks the values as picked rather than read from the device.
            stream.Capabilities.UpdateOrAdd(ParameterType.UseDefaultConfiguration, false);
        }
        #endregion
    }
}
