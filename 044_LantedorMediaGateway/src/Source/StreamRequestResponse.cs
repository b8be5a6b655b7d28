/*
 * Carries the outcome of a stream request: whether video is available, the RTP info and requested
 * time when it is, and an optional exception. Instances are not changed after creation;
 * WithException builds a copy instead, so the shared VideoUnavailable instance is never altered.
 */
using System;
using Lantedor.Media.Gateway.Utility;

namespace Lantedor.Media.Gateway.Source
{

    class StreamRequestResponse
    {
        public bool IsVideoAvailable { get; private set; }
        public RtpInfo RtpInfo { get; private set; }
        public StreamRequestTime StreamRequestTime { get; private set; }
        public Exception VideoRequestException { get; private set; }

        /// <summary>
        /// Shared instance with every property at its default: no RtpInfo, no time and no
        /// exception.
        /// </summary>
        public static readonly StreamRequestResponse VideoUnavailable = new StreamRequestResponse
        {
            IsVideoAvailable = false
        };


        private StreamRequestResponse()
        {

        }

        public StreamRequestResponse(RtpInfo rtpInfo, StreamRequestTime streamRequestTime=null)
        {
            IsVideoAvailable = true;
            RtpInfo = rtpInfo;
            StreamRequestTime = streamRequestTime;
        }

        public StreamRequestResponse WithException(Exception e)
        {
            var response = new StreamRequestResponse
            {
                IsVideoAvailable = IsVideoAvailable,
                RtpInfo = RtpInfo,
                StreamRequestTime = StreamRequestTime,
                VideoRequestException = e
            };
            return response;
        }


    }
}
