/*
 * Multicast end points come from a single FreeMulticastRanges that every call shares. The first
 * use of FreeRanges builds it and seeds it with the addresses the stored live sources already
 * hold, so later allocations skip them. An existing stream keeps a valid stored address that is in
 * the block and either free or already held; otherwise it gets the next free address, written onto
 * the stored source. New streams always get a fresh address. Every allocation reuses the start end
 * point's port, only IPv4 comes from the ranges, and Deallocate returns in-block IPv4 end points
 * to the same ranges.
 */
using System;
using Lantedor.Synergis.Common.Enumerations;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Lantedor.StreamManagement.Configuration;
using Lantedor.StreamManagement.MulticastManagement;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.Interfaces;
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.StreamManagement.Role.MulticastManagement
{
    /// <summary>
    /// Hands out multicast end points to streams from the free ranges that start at the role's
    /// configured start address (and its port) and end at the top of the IPv4 multicast block.
    /// The addresses the stored stream sources already hold are taken out of the free ranges when
    /// the manager is first used.
    /// </summary>
    internal class MulticastAddressManager : IMulticastAddressManager
    {
        private static readonly IPAddress s_lastMulticastAddress = IPAddress.Parse("239.255.255.255");
        private static readonly Random s_random = new Random();

        private readonly IDataAccess m_dataAccess;
        private readonly object m_lock = new object();
        private FreeMulticastRanges m_freeRanges;

        public MulticastAddressManager(IDataAccess dataAccess, IPEndPoint startMulticastAddress)
        {
            m_dataAccess = dataAccess;
            StartMulticastAddress = startMulticastAddress;
        }

        public IPEndPoint StartMulticastAddress { get; private set; }

        private FreeMulticastRanges FreeRanges
        {
            get
            {
                // The lock covers the lazy build, so two first callers cannot each seed a separate
                // set of ranges.
                lock (m_lock)
                {
                    if (m_freeRanges == null)
                    {
                        var ranges = new FreeMulticastRanges(StartMulticastAddress.Address, s_lastMulticastAddress, ApplicationConfiguration.Instance.AssignUniqueMulticastIPAddress);
                        if (m_dataAccess != null)
                        {
                            // Seeding from stored live sources marks their addresses as taken;
                            // with no data access the ranges start fully free.
                            foreach (var source in m_dataAccess.StreamSource.Get(StreamingMode.Live))
                            {
                                if (HasMulticastAddress(source))
                                    ranges.AllocateMulticastAddress(source.MulticastEndPoint);
                            }
                        }
                        m_freeRanges = ranges;
                    }
                    return m_freeRanges;
                }
            }
        }

        public static IPAddress GenerateRandomMulticastIPv6()
        {
            // ff15::/16: a transient multicast group of site scope, the rest random.
            var bytes = new byte[16];
            // System.Random is not thread-safe, hence the lock around the shared instance.
            lock (s_random)
                s_random.NextBytes(bytes);
            bytes[0] = 0xff;
            bytes[1] = 0x15;
            return new IPAddress(bytes);
        }

        public void Deallocate(IEnumerable<IPEndPoint> multicastEndPoints)
        {
            foreach (var endPoint in multicastEndPoints.Where(e => e != null && e.AddressFamily == AddressFamily.InterNetwork && IsInBlock(e.Address)))
                FreeRanges.DeallocateMulticastAddress(endPoint);
        }

        public void GetMulticastAddressAssignationsForExistingStreams(IList<Tuple<StreamSource, StreamSource>> streamSources, out List<StreamSource> updatedStreams, out List<MulticastAssignation> multicastAssignations)
        {
            updatedStreams = new List<StreamSource>();
            multicastAssignations = new List<MulticastAssignation>();
            foreach (var pair in streamSources)
            {
                // Only stored sources are assigned; the stored row keeps the address.
                StreamSource stored = pair.Item2;
                if (stored == null)
                    continue;

                if (!HasMulticastAddress(stored) || !(FreeRanges.IsFreeAddress(stored.MulticastEndPoint) ? FreeRanges.AllocateMulticastAddressIfFree(stored.MulticastEndPoint) : true))
                {
                    Assign(stored);
                    updatedStreams.Add(stored);
                }
                multicastAssignations.Add(ToAssignation(stored));
            }
        }

        public void GetMulticastAddressAssignationsForNewStreams(List<StreamSource> streamSources, out List<MulticastAssignation> multicastAssignations)
        {
            multicastAssignations = new List<MulticastAssignation>();
            foreach (var source in streamSources)
            {
                Assign(source);
                multicastAssignations.Add(ToAssignation(source));
            }
        }

        public List<IPEndPoint> GetFreeMulticastAddresses(int count, AddressFamily addressFamily = AddressFamily.InterNetwork)
        {
            if (addressFamily != AddressFamily.InterNetwork)
                throw new NotSupportedException("Only IPv4 multicast addresses are allocated from ranges.");
            int port = StartMulticastAddress.Port;
            return FreeRanges.AllocateMulticastAddresses(count, port).Select(ip => new IPEndPoint(ip, port)).ToList();
        }

        private void Assign(StreamSource source)
        {
            // First throws InvalidOperationException if the ranges return no address.
            IPEndPoint endPoint = GetFreeMulticastAddresses(1).First();
            source.MulticastIP = endPoint.Address.ToString();
            source.MulticastPort = endPoint.Port;
        }

        private static MulticastAssignation ToAssignation(StreamSource source)
        {
            return new MulticastAssignation(source.SourceId, source.ElementaryId, source.StreamType, source.MulticastEndPoint);
        }

        private bool HasMulticastAddress(StreamSource source)
        {
            IPAddress address;
            // The port must be positive and the text must parse to an IPv4 address inside the
            // block; anything else counts as having no address and leads to a new assignment.
            return source.MulticastPort > 0 && !string.IsNullOrEmpty(source.MulticastIP) && IPAddress.TryParse(source.MulticastIP, out address)
                && address.AddressFamily == AddressFamily.InterNetwork && IsInBlock(address);
        }

        private bool IsInBlock(IPAddress address)
        {
            return new IPRange(StartMulticastAddress.Address, s_lastMulticastAddress).IsInRange(address);
        }
    }
}
