using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Lantedor.Net
{
    /// <summary>Hands out the next UDP port to try, given the ports that must not be used.</summary>
    public interface IPortDispenser
    {
        /// <summary>The next free port, or -1 when none is left.</summary>
        int GetNextPort(ICollection<int> exclusions);

        /// <summary>Where the next search starts; nothing is reserved.</summary>
        int PeekNextPort();
    }

    /// <summary>Finds a UDP port that nobody on this machine has bound.</summary>
    public static class UdpPortProvider
    {
        /// <summary>
        /// Searches [<paramref name="minPort"/>, <paramref name="maxPort"/>] from
        /// <paramref name="startPort"/> upward, wrapping to <paramref name="minPort"/>, and returns
        /// the first port that is in no exclusion list and can be bound for UDP on
        /// <paramref name="address"/> (any address when null). Returns -1 when none can.
        /// </summary>
        public static int GetFreePort(int minPort, int maxPort, int startPort, IPAddress address = null, IEnumerable<IEnumerable<int>> exclusionLists = null)
        {
            if (minPort < IPEndPoint.MinPort || maxPort > IPEndPoint.MaxPort || minPort > maxPort)
            {
                return -1;
            }
            if (startPort < minPort || startPort > maxPort)
            {
                startPort = minPort;
            }

            var excluded = new HashSet<int>((exclusionLists ?? Enumerable.Empty<IEnumerable<int>>()).Where(l => l != null).SelectMany(l => l));
            int count = maxPort - minPort + 1;
            for (int i = 0; i < count; i++)
            {
                int port = minPort + (startPort - minPort + i) % count;
                if (port == 0 || excluded.Contains(port))
                {
                    continue;
                }
                if (IsFree(port, address ?? IPAddress.Any))
                {
                    return port;
                }
            }
            return -1;
        }

        private static bool IsFree(int port, IPAddress address)
        {
            try
            {
                using (var socket = new Socket(address.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
                {
                    // Without address reuse (Mono turns it on by default) the bind fails while
                    // any other socket holds the port.
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
                    socket.Bind(new IPEndPoint(address, port));
                }
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }

    public static class IPAddressExtensions
    {
        /// <summary>The full text of an address: IPv6 without the zero compression.</summary>
        public static string ToLongString(this IPAddress address)
        {
            if (address.AddressFamily != AddressFamily.InterNetworkV6)
            {
                return address.ToString();
            }
            var bytes = address.GetAddressBytes();
            var groups = new string[8];
            for (int i = 0; i < 8; i++)
            {
                groups[i] = ((bytes[2 * i] << 8) | bytes[2 * i + 1]).ToString("x4");
            }
            var text = string.Join(":", groups);
            return address.ScopeId != 0 ? text + "%" + address.ScopeId : text;
        }
    }
}

namespace Lantedor.Net
{
    public static class IpEndPointHelpers
    {
        /// <summary>Reads "address:port", with IPv6 addresses in brackets ("[::1]:554").</summary>
        public static IPEndPoint Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) throw new FormatException("An end point needs an address and a port.");
            text = text.Trim();
            int colon = text.LastIndexOf(':');
            int bracket = text.LastIndexOf(']');
            if (colon <= 0 || colon < bracket) throw new FormatException("No port in end point '" + text + "'.");
            var host = text.Substring(0, colon).Trim('[', ']');
            int port;
            IPAddress address;
            if (!IPAddress.TryParse(host, out address)) throw new FormatException("Invalid address in end point '" + text + "'.");
            if (!int.TryParse(text.Substring(colon + 1), out port) || port < IPEndPoint.MinPort || port > IPEndPoint.MaxPort) throw new FormatException("Invalid port in end point '" + text + "'.");
            return new IPEndPoint(address, port);
        }
    }
}
