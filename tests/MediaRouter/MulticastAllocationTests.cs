/*
 * Tests multicast allocation at two levels. FreeMulticastRanges hands out addresses from an
 * inclusive range, kept per port, or in one shared list when built with the unique flag.
 * MulticastAddressManager assigns end points to new or stored stream sources, starting from a
 * configured end point. Each test builds its own allocator, so state carries over only between the
 * asserts of one test, and their order matters because each one takes or frees addresses that the
 * next one relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Lantedor.StreamManagement.MulticastManagement;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.MulticastManagement;
using Xunit;

namespace Tests.MediaRouter
{
    /// <summary>How announced streams get their multicast end points: from the free ranges after the configured start.</summary>
    public class MulticastAllocationTests
    {
        [Fact]
        public void Free_ranges_hand_out_each_address_once_per_port_and_take_released_ones_back()
        {
            // Both ends of the range count, giving four addresses per port, .1 to .4, as the later
            // asserts that reach .4 and then throw show.
            var ranges = new FreeMulticastRanges(IPAddress.Parse("239.192.0.1"), IPAddress.Parse("239.192.0.4"));
            // The lowest free addresses go out first, so a batch of two on port 5000 gets .1 and
            // .2.
            Assert.Equal(new[] { "239.192.0.1", "239.192.0.2" }, ranges.AllocateMulticastAddresses(2, 5000).Select(a => a.ToString()));
            // Another port has its own ranges.
            Assert.Equal("239.192.0.1", ranges.AllocateMulticastAddresses(1, 6000).Single().ToString());
            // .2 on port 5000 is not free because the batch above took it.
            Assert.False(ranges.IsFreeAddress(new IPEndPoint(IPAddress.Parse("239.192.0.2"), 5000)));
            // A chosen end point can be claimed directly. Claiming .4 a second time returns false
            // instead of throwing.
            Assert.True(ranges.AllocateMulticastAddressIfFree(new IPEndPoint(IPAddress.Parse("239.192.0.4"), 5000)));
            Assert.False(ranges.AllocateMulticastAddressIfFree(new IPEndPoint(IPAddress.Parse("239.192.0.4"), 5000)));
            // 239.192.0.3 is the one left; a freed address comes back.
            Assert.Equal("239.192.0.3", ranges.AllocateMulticastAddresses(1, 5000).Single().ToString());
            // With .1 to .4 all taken on port 5000, the request throws InvalidOperationException
            // rather than returning fewer addresses.
            Assert.Throws<InvalidOperationException>(() => ranges.AllocateMulticastAddresses(1, 5000));
            // Freeing .2 puts it back in port 5000's free ranges, so the next single allocation
            // returns .2 again.
            ranges.DeallocateMulticastAddress(new IPEndPoint(IPAddress.Parse("239.192.0.2"), 5000));
            Assert.Equal("239.192.0.2", ranges.AllocateMulticastAddresses(1, 5000).Single().ToString());

            // Unique addresses across ports share one list.
            var unique = new FreeMulticastRanges(IPAddress.Parse("239.192.0.1"), IPAddress.Parse("239.192.0.4"), true);
            // With the unique flag, taking .1 for port 5000 removes it for every port, so port
            // 6000 gets .2 where the per-port allocator gave .1.
            unique.AllocateMulticastAddresses(1, 5000);
            Assert.Equal("239.192.0.2", unique.AllocateMulticastAddresses(1, 6000).Single().ToString());
        }

        [Fact]
        public void A_batch_larger_than_the_free_addresses_fails_and_leaves_them_free()
        {
            // Three of the four addresses are taken, leaving only .4 free on port 5000.
            var ranges = new FreeMulticastRanges(IPAddress.Parse("239.192.0.1"), IPAddress.Parse("239.192.0.4"));
            ranges.AllocateMulticastAddresses(3, 5000);
            // Asking for two when only one is free fails as a whole.
            Assert.Throws<InvalidOperationException>(() => ranges.AllocateMulticastAddresses(2, 5000));
            // The failed batch did not keep .4, so a single request still gets it.
            Assert.Equal("239.192.0.4", ranges.AllocateMulticastAddresses(1, 5000).Single().ToString());
        }

        [Fact]
        public void Announced_streams_get_distinct_end_points_from_the_start_and_stored_ones_keep_theirs()
        {
            // The first argument is null. The end point gives the start address and the port that
            // every assignation uses.
            var manager = new MulticastAddressManager(null, new IPEndPoint(IPAddress.Parse("239.192.0.1"), 47806));
            var sources = Enumerable.Range(0, 3).Select(i => new StreamSource()).ToList();
            List<MulticastAssignation> assignations;
            // Three new sources get consecutive addresses from the start, .1 to .3 on 47806. Each
            // address is also written back to its source's MulticastIP.
            manager.GetMulticastAddressAssignationsForNewStreams(sources, out assignations);
            Assert.Equal(new[] { "239.192.0.1:47806", "239.192.0.2:47806", "239.192.0.3:47806" }, assignations.Select(a => a.MulticastEndPoint.ToString()));
            Assert.Equal("239.192.0.2", sources[1].MulticastIP);

            // A stored source keeps its address; one without a usable address gets the next free one.
            var kept = new StreamSource { MulticastIP = "239.192.0.2", MulticastPort = 47806 };
            // IPAddress.None with port 0 is the unusable address that the manager replaces with a
            // free one.
            var lost = new StreamSource { MulticastIP = IPAddress.None.ToString(), MulticastPort = 0 };
            List<StreamSource> updated;
            // Only sources whose address changed come back in updated. kept keeps .2, even though
            // the first call already handed .2 out, while lost gets the next free address after .1
            // to .3, which is .4.
            manager.GetMulticastAddressAssignationsForExistingStreams(new[] { Tuple.Create(new StreamSource(), kept), Tuple.Create(new StreamSource(), lost) }, out updated, out assignations);
            Assert.Equal(new[] { lost }, updated);
            Assert.Equal(new[] { "239.192.0.2:47806", "239.192.0.4:47806" }, assignations.Select(a => a.MulticastEndPoint.ToString()));

            // Once .1 is freed, it is again the lowest free address and comes back first, ahead of
            // anything after .4.
            manager.Deallocate(new[] { new IPEndPoint(IPAddress.Parse("239.192.0.1"), 47806) });
            Assert.Equal("239.192.0.1:47806", manager.GetFreeMulticastAddresses(1).Single().ToString());
        }
    }
}
