/*
 * Describes one request for camera media: the camera, the stream usage, the output format and the
 * formats the client accepts, optional transcoding settings, an optional time range and several
 * playback flags. Each constructor serves one entry path: an RTSP URI, an API call with
 * transcoding, an API call with an optional seek time, or a copy of an existing request with a new
 * range. ToString lists the values over several lines for logs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Lantedor.Media.Gateway.Controllers.Api;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Media.Rendering.Engine.Factory;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Utils;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Definitions;
using Stream = Lantedor.Media.Gateway.Controllers.Api.Stream;

namespace Lantedor.Media.Gateway
{
    /// <summary>
    /// With DataContract serialization only the members marked DataMember, CameraId and
    /// StreamUsage, are written; every other value is lost in a round trip.
    /// </summary>
    [DataContract]
    public class StreamRequest
    {

        #region Public Properties

        /// <summary>
        /// The GUID of the camera to which this request refers.
        /// </summary>
        [DataMember]
        public Guid CameraId { get; private set; }

        /// <summary>
        /// What type of stream is requested.  Derived from StreamBase.
        /// </summary>
        [DataMember]
        public RequestedStreamUsage StreamUsage { get; set; }

        internal TranscodingParameters TranscodingParameters { get; }

        public SupportedVideoFormat Format { get; }
        public bool ResetMseOnSeek { get; }

        /// <summary>
        /// If this request is a local file it is the path to the file.  Null otherwise.
        /// </summary>
        public string File { get;  }

        /// <summary>
        /// Request to override Video Rendering Engine decision factory for external dll use.
        /// </summary>
        public IRenderingEngineFactory RenderingEngineFactoryOverride { set; get; }

        /// <summary>
        /// A DateTime that can be used to override the start time of the first RTP packet.  This happens in the case of local and remote files.
        /// </summary>
        public DateTime RangeOverride { get; }


        /// <summary>
        /// Specifies a start and end time to the requested media feed.   For playback streams it is used to issue steps and seek commands to the VideoClient.
        /// </summary>   
        public StreamRequestTime Range { get; }

        /// <summary>
        /// The user identifier.
        /// </summary>
        public Guid UserGuid { get; }
        
        public PlaySpeed PlaySpeedChange { get; set; }
        /// <summary>
        /// RangeOverride keeps DateTime.MinValue when no override was given: only the URI and copy
        /// constructors set it, and RtspServerUri starts from MinValue.
        /// </summary>
        public bool HasRangeOverride => RangeOverride != DateTime.MinValue;
        public bool IsPlaybackRequest => StreamUsage.IsPlayback();
        /// <summary>
        /// Instances start with an empty list that each constructor fills; the list itself is never
        /// replaced.
        /// </summary>
        public List<SupportedVideoFormat> SupportedVideoFormats { get; } = new List<SupportedVideoFormat>();

        public bool ForcePlay { set; get; }
        public Generation Generation { set; get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Built from a parsed RTSP URI: the output is always RTP, the accepted list holds only
        /// RTP, and Range stays null.
        /// </summary>
        public StreamRequest(RtspServerUri clientRequest, Guid scUserId)
        {
            CameraId = clientRequest.Camera;
            StreamUsage = clientRequest.StreamUsage;
            File = clientRequest.File;
            RangeOverride = clientRequest.RangeOverride;
            UserGuid = scUserId;
            Format = SupportedVideoFormat.Rtp;
            SupportedVideoFormats.Add(Format);
        }

        internal StreamRequest(Guid cameraId, RequestedStreamUsage streamUsage,  TranscodingParameters transcodingParameters, Guid scUserId, SupportedVideoFormat format, List<SupportedVideoFormat> matchingFormats, bool resetMseOnReset)
        {
            CameraId = cameraId;
            StreamUsage = streamUsage;
            TranscodingParameters = transcodingParameters;
            UserGuid = scUserId; 
            Format = format;
            // Format is stored separately and is not added to this list here, unlike in the other
            // constructors.
            SupportedVideoFormats.AddRange(matchingFormats);
            // The resetMseOnReset argument is what sets ResetMseOnSeek.
            ResetMseOnSeek = resetMseOnReset;
        }

        internal StreamRequest(Guid cameraId, RequestedStreamUsage streamUsage, Guid scUserId, SupportedVideoFormat format, DateTime? seekTime=null, bool resetMseOnSeek=false)
        {
            CameraId = cameraId;
            StreamUsage = streamUsage;
            UserGuid = scUserId;
            Format = format;
            ResetMseOnSeek = resetMseOnSeek;
            SupportedVideoFormats.Add(Format);

            // A seek time becomes an absolute range with no end, for example seek T gives [T,
            // DateTime.MaxValue]; without one Range stays null.
            if (seekTime != null)
            {
                Range = new StreamRequestTime(seekTime.Value, DateTime.MaxValue);
            }

        }

        /// <summary>
        /// Copies the request with a new range. The format list is copied into a new list, so the
        /// two requests do not share it. TranscodingParameters, ForcePlay, Generation and
        /// AwaitFirstFrame are not copied and take their defaults (null, false, default and true).
        /// </summary>
        public StreamRequest(StreamRequest streamRequest, StreamRequestTime range)
        {
            CameraId = streamRequest.CameraId;
            StreamUsage = streamRequest.StreamUsage;
            File = streamRequest.File;
            RangeOverride = streamRequest.RangeOverride;
            UserGuid = streamRequest.UserGuid;
            Range = range;
            Format = streamRequest.Format;
            PlaySpeedChange = streamRequest.PlaySpeedChange;
            RenderingEngineFactoryOverride = streamRequest.RenderingEngineFactoryOverride;
            SupportedVideoFormats.AddRange(streamRequest.SupportedVideoFormats);
            ResetMseOnSeek = streamRequest.ResetMseOnSeek;
        }

        #endregion

        #region Member Functions

        public bool AwaitFirstFrame { set; get; } = true;

        public override string ToString()
        {
            var result = new StringBuilder();
            result.AppendLine($"{CameraId}\\{StreamUsage}");
            if (TranscodingParameters != null)
            {
                result.AppendLine($"EncodingParameters: {TranscodingParameters}");
            }
            result.AppendLine($"File: {File}");
            result.AppendLine($"Range: {Range}");
            result.AppendLine($"RangeOverride: {RangeOverride}");
            result.AppendLine($"SpeedChange: {PlaySpeedChange}");
            
            result.AppendLine($"UserGuid: {UserGuid}");
            result.AppendLine($"FormatConversion: {Format}");
            result.AppendLine($"SpeedChange: {PlaySpeedChange}");
            result.AppendLine($"ResetMseOnSeek: {ResetMseOnSeek}");
        return result.ToString();
        }

        #endregion

    }

}
