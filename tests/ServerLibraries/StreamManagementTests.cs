/*
 * Exercises stream management pieces through their public calls: the unicast port allocator and
 * the shared port dispenser, the playback sequence cache, query criteria serialization, small
 * serialized data types, admittance limits and media-router token renewal. The port allocator is
 * static, so each port test empties it with ReleaseAllPorts before setting its range, and again in
 * a finally block, so its reservations cannot leak into other tests. Each port test also uses its
 * own band of ports. The renewal test starts a loopback TCP listener that plays the router: it
 * answers two RTSP requests in turn, first with a new token and then with a refusal, and records
 * what it received for the asserts made afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.StreamManagement;
using Lantedor.StreamManagement.Admittance;
using Lantedor.StreamManagement.Common;
using Lantedor.StreamManagement.Playback.Data;
using Lantedor.StreamManagement.Playback.Managers;
using Lantedor.StreamManagement.Security;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Video.IO.Metadata;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Xunit;

namespace Tests.ServerLibraries
{
    /// <summary>056's unicast port allocator: ports reserved against everyone else, released, and refused when none is left.</summary>
    public class StreamManagementPortTests
    {
        /// <summary>
        /// Binds a UDP IPv4 socket on all interfaces and closes it again; a SocketException means
        /// some socket already holds the port, which is how the tests see that a reserved port is
        /// really bound.
        /// </summary>
        private static bool CanBind(int port)
        {
            try
            {
                using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    // With address reuse off, a port already bound makes this bind fail instead of
                    // being shared.
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
                    socket.Bind(new IPEndPoint(IPAddress.Any, port));
                }
                // Disposing the socket at the end of the using block frees the port again, so
                // probing never holds anything.
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void A_port_is_reserved_until_released_and_a_full_range_refuses()
        {
            // Start from an empty allocator with a range of three ports, 47110 to 47112.
            UnicastPortAllocator.ReleaseAllPorts();
            UnicastPortAllocator.SetRange(47110, 47112);
            try
            {
                int first = UnicastPortAllocator.GetPort("first");
                int second = UnicastPortAllocator.GetPort("second");
                Assert.InRange(first, 47110, 47112);
                Assert.InRange(second, 47110, 47112);
                Assert.NotEqual(first, second);
                // A reserved port is held by a bound socket, so nobody else can bind it, and
                // GetSocketForPort hands back that socket.
                Assert.False(CanBind(first));
                Assert.Equal(first, ((IPEndPoint)UnicastPortAllocator.GetSocketForPort(first, AddressFamily.InterNetwork).LocalEndPoint).Port);

                int third = UnicastPortAllocator.GetPort("third");
                // Three pulls have used all three ports in the range, so the fourth throws instead
                // of returning a port twice.
                Assert.Throws<UnicastPortAllocationException>(() => UnicastPortAllocator.GetPort("fourth"));

                // Releasing frees the port for others, forgets its socket, and, being the only
                // free port, it is what the next request gets back.
                UnicastPortAllocator.ReleasePort(first);
                Assert.True(CanBind(first));
                Assert.Null(UnicastPortAllocator.GetSocketForPort(first, AddressFamily.InterNetwork));
                Assert.Equal(first, UnicastPortAllocator.GetPort("again"));
                Assert.DoesNotContain(third, new[] { first, second });
            }
            finally
            {
                // Runs even when an assert fails, so the static allocator is left empty for other
                // tests.
                UnicastPortAllocator.ReleaseAllPorts();
            }
        }

        [Fact]
        public void A_port_another_program_holds_is_skipped()
        {
            UnicastPortAllocator.ReleaseAllPorts();
            // The foreign socket binds 47120 before the range is set and stays bound until after
            // the finally block, so the allocator sees it held the whole time.
            using (var foreign = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                foreign.Bind(new IPEndPoint(IPAddress.Any, 47120));
                UnicastPortAllocator.SetRange(47120, 47121);
                try
                {
                    // 47120 cannot be bound, so the allocator moves on to 47121; with both ports
                    // taken the next request throws.
                    Assert.Equal(47121, UnicastPortAllocator.GetPort("skips the foreign port"));
                    Assert.Throws<UnicastPortAllocationException>(() => UnicastPortAllocator.GetPort("nothing left"));
                }
                finally
                {
                    UnicastPortAllocator.ReleaseAllPorts();
                }
            }
        }
    }

    /// <summary>056's cross-process dispenser: every pull moves one shared cursor through the range.</summary>
    public class DistributedPortDispenserTests
    {
        [Fact]
        public void Pulls_walk_the_range_in_turn_and_wrap()
        {
            // Four ports, 47140 to 47143, pulled five times with an empty exclusion list. The
            // cursor is shared, so the test does not assume where it starts and checks each step
            // instead: one up, and 47143 wraps to 47140.
            var dispenser = new DistributedPortDispenser(47140, 47143);
            var pulled = Enumerable.Range(0, 5).Select(_ => dispenser.GetNextPort(new List<int>())).ToList();
            for (int i = 1; i < pulled.Count; i++)
            {
                Assert.InRange(pulled[i], 47140, 47143);
                Assert.Equal(pulled[i - 1] == 47143 ? 47140 : pulled[i - 1] + 1, pulled[i]);
            }
            Assert.Equal(pulled.Last() + 1, dispenser.PeekNextPort());
        }
    }

    /// <summary>056's playback sequence cache: which part of a requested range still has to be asked for.</summary>
    public class PlaybackSequenceCacheTests
    {
        /// <summary>
        /// Fixed UTC base; every sequence and range in these tests is a minute offset from it.
        /// </summary>
        private static readonly DateTime T = new DateTime(2026, 1, 5, 10, 0, 0, DateTimeKind.Utc);

        private static Sequence Seq(int fromMinutes, int toMinutes)
        {
            return new Sequence { StartTime = T.AddMinutes(fromMinutes), EndTime = T.AddMinutes(toMinutes) };
        }

        private static Lantedor.DateTimeRange Range(int fromMinutes, int toMinutes)
        {
            return new Lantedor.DateTimeRange(T.AddMinutes(fromMinutes), T.AddMinutes(toMinutes));
        }

        [Fact]
        public void Only_the_range_not_yet_fetched_is_asked_for()
        {
            using (var cache = new PlaybackSequenceListCache<string>("camera"))
            {
                // An empty cache asks for the whole range, 0 to 60 minutes.
                var first = cache.GetOptimizedRangeToGet(Range(0, 60)).Single();
                Assert.Equal(Range(0, 60), first.Range);

                var archiver = new PlaybackSource<string>("rtsp://archiver-a/");
                cache.ProcessNewData(new Dictionary<PlaybackSource<string>, List<Sequence>> { { archiver, new List<Sequence> { Seq(0, 40) } } }, first.Range);
                // The archiver held only 0 to 40 of the 60 minutes asked for, and the cache's
                // range follows what the sequences cover, not what was asked.
                Assert.Equal(Range(0, 40), cache.CurrentDataRange);

                // 10 to 30 lies inside the cached 0 to 40, so nothing has to be asked for.
                Assert.Empty(cache.GetOptimizedRangeToGet(Range(10, 30)));

                // For 20 to 60 only the uncached tail, 40 to 60, is asked for; it adjoins the
                // cached data, so the cache is kept when the request completes.
                var later = cache.GetOptimizedRangeToGet(Range(20, 60)).Single();
                Assert.Equal(Range(40, 60), later.Range);
                Assert.False(later.ClearCacheOnRequestCompleted);

                // For -30 to 30 the missing part lies before the cache; the request ends at the
                // cached start, 0, but reaches back 60 minutes, to -60, although only 30 were
                // missing.
                var earlier = cache.GetOptimizedRangeToGet(Range(-30, 30)).Single();
                Assert.Equal(Range(-60, 0), earlier.Range);

                // For -120 to 30 the whole range is asked for and the cache is marked to be
                // cleared when that request completes.
                var farBack = cache.GetOptimizedRangeToGet(Range(-120, 30)).Single();
                Assert.Equal(Range(-120, 30), farBack.Range);
                Assert.True(farBack.ClearCacheOnRequestCompleted);
                // Asking again gives the same answer, so asking alone does not change the cached
                // range.
                Assert.Equal(Range(-120, 30), cache.GetOptimizedRangeToGet(Range(-120, 30)).Single().Range);
            }
        }

        [Fact]
        public void A_second_archiver_keeps_only_what_the_first_does_not_hold()
        {
            using (var cache = new PlaybackSequenceListCache<string>("camera"))
            {
                var a = new PlaybackSource<string>("rtsp://archiver-a/");
                var b = new PlaybackSource<string>("rtsp://archiver-b/");
                // The two archivers overlap from 20 to 40 minutes.
                cache.ProcessNewData(new Dictionary<PlaybackSource<string>, List<Sequence>>
                {
                    { a, new List<Sequence> { Seq(0, 40) } },
                    { b, new List<Sequence> { Seq(20, 60) } },
                }, Range(0, 60));

                // SequencesBySource is keyed by sequence, with the source as the value.
                var held = cache.SequencesBySource.Select(p => Tuple.Create(p.Key.StartTime, p.Key.EndTime, p.Value.Location)).ToList();
                // Archiver a keeps all of 0 to 40, and b keeps only 40 to 60, the part a does not
                // hold.
                Assert.Equal(new[]
                {
                    Tuple.Create(T, T.AddMinutes(40), "rtsp://archiver-a/"),
                    Tuple.Create(T.AddMinutes(40), T.AddMinutes(60), "rtsp://archiver-b/"),
                }, held);
                Assert.Equal(Range(0, 60), cache.CurrentDataRange);

                // One switch is recorded where a's data ends and b's begins; the next sequence
                // time is one millisecond after the 40-minute boundary.
                var change = cache.ArchiverSwitchInfos.Single();
                Assert.Equal("rtsp://archiver-a/", change.PlaybackSourceBeforeTime.Location);
                Assert.Equal("rtsp://archiver-b/", change.PlaybackSourceAfterTime.Location);
                Assert.Equal(T.AddMinutes(40).AddMilliseconds(1), change.NextSequenceTime);
            }
        }
    }

    /// <summary>056's playback search criteria, as written for older clients and read back.</summary>
    public class PlaybackQueryCriteriaTests
    {
        [Fact]
        public void Criteria_written_for_a_5_2_client_read_back()
        {
            var source = Guid.NewGuid();
            // Serializes with a null version and reads back with a null version; criteria built
            // from a source alone come back with that source and no types.
            var back = (EventSearchCriteria)QueryCriteria.Deserialize(QueryCriteria.Serialize(new EventSearchCriteria(source), null), null);
            Assert.Equal(source, back.SourceCollection);
            Assert.Empty(back.Types);
        }

        [Fact]
        public void Writing_for_a_client_before_unit_replacement_keeps_the_callers_filter()
        {
            var criteria = new SequenceSearchCriteria(Guid.NewGuid(), new StreamSourceFilter { OriginTypes = { OriginType.Device, OriginType.UnitReplacement } });
            // Serializing for NStream leaves UnitReplacement out of the text, while the caller's
            // filter still holds it, so the caller's object is not changed.
            Assert.DoesNotContain("UnitReplacement", QueryCriteria.Serialize(criteria, FeatureVersions.NStream));
            Assert.Contains(OriginType.UnitReplacement, criteria.Filter.OriginTypes);
        }
    }

    /// <summary>056's small data types: ranges, key frames and PTZ commands as they are written and read.</summary>
    public class StreamManagementDataTests
    {
        private static readonly DateTime T = new DateTime(2026, 1, 5, 10, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void A_read_only_precision_range_reads_back_from_its_data_contract()
        {
            // Round trip through DataContractSerializer; equality rests on the type's own Equals.
            var range = new ImmutablePrecisionDateTimeRange(new PrecisionDateTimeRange(T, 10u, T.AddMinutes(1), 20u));
            var serializer = new DataContractSerializer(typeof(ImmutablePrecisionDateTimeRange));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, range);
                // Rewinds the stream so ReadObject starts at the written data.
                stream.Position = 0;
                Assert.Equal(range, serializer.ReadObject(stream));
            }
        }

        [Fact]
        public void Each_key_frame_of_a_list_reads_back_its_own_keys()
        {
            // Two frames a second apart, each with one key whose single byte is 0 or 1, so a key
            // read into the wrong frame breaks the equality below.
            var frames = Enumerable.Range(0, 2).Select(i =>
            {
                var frame = new EncryptionKeyFrame { Timestamp = T.AddSeconds(i) };
                frame.AddKey(new EncryptionKeyData(Guid.NewGuid(), new[] { (byte)i }));
                return new SerializableEncryptionKeyFrame(frame);
            }).ToList();
            var serializer = new XmlSerializer(typeof(List<SerializableEncryptionKeyFrame>));
            var writer = new StringWriter();
            serializer.Serialize(writer, frames);
            Assert.Equal(frames, (List<SerializableEncryptionKeyFrame>)serializer.Deserialize(new StringReader(writer.ToString())));
        }

        [Fact]
        public void Text_that_is_not_xml_is_refused_by_the_ptz_parsers()
        {
            // Both parsers return false on text that is not XML instead of throwing.
            Assert.False(PtzCommand.TryParse("not xml", out _));
            Assert.False(PtzCoordinates.TryParse("not xml", out _));
        }

        [Fact]
        public void Another_thread_can_add_to_the_latest_messages_while_they_are_read()
        {
            // Capacity 3. While the one queued item is enumerated, another thread enqueues. The
            // 30-second wait turns a blocked enqueue into a failed assert instead of a hung test;
            // afterwards both items are held.
            using (var queue = new ThreadSafeSizeLimitedQueue<int>(3))
            {
                queue.Enqueue(1);
                foreach (var item in queue)
                    Assert.True(Task.Run(() => queue.Enqueue(2)).Wait(30000));
                Assert.Equal(2, queue.Count);
            }
        }
    }

    /// <summary>056's admittance rules: a limit on live sessions, and a playback limit that counts each playback once.</summary>
    public class AdmittanceTests
    {
        /// <summary>
        /// Builds a SETUP request whose URL path holds the mode and two random GUIDs, adds the
        /// playback session header only when a token is given, and marks play as requested.
        /// </summary>
        private static Session SessionFor(StreamingMode mode, string playbackToken = null)
        {
            var request = new RtspRequest("SETUP", new Uri("rtsp://router:554/" + mode + "/" + Guid.NewGuid().ToString("N") + "/" + Guid.NewGuid().ToString("N")));
            if (playbackToken != null)
            {
                request.Header.AddHeaderField(new RtspHeaderPlaybackSessionIdentifier(playbackToken));
            }
            return new Session(Guid.NewGuid().ToString("N"), null, new RtspMessageReceivedEventArgs(request)) { PlayRequested = true };
        }

        [Fact]
        public void The_session_past_the_live_limit_is_refused()
        {
            // The limit is two live sessions. The playback session is not counted, so the third
            // live session in the sequence is still accepted and the fourth is refused.
            var limit = new LimitedSessionSpecification(2, StreamingMode.Live);
            Assert.True(limit.IsSatisfiedBy(SessionFor(StreamingMode.Live)));
            Assert.True(limit.IsSatisfiedBy(SessionFor(StreamingMode.Playback)));
            Assert.True(limit.IsSatisfiedBy(SessionFor(StreamingMode.Live)));
            Assert.False(limit.IsSatisfiedBy(SessionFor(StreamingMode.Live)));
        }

        [Fact]
        public void A_playback_is_counted_once_and_the_next_one_past_the_limit_is_refused()
        {
            var first = PlaybackInstanceToken.NewToken().Serialize();
            // Limit of one playback: the same token asked twice counts once, the Unlimited token
            // is accepted past the limit, and a new token is refused.
            var limit = new PlaybackLimitedSessionSpecification(1, StreamingMode.Playback);
            Assert.True(limit.IsSatisfiedBy(SessionFor(StreamingMode.Playback, first)));
            Assert.True(limit.IsSatisfiedBy(SessionFor(StreamingMode.Playback, first)));
            Assert.True(limit.IsSatisfiedBy(SessionFor(StreamingMode.Playback, PlaybackInstanceToken.Unlimited.Serialize())));
            Assert.False(limit.IsSatisfiedBy(SessionFor(StreamingMode.Playback, PlaybackInstanceToken.NewToken().Serialize())));
            // A session exposes the token from its header as its playback session id, which
            // serializes back to the same string.
            Assert.Equal(first, SessionFor(StreamingMode.Playback, first).PlaybackSessionId.Serialize());
        }
    }

    /// <summary>056's media-router token renewal: an expired token is traded over RTSP GET_PARAMETER for a new one.</summary>
    public class MediaRouterTokenRenewalTests
    {
        [Fact]
        public async Task An_expired_token_is_exchanged_with_the_router_and_a_refusal_keeps_it()
        {
            // Port 0 lets the operating system pick a free port, read back from the listener's
            // endpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var validUntil = DateTime.UtcNow.AddHours(1);
            var requests = new List<string>();
            var router = Task.Run(async () =>
            {
                // Serves exactly two connections, one per renewal attempt, in order.
                for (int i = 0; i < 2; i++)
                {
                    using (var client = await listener.AcceptTcpClientAsync())
                    {
                        var stream = client.GetStream();
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        var lines = new List<string>();
                        string line;
                        while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync())) lines.Add(line);
                        // Skips the 15 characters of the "Content-Length:" prefix to read the body
                        // length, then reads exactly that many characters.
                        int length = int.Parse(lines.Single(l => l.StartsWith("Content-Length:")).Substring(15).Trim());
                        var body = new char[length];
                        await reader.ReadBlockAsync(body, 0, length);
                        requests.Add(string.Join("\n", lines) + "\n\n" + new string(body));
                        // The CSeq line is echoed so the client can match the answer to its
                        // request.
                        var cseq = lines.Single(l => l.StartsWith("CSeq:"));
                        // The first answer is 200 with a new token and its expiry in round-trip
                        // format; the second is 403 with no token.
                        var answer = i == 0
                            ? "RTSP/1.0 200 OK\r\n" + cseq + "\r\nX-SecurityToken: renewed-token\r\nX-SecurityTokenValidity: " + validUntil.ToString("o") + "\r\n\r\n"
                            : "RTSP/1.0 403 Forbidden\r\n" + cseq + "\r\n\r\n";
                        var bytes = Encoding.ASCII.GetBytes(answer);
                        await stream.WriteAsync(bytes, 0, bytes.Length);
                        // Keeps the connection open until the client sends more or closes it.
                        await reader.ReadLineAsync();
                    }
                }
            });

            var url = "rtsp://127.0.0.1:" + port + "/Live/" + Guid.NewGuid().ToString("N") + "/" + Guid.NewGuid().ToString("N");
            // The original token expired a minute ago, so the first acquisition has to go to the
            // router.
            using (var strategy = new MediaRouterRenewalStrategy(url, "original-token", DateTime.UtcNow.AddMinutes(-1), null, null).Create())
            {
                strategy.RenewalThreshold = TimeSpan.FromMinutes(5);
                var renewed = await strategy.AcquireTokenAsync();
                Assert.Equal("renewed-token", renewed.TokenString);
                Assert.Equal(validUntil, renewed.ValidUntil);
                // The renewed token is valid for an hour, well past the five-minute threshold, so
                // it is served again without another request.
                Assert.Same(renewed, await strategy.AcquireTokenAsync());

                // A two-hour threshold exceeds the hour left, so the next acquisition renews with
                // the forced token; the router refuses, and the strategy keeps and returns the
                // token it had.
                strategy.RenewalThreshold = TimeSpan.FromHours(2);
                var refused = await strategy.AcquireTokenAsync("forced-token");
                Assert.Same(renewed, refused);
            }
            // Waiting for the router ensures both exchanges are done before the recorded requests
            // are inspected.
            await router;
            listener.Stop();

            // The first request is GET_PARAMETER on the stream URL, carries the token being
            // replaced in its header and names SecurityToken in its body.
            Assert.StartsWith("GET_PARAMETER " + url + " RTSP/1.0", requests[0]);
            Assert.Contains("X-SecurityToken: original-token", requests[0]);
            Assert.EndsWith("\n\nSecurityToken\r\n", requests[0]);
            Assert.Contains("X-SecurityToken: forced-token", requests[1]);
        }

        [Fact]
        public async Task A_token_set_on_an_external_factory_is_served_by_its_strategy()
        {
            var factory = new ExternalRenewalStrategy();
            factory.SetToken("pushed-token");
            // A token pushed into the factory is what a strategy it creates returns.
            Assert.Equal("pushed-token", (await factory.Create().AcquireTokenAsync()).TokenString);
        }
    }
}
