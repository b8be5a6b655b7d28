/*
 * Extension tests on IPAddress; an IPv4 address is multicast when the top four bits of its first
 * byte are 1110, e.g. 239 & 0xF0 = 224 (0xE0), while 240 gives 0xF0.
 */
using System.Net;
using System.Net.Sockets;

namespace Lantedor
{
    public static class IPAddressHelpers
    {
        public static bool IsIPv6(this IPAddress address) => address.AddressFamily == AddressFamily.InterNetworkV6;

        /// <summary>True for 224.0.0.0/4 and ff00::/8.</summary>
        public static bool IsMulticast(this IPAddress address)
        {
            return address.AddressFamily == AddressFamily.InterNetworkV6
                ? address.IsIPv6Multicast
                : (address.GetAddressBytes()[0] & 0xF0) == 0xE0;
        }
    }
}
