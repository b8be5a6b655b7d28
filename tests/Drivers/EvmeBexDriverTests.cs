/*
 * Tests the EvmeBex driver in two modes against an EvmeBexEncoder on loopback. For the NETH264ENC
 * model, the driver reads the encoder's page "/" to get the MAC, builds the unit and encoder GUIDs
 * from it, and uses it again for ping; the stream URI comes from the driver's configuration. For
 * the read-only unicast model no page is read. The unit GUID comes from the address and the UDP
 * control port, the encoder's MPEG-TS arrives on that port, and a started encoder forwards one
 * program as RTP to the archiver's port. Every command reply is awaited with the bound 5 passed to
 * Next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Devices;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// The EvmeBex driver's jobs (004), run from the example driver host against the EvmeBexEncoder
    /// stand-in: the NETH264ENC named by the MAC on its page "/", its stream URL, and the read-only
    /// models that take the encoder's MPEG-TS over UDP and forward its programs to the archiver.
    /// </summary>
    public class EvmeBexDriverTests
    {
        public const string Driver = "EvmeBex.dll";
        private const string ReadOnlyUnicast = "\"ModelName=NETH264ENC (ReadOnly Unicast)\"";
        // Disambiguator 80 (0x50) and the stand-in's MAC 02:00:1E:04:00:80.
        private const string UnitGuid = "{00000000-0000-0000-0050-02001e040080}";
        private const string EncoderGuid = "{00000001-0000-0000-0050-02001e040080}";

        private static EvmeBexEncoder StartEncoder(int udpPort = 0)
        {
            var encoder = new EvmeBexEncoder();
            // The first port is the HTTP port (0 picks a free one). The second is the UDP port the
            // encoder's stream goes to, which is 0 unless a read-only test picks it.
            encoder.Start(IPAddress.Loopback, new[] { 0, udpPort });
            return encoder;
        }

        private static int FreeUdpPort()
        {
            // Binds to port 0 to learn a free UDP port, then releases it for the read-only tests
            // to use as the stream port.
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
        }

        /// <summary>The GUID a read-only unit gets from 127.0.0.1 and its port, or that of its encoder n.</summary>
        private static string ReadOnlyGuid(int port, int encoder = 0)
        {
            return "{" + encoder.ToString("x8") + "-0000-0000-0050-7f000001" + port.ToString("x4") + "}";
        }

        private static OnCommand Command(HostSession session, string unit, string entity, string command)
        {
            session.Run($"command {unit} {entity} {command}");
            // The 5 passed to Next bounds the wait for this reply.
            return session.Next<OnCommand>("OnSendCommand", 5);
        }

        [Fact]
        public void Connect_names_the_encoder_by_the_mac_on_its_page()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                // "-" leaves the unit GUID to the driver, which returns the GUID it chose with the
                // reply.
                session.Run($"connect - IPv4=127.0.0.1 ControlPort={encoder.Port} ModelName=NETH264ENC");
                string unitGuid;
                var reply = session.Next<OnConnect>("OnConnect", out unitGuid, 5);

                Assert.Equal(StatusCode.OK, reply.StatusCode);
                Assert.Equal(UnitGuid, unitGuid);
                // Connecting must fetch only the page "/", exactly once.
                Assert.Equal(new[] { "/" }, encoder.Requests);
            }
        }

        [Fact]
        public void GetStreamUri_returns_the_configured_url_with_the_unit_address()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                session.Run($"connect - IPv4=127.0.0.1 ControlPort={encoder.Port} ModelName=NETH264ENC");
                Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", 5).StatusCode);
                session.Run($"caps {UnitGuid}");
                var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities", 5);
                Assert.Equal(StatusCode.OK, caps.StatusCode);
                // The encoder entity's GUID is the unit GUID with 1 in the first field.
                Assert.Equal(new Guid(EncoderGuid), caps.UnitCaps.SubEntities.Single(e => e.Type == EntityType.VideoEncoder).Guid);

                var reply = Command(session, UnitGuid, EncoderGuid, "OnStreamUriRequest");

                Assert.Equal(StatusCode.OK, reply.StatusCode);
                // The URL combines the unit's address with the rtp scheme and port 5004 from the
                // model's configuration.
                Assert.Equal("rtp://127.0.0.1:5004", reply.Params.Single(p => p.ParamEnum == ParameterType.RtspUrlVideo).Value);
            }
        }

        [Fact]
        public void Ping_reads_the_mac_again_and_fails_once_the_page_is_gone()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                session.Run($"connect - IPv4=127.0.0.1 ControlPort={encoder.Port} ModelName=NETH264ENC");
                Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", 5).StatusCode);

                Assert.Equal(StatusCode.OK, Command(session, UnitGuid, "-", "OnUnitPing").StatusCode);
                // Each ping fetches "/" again, so the encoder has now served two requests.
                Assert.Equal(new[] { "/", "/" }, encoder.Requests);

                // Disposing the encoder stops its web server, so the next ping cannot read the
                // MAC.
                encoder.Dispose();
                var reply = Command(session, UnitGuid, "-", "OnUnitPing");
                Assert.Equal(StatusCode.DriverInternalError, reply.StatusCode);
                Assert.Equal("Couldn't retrieve MAC address from the unit.", reply.StatusDetails);
            }
        }

        [Fact]
        public void ReadOnly_unit_forwards_the_program_of_its_encoder_to_the_archiver_until_StopStream()
        {
            int udpPort = FreeUdpPort();
            string unit = ReadOnlyGuid(udpPort);
            string encoder2 = ReadOnlyGuid(udpPort, 2);
            using (var encoder = StartEncoder(udpPort))
            using (var archiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var session = new HostSession(Driver))
            {
                archiver.Client.ReceiveTimeout = 3000;
                int archiverPort = ((IPEndPoint)archiver.Client.LocalEndPoint).Port;
                // ControlPort is the UDP port the encoder sends to, and ArchiverIPv4 is where the
                // forwarded RTP goes. The unit GUID is therefore ReadOnlyGuid of that port.
                session.Run($"connect - IPv4=127.0.0.1 ControlPort={udpPort} {ReadOnlyUnicast} ArchiverIPv4=127.0.0.1");
                string unitGuid;
                Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", out unitGuid, 5).StatusCode);
                Assert.Equal(unit, unitGuid);
                session.Run($"caps {unit}");
                var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities", 5);
                // The read-only model exposes eight encoder entities and allows all eight to be
                // active at once.
                Assert.Equal(8, caps.UnitCaps.SubEntities.Count(e => e.Type == EntityType.VideoEncoder));
                Assert.Equal("8", caps.UnitCaps.Params[ParameterType.MaximumActiveEncoders].Value);

                // Starts encoder 2 sending unicast RTP to the archiver socket's port.
                var start = Command(session, unit, encoder2, $"OnFullStreamStart RtspTransportProtocol=unicast_udp UnicastDestinationPort={archiverPort}");
                Assert.Equal(StatusCode.OK, start.StatusCode);

                var any = new IPEndPoint(IPAddress.Any, 0);
                var frames = new List<byte[]>();
                var framesUntil = DateTime.UtcNow.AddSeconds(10);
                while (frames.Count < 2 && DateTime.UtcNow < framesUntil)
                {
                    // Mono's blocking UDP receive does not always honour its timeout: read only what has arrived.
                    if (archiver.Available == 0)
                    {
                        Thread.Sleep(10);
                        continue;
                    }
                    var packet = archiver.Receive(ref any);
                    // Every packet must be RTP with payload type 96, the low seven bits of byte 1.
                    // The high bit is the marker, so only marked packets are counted as frames.
                    Assert.Equal(96, packet[1] & 0x7F);
                    if ((packet[1] & 0x80) != 0)
                    {
                        frames.Add(packet);
                    }
                }
                // Two marked packets must arrive within the 10-second window. In the check below,
                // skipping 12 bytes steps over the fixed RTP header, so the check reads the first
                // payload bytes.
                Assert.Equal(2, frames.Count);
                // The IDR slice of each access unit carries the number of the program it came from.
                Assert.All(frames, f => Assert.Equal(new byte[] { 0x65, 0x88, 2 }, f.Skip(12).Take(3).ToArray()));

                Assert.Equal(StatusCode.OK, Command(session, unit, encoder2, "OnFullStreamStop").StatusCode);
                // After the stop, packets already in flight get 300 ms to arrive and are drained.
                // A further second with nothing queued shows that forwarding has ended.
                Thread.Sleep(300);
                while (archiver.Available > 0)
                {
                    archiver.Receive(ref any);
                }
                Thread.Sleep(1000);
                Assert.Equal(0, archiver.Available);
            }
        }

        [Fact]
        public void ReadOnly_ping_holds_while_packets_arrive_and_times_out_once_they_stop()
        {
            int udpPort = FreeUdpPort();
            string unit = ReadOnlyGuid(udpPort);
            using (var encoder = StartEncoder(udpPort))
            using (var session = new HostSession(Driver))
            {
                session.Run($"connect - IPv4=127.0.0.1 ControlPort={udpPort} {ReadOnlyUnicast} ArchiverIPv4=127.0.0.1");
                Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", 5).StatusCode);
                Assert.Equal(StatusCode.OK, Command(session, unit, "-", "OnUnitPing").StatusCode);
                Thread.Sleep(300);
                // Two pings 300 ms apart both succeed while the encoder is still sending.
                Assert.Equal(StatusCode.OK, Command(session, unit, "-", "OnUnitPing").StatusCode);

                encoder.StopSending();
                Thread.Sleep(300);
                // After StopSending, the first ping is sent but its result is not checked; the
                // second must report the timeout.
                Command(session, unit, "-", "OnUnitPing");
                var reply = Command(session, unit, "-", "OnUnitPing");
                Assert.Equal(StatusCode.StatusNotConnected, reply.StatusCode);
                Assert.Equal("Ping timed out.", reply.StatusDetails);
            }
        }

        [Fact]
        public void Connect_fails_for_a_unit_that_does_not_answer_and_for_an_unknown_model()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                // Takes a free TCP port and closes it again so nothing listens there; fetching the
                // page then fails and the connect reports the MAC error.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int silentPort = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                session.Run($"connect - IPv4=127.0.0.1 ControlPort={silentPort} ModelName=NETH264ENC");
                var silent = session.Next<OnConnect>("OnConnect", 5);
                Assert.Equal(StatusCode.DriverInternalError, silent.StatusCode);
                Assert.Equal("Couldn't retrieve MAC address from the unit.", silent.StatusDetails);

                // A name the configuration does not list finds no capabilities to build.
                session.Run($"connect - IPv4=127.0.0.1 ControlPort={encoder.Port} ModelName=Other");
                Assert.Equal(StatusCode.UnitConnectionFailure, session.Next<OnConnect>("OnConnect", 5).StatusCode);
            }
        }
    }
}
