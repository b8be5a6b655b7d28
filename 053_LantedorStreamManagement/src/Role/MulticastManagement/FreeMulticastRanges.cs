/*
 * Tracks which multicast IP addresses are still free for each UDP port and hands them out or takes
 * them back. Every port gets its own RangeList of free addresses, which starts as one range from
 * MinIp to MaxIp. When AssignUniqueMulticastIPAddress is set, ports added after the first share
 * the first port's list, so one allocation removes that address for all of them. IPRangeDataHelper
 * teaches the generic RangeList how to compare IP addresses and step them by one. Each public
 * method locks the dictionary; Monitor locks are re-entrant, so the nested locking in
 * GetFreeRangeListForPort and IsFreeAddress does not deadlock.
 */
namespace Lantedor.StreamManagement.Role.MulticastManagement
{
    using Lantedor.StreamManagement.Role.Interfaces;
    using System.Collections.Generic;
    using System.Net;
    using System;
    using System.Linq;
    using System.Text;
    using Lantedor.StreamManagement.Role.Extensions;

    public class FreeMulticastRanges
    {
        #region IRangeDataHelper
        /// <summary>
        /// Supplies RangeList with ordering through IPAddress.CompareTo, stepping by one through
        /// the Decrements and IncrementsBy extensions, and IPRange construction.
        /// </summary>
        private class IPRangeDataHelper : IRangeDataHelper<IPAddress>
        {
            public int Compare(IPAddress first, IPAddress next)
            {
                return first.CompareTo(next);
            }

            public IRange<IPAddress> CreateRange(IPAddress start, IPAddress end)
            {
                return new IPRange(start, end);
            }

            public IPAddress Decrements(IPAddress value)
            {
                return value.Decrements();
            }

            public IPAddress Increments(IPAddress value)
            {
                return value.IncrementsBy(1);
            }
        }
        #endregion

        /// <summary>
        /// Maps a port number to its list of free address ranges. With unique assignment on,
        /// several keys can point at the same RangeList instance. It also serves as the lock object
        /// for every public method.
        /// </summary>
        private readonly Dictionary<int, RangeList<IPAddress>> m_freeIPRangesForPorts;

        //address block setup
        public IPAddress MaxIp { get; private set; }

        //address block setup
        public IPAddress MinIp { get; private set; }

        /// <summary>
        /// Fixed at construction, because GetFreeRangeListForPort only reads it when a port is
        /// first seen.
        /// </summary>
        public bool AssignUniqueMulticastIPAddress { get; private set; }

        public override string ToString()
        {
            StringBuilder ipRangesAsString = new StringBuilder();
            ipRangesAsString.AppendLine("---------------------------------------------");
            ipRangesAsString.AppendLine("Free Muticast Ip Ranges per port");
            ipRangesAsString.AppendLine("---------------------------------------------");

            // Holding the lock keeps the listing consistent while other threads allocate or free
            // addresses.
            lock (m_freeIPRangesForPorts)
            {
                foreach (var freeIPRangesForPort in m_freeIPRangesForPorts)
                {
                    ipRangesAsString.AppendFormat("Port:{0}\n", freeIPRangesForPort.Key);

                    foreach (var iPRange in freeIPRangesForPort.Value.Ranges)
                    {
                        ipRangesAsString.AppendFormat("\t{0} - {1}\n", iPRange.Start, iPRange.End);
                    }
                }
            }

            return ipRangesAsString.ToString();
        }

        public FreeMulticastRanges(IPAddress minIp, IPAddress maxIp, bool assignUniqueMulticastIPAddress = false)
        {
            MinIp = minIp;
            MaxIp = maxIp;
            AssignUniqueMulticastIPAddress = assignUniqueMulticastIPAddress;
            m_freeIPRangesForPorts = new Dictionary<int, RangeList<IPAddress>>();
        }

