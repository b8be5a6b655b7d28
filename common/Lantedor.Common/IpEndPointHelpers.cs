using System.Net;
using Lantedor.Network;

namespace Lantedor
{
    public static class IpEndPointHelpers
    {
        /// <summary>"address[:port]" as an end point (the default port when none is given); null when it is not one.</summary>
        public static IPEndPoint Parse(string value, int defaultPort = 0)
        {
            string host;
            int port;
            IPAddress address;
            if (!EndPointHelper.SplitAddress(value, out host, out port) || !IPAddress.TryParse(host, out address))
                return null;
            return new IPEndPoint(address, port == 0 ? defaultPort : port);
        }
    }
}
