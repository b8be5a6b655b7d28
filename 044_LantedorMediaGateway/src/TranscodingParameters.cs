/*
 * Holds the transcoding settings of a stream: target format, resolution and minimum frame update
 * period, the last two as optional values tagged with their configuration source. FromStream
 * builds them from an API stream description, Update merges a later request into existing
 * settings, and ToString reports them with the period turned back into frames per second.
 */
using System;
using System.Linq;
using Lantedor.Media.Gateway.Controllers;
using Lantedor.Media.Gateway.Controllers.Api;
using Lantedor.Utils;
using Lantedor.VideoSurveillance.Common;
using Lantedor.Media.Gateway.Utility;

namespace Lantedor.Media.Gateway
{
    class TranscodingParameters
    {
        #region Public Properties

        public OptionalParameter<Resolution> Resolution { get; }
        public OptionalParameter<TimeSpan> MinimumFrameRateUpdate { get; }
        public SupportedVideoFormat SupportedVideoFormat { get; }

        #endregion

        
        #region Constructors

        public TranscodingParameters(SupportedVideoFormat supportedVideoFormat, OptionalParameter<Resolution> resolution,  OptionalParameter<TimeSpan> minimumFrameRateUpdate)
        {
            SupportedVideoFormat = supportedVideoFormat;
            Resolution = resolution;
            MinimumFrameRateUpdate = minimumFrameRateUpdate;
        }
        #endregion
            
        #region Member Functions

        public TranscodingParameters Update(TranscodingParameters update)
        {
            // The format always comes from the update; resolution and update period are merged by
            // each OptionalParameter's own Update.
            return new TranscodingParameters(update.SupportedVideoFormat, Resolution.Update(update.Resolution), MinimumFrameRateUpdate.Update(update.MinimumFrameRateUpdate));
        }

        public static TranscodingParameters FromStream(Stream stream)
        {
            
            TranscodingParameters result = null;
            // Returns null when none of the stream's formats supports transcoding; the validity
            // check runs only when one does, and throws BadRequestException on failure.
            if (stream.SupportedVideoFormats.Any( f => f.SupportTranscoding()))
            {
                if (!stream.AreTranscodingParametersValid)
                {
                    throw new BadRequestException("Invalid transcoding parameters in stream object");
                }
                var resolution = stream.ResolutionSource == ConfigurationSource.UseSpecific
                    ? new OptionalParameter<Resolution>(new Resolution(stream.TranscodingWidth.Value, stream.TranscodingHeight.Value))
                    : new OptionalParameter<Resolution>(stream.ResolutionSource);
                    
                    // A specific frame rate is stored as the time between frames: 25 fps gives
                    // 1/25 = 0.04 s, i.e. 40 ms.
                    var minimumFrameRateUpdate = stream.FpsSource == ConfigurationSource.UseSpecific
                    ? new OptionalParameter<TimeSpan>(TimeSpan.FromSeconds(1/(double)stream.Fps))
                    : new OptionalParameter<TimeSpan>(stream.FpsSource);
                    result = new TranscodingParameters(stream.SelectedVideoFormat.Value,
                    resolution, minimumFrameRateUpdate);
            }

            return result;
        }
        

        public override string ToString()
        {
            // Reverses that conversion, 40 ms back to 25 fps; a zero period reports 0 rather than
            // dividing by zero.
            var fps = MinimumFrameRateUpdate.Value.TotalMilliseconds != 0 ? 1 / MinimumFrameRateUpdate.Value.TotalSeconds : 0;
            return $"VideoFormat: {SupportedVideoFormat}\r\n" +
                   $"Resolution: {Resolution.Value} from {Resolution.Source}\r\n" +
                   $"FrameRateUpdate: {fps} ({MinimumFrameRateUpdate.Value.ToLogSpan()}) from {MinimumFrameRateUpdate.Source}";
        }
        #endregion

    }
}
