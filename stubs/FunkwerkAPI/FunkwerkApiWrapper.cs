// Stand-in for FunkwerkAPI.FunkwerkApiWrapper, the managed wrapper of Funkwerk's VNS encoder API,
// which no package registry serves. The wire protocol the real wrapper speaks to the encoder cannot be
// worked out from the driver's calls, so this is a plain stand-in that talks to no device: it keeps the
// units registered in this process and the streams they were told to send, and refuses (nonzero) a call
// on a unit that was not registered, a stream that was not started, or a destination it cannot use.
// Only the four members that 015_FunkwerkUnitDriver calls are here; each returns 0 for OK.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace FunkwerkAPI
{
    public static class FunkwerkApiWrapper
    {
        private const int Ok = 0;
        private const int Refused = -1;

        private static readonly object s_lock = new object();
        private static readonly HashSet<string> s_units = new HashSet<string>();
        private static readonly Dictionary<string, IPEndPoint> s_streams = new Dictionary<string, IPEndPoint>();

        public static int RegisterVNS(string ipAddress, string userName, string password)
        {
            if (!IsIPv4(ipAddress))
            {
                return Refused;
            }

            lock (s_lock)
            {
                s_units.Add(ipAddress);
            }
            return Ok;
        }

        public static int PingUnit(string ipAddress)
        {
            lock (s_lock)
            {
                return s_units.Contains(ipAddress ?? string.Empty) ? Ok : Refused;
            }
        }

        public static int StartStream(string ipAddress, int streamIndex, string destination, int port, bool multicast)
        {
            IPAddress address;
            if (streamIndex < 0 || port <= IPEndPoint.MinPort || port > IPEndPoint.MaxPort
                || !IPAddress.TryParse(destination ?? string.Empty, out address) || address.AddressFamily != AddressFamily.InterNetwork
                || multicast != IsMulticast(address))
            {
                return Refused;
            }

            lock (s_lock)
            {
                if (!s_units.Contains(ipAddress ?? string.Empty))
                {
                    return Refused;
                }
                s_streams[Key(ipAddress, streamIndex)] = new IPEndPoint(address, port);
            }
            return Ok;
        }

        public static int StopStream(string ipAddress, int streamIndex)
        {
            lock (s_lock)
            {
                return s_streams.Remove(Key(ipAddress, streamIndex)) ? Ok : Refused;
            }
        }

        private static bool IsIPv4(string text)
        {
            IPAddress address;
            return IPAddress.TryParse(text ?? string.Empty, out address) && address.AddressFamily == AddressFamily.InterNetwork;
        }

        private static bool IsMulticast(IPAddress address)
        {
            return (address.GetAddressBytes()[0] & 0xF0) == 0xE0;
        }

        private static string Key(string ipAddress, int streamIndex)
        {
            return ipAddress + "/" + streamIndex;
        }
    }
}
