using System.Net;

namespace Lantedor.Net
{
    public static class EndPointStringExtensions
    {
        /// <summary>"address:port" as an end point; null when it is not one.</summary>
        public static IPEndPoint Parse(this string value)
        {
            return IpEndPointHelpers.Parse(value);
        }

        public static bool IsIPv6(this IPAddress address)
        {
            return address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
        }
    }
}
