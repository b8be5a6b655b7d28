// How a requested stream is to be delivered; written from its callers (OverlaySetupRequest).
using System.Net;

namespace Lantedor.Archiver.AnalogMonitorController.Common
{
    public class StreamingInfo
    {
        /// <summary>Where the stream is delivered (null: on the RTSP connection itself).</summary>
        public IPEndPoint EndPoint { get; set; }
        public bool IsMulticast { get; set; }
    }
}
