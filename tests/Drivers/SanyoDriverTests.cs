/*
 * Tests that drive the Sanyo unit driver through a HostSession, which takes text command lines and
 * returns the driver's replies in order. Each test starts a SanyoCamera on a free loopback port,
 * then reads back the request lines the camera recorded and its served-snapshot count. Connect
 * must run before any unit command. The stream must appear in the capabilities before a stream
 * start is sent to it, except in the invalid-parameter test. Each camera request is recorded as a
 * path followed by a space and the NOBSESS cookie it carried, or "(none)" when it had no cookie.
 * The tests split and compare on that format.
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
    /// The Sanyo driver's jobs (017), run from the example driver host against the SanyoCamera
    /// stand-in: cookie login and MAC read on connect, ping with a new login once the session has
    /// expired, JPEG snapshots polled with the session cookie and sent to the archiver as RTP.
    /// </summary>
    public class SanyoDriverTests
    {
        /// <summary>
        /// Public so other tests can name the same driver DLL for the host to load.
        /// </summary>
        public const string Driver = "SanyoUnitDriver.dll";
        // Disambiguator 61 (0x3d) and the stand-in's MAC 02:00:5A:17:00:61.
        private const string UnitGuid = "{00000000-0000-0000-003d-02005a170061}";
        /// <summary>
        /// The stream GUID keeps the unit's last two groups, so it stays tied to the same
        /// disambiguator and MAC.
        /// </summary>
        private const string StreamGuid = "{00000001-0000-0001-003d-02005a170061}";

        /// <summary>
        /// Port 0 asks the OS for a free port, so parallel tests do not collide. Every later line
        /// uses camera.Port for the port that was actually bound.
        /// </summary>
        private static SanyoCamera StartCamera()
        {
            var camera = new SanyoCamera();
            camera.Start(IPAddress.Loopback, new[] { 0 });
            return camera;
        }

        /// <summary>
        /// The defaults are a login the camera accepts and a model the driver supports. The model
        /// is quoted so the host's line parser keeps its space. ArchiverIPv4 points streams at
        /// loopback, where the streaming test listens.
        /// </summary>
        private static OnConnect Connect(HostSession session, int port, string password = "admin", string model = "\"Network Camera\"")
        {
            session.Run($"connect - IPv4=127.0.0.1 ControlPort={port} UserName=admin Password={password} ModelName={model} ArchiverIPv4=127.0.0.1");
            return session.Next<OnConnect>("OnConnect");
        }

        /// <summary>
        /// Sends one command to an entity of the unit and returns its OnSendCommand reply. The
        /// caller passes UnitGuid itself for unit-level commands such as ping.
        /// </summary>
        private static OnCommand Command(HostSession session, string entity, string command)
        {
            session.Run($"command {UnitGuid} {entity} {command}");
            return session.Next<OnCommand>("OnSendCommand");
        }

        [Fact]
        public void Connect_logs_in_for_a_cookie_and_names_the_unit_from_its_mac()
        {
            using (var camera = StartCamera())
            using (var session = new HostSession(Driver))
            {
                // This line has no ArchiverIPv4, unlike the Connect helper, because the test only
                // checks login and naming.
                session.Run($"connect - IPv4=127.0.0.1 ControlPort={camera.Port} UserName=admin Password=admin ModelName=\"Network Camera\"");
                string unitGuid;
                // This overload also hands back the unit GUID the driver reported. The test checks
                // it against the GUID built from the disambiguator and the MAC.
                var reply = session.Next<OnConnect>("OnConnect", out unitGuid);

                Assert.Equal(StatusCode.OK, reply.StatusCode);
                Assert.Equal(UnitGuid, unitGuid);
                var requests = camera.Requests;
                // The first login must go out without a cookie, since it is the request that
                // obtains one.
                Assert.Equal("/cgi-bin/lang.cgi NOBSESS=(none)", requests.First(r => r.StartsWith("/cgi-bin/lang.cgi")));
                var macRead = requests.Last(r => r.StartsWith("/cgi-bin/cam_set.cgi"));
                Assert.StartsWith("/cgi-bin/cam_set.cgi?status=0 NOBSESS=", macRead);
                // The last MAC read must carry the cookie the login gave, not the "(none)"
                // placeholder.
                Assert.DoesNotContain("(none)", macRead);
            }
        }

        [Fact]
        public void Capabilities_list_the_mjpeg_stream_of_the_model()
        {
            using (var camera = StartCamera())
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, Connect(session, camera.Port).StatusCode);
                session.Run($"caps {UnitGuid}");
                var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");

                Assert.Equal(StatusCode.OK, caps.StatusCode);
                // The quotes of the connect line are gone here, so the model value arrives as
                // plain text.
                Assert.Equal("Network Camera", caps.UnitCaps.Params[ParameterType.ModelNumber].Value);
                // Single twice asserts exactly one sub-entity holding exactly one stream. Any
                // other shape throws and fails the test.
                var stream = caps.UnitCaps.SubEntities.Single().SubEntities.Single();
                Assert.Equal(EntityType.VideoStream, stream.Type);
                Assert.Equal(new Guid(StreamGuid), stream.Guid);
            }
        }

        [Fact]
        public void Ping_reads_the_mac_again_and_logs_in_anew_once_the_session_expired()
        {
            using (var camera = StartCamera())
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, Connect(session, camera.Port).StatusCode);
                Assert.Equal(StatusCode.OK, Command(session, UnitGuid, "OnUnitPing").StatusCode);
                // Both connect and the first ping ran by now, yet only one login is allowed: the
                // ping reused the session cookie.
                int logins = camera.Requests.Count(r => r.StartsWith("/cgi-bin/lang.cgi"));
                Assert.Equal(1, logins);

                camera.ExpireSessions();
                // Remembers how many requests were recorded so far, so only the ping's own
                // requests are inspected below.
                var before = camera.Requests.Length;
                Assert.Equal(StatusCode.OK, Command(session, UnitGuid, "OnUnitPing").StatusCode);

                var after = camera.Requests.Skip(before).Select(r => r.Split(' ')[0]).ToArray();
                // Expected order: the MAC read fails on the expired cookie, the driver logs in,
                // then reads the MAC again.
                Assert.Equal(new[] { "/cgi-bin/cam_set.cgi?status=0", "/cgi-bin/lang.cgi", "/cgi-bin/cam_set.cgi?status=0" }, after);
                // Compares the cookie field of the first request after expiry with that of the
                // last one. They must differ, so the new login's cookie was used.
                Assert.NotEqual(camera.Requests.Skip(before).First().Split(' ')[1], camera.Requests.Last().Split(' ')[1]);
            }
        }

        [Fact]
        public void StartStream_polls_snapshots_and_sends_them_to_the_archiver_as_jpeg_rtp_until_StopStream()
        {
            using (var camera = StartCamera())
            using (var archiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var session = new HostSession(Driver))
            {
                // A 10 s receive timeout turns a stream that never sends into a SocketException
                // instead of a hung test.
                archiver.Client.ReceiveTimeout = 10000;
                int archiverPort = ((IPEndPoint)archiver.Client.LocalEndPoint).Port;
                Assert.Equal(StatusCode.OK, Connect(session, camera.Port).StatusCode);
                session.Run($"caps {UnitGuid}");
                session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");

                session.Run($"command {UnitGuid} {StreamGuid} OnFullStreamStart StreamProtocol=unicast_udp StreamDestPort={archiverPort} FPS=10");
                Assert.Equal(StatusCode.OK, session.Next<OnCommand>("OnSendCommand").StatusCode);

                var any = new IPEndPoint(IPAddress.Any, 0);
                var packets = new List<byte[]>();
                // Bit 0x80 of the second RTP byte is the marker, set on the last packet of a
                // frame. The loop therefore collects packets until three frames have ended.
                while (packets.Count(p => (p[1] & 0x80) != 0) < 3)
                {
                    packets.Add(archiver.Receive(ref any));
                }
                // The low seven bits of the second byte hold the RTP payload type. Every packet
                // must carry 26, the JPEG type.
                Assert.All(packets, p => Assert.Equal(26, p[1] & 0x7F));
                // Every snapshot poll must carry the session cookie rather than "(none)".
                Assert.All(camera.Requests.Where(r => r.StartsWith("/liveimg.cgi")), r => Assert.DoesNotContain("(none)", r));

                Assert.Equal(StatusCode.OK, Command(session, StreamGuid, "OnFullStreamStop").StatusCode);
                // The first pause lets a poll already in flight finish before the count is taken.
                Thread.Sleep(500);
                int served = camera.SnapshotsServed;
                Thread.Sleep(1000);
                // Allows at most one more snapshot in the next second. A poller still running
                // would push the count past this.
                Assert.InRange(camera.SnapshotsServed, served, served + 1);
            }
        }

        [Fact]
        public void StartStream_twice_replaces_the_first_streamer_so_StopStream_stops_all_polling()
        {
            using (var camera = StartCamera())
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, Connect(session, camera.Port).StatusCode);
                session.Run($"caps {UnitGuid}");
                session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
                // Nothing listens on ports 5000 or 5002, but UDP sends need no receiver, so only
                // the polling is observed.
                Assert.Equal(StatusCode.OK, Command(session, StreamGuid, "OnFullStreamStart StreamProtocol=unicast_udp StreamDestPort=5000 FPS=10").StatusCode);
                Assert.Equal(StatusCode.OK, Command(session, StreamGuid, "OnFullStreamStart StreamProtocol=unicast_udp StreamDestPort=5002 FPS=10").StatusCode);

                // A single stop must end both starts, which holds only if the second start
                // replaced the first streamer.
                Assert.Equal(StatusCode.OK, Command(session, StreamGuid, "OnFullStreamStop").StatusCode);
                Thread.Sleep(500);
                int served = camera.SnapshotsServed;
                Thread.Sleep(1000);
                Assert.InRange(camera.SnapshotsServed, served, served + 1);
            }
        }

        [Fact]
        public void A_ping_that_logs_in_anew_gives_the_running_stream_the_new_session()
        {
            using (var camera = StartCamera())
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, Connect(session, camera.Port).StatusCode);
                session.Run($"caps {UnitGuid}");
                session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
                Assert.Equal(StatusCode.OK, Command(session, StreamGuid, "OnFullStreamStart StreamProtocol=unicast_udp StreamDestPort=5000 FPS=10").StatusCode);

                // Expiring the sessions makes the next ping log in anew while the stream is
                // running.
                camera.ExpireSessions();
                Assert.Equal(StatusCode.OK, Command(session, UnitGuid, "OnUnitPing").StatusCode);
                Thread.Sleep(500);
                int served = camera.SnapshotsServed;
                Thread.Sleep(1000);
                // The count still rises a second after the re-login, so the stream's polls are
                // answered under the new session.
                Assert.True(camera.SnapshotsServed > served);
                Assert.Equal(StatusCode.OK, Command(session, StreamGuid, "OnFullStreamStop").StatusCode);
            }
        }

        [Fact]
        public void StartStream_without_a_delivery_protocol_is_an_invalid_parameter()
        {
            using (var camera = StartCamera())
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, Connect(session, camera.Port).StatusCode);
                session.Run($"command {UnitGuid} {StreamGuid} OnFullStreamStart StreamDestPort=5000");
                var reply = session.Next<OnCommand>("OnSendCommand");
                Assert.Equal(StatusCode.InvalidParameter, reply.StatusCode);
                // A refused start must not have fetched any snapshot.
                Assert.Equal(0, camera.SnapshotsServed);
            }
        }

        [Fact]
        public void Connect_refuses_an_unknown_model_a_wrong_password_and_a_unit_that_does_not_answer()
        {
            using (var camera = StartCamera())
            using (var session = new HostSession(Driver))
            {
                var unknownModel = Connect(session, camera.Port, model: "Other");
                // The model check rejects "Other" before any MAC read is reported as failing.
                Assert.Equal(StatusCode.UnitModelNotSupported, unknownModel.StatusCode);

                // The 401 of the login is followed by the MAC read without a cookie, whose failure
                // is the one reported.
                var wrongPassword = Connect(session, camera.Port, password: "wrong");
                Assert.Equal(StatusCode.UnknownError, wrongPassword.StatusCode);
                Assert.Equal("Couldn't retrieve MAC address from the unit.", wrongPassword.StatusDetails);

                // Binding port 0 and stopping at once leaves a port where nothing listens, so the
                // connect gets no answer.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int silentPort = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var silent = Connect(session, silentPort);
                Assert.Equal(StatusCode.UnknownError, silent.StatusCode);
            }
        }
    }
}
