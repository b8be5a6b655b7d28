// Written from its callers in 051 (the media file importer and the packetizers it drives): the RTP
// payload type of a media type.
using System;
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.Net.Streaming.Rtp
{
    public static class PayloadTypeHelper
    {
        /// <summary>26 (JPEG, RFC 2435) for motion JPEG; the first dynamic type, 96, for the others.</summary>
        public static int GetPayloadType(Guid mediaType)
        {
            return mediaType == StreamingType.Mjpeg ? 26 : 96;
        }
    }
}
