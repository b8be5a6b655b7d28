using Lantedor.DateTimeUtils;
using Lantedor.Media.Gateway.Streaming;
using Lantedor.Synergis.Common.Definitions.Secure;
using Lantedor.VideoSurveillance.BusinessObjects;
using System;
using System.Text;
using Newtonsoft.Json;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Utils;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Interfaces.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Lantedor.Media.Streaming;
using Lantedor.VideoSurveillance.Factory;

namespace Lantedor.Media.Gateway.Controllers.Api
{
    /// <summary>
    /// Represents a data structure that defines a time lapse with a begin and end date (Not necessarily in order)
    /// </summary>
    public class SerializableDateTimeSpan
    {
        /// <summary>
        /// Gets or sets the begin date of this time period.
        /// </summary>
        [DataMember(Name = "start", IsRequired = true, Order = 1)]
        public DateTime Start { get; set; }

        /// <summary>
        /// Gets or sets the end date of this time period.
        /// Must be greater than BeginTime.
        /// </summary>
        [DataMember(Name = "end", IsRequired = true, Order = 2)]
        public DateTime End { get; set; }

        /// <summary>
        /// Ensures the the DateTimeSpan instance is configured correctly. Throws an the appropriate
        /// exception on error.
        /// </summary>
        public bool Validate()
        {
            // Equal start and end times pass, so an empty span is valid.
            if (Start > End)
            {
                throw new ArgumentException("start time must be before the end time");
            }

            return true;
        }

        /// <summary>
        /// Determines if the time parameter is contained within the current DateTime object
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool ContainsTime(DateTime value)
        {
            // Inclusive or exclusive ends follow DateTimeRange.ContainsTime.
            return new DateTimeRange(Start, End).ContainsTime(value);
        }

        /// <summary>
        /// Sanitize to Utc if local time.
        /// </summary>
        public void SanitizeUtcTime()
        {
            // Only local times are converted to UTC, so the span's meaning does not change before
            // comparisons.
            Start = Start.ToUtcIfLocal();
            End = End.ToUtcIfLocal();
        }

