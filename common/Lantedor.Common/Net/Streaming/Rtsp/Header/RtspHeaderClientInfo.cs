using System.Net;

namespace Lantedor.Net.Streaming.Rtsp.Header
{
    /// <summary>X-ClientInfo: the client's own (private) address, as it sees it behind a NAT.</summary>
    public class RtspHeaderClientInfo : RtspHeaderField
    {
        public const string HeaderName = "X-ClientInfo";

        public RtspHeaderClientInfo(string value)
            : base(HeaderName, value)
        {
            IPAddress address;
            PrivateAddress = IPAddress.TryParse(Value.Trim(), out address) ? address : null;
        }

        public IPAddress PrivateAddress { get; private set; }
    }
}
