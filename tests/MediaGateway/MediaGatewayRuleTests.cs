/*
 * Drives the gateway's classes directly and checks what each one returns, raises or sends. The
 * covered behaviours are stream URI parsing, the request limiter's throttle and deny counts, the
 * multicast address pool, the timeline poller's range handling, a data-contract round trip and
 * bookmark filter counting. One test sends a real UDP datagram over loopback. The nested
 * OffsetBuffer, TimelineSource and TimelineSources stand in for the buffer, source and source
 * factory those classes take. With them a test can place data past the start of an array, make a
 * source throw, stall its first fetch, or raise invalidation when it chooses.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Media.Gateway.Agent;
using Lantedor;
using Lantedor.Media.Gateway.Source.Timeline;
using Lantedor.Media.Gateway.Utility;
using Xunit;

namespace Tests.MediaGateway
{
    /// <summary>044's rules run through its own classes: the stream URIs its RTSP interface takes, its request limiter, multicast address pool and timeline.</summary>
    public class MediaGatewayRuleTests
    {
        /// <summary>
        /// A fixed camera id, so the parsed Camera property and the bookmark filter key can be
        /// compared with the value that went into the path or the registry.
        /// </summary>
        private static readonly Guid Camera = Guid.Parse("5f0a3c1e-7d24-4b6a-9c55-1e2d3f4a5b31");

        [Fact]
        public void A_stream_uri_names_the_camera_and_the_usage_and_carries_its_options_in_the_query()
        {
            var live = new RtspServerUri($"rtsp://127.0.0.1:15554/{Camera}/live");
            Assert.Equal(Camera, live.Camera);
            Assert.Equal(RequestedStreamUsage.Live, live.StreamUsage);
            Assert.False(live.Redirected);
            // With no range in the query, RangeOverride is DateTime.MinValue rather than a
            // nullable, so comparing with MinValue is how an absent override shows.
            Assert.Equal(DateTime.MinValue, live.RangeOverride);

            // Each %5C in the file value decodes to a backslash, giving C:\video\clip.g64, and
            // redirected=true sets Redirected.
            var playback = new RtspServerUri($"/{Camera}/Archiving?redirected=true&range=2026-01-02T03:04:05Z&file=C:%5Cvideo%5Cclip.g64");
            Assert.Equal(RequestedStreamUsage.Archiving, playback.StreamUsage);
            Assert.True(playback.Redirected);
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), playback.RangeOverride);
            // Kind is checked on its own because DateTime equality compares ticks only. The
            // trailing Z must yield a UTC value, not a Local or Unspecified one with the same
            // ticks.
            Assert.Equal(DateTimeKind.Utc, playback.RangeOverride.Kind);
            Assert.Equal(@"C:\video\clip.g64", playback.File);
        }

        /// <summary>
        /// Each case breaks one requirement: a first segment that is no Guid, no usage segment, an
        /// extra segment after the usage, and an unknown usage name. Every one must throw
        /// UriFormatException rather than give a partly filled object.
        /// </summary>
        [Theory]
        [InlineData("rtsp://127.0.0.1:15554/Lobby/live")]
        [InlineData("rtsp://127.0.0.1:15554/5f0a3c1e-7d24-4b6a-9c55-1e2d3f4a5b31")]
        [InlineData("rtsp://127.0.0.1:15554/5f0a3c1e-7d24-4b6a-9c55-1e2d3f4a5b31/live/trackID=0")]
        [InlineData("rtsp://127.0.0.1:15554/5f0a3c1e-7d24-4b6a-9c55-1e2d3f4a5b31/sideways")]
        public void A_stream_uri_without_a_camera_guid_and_a_known_usage_is_malformed(string uri)
        {
            Assert.Throws<UriFormatException>(() => new RtspServerUri(uri));
        }

        [Fact]
        public void Requests_past_the_throttle_limit_wait_for_a_slot_and_past_the_deny_limit_are_refused()
        {
            // Throttle limit 1, deny limit 2 and a 5 s wait. The first request runs at once, the
            // second goes past the throttle limit and waits, and the third goes past the deny
            // limit and is refused.
            var limiter = new ConcurrentCountRequestLimiter(1, 2, TimeSpan.FromSeconds(5));
            int throttled = 0, denied = 0;
            // The counters use Interlocked so they stay exact if the limiter calls back from
            // another thread.
            Func<Task> onThrottled = () => { Interlocked.Increment(ref throttled); return Task.CompletedTask; };
            Func<Task> onDenied = () => { Interlocked.Increment(ref denied); return Task.CompletedTask; };

            // .Result blocks until a slot is granted. The returned object holds that slot until it
            // is disposed, as the later Dispose calls show.
            var first = limiter.TakeOneAsync(onThrottled, onDenied).Result;
            Assert.Equal(0, throttled);

            var second = limiter.TakeOneAsync(onThrottled, onDenied);
            // Wait(200) returning false shows the second request is still pending, and its
            // throttled callback has already run once by then.
            Assert.False(second.Wait(200));
            Assert.Equal(1, throttled);

            var third = limiter.TakeOneAsync(onThrottled, onDenied);
            // The refusal surfaces from Wait as an AggregateException wrapping
            // ApplicationException, after onDenied has run once.
            var refusal = Assert.Throws<AggregateException>(() => third.Wait(2000));
            Assert.IsType<ApplicationException>(refusal.InnerException);
            Assert.Equal(1, denied);

            first.Dispose();
            // Releasing the first slot lets the waiting second request through well inside its 5 s
            // wait.
            Assert.True(second.Wait(2000));
            second.Result.Dispose();

            // Both places are free again: one runs at once, the next waits.
            var again = limiter.TakeOneAsync(onThrottled, onDenied).Result;
            again.Dispose();
            // The counts are unchanged, so the fresh request was neither throttled nor denied.
            // Both slots were fully returned, and the refused third request never held one.
            Assert.Equal(1, throttled);
            Assert.Equal(1, denied);
        }

        [Fact]
        public void A_throttled_request_that_waits_past_the_timeout_fails_and_gives_its_count_back()
        {
            // A 200 ms wait: a throttled request still without a slot after that fails with
            // TimeoutException inside the AggregateException.
            var limiter = new ConcurrentCountRequestLimiter(1, 2, TimeSpan.FromMilliseconds(200));
            int denied = 0;
            Func<Task> none = () => Task.CompletedTask;
            Func<Task> onDenied = () => { Interlocked.Increment(ref denied); return Task.CompletedTask; };

            var first = limiter.TakeOneAsync(none, onDenied).Result;
            var waiting = limiter.TakeOneAsync(none, onDenied);
            var timeout = Assert.Throws<AggregateException>(() => waiting.Wait(3000));
            Assert.IsType<TimeoutException>(timeout.InnerException);

            // The timed-out request no longer counts: the next one is throttled, not refused, and
            // gets the slot when the first request ends (the abandoned wait gives it back).
            var next = limiter.TakeOneAsync(none, onDenied);
            // denied stays 0. If the timed-out request still counted, this new one would be the
            // third at a deny limit of 2 and would be refused.
            Assert.Equal(0, denied);
            first.Dispose();
            // next must be granted before its own 200 ms runs out, which works because first is
            // released right after next starts waiting.
            Assert.True(next.Wait(3000));
            Assert.Equal(0, denied);
        }

        [Fact]
        public void The_multicast_pool_gives_the_lowest_free_address_from_its_base_and_carries_into_the_next_byte()
        {
            var pool = new AddressManager(IPAddress.Parse("239.255.12.254"));
            Assert.Equal(IPAddress.Parse("239.255.12.254"), pool.GetNextAvailableAddress());
            Assert.Equal(IPAddress.Parse("239.255.12.255"), pool.GetNextAvailableAddress());
            Assert.Equal(IPAddress.Parse("239.255.13.0"), pool.GetNextAvailableAddress());

            // The released address is again the lowest free one at or above the base, so it is
            // handed out before the count goes on to 13.1.
            pool.ReleaseAddress(IPAddress.Parse("239.255.12.255"));
            Assert.Equal(IPAddress.Parse("239.255.12.255"), pool.GetNextAvailableAddress());
            Assert.Equal(IPAddress.Parse("239.255.13.1"), pool.GetNextAvailableAddress());

            // Past the last multicast address the search goes on from the first.
            var top = new AddressManager(IPAddress.Parse("239.255.255.255"));
            top.GetNextAvailableAddress();
            Assert.Equal(IPAddress.Parse("224.0.0.0"), top.GetNextAvailableAddress());

            // ReleaseAll frees every address, so the search starts over at the base.
            pool.ReleaseAll();
            Assert.Equal(IPAddress.Parse("239.255.12.254"), pool.GetNextAvailableAddress());
        }

        /// <summary>
        /// A unicast IPv4 address and an IPv6 multicast address both throw ArgumentException: the
        /// base must be IPv4 and inside the multicast block.
        /// </summary>
        [Theory]
        [InlineData("192.168.1.10")]
        [InlineData("ff02::1")]
        public void The_multicast_pool_takes_only_an_ipv4_multicast_base(string address)
        {
            Assert.Throws<ArgumentException>(() => new AddressManager(IPAddress.Parse(address)));
        }

        [Fact]
        public void A_timeline_update_holds_the_events_of_every_source_that_touch_the_range_in_time_order()
        {
            var start = new DateTime(2026, 1, 2, 10, 0, 0, DateTimeKind.Utc);
            var range = new DateTimeRange(start, start.AddHours(1));
            var sequences = new TimelineSource(
                new SequenceEvent(new DateTimeRange(start.AddHours(-2), start.AddMinutes(-1))),
                new SequenceEvent(new DateTimeRange(start.AddMinutes(30), start.AddMinutes(40))),
                new SequenceEvent(new DateTimeRange(start.AddMinutes(-10), start.AddMinutes(5))),
                new SequenceEvent(new DateTimeRange(start.AddHours(2), start.AddHours(3))));
            var bookmarks = new TimelineSource(new BookmarkEvent(start.AddMinutes(20), "door"), new BookmarkEvent(start.AddHours(1).AddSeconds(1), "late"));
            // This source throws on every fetch, yet the poller is still expected to deliver one
            // update built from the other two sources.
            var failing = new TimelineSource { Fails = true };
            // The handler may run on another thread, so updates go through a blocking collection
            // and are taken with a timeout.
            var updates = new BlockingCollection<TimelineEventsUpdate>();

            using (var poller = new TimelinePoller(new TimelineSources(sequences, bookmarks, failing)))
            {
                // The handler is attached before the range is set so that the first update cannot
                // be missed.
                poller.TimelineUpdate += (s, e) => updates.Add(e.Updates);
                poller.SetTimelineRange(range);
                Assert.True(updates.TryTake(out var update, 5000));

                // Assert.Same expects the update to carry the very range instance that was passed
                // in.
                Assert.Same(range, update.Range);
                // The expected events are traced against 10:00 to 11:00. The sequence ending at
                // 09:59 and the one at 12:00 are dropped, and the one from 09:50 to 10:05
                // overlaps, so it is kept and reported by its start. The bookmark at 10:20 is in,
                // and the one at 11:00:01 is one second past the end. Sorting by time gives 09:50,
                // 10:20, 10:30.
                Assert.Equal(new[] { start.AddMinutes(-10), start.AddMinutes(20), start.AddMinutes(30) }, update.Events.Select(e => e.EventTime));

                // A source whose events changed brings a new update; without a range, none comes.
                sequences.Invalidate();
                // Raising SourceInvalidated must bring a fresh update for the range that is still
                // set.
                Assert.True(updates.TryTake(out _, 5000));
                // A null range stops updates: the invalidation after it must produce nothing
                // within 500 ms.
                poller.SetTimelineRange(null);
                sequences.Invalidate();
                Assert.False(updates.TryTake(out _, 500));
            }
        }

        [Fact]
        public void A_fetch_for_a_range_that_was_replaced_is_cancelled_and_never_reaches_the_client()
        {
            var start = new DateTime(2026, 1, 2, 10, 0, 0, DateTimeKind.Utc);
            var first = new DateTimeRange(start, start.AddHours(1));
            var second = new DateTimeRange(start.AddHours(1), start.AddHours(2));
            // Only the first FetchAsync call stalls, and it stays stalled until cancelled. The
            // fetch for the second range returns at once, and the poller must keep just the
            // bookmark at 11:10.
            var slow = new TimelineSource(new BookmarkEvent(start.AddMinutes(10), "first"), new BookmarkEvent(start.AddMinutes(70), "second")) { HoldFirstFetch = true };
            var updates = new BlockingCollection<TimelineEventsUpdate>();

            using (var poller = new TimelinePoller(new TimelineSources(slow)))
            {
                poller.TimelineUpdate += (s, e) => updates.Add(e.Updates);
                poller.SetTimelineRange(first);
                poller.SetTimelineRange(second);

                Assert.True(updates.TryTake(out var update, 5000));
                Assert.Same(second, update.Range);
                Assert.Equal(new[] { start.AddMinutes(70) }, update.Events.Select(e => e.EventTime));
                // No late update for the first range may arrive after the second one.
                Assert.False(updates.TryTake(out _, 500));
                // The stalled fetch saw its token cancelled, so replacing the range cancels the
                // running fetch.
                Assert.True(slow.FirstFetchCancelled);
            }
        }

        [Fact]
        public void An_address_change_sent_to_an_agent_keeps_its_addresses_through_serialization()
        {
            var sent = new Lantedor.Media.Gateway.Role.AddressChangeEventArgs(new[] { IPAddress.Parse("10.0.0.5"), IPAddress.Parse("fe80::1") });
            // DataContractSerializer round trip through a MemoryStream. Assert.Equal then compares
            // the IPv4 and IPv6 address arrays element by element.
            var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(Lantedor.Media.Gateway.Role.AddressChangeEventArgs));
            using (var stream = new System.IO.MemoryStream())
            {
                serializer.WriteObject(stream, sent);
                // The stream is rewound before reading, since ReadObject starts at the current
                // position, which is the end after the write.
                stream.Position = 0;
                var received = (Lantedor.Media.Gateway.Role.AddressChangeEventArgs)serializer.ReadObject(stream);
                Assert.Equal(sent.IpAddresses, received.IpAddresses);
            }
        }

        [Fact]
        public void A_camera_whose_last_timeline_is_gone_leaves_the_connections_bookmark_filter()
        {
            var proxy = new Lantedor.Directory.StandIn.DirectoryProxy();
            using (var registry = new BookmarkProxyRegistry(proxy))
            {
                // Registrations are counted per camera. After two registrations, one unregister
                // must leave the camera in the entity filter, and only the second removes it.
                registry.RegisterEntity(Camera);
                registry.RegisterEntity(Camera);
                registry.UnregisterEntity(Camera);
                Assert.True(proxy.EntityManager.GetFilter().InternalEntityFilter.ContainsKey(Camera));

                registry.UnregisterEntity(Camera);
                Assert.False(proxy.EntityManager.GetFilter().InternalEntityFilter.ContainsKey(Camera));
            }
        }

        [Fact]
        public void A_udp_writer_sends_an_rtp_packet_from_where_its_data_starts_in_the_buffer()
        {
            // Binding to port 0 lets the system pick a free port, which is read back from
            // LocalEndPoint.
            using (var client = new System.Net.Sockets.UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // With a ReceiveTimeout set, Receive throws SocketException after 5 s instead of
                // blocking forever.
                client.Client.ReceiveTimeout = 5000;
                var port = (ushort)((IPEndPoint)client.Client.LocalEndPoint).Port;
                var configuration = new AgentConfiguration(Guid.Empty, null, null, false, new List<Guid>(), null) { MaxQueuePacketCount = 10 };
                var packet = new byte[] { 0x80, 26, 0, 1, 0, 0, 0, 9, 0, 0, 0, 7, 0xAB, 0xCD };
                // The array holds four leading zero bytes, then the packet copied in at offset 4.
                var data = new byte[4 + packet.Length];
                Buffer.BlockCopy(packet, 0, data, 4, packet.Length);
                var frame = new Lantedor.Media.Activities.RtpFrameData(new List<Lantedor.Media.Activities.RtpPacket> { new Lantedor.Media.Activities.RtpPacket(new OffsetBuffer(data, 4)) }, DateTime.UtcNow);

                using (var writer = new Lantedor.Media.Gateway.Source.Writers.Rtsp.UdpRtspStreamWriter(configuration, new StringId<SessionId>("udp"), null, new AllocatedAddress(IPAddress.Loopback), port, null))
                {
                    writer.Enqueue(new Lantedor.Media.Gateway.Source.Writers.StreamableContent(frame, Lantedor.Media.Gateway.Source.Writers.StreamChannel.PrimaryData));
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    // Receive returns one datagram. Comparing it with packet checks that the
                    // writer sent from DataOffset for DataSize bytes, with none of the leading
                    // zeros.
                    Assert.Equal(packet, client.Receive(ref from));
                }
            }
        }

        /// <summary>A buffer whose data starts past its array's first bytes.</summary>
        private sealed class OffsetBuffer : Lantedor.Memory.IBuffer
        {
            public OffsetBuffer(byte[] data, int offset)
            {
                Data = data;
                DataOffset = offset;
                // DataSize covers everything after the offset. For the 18-byte array at offset 4
                // that is 14 bytes, the packet's length.
                DataSize = data.Length - offset;
            }

            public byte[] Data { get; }
            public int DataOffset { get; }
            public int DataSize { get; set; }
            /// <summary>
            /// Also counted from DataOffset, so it equals DataSize unless DataSize is changed.
            /// </summary>
            public int AllocatedSize => Data.Length - DataOffset;
            public DateTime FrameTime { get; set; }
            /// <summary>
            /// Nothing to release: the test owns the array.
            /// </summary>
            public void Release() { }
        }

        /// <summary>A timeline source of fixed events for the tests.</summary>
        private sealed class TimelineSource : ITimelineSource
        {
            private readonly ITimelineEvent[] m_events;
            /// <summary>
            /// Counts FetchAsync calls, but only while HoldFirstFetch is set, because of the
            /// short-circuit in FetchAsync.
            /// </summary>
            private int m_fetches;

            public TimelineSource(params ITimelineEvent[] events)
            {
                m_events = events;
            }

            public bool Fails { get; set; }
            public bool HoldFirstFetch { get; set; }
            public bool FirstFetchCancelled { get; private set; }
            public event EventHandler SourceInvalidated;

            /// <summary>
            /// Raises SourceInvalidated so a test can make the poller fetch again on demand.
            /// </summary>
            public void Invalidate() => SourceInvalidated?.Invoke(this, EventArgs.Empty);

            /// <summary>
            /// Returns every stored event whatever the scope, so filtering to the range is the
            /// poller's job, which is what the timeline tests check.
            /// </summary>
            public async Task<IEnumerable<ITimelineEvent>> FetchAsync(IDateTimeRange scope, CancellationToken token)
            {
                if (Fails)
                    throw new InvalidOperationException("The source is down.");
                // Only the call that brings the count to 1 waits; Interlocked keeps that true if
                // fetches overlap.
                if (HoldFirstFetch && Interlocked.Increment(ref m_fetches) == 1)
                {
                    try
                    {
                        // The infinite delay ends only through the token. The cancellation is
                        // caught and recorded for the test, and the events are still returned, so
                        // the poller itself must discard that result.
                        await Task.Delay(Timeout.Infinite, token);
                    }
                    catch (TaskCanceledException)
                    {
                        FirstFetchCancelled = true;
                    }
                }
                return m_events;
            }

            public void Dispose()
            {
            }
        }

        private sealed class TimelineSources : ITimelineSourceFactory
        {
            private readonly ITimelineSource[] m_sources;

            public TimelineSources(params ITimelineSource[] sources)
            {
                m_sources = sources;
            }

            /// <summary>
            /// Each call returns a new list of the same source instances, so the poller drives
            /// exactly the objects the test holds.
            /// </summary>
            public List<ITimelineSource> CreateTimelineSources() => m_sources.ToList();
        }
    }
}
