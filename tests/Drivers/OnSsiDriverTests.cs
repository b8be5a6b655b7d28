/*
 * Runs the OnSsi driver through a HostSession against an OnSsiChannelService on a loopback port,
 * with a fresh server and session per test. Tests connect units by GUID using the server's
 * ServiceUri. They then check the call log from CallsSoFar, the open Sessions and the Subscribed
 * channels the server keeps. Commands always go to the Lobby unit. Its camera sub-entity GUID
 * resolves only after caps have been read.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using Devices;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 028 (cameras of an OnSSI Ocularis server over its WCF channel service): its jobs run
    /// from the example driver host against the OnSsiChannelService stand-in on 127.0.0.1. Each
    /// reply is awaited at most 20 s (HostSession).
    /// </summary>
    public class OnSsiDriverTests
    {
        private const string Driver = "OnSSIUnitDriver.dll";
        // OnSSIHelpers.GenerateGuidFromID of the stand-in's camera ids "cam-lobby" and "cam-dock", disambiguator 17.
        private const string Lobby = "{00000000-0000-0000-0011-95465fb3cf84}";
        private const string Dock = "{00000000-0000-0000-0011-77eb91cdd76b}";
        // The unit's camera sub-entity, as its capabilities report it.
        private const string Camera = "{00000000-0000-0000-0000-000000000000}";

        private static OnSsiChannelService StartServer()
        {
            var server = new OnSsiChannelService();
            // Port 0 lets the system choose a free port; ServiceUri and Port then carry the real
            // one.
            server.Start(IPAddress.Loopback, new[] { 0 });
            return server;
        }

        /// <summary>
        /// The default extra holds the correct password. Tests replace the whole string to change
        /// the password or add RefuseUnsecureAuth.
        /// </summary>
        private static OnConnect Connect(HostSession session, OnSsiChannelService server, string unit, string extra = "Password=admin")
        {
            session.Run($"connect {unit} ServiceUri={server.ServiceUri} UserName=admin {extra}");
            return session.Next<OnConnect>("OnConnect");
        }

        /// <summary>
        /// The unit is always Lobby. The entity is either that unit itself or its camera
        /// sub-entity.
        /// </summary>
        private static OnCommand Command(HostSession session, string entity, string command)
        {
            session.Run($"command {Lobby} {entity} {command}");
            return session.Next<OnCommand>("OnSendCommand");
        }

        [Fact]
        public void Connect_logs_in_once_per_server_and_its_channels_become_the_cameras()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, Connect(session, server, Lobby).StatusCode);
                Assert.Equal(StatusCode.OK, Connect(session, server, Dock).StatusCode);
                // Two units on one server share one logon: the log starts with Login then
                // GetChannels, and Login occurs only once.
                Assert.Equal(new[] { "Login", "GetChannels" }, server.CallsSoFar().Take(2));
                Assert.Equal(1, server.CallsSoFar().Count(c => c == "Login"));

                session.Run($"caps {Lobby}");
                var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
                Assert.Equal(StatusCode.OK, caps.StatusCode);
                // The unit's NAME comes from the server's channel list.
                Assert.Equal("Lobby", caps.UnitCaps.Params.Single(p => p.ParamEnum == ParameterType.NAME).Value);
            }
        }

        [Fact]
        public void Connect_with_a_wrong_password_finds_no_camera_and_an_unsecure_one_is_refused_when_asked()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                // A wrong password shows up as EntityNotFound rather than Unauthorized, and leaves
                // no session open on the server.
                Assert.Equal(StatusCode.EntityNotFound, Connect(session, server, Lobby, "Password=wrong").StatusCode);
                Assert.Empty(server.Sessions);

                Assert.Equal(StatusCode.UnsecureConnectionRefused, Connect(session, server, Lobby, "Password=admin RefuseUnsecureAuth=true").StatusCode);
                // After both attempts the server's log holds exactly one call in total.
                Assert.Single(server.CallsSoFar());
            }
        }

        [Fact]
        public void Connect_to_a_server_that_does_not_answer_fails()
        {
            // Binding and then stopping a listener yields a port nothing listens on, so the
            // connect must fail rather than time out on a live service.
            var closed = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            using (var session = new HostSession(Driver))
            {
                session.Run($"connect {Lobby} ServiceUri=http://127.0.0.1:{port}/ChannelService.svc UserName=admin Password=admin");
                Assert.Equal(StatusCode.UnitConnectionFailure, session.Next<OnConnect>("OnConnect").StatusCode);
            }
        }

        [Fact]
        public void A_heartbeat_keeps_the_session_alive_every_10_seconds_and_disconnect_logs_out()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, Connect(session, server, Lobby).StatusCode);
                // Polls every 200 ms for up to 15 s, longer than the 10-second heartbeat period
                // the test name states.
                var deadline = DateTime.UtcNow.AddSeconds(15);
                while (!server.CallsSoFar().Contains("Heartbeat") && DateTime.UtcNow < deadline)
                    Thread.Sleep(200);
                Assert.Contains("Heartbeat", server.CallsSoFar());

                session.Run($"disconnect {Lobby}");
                Assert.Equal(StatusCode.OK, session.Next<ResponseParams>("OnDisconnect").StatusCode);
                // Disconnect must end with Logout and leave no server session.
                Assert.Equal("Logout", server.CallsSoFar().Last());
                Assert.Empty(server.Sessions);
            }
        }

        [Fact]
        public void Ping_finds_the_camera_in_the_channel_list()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, Connect(session, server, Lobby).StatusCode);
                Assert.Equal(StatusCode.OK, Command(session, Lobby, "OnUnitPing").StatusCode);
            }
        }

        [Fact]
        public void GetStreamUri_subscribes_the_channel_and_StopStream_unsubscribes_it()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, Connect(session, server, Lobby).StatusCode);
                // The unit's camera entity is known once the host has read its capabilities.
                session.Run($"caps {Lobby}");
                Assert.Equal(StatusCode.OK, session.Next<OnGetCapabilitiesParams>("OnGetCapabilities").StatusCode);

                var reply = Command(session, Camera, "OnStreamUriRequest");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                // The channel name "Channel 1" is escaped to "Channel%201" in the RTSP URI on the
                // server's own port.
                Assert.Equal($"rtsp://127.0.0.1:{server.Port}/Channel%201", reply.Params.Single(p => p.ParamEnum == ParameterType.STREAM_URI).Value);
                Assert.Equal(new[] { "Channel 1" }, server.Subscribed);

                // Stopping the stream must remove the channel from the server's subscriptions.
                Assert.Equal(StatusCode.OK, Command(session, Camera, "OnFullStreamStop").StatusCode);
                Assert.Empty(server.Subscribed);
            }
        }
    }
}