        /// <summary>
        /// For debug purpose. 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return $"[{Start.ToLogTime(true)} - {End.ToLogTime(true)}]";
        }
    }

    /// <summary>
    /// Basic data structure for references streaming elements.
    /// </summary>
    [DataContract]
    public class Stream
    {
        /// <summary>
        /// Unique network identifier of the stream.
        /// </summary>
        [DataMember]
        public Guid StreamId { get; set; }
        
        /// <summary>
        /// Selected video format of the stream.
        /// </summary>
        [DataMember(Order = 2)]
        public SupportedVideoFormat? SelectedVideoFormat { get; set; }

        /// <summary>
        /// All supported video formats.
        /// </summary>
        [DataMember]
        public List<SupportedVideoFormat> SupportedVideoFormats { get; set; } = new List<SupportedVideoFormat>();

        /// <summary>
        /// Guid of the camera entity ni the SDK.
        /// </summary>
        [DataMember]
        public Guid Camera { get; set; }

        /// <summary>
        /// Usage of the stream in live.
        /// </summary>
        [DataMember(Order = 3)]
        public StreamUsage? LiveStreamUsage { get; set; }

        /// <summary>
        /// Client's SignalR connection Id.
        /// </summary>
        [DataMember]
        public string SignalRConnectionId { get; set; }

        /// <summary>
        /// Only used in loop playback
        /// </summary>
        [DataMember]
        public SerializableDateTimeSpan Loop { get; set; }

        /// <summary>
        /// Timeline(s) requested.
        /// </summary>
        [DataMember]
        public SerializableDateTimeSpan Timeline { get; set; }

        /// <summary>
        /// Check if the camera of the stream has a timeline
        /// </summary>
        [DataMember]
        public bool? HasTimeline { get; set; }

        /// <summary>
        /// User agent identifying the client app.
        /// </summary>
        [DataMember]
        public string UserAgent { get; set; }
       
        /// <summary>
        /// Indicates how to compute final resolution.
        /// If value is <c>UseSpecific</c>, then <c>PreferencesTranscodingWidth</c> and <c>PreferencesTranscodingHeight</c> must be both a valid value.
        /// </summary>
        [DataMember]
        public ConfigurationSource ResolutionSource { get; set; }

        /// <summary>
        /// Indicates the output resolution preference width. Used only when ResolutionSource is Specific
        /// </summary>
        [DataMember]
        public int? TranscodingWidth { get; set; }

        /// <summary>
        /// Indicates the output resolution preference height. Used only when ResolutionSource is Specific
        /// </summary>
        [DataMember]
        public int? TranscodingHeight { get; set; }

        /// <summary>
        /// Indicates how to compute final FPS.
        /// If value is <c>UseSpecific</c>, then <c>PreferencesFps</c> must be a valid value.
        /// </summary>
        [DataMember]
        public ConfigurationSource FpsSource { get; set; }
        
        /// <summary>
        /// Indicates the output frame rate preference. Used only when FpsSource is Specific
        /// </summary>
        [DataMember]
        public double? Fps { get; set; }
        
        /// <summary>
        /// Indicates the playback speed multiplier in timeline selection mode. 
        /// If Speed is 1, it's default rate.
        /// </summary>
        [DataMember]
        public double? Speed { get; set; }

        /// <summary>
        /// A source of Unspecified fails validation. Server-default and input-stream sources fail
        /// if explicit values are also given. A specific source needs values above the minimums.
        /// </summary>
        public bool AreTranscodingParametersValid
        {
            get
            {
                switch (ResolutionSource)
                {
                    case ConfigurationSource.Unspecified:
                        return false;
                    case ConfigurationSource.UseServerDefault:
                    case ConfigurationSource.UseInputStream:
                        // Rejected only when both dimensions are set; a single width or height
                        // alone passes.
                        if (TranscodingWidth != null && TranscodingHeight != null)
                            return false;
                        break;

                    case ConfigurationSource.UseSpecific:
                        // A null dimension compares false, so a missing value is not rejected
                        // here. The size must be above 32, so 32x32 itself fails.
                        if (TranscodingHeight <= 32 || TranscodingWidth <= 32)
                            return false;
                        break;
                }

                switch (FpsSource)
                {
                    case ConfigurationSource.Unspecified:
                        return false;
                    
                    case ConfigurationSource.UseServerDefault:
                    case ConfigurationSource.UseInputStream:
                        if (Fps != null)
                            return false;
                        break;

                    case ConfigurationSource.UseSpecific:
                        // A null Fps compares false and passes; only zero or negative values are
                        // rejected.
                        if (Fps <= 0.0)
                            return false;
                        break;
                }

                return true;
            }
        }

        // Some browsers don't like the MSE messages we send to them on seek.
        public bool ResetMseOnSeek
        {
            get
            {
                // Plain substring checks on the user agent string; a null UserAgent never asks for
                // an MSE reset.
                return UserAgent != null && (UserAgent.Contains("MSIE") || UserAgent.Contains("Trident") || UserAgent.Contains("Edge"));
            }
        }

        [DataMember]
        public int Generation { get; set; }

        /// <summary>
        /// Sanitize to Utc if local time.
        /// </summary>
        internal void SanitizeUtcTime()
        {
            Loop?.SanitizeUtcTime();
            Timeline?.SanitizeUtcTime();
        }

        /// <summary>
        /// Clone this stream and return a new instance
        /// </summary>
        /// <returns></returns>
        public Stream Clone()
        {
            // The format list is copied. Loop and Timeline are shared references, and UserAgent
            // and HasTimeline are not carried over.
            return new Stream
            {
                StreamId = StreamId,
                SelectedVideoFormat = SelectedVideoFormat,
                SupportedVideoFormats = SupportedVideoFormats.ToList(),
                Camera = Camera,
                LiveStreamUsage = LiveStreamUsage,
                SignalRConnectionId = SignalRConnectionId,
                Loop = Loop,
                Timeline = Timeline,
                Speed = Speed,
                ResolutionSource = ResolutionSource,
                TranscodingWidth = TranscodingWidth,
                TranscodingHeight = TranscodingHeight,
                FpsSource = FpsSource,
                Fps = Fps,
                Generation = Generation
            };
        }

        /// <summary>
        /// Informational to summarize a stream.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // SelectedVideoFormat and the connection id may be null and then show as empty text.
            StringBuilder sb = new StringBuilder($"{Camera}/{StreamId} in {SelectedVideoFormat} (SignalR: {SignalRConnectionId}, UserAgent: {UserAgent})");
            StringBuilder extraInfo = new StringBuilder();
            if (SupportedVideoFormats != null)
            {
                extraInfo.Append($" Supported formats: [{SupportedVideoFormats.StringJoin(", ")}]");
            }
            if (LiveStreamUsage != null)
            {
                extraInfo.Append($" LiveStreamUsage {LiveStreamUsage}");
            }
            if (Speed != null)
            {
                extraInfo.Append($" at {Speed}x");
            }
            // Nullable ints compared with 0, so null values pass this check and print as empty
            // text.
            if (TranscodingWidth != 0 && TranscodingHeight != 0)
            {
                extraInfo.Append($" in {TranscodingWidth}x{TranscodingHeight} from {ResolutionSource}");
            }
            // A null Fps is not equal to 0, so this part is also written when no rate was given.
            if (Fps != 0)
            {
                extraInfo.Append($" {Fps} fps from {FpsSource}");
            }
            if (Loop != null)
            {
                extraInfo.Append($" [{Loop}]");
            }
            extraInfo.Append($" Gen#{Generation}");
            // AppendLine makes the result end with a newline.
            sb.AppendLine(extraInfo.ToString());

            return sb.ToString();
        }
    }

    /// <summary>
    /// Extensions for Lantedor.Media.Gateway.Controllers.Api classes
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Are we able to transcode to this format?
        /// </summary>
        /// <param name="supportedVideoFormat">The video format to check.</param>
        /// <returns>True if <paramref name="supportedVideoFormat"/> is supported for transcoding.</returns>
        public static bool SupportTranscoding(this SupportedVideoFormat supportedVideoFormat)
        {
            // Mjpeg is the only format that can be transcoded to; every other format returns
            // false.
            return supportedVideoFormat == SupportedVideoFormat.Mjpeg;
        }
    }
}
