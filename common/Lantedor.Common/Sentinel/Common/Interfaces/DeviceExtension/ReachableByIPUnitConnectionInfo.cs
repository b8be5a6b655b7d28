/*
 * Holds how to reach a unit over IP as an end point plus a list of addresses, each either an IP
 * address or a host name.
 */
using System.Collections.Generic;
using System.Net;

namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    /// <summary>How a unit reached over IP is reached: its end point and its addresses, the first one tried first.</summary>
    public class ReachableByIPUnitConnectionInfo : IReachableByIPUnitConnectionInfo
    {
        public IPEndPoint EndPoint { get; set; }
        /// <summary>
        /// Get-only and created empty, so callers fill this list by adding to it rather than
        /// replacing it.
        /// </summary>
        public IList<AddressInfo> Addresses { get; } = new List<AddressInfo>();

        /// <summary>
        /// Has no members, so a reader tells the two address kinds apart by their type.
        /// </summary>
        public abstract class AddressInfo
        {
        }

        public sealed class IpAddressUnitConnectionInfo : AddressInfo
        {
            public IpAddressUnitConnectionInfo(IPAddress address)
            {
                IPAddress = address;
            }

            public IPAddress IPAddress { get; }
        }

        public sealed class HostnameUnitConnectionInfo : AddressInfo
        {
            public HostnameUnitConnectionInfo(string hostname)
            {
                Hostname = hostname;
            }

            public string Hostname { get; }
        }
    }
}
