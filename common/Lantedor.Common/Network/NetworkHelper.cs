using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Lantedor.Network
{
    public static class NetworkHelper
    {
        /// <summary>The first address of that family on an interface that is up (loopback last); the fallback when there is none.</summary>
        public static IPAddress GetLocalIPAddress(AddressFamily family, IPAddress fallback)
        {
            try
            {
                var addresses = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up)
                    .OrderBy(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                    .Select(a => a.Address)
                    .Where(a => a.AddressFamily == family);
                return addresses.FirstOrDefault() ?? fallback;
            }
            catch (NetworkInformationException)
            {
                return fallback;
            }
        }

        /// <summary>
        /// The addresses of the interface of that MAC address, or of every interface that is up
        /// when the MAC address is null or all zeros; none when no interface has it.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<IPAddress> GetLocalIPAddresses(PhysicalAddress mac)
        {
            var any = mac == null || mac.GetAddressBytes().All(b => b == 0);
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => any ? n.OperationalStatus == OperationalStatus.Up : n.GetPhysicalAddress().Equals(mac))
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                    .Select(a => a.Address)
                    .ToList();
            }
            catch (NetworkInformationException)
            {
                return Enumerable.Empty<IPAddress>();
            }
        }
    }
}