        /// <summary>
        /// Creates the list lazily the first time a port is used, so every public method can take
        /// any port without registering it first.
        /// </summary>
        private RangeList<IPAddress> GetFreeRangeListForPort(int portNb)
        {
            lock (m_freeIPRangesForPorts)
            {
                RangeList<IPAddress> freeIpRange;

                //We had not been initialized for this port yet
                if (!m_freeIPRangesForPorts.TryGetValue(portNb, out freeIpRange))
                {
                    //Multicast addresses are not required to be unique across ports, or this is the first port
                    if (!AssignUniqueMulticastIPAddress || m_freeIPRangesForPorts.Count == 0)
                    {
                        freeIpRange = new RangeList<IPAddress>(new IPRangeDataHelper());
                        freeIpRange.AddRange(new IPRange(MinIp, MaxIp));
                    }
                    else
                    {
                        // If the multicast addresses have to be unique across ports,
                        // use range list of a previously created port (Here we take the first port registered)
                        freeIpRange = m_freeIPRangesForPorts.First().Value;
                    }

                    // A shared list is stored under the new key as well, so later calls for this
                    // port find it directly.
                    m_freeIPRangesForPorts[portNb] = freeIpRange;
                }

                return freeIpRange;
            }
        }

        public void AllocateMulticastAddress(IPEndPoint ip)
        {
            lock (m_freeIPRangesForPorts)
            {
                // Removing an address that is already allocated leaves the list unchanged.
                GetFreeRangeListForPort(ip.Port).RemoveRange(new IPRange(ip.Address));
            }
        }

        public bool AllocateMulticastAddressIfFree(IPEndPoint ip)
        {
            lock (m_freeIPRangesForPorts)
            {
                // The check and the removal run under one lock, so two callers cannot both claim
                // the same free address.
                if (!IsFreeAddress(ip))
                { return false; }

                AllocateMulticastAddress(ip);
            }
            return true;
        }

        /// <summary>
        /// Takes the lowest free addresses first. It fills the request from the first free range,
        /// then the next, until count addresses are collected. If count is 0 and the list is not
        /// empty, it returns an empty list.
        /// </summary>
        public List<IPAddress> AllocateMulticastAddresses(int count, int portNb)
        {
            lock (m_freeIPRangesForPorts)
            {
                RangeList<IPAddress> freeIpRange = GetFreeRangeListForPort(portNb);

                if (freeIpRange.Ranges.Count == 0)
                { throw new InvalidOperationException("No more free multicast IP"); }

                List<IPAddress> output = new List<IPAddress>(count);

                while (output.Count < count)
                {
                    if (freeIpRange.Ranges.Count == 0)
                    {
                        // Gives back the addresses taken so far, so a failed request leaves the
                        // free list as it was before the call.
                        foreach (var allocatedIp in output) { freeIpRange.AddRange(new IPRange(allocatedIp)); }
                        throw new InvalidOperationException("No more free multicast IP");
                    }
                    var fistFreeRange = freeIpRange.Ranges.First();
                    // Takes the size of the inclusive range, capped at the number still needed.
                    // For example, a first range of 10 addresses with 3 still needed yields 3.
                    int nbOfUsedIps = Math.Min(fistFreeRange.Start.CountBetween(fistFreeRange.End) + 1, count - output.Count); //The range is inclusive so count them
                    List<IPAddress> ipRange = fistFreeRange.GetRange(nbOfUsedIps);

                    // remove now allocated ip addresses
                    freeIpRange.RemoveRange(new IPRange(ipRange.First(), ipRange.Last()));

                   //add allocated ip addresses to output list
                    output.AddRange(ipRange);
                }

                return output;
            }
        }

        public void DeallocateMulticastAddress(IPEndPoint ip)
        {
            lock (m_freeIPRangesForPorts)
            {
                // Puts the single address back. RangeList.AddRange merges it with neighbouring
                // free ranges.
                GetFreeRangeListForPort(ip.Port).AddRange(new IPRange(ip.Address));
            }
        }

        public bool IsFreeAddress(IPEndPoint ip)
        {
            lock (m_freeIPRangesForPorts)
            {
                // True only when this port's free list still contains the address.
                return GetFreeRangeListForPort(ip.Port).IsInRange(new IPRange(ip.Address));
            }
        }
    }
}
