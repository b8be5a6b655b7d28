/*
 * Drives the LanteBex driver through a HostSession against a LanteBexServer listening on loopback.
 * A job is a text command ("discover", "connect", "caps", "command") followed by a wait for its
 * named callback. Each test makes its own server and session in using blocks, so they are disposed
 * even when an assertion fails. The order connect, then caps, then command matters: encoder and
 * PTZ entity GUIDs only come from the caps reply. The server records each call it gets in Calls,
 * as text beginning with the operation name, and exposes Cameras whose Online and Signal fields
 * the tests change to steer the driver's replies.
 */
using System;
using System.Linq;
using System.Net;
using Devices;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 029 (cameras behind a Syravex Nextiva server, NextivaWS SOAP): its jobs run from the
    /// example driver host against the LanteBexServer stand-in on 127.0.0.1.
    /// </summary>
    public class LanteBexDriverTests
    {
        private const string Driver = "LanteBex.dll";
        // The GUIDs the driver derives from the stand-in's site id and resource ids 101 and 102.
        private const string Lobby = "{00000000-0000-0000-0012-c9f8dd54f21f}";
        private const string Parking = "{00000000-0000-0000-0012-0e76368027f0}";

        private static LanteBexServer StartServer()
        {
            var server = new LanteBexServer();
            // An empty port list is passed; the tests then take the listening port from
            // server.Port when they build the service URI.
            server.Start(IPAddress.Loopback, new int[0]);
            return server;
        }

        /// <summary>
        /// Returns the status instead of asserting it, so tests can expect Unauthorized or
        /// UnitGuidInUse. The default password is the one the server accepts; "wrong" yields
        /// Unauthorized.
        /// </summary>
        private static StatusCode ConnectStatus(HostSession session, LanteBexServer server, string unit, string password = "nextiva")
        {
            session.Run($"connect {unit} ServiceUri=http://127.0.0.1:{server.Port}/NextivaWS UserName=admin Password={password}");
            return session.Next<OnConnect>("OnConnect").StatusCode;
        }

        /// <summary>
        /// Asserts OK here so callers can read UnitCaps without checking the reply themselves.
        /// </summary>
        private static OnGetCapabilitiesParams Caps(HostSession session, string unit)
        {
            session.Run($"caps {unit}");
            var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
            Assert.Equal(StatusCode.OK, caps.StatusCode);
            return caps;
        }

        /// <summary>
        /// The reply is returned unchecked, so a caller can expect a failure such as
        /// EntityNotFound.
        /// </summary>
        private static OnCommand Command(HostSession session, string unit, string entity, string command)
        {
            session.Run($"command {unit} {entity} {command}");
            return session.Next<OnCommand>("OnSendCommand");
        }

        [Fact]
        public void Discovery_reports_each_camera_of_the_server()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                session.Run($"discover StartDiscovery ServerIP=http://127.0.0.1:{server.Port}/NextivaWS LoginName=admin DiscoverySpecific_Password=nextiva");
                var found = Enumerable.Range(0, 3).Select(i => session.Next<OnDiscoveryEvent>("OnDiscoveryEvent")).ToArray();
                Assert.All(found, e => Assert.Equal(DiscoveryEventType.UnitDiscovered, e.DiscoveryEventType));
                // The names are compared in order, so cameras must be reported in the server's own
                // order.
                Assert.Equal(new[] { "Lobby", "Parking", "Garage" }, found.Select(e => e.Params.GetPairOfType(ParameterType.OnDiscovered_UnitName).Value));
                Assert.Equal(Lobby, found[0].Params.GetPairOfType(ParameterType.OnDiscovered_UnitGuid).Value);
                Assert.Equal(DiscoveryEventType.DiscoveryCompleted, session.Next<OnDiscoveryEvent>("OnDiscoveryEvent").DiscoveryEventType);
            }
        }

        [Fact]
        public void Connect_logs_on_lists_the_cameras_and_checks_the_camera_status()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, ConnectStatus(session, server, Lobby));
                // Split(' ')[0] keeps only the operation name, because each recorded call carries
                // its arguments after a space.
                Assert.Equal(new[] { "GetEncryptionKey", "Login", "SessionKeepAlive", "GetCameraBasicInfo" }, server.Calls.Take(4).Select(c => c.Split(' ')[0]));
                // The fifth call must ask for the status of resource 101, the camera being
                // connected.
                Assert.StartsWith("GetCameraStatus 101/", server.Calls[4]);
            }
        }

        [Fact]
        public void Connect_with_a_wrong_password_to_an_offline_camera_or_to_a_connected_one_fails()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                // A failed connect must not hold the GUID, since the same GUID later connects with
                // OK.
                Assert.Equal(StatusCode.Unauthorized, ConnectStatus(session, server, Lobby, "wrong"));
                server.Cameras[0].Online = false;
                Assert.Equal(StatusCode.UnitConnectionFailure, ConnectStatus(session, server, Lobby));
                server.Cameras[0].Online = true;
                Assert.Equal(StatusCode.OK, ConnectStatus(session, server, Lobby));
                // A second connect to a GUID that is already connected is refused.
                Assert.Equal(StatusCode.UnitGuidInUse, ConnectStatus(session, server, Lobby));
            }
        }

        [Fact]
        public void Caps_enable_the_encoder_the_stream_describes_and_the_ptz_motor()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, ConnectStatus(session, server, Lobby));
                var caps = Caps(session, Lobby).UnitCaps;
                // Single checks that there is exactly one video input with exactly one encoder
                // under it.
                var encoder = caps.SubEntities.Single(e => e.Type == EntityType.VideoInput).SubEntities.Single();
                Assert.Equal("h264", encoder.Params.GetPairOfType(ParameterType.VideoCodec).Value);
                var ptz = caps.SubEntities.Single(e => e.Type == EntityType.PtzMotor);
                // The preset limit is reported as the string "63".
                Assert.Equal("63", ptz.Params.GetPairOfType(ParameterType.MaxPresetsInPresetMode).Value);

                Assert.Equal(StatusCode.OK, ConnectStatus(session, server, Parking));
                caps = Caps(session, Parking).UnitCaps;
                encoder = caps.SubEntities.Single(e => e.Type == EntityType.VideoInput).SubEntities.Single();
                Assert.Equal("mpeg4", encoder.Params.GetPairOfType(ParameterType.VideoCodec).Value);
                // This camera exposes no PTZ entity at all, not even a disabled one.
                Assert.DoesNotContain(caps.SubEntities, e => e.Type == EntityType.PtzMotor);
            }
        }

        [Fact]
        public void GetStreamUri_returns_the_live_rtsp_uri()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, ConnectStatus(session, server, Lobby));
                // The "B" format gives the braced GUID form that the command line expects, the
                // same form as the constants.
                var encoder = Caps(session, Lobby).UnitCaps.SubEntities.Single(e => e.Type == EntityType.VideoInput).SubEntities.Single().Guid.ToString("B");
                var reply = Command(session, Lobby, encoder, "OnStreamUriRequest");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                // The expected URI is built by the server for camera 0, the one behind Lobby.
                Assert.Equal(server.LiveUri(server.Cameras[0]), reply.Params.Single(p => p.ParamEnum == ParameterType.StreamUri).Value);
            }
        }

        [Fact]
        public void Ping_follows_the_camera_status_and_reports_a_lost_video_signal_once_and_its_return()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, ConnectStatus(session, server, Lobby));
                Caps(session, Lobby);
                Assert.Equal(StatusCode.OK, Command(session, Lobby, Lobby, "OnUnitPing").StatusCode);

                server.Cameras[0].Signal = "Unknown";
                // The Command helper is not used here, so that the event can be taken before the
                // reply.
                session.Run($"command {Lobby} {Lobby} OnUnitPing");
                var signal = session.Next<OnEvent>("OnEvent"); // sent before the reply
                Assert.Equal(StatusCode.OK, session.Next<OnCommand>("OnSendCommand").StatusCode);
                Assert.Equal(EventType.VideoEncoderSignalChanged, signal.EventType);
                Assert.Equal("lost", signal.Params.GetPairOfType(ParameterType.StateString).Value);

                // While the signal stays lost, only the reply is read here. The next OnEvent read,
                // after the signal returns, must say "present", which shows that no second "lost"
                // was queued in between.
                Assert.Equal(StatusCode.OK, Command(session, Lobby, Lobby, "OnUnitPing").StatusCode);
                server.Cameras[0].Signal = "ColorVideoSignal";
                session.Run($"command {Lobby} {Lobby} OnUnitPing");
                Assert.Equal("present", session.Next<OnEvent>("OnEvent").Params.GetPairOfType(ParameterType.StateString).Value);
                Assert.Equal(StatusCode.OK, session.Next<OnCommand>("OnSendCommand").StatusCode);

                server.Cameras[0].Online = false;
                // Once the camera goes offline, the ping reports the entity as not found instead
                // of OK.
                Assert.Equal(StatusCode.EntityNotFound, Command(session, Lobby, Lobby, "OnUnitPing").StatusCode);
            }
        }

        [Fact]
        public void Ptz_commands_reach_the_server()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, ConnectStatus(session, server, Lobby));
                var ptz = Caps(session, Lobby).UnitCaps.SubEntities.Single(e => e.Type == EntityType.PtzMotor).Guid.ToString("B");

                Assert.Equal(StatusCode.OK, Command(session, Lobby, ptz, "StartPanTilt RightLeft=50 PTZMotor_PanSpeed=-20").StatusCode);
                // Pan speed 50 and the -20 argument end up as the last fields of the PtzControl
                // call. The trailing comma shows that a final field is left empty.
                Assert.Contains(server.Calls, c => c.StartsWith("PtzControl 101/") && c.EndsWith(",50,-20,"));
                Assert.Equal(StatusCode.OK, Command(session, Lobby, ptz, "GoToHomePosition").StatusCode);
                Assert.Contains(server.Calls, c => c.StartsWith("PtzMoveToHomePosition 101/"));
                Assert.Equal(StatusCode.OK, Command(session, Lobby, ptz, "OnUnitGotoPresetPosition PresetNumber=3").StatusCode);
                Assert.Contains(server.Calls, c => c.StartsWith("PtzGotoPreset 101/") && c.EndsWith(",3"));
                Assert.Equal(StatusCode.OK, Command(session, Lobby, ptz, "OnUnitSetPresetPosition PresetNumber=4").StatusCode);
                // The preset number appears twice at the end of the call, as ",4,4".
                Assert.Contains(server.Calls, c => c.StartsWith("PtzCreateAndSavePresetInfo 101/") && c.EndsWith(",4,4"));
                Assert.Equal(StatusCode.OK, Command(session, Lobby, ptz, "SpecificCommand PresetNumber=16").StatusCode);
                // A specific command with preset 16 leaves the server's PTZ in the locked state.
                Assert.True(server.PtzLocked);
            }
        }
    }
}
