/*
 * Drives the JSON-over-HTTP driver through the host against an in-process HTTP server that holds a
 * list of cameras, each known by its MAC. Discovery needs the server on port 80, while the other
 * tests pick a free port with FreePort and pass it as ControlPort. Each unit GUID carries a
 * camera's MAC in its last group, so connect finds the camera by that MAC and checks that it is
 * online. Ping reads that state again, which the last test flips directly on server.Cameras.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Devices;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 023 (Pelvivo camera server, JSON over HTTP, with discovery): its jobs run from the
    /// example driver host against the PelvoRiaServer stand-in on 127.0.0.1. Each reply is awaited
    /// at most 20 s (HostSession).
    /// </summary>
    public class PelvoRiaDriverTests
    {
        private const string Driver = "PelvoRia.dll";
        // GUIDs the driver makes from a MAC with its disambiguator 90 (0x5A).
        private const string Lobby = "{00000000-0000-0000-005a-001a2b3c4d5e}";
        private const string LobbyStream = "{00000000-0000-0001-005a-001a2b3c4d5e}";
        private const string Garage = "{00000000-0000-0000-005a-001a2b3c4d5f}";
        private const string Unknown = "{00000000-0000-0000-005a-0000000000aa}";

        /// <summary>
        /// Binds port 0 so the OS assigns a free port, reads that port and releases it, leaving it
        /// for the server or, in one test, for a connect that must find nothing listening.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static PelvoRiaServer StartServer(int port)
        {
            var server = new PelvoRiaServer();
            server.Start(IPAddress.Loopback, new[] { port });
            return server;
        }

        private static OnConnect Connect(HostSession session, string unitGuid, int port)
        {
            // ServiceUri carries only the host; the port travels separately in ControlPort.
            session.Run($"connect {unitGuid} ServiceUri=http://127.0.0.1 IPv4=127.0.0.1 ControlPort={port}");
            return session.Next<OnConnect>("OnConnect");
        }

        [Fact]
        public void Discovery_reports_each_camera_of_the_server_on_its_fixed_port_80_then_completes()
        {
            // The driver's discovery always asks port 80 (PelvoRiaDiscovery.DiscoverUnits).
            using (StartServer(80))
            using (var session = new HostSession(Driver))
            {
                // Only the service URI is passed; the reply to the discovery command comes first,
                // before any discovery event.
                session.Run("discover StartDiscovery UnitSpecific_ServiceUri=http://127.0.0.1");
                Assert.Equal(StatusCode.OK, session.Next<OnDiscoveryCommand>("OnSendDiscoveryCommand").StatusCode);

                string unitGuid;
                // The out parameter returns the unit GUID the event was raised for, so each
                // camera's GUID can be checked against the one built from its MAC.
                var lobby = session.Next<OnDiscoveryEvent>("OnDiscoveryEvent", out unitGuid);
                Assert.Equal(Lobby, unitGuid);
                Assert.Equal(DiscoveryEventType.UnitDiscovered, lobby.DiscoveryEventType);
                Assert.Equal("Lobby", lobby.Params[ParameterType.OnDiscovered_UnitName].Value);
                Assert.Equal("127.0.0.1", lobby.Params[ParameterType.UnitAddress].Value);
                // The reported port is 80, the fixed one discovery asked on.
                Assert.Equal("80", lobby.Params[ParameterType.OnConnect_UnitPort].Value);

                Assert.Equal("Garage", session.Next<OnDiscoveryEvent>("OnDiscoveryEvent", out unitGuid).Params[ParameterType.OnDiscovered_UnitName].Value);
                Assert.Equal(Garage, unitGuid);
                Assert.Equal(DiscoveryEventType.DiscoveryCompleted, session.Next<OnDiscoveryEvent>("OnDiscoveryEvent", out unitGuid).DiscoveryEventType);
                // The completion event belongs to no unit, so its GUID is the empty GUID in braces
                // ("B" format).
                Assert.Equal(Guid.Empty.ToString("B"), unitGuid);
            }
        }

        [Fact]
        public void A_discovery_command_other_than_start_or_stop_is_not_implemented()
        {
            using (var session = new HostSession(Driver))
            {
                // No server is started, and the unknown command is still rejected with
                // NotImplemented.
                session.Run("discover Probe");
                Assert.Equal(StatusCode.NotImplemented, session.Next<OnDiscoveryCommand>("OnSendDiscoveryCommand").StatusCode);
            }
        }

        [Fact]
        public void Connect_finds_the_camera_by_the_mac_in_its_guid_and_reports_its_stream()
        {
            var port = FreePort();
            using (StartServer(port))
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, Connect(session, Lobby, port).StatusCode);

                session.Run($"caps {Lobby}");
                var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
                Assert.Equal(StatusCode.OK, caps.StatusCode);
                Assert.Equal("Lobby", caps.UnitCaps.Params[ParameterType.ClassName].Value);
                // The stream sub-entity GUID is the unit GUID with 0001 in its fourth group, as in
                // LobbyStream.
                Assert.Equal(new Guid(LobbyStream), caps.UnitCaps.SubEntities.Single(e => e.Type == EntityType.VideoStream).Guid);
            }
        }

        [Fact]
        public void Connect_refuses_an_offline_camera_an_unknown_mac_and_a_server_that_does_not_answer()
        {
            var port = FreePort();
            using (StartServer(port))
            using (var session = new HostSession(Driver))
            {
                // Garage is listed but offline, Unknown has a MAC the server does not list, and
                // the third connect goes to a freshly probed port with nothing listening; all
                // three give UnitConnectionFailure.
                Assert.Equal(StatusCode.UnitConnectionFailure, Connect(session, Garage, port).StatusCode);
                Assert.Equal(StatusCode.UnitConnectionFailure, Connect(session, Unknown, port).StatusCode);
                Assert.Equal(StatusCode.UnitConnectionFailure, Connect(session, Lobby, FreePort()).StatusCode);
            }
        }

        [Fact]
        public void Stream_uri_is_the_servers_rtsp_url_moved_to_the_camera_on_port_554()
        {
            var port = FreePort();
            using (StartServer(port))
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, Connect(session, Lobby, port).StatusCode);
                session.Run($"caps {Lobby}");
                Assert.Equal(StatusCode.OK, session.Next<OnGetCapabilitiesParams>("OnGetCapabilities").StatusCode);

                session.Run($"command {Lobby} {LobbyStream} OnStreamUriRequest");
                var reply = session.Next<OnCommand>("OnSendCommand");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                // The path of the server's RTSP URL is kept, but the host becomes the camera's
                // IPv4 and the port becomes 554.
                Assert.Equal("rtsp://127.0.0.1:554/8001/live/h264.sdp", reply.Params.Single(p => p.ParamEnum == ParameterType.Uri).Value);
            }
        }

        [Fact]
        public void Ping_reads_the_cameras_state_again_and_fails_once_the_server_reports_it_offline()
        {
            var port = FreePort();
            using (var server = StartServer(port))
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, Connect(session, Lobby, port).StatusCode);
                // More requests than the two connections a host may hold open at once.
                for (var i = 0; i < 3; i++)
                {
                    session.Run($"command {Lobby} {Lobby} OnUnitPing");
                    // If a ping left its response open, the third ping would wait on the per-host
                    // connection limit and time out instead of returning OK.
                    Assert.Equal(StatusCode.OK, session.Next<OnCommand>("OnSendCommand").StatusCode);
                }

                // Online is changed under a lock on the list, so the change does not interleave
                // with the server reading the same list.
                lock (server.Cameras)
                {
                    server.Cameras.Single(c => c.Name == "Lobby").Online = false;
                }
                session.Run($"command {Lobby} {Lobby} OnUnitPing");
                // The next ping reads the state again and now fails, so ping does not rely on the
                // state seen at connect.
                Assert.Equal(StatusCode.UnitConnectionFailure, session.Next<OnCommand>("OnSendCommand").StatusCode);
            }
        }
    }
}
