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
    }
}
