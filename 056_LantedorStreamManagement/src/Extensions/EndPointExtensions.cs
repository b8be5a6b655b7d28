/*
 * Turns endpoints into text. A DnsEndPoint goes through the DnsEndPoint extension, an IPv6
 * endpoint becomes "[address]:port" using ToLongString, and any other endpoint uses its own
 * ToString.
 */
using System.Net;
using System.Net.Sockets;
using Lantedor.Net;

namespace Lantedor.StreamManagement.Extensions
{
    public static class EndPointExtensions
    {
        public static string ToStandardizedString(this EndPoint endPoint)
        {
            var dnsEndPoint = endPoint as DnsEndPoint;
            if (dnsEndPoint != null)
            {
                return dnsEndPoint.ToStandardizedString();
            }

            if (endPoint.AddressFamily == AddressFamily.InterNetworkV6)
            {
                var ipEndPoint = (IPEndPoint)endPoint;
                return "[" + ipEndPoint.Address.ToLongString() + "]:" + ipEndPoint.Port;
            }
            return endPoint.ToString();
        }

        public static string GetAddressString(this EndPoint endPoint)
        {
            var dnsEndPoint = endPoint as DnsEndPoint;
            if (dnsEndPoint != null)
            {
                return dnsEndPoint.Host;
            }

            // Any endpoint that is not a DnsEndPoint must be an IPEndPoint, because the cast fails
            // for other EndPoint types.
            return ((IPEndPoint) endPoint).Address.ToLongString();
        }
    }
}
