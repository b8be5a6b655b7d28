/*
 * Hands out IPv4 multicast addresses starting from a base address, and keeps a list of those given
 * out so that none is returned twice until it is released. GetNextAvailableAddress counts upward
 * from the base, skips addresses already in the list, and records the one it returns.
 * ReleaseAddress and ReleaseAll remove entries from the list, and Status reports it. Each method
 * that reads or changes the list locks on the base address object.
 */
using System.Collections.Generic;
using System.Net;
using Lantedor.Diagnostics.Logging;
using System;
using System.Text;
using Lantedor.Net;

namespace Lantedor.Media.Gateway.Utility
{
    #region class AddressManager

    /// <summary>
    /// Utility class to manage consumption of ip address
    /// </summary>
    public class AddressManager
    {
        /// <summary>
        /// Addresses are found with a linear Contains, which compares IPAddress values rather than
        /// references.
        /// </summary>
        private readonly List<IPAddress> m_allocatedAddress = new List<IPAddress>();
        private readonly IPAddress m_baseMulticastAddress;
        private readonly IInstanceLogger m_logger;

        /// <summary>
        /// Default ctor.
        /// </summary>
        /// <param name="baseAddress">Base address</param>
        public AddressManager(IPAddress baseAddress)
        {
            Guard.ArgumentNotNull(baseAddress, nameof(baseAddress));
            if (baseAddress.IsIPv6())
            {
                throw new ArgumentException("This object doesn't support IPv6 yet.");
            }

            // Runs after the IPv6 check, so only IPv4 addresses are tested for the multicast
            // range.
            if (!baseAddress.IsMulticast())
            {
                throw new ArgumentException("Ipv4 multicast addresss required (between 224.0.0.0 and 239.255.255.255)");
            }
            m_baseMulticastAddress = baseAddress;

            m_logger = GlobalLogManager.CreateInstanceLogger(this);
        }

        /// <summary>
        /// Gets an address that is not used.
        /// </summary>
        /// <returns>An avaibale Ip address.</returns>
        public IPAddress GetNextAvailableAddress()
        {
            // The search restarts at the base on every call, so a released low address is handed
            // out again before higher ones.
            IPAddress candidate = m_baseMulticastAddress;
            m_logger.TraceInformation("GetNextAvailableAddress");
            lock (m_baseMulticastAddress)
            {
                while (m_allocatedAddress.Contains(candidate))
                {
                    byte[] bytes = candidate.GetAddressBytes();
                    bytes[3]++;
                    if (bytes[3] == 0)
                    {
                        bytes[2]++;
                        if (bytes[2] == 0)
                        {
                            bytes[1]++;
                            if (bytes[1] == 0)
                            {
                                bytes[0]++;
                                if (bytes[0] >= 240)
                                {
                                    bytes[0] = 224;
                                }
                            }
                        }
                    }
                    candidate = new IPAddress(bytes);
                }
                m_logger.TraceInformation("GetNextAvailableAddress result = {0}", candidate.ToString());
                m_allocatedAddress.Add(candidate);

                return candidate;
            }
        }

        /// <summary>
        /// Releases a given address.
        /// </summary>
        /// <param name="address">The Ip address to release.</param>
        public void ReleaseAddress(IPAddress address)
        {
            m_logger.TraceInformation("ReleaseAddress {0}", address.ToString());
            lock (m_baseMulticastAddress)
            {
                // Removing an address that is not in the list leaves the list unchanged.
                m_allocatedAddress.Remove(address);
            }
        }

        /// <summary>
        /// Release all addresses managed by this class.
        /// </summary>
        public void ReleaseAll()
        {
            m_logger.TraceInformation("ReleaseAll");
            lock (m_baseMulticastAddress)
            {
                m_allocatedAddress.Clear();
            }
        }

        /// <summary>
        /// Builds a multi-line report: the base address, the number of assigned addresses, then
        /// each assigned address on its own tab-indented line.
        /// </summary>
        public string Status()
        {
            var builder = new StringBuilder();
            builder.AppendLine("Base multicast address: {0}", m_baseMulticastAddress);
            lock (m_baseMulticastAddress)
            {
                builder.AppendLine("{0} multicast addresses assigned:", m_allocatedAddress.Count);
                foreach (IPAddress address in m_allocatedAddress)
                {
                    builder.AppendLine("\t{0}", address);
                }
            }
            return builder.ToString();
        }
    }

    #endregion
}
