using System.Net;
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.StreamManagement.StreamingStatus
{
    /// <summary>How a redirector receives its stream: transport, RTSP session and its local end points.</summary>
    public class NetworkInputStatus
    {
        public NetworkTransports NetworkTransport { get; set; }

        public string Session { get; set; }

        public IPEndPoint LocalIpEndPoint { get; set; }

        public IPEndPoint LocalRtpIpEndPoint { get; set; }
    }
}
