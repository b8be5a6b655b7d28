using System.Net;
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.StreamManagement.StreamingStatus
{
    /// <summary>One consumer a redirector sends to: transport, RTSP session and the consumer's end points.</summary>
    public class NetworkOutputStatus
    {
        public NetworkTransports NetworkTransport { get; set; }

        public string Session { get; set; }

        public IPEndPoint RemoteEndPoint { get; set; }

        public IPEndPoint RemoteRtpEndPoint { get; set; }
    }
}
