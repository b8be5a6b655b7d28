/*
 * Tests that drive the generic ONVIF unit driver through a HostSession against an OnvifDevice
 * listening on a free loopback port. Each test starts its own device with admin/pass credentials,
 * sends the host text commands (connect, caps, command, setconfig, discover) and waits for the
 * typed reply. It then checks the reply status and the state the device recorded. Caps must be
 * read before any entity command, because the encoder and stream GUIDs are taken from the caps
 * tree. Search and NextEvent wait for replies that arrive later as events rather than as command
 * answers. Device and session are disposed by the using blocks, and the one spawned process is
 * killed in a finally.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using Devices;
using Tests.Onvif;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 019 (generic ONVIF) with 032 (Profile G playback): connect, caps, encoder settings,
    /// stream commands, reboot and recording search, run from the example driver host against the
    /// OnvifDevice stand-in on 127.0.0.1 (search and replay served). Each reply is awaited at most
    /// 20 s (HostSession).
    /// </summary>
    public class OnvifDriverTests
    {
        /// <summary>
        /// Every test that connects here uses this driver library, except the two that load another
        /// unit driver to check the GUID and discovery paths.
        /// </summary>
        private const string Driver = "ONVIFUnitDriver.dll";
        // The stand-in's first interface has the MAC 00:11:22:33:44:55; 7 is the driver's disambiguator.
        private const string Unit = "{00000000-0000-0000-0007-001122334455}";

        /// <summary>
        /// Every device starts with credentials admin/pass, so Connect's default password is
        /// accepted and any other password must be refused.
        /// </summary>
        private static OnvifDevice StartDevice(int port)
        {
            var device = new OnvifDevice();
            device.SetCredentials("admin", "pass");
            // The port comes from the caller, which passes the same number to connect; the device
            // listens only on the loopback address.
            device.Start(IPAddress.Loopback, new[] { port });
            return device;
        }

        /// <summary>
        /// The connect reply is returned unchecked so that callers can assert refusals such as
        /// Unauthorized or CommunicationFailure as well as OK.
        /// </summary>
        private static OnConnect Connect(HostSession session, int port, string password = "pass")
        {
            session.Run($"connect - IPv4=127.0.0.1 ControlPort={port} UserName=admin Password={password} ArchiverIPv4=127.0.0.1");
            return session.Next<OnConnect>("OnConnect");
        }

        /// <summary>
        /// A connect that is not OK fails here, so every test built on Caps stops before sending
        /// caps to a unit that never connected.
        /// </summary>
        private static EntityCaps Caps(HostSession session, int port)
        {
            Assert.Equal(StatusCode.OK, Connect(session, port).StatusCode);
            session.Run($"caps {Unit}");
            // The caps reply gets a wait of 60, longer than the default used for other replies.
            var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities", 60);
            Assert.Equal(StatusCode.OK, caps.StatusCode);
            return caps.UnitCaps;
        }

        /// <summary>
        /// Depth-first search below caps for the first entity of the given type, in list order; the
        /// root itself is never matched. Select is lazy, so later siblings are not searched once a
        /// match is found. An empty SubEntities list, or no match anywhere, gives null. For
        /// example, Entity(Entity(caps, VideoEncoder), VideoStream) first finds the encoder and
        /// then a stream beneath it.
        /// </summary>
        private static EntityCaps Entity(EntityCaps caps, EntityType type)
        {
            return caps.SubEntities.Select(e => e.Type == type ? e : Entity(e, type)).FirstOrDefault(e => e != null);
        }

        /// <summary>Searches the encoder's recordings for all time (session q1); returns the sequence report.</summary>
        private static OnEvent Search(HostSession session, Guid encoder)
        {
            // The window is wide enough to cover any recording on the device; session id q1 is
            // echoed back in the report's GUID parameter, which the search test checks.
            Assert.Equal(StatusCode.OK, Command(session, encoder, "START_STATIC_PLAYBACK SessionId=q1 PlaybackStartTime=2000-01-01T00:00:00Z PlaybackEndTime=2100-01-01T00:00:00Z").StatusCode);
            return NextEvent(session, EventType.SendSequenceData);
        }

        private static OnCommand Command(HostSession session, Guid entity, string command)
        {
            // The :B format writes the GUID in braces, matching the braced form of Unit.
            session.Run($"command {Unit} {entity:B} {command}");
            return session.Next<OnCommand>("OnSendCommand");
        }

        /// <summary>
        /// Skips events of other types until one of the wanted type arrives. There is no deadline
        /// check of its own: the deadline only shrinks each wait, for example 20 s first and then
        /// whatever remains, and never below 1 s.
        /// </summary>
        private static OnEvent NextEvent(HostSession session, EventType type)
        {
            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (true)
            {
                var evt = session.Next<OnEvent>("OnEvent", Math.Max(1, (int)(deadline - DateTime.UtcNow).TotalSeconds));
                if (evt.EventType == type)
                    return evt;
            }
        }

        [Fact]
        public void Connect_names_the_unit_by_the_mac_the_camera_lists()
        {
            var port = OnvifProxyTests.FreePort();
            using (var device = StartDevice(port))
            using (var session = new HostSession(Driver))
            {
                string unitGuid;
                session.Run($"connect - IPv4=127.0.0.1 ControlPort={port} UserName=admin Password=pass ArchiverIPv4=127.0.0.1");
                // This overload also hands back the unit GUID the driver assigned, in braced
                // string form.
                Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
                // The GUID must be the one derived from the device's MAC, so the driver has read
                // the interface list during connect.
                Assert.Equal(Unit, unitGuid);
            }
        }

        [Fact]
        public void Connect_with_a_wrong_password_is_refused_as_unauthorized()
        {
            var port = OnvifProxyTests.FreePort();
            using (var device = StartDevice(port))
            using (var session = new HostSession(Driver))
            {
                // The device is configured for pass, so "wrong" must come back as Unauthorized
                // rather than as a generic failure.
                Assert.Equal(StatusCode.Unauthorized, Connect(session, port, "wrong").StatusCode);
            }
        }

        [Fact]
        public void Connect_to_a_camera_that_does_not_answer_is_a_communication_failure()
        {
            using (var session = new HostSession(Driver))
            {
                // No device is started on this port, so nothing answers the connect.
                Assert.Equal(StatusCode.CommunicationFailure, Connect(session, OnvifProxyTests.FreePort()).StatusCode);
            }
        }

        [Fact]
        public void Caps_list_the_unit_built_from_the_camera_services()
        {
            var port = OnvifProxyTests.FreePort();
            using (var device = StartDevice(port))
            using (var session = new HostSession(Driver))
            {
                var caps = Caps(session, port);
                Assert.Equal(new Guid(Unit), caps.Guid);
                Assert.Equal(EntityType.Unit, caps.Type);
                // Passes only if a video stream exists under a video encoder, the nesting that the
                // entity commands below rely on.
                Assert.NotNull(Entity(Entity(caps, EntityType.VideoEncoder), EntityType.VideoStream));
            }
        }

        [Fact]
        public void Pelco_driver_connects_through_the_onvif_driver_under_its_own_guid()
        {
            var port = OnvifProxyTests.FreePort();
            using (var device = StartDevice(port))
            using (var session = new HostSession("PelcoUnitDriver.dll"))
            {
                string unitGuid;
                session.Run($"connect - IPv4=127.0.0.1 ControlPort={port} UserName=admin Password=pass ArchiverIPv4=127.0.0.1");
                // The second driver reaches the same device and gets a GUID that differs only in
                // its disambiguator.
                Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
                // 160 (0xa0) is the Pelco driver's disambiguator.
                Assert.Equal("{00000000-0000-0000-00a0-001122334455}", unitGuid);
            }
        }

        [Fact]
        public void Discovery_reboot_refused_by_the_camera_reports_the_failure()
        {
            var port = OnvifProxyTests.FreePort();
            using (var device = StartDevice(port))
            using (var session = new HostSession("PelcoUnitDriver.dll"))
            {
                // A discovery command carries its own address and login instead of using a
                // connected unit; here the password is wrong.
                session.Run($"discover RebootUnit DeviceDiscoverIpAddress=127.0.0.1 DeviceDiscoverControlPort={port} DeviceDiscoverLogin=admin DeviceDiscoverPassword=wrong");
                Assert.Equal(StatusCode.Unauthorized, session.Next<OnDiscoveryCommand>("OnSendDiscoveryCommand").StatusCode);
                // Reboots staying at 0 confirms the refusal came before any reboot reached the
                // device.
                Assert.Equal(0, device.Reboots);
            }
        }

        [Fact]
        public void Stream_uri_request_gives_the_profile_rtsp_uri()
        {
            var port = OnvifProxyTests.FreePort();
            using (var device = StartDevice(port))
            using (var session = new HostSession(Driver))
            {
                var stream = Entity(Caps(session, port), EntityType.VideoStream).Guid;
                var reply = Command(session, stream, "OnStreamUriRequest CONNECTION_TYPE=rtsp_tcp");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                // Single fails if the URI parameter is missing or repeated; the URI must carry the
                // connect port and the profile token.
                Assert.Equal($"rtsp://127.0.0.1:{port}/profile_1", reply.Params.Single(p => p.ParamEnum == ParameterType.URI_STRING).Value);
            }
        }

        [Fact]
        public void Setconfig_of_the_default_gateway_sets_the_devices_gateway()
        {
            var port = OnvifProxyTests.FreePort();
            using (var device = StartDevice(port))
            using (var session = new HostSession(Driver))
            {
                Caps(session, port);
                // A unit-level setting is addressed with the unit GUID as both the unit and the
                // entity.
                session.Run($"setconfig {Unit} {Unit} DEFAULT_GATEWAY_ADDR=127.0.0.7");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig").StatusCode);
                Assert.Equal("127.0.0.7", device.Gateway);
            }
        }

        [Fact]
        public void A_stand_in_started_as_the_readme_starts_it_refuses_a_wrong_password()
        {
            var port = OnvifProxyTests.FreePort();
            // Runs the device as a separate process on the port, with its output redirected so its
            // first line can be read.
            var start = new System.Diagnostics.ProcessStartInfo("mono", $"Devices.exe onvif {port}")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true
            };
            using (var device = System.Diagnostics.Process.Start(start))
            using (var session = new HostSession(Driver))
            {
                try
                {
                    // ReadLine blocks until the process prints its start line, so the connect is
                    // sent only after the device reports it is listening.
                    Assert.StartsWith("OnvifDevice on", device.StandardOutput.ReadLine());
                    session.Run($"connect - IPv4=127.0.0.1 ControlPort={port} UserName=admin Password=wrong ArchiverIPv4=127.0.0.1");
                    Assert.Equal(StatusCode.Unauthorized, session.Next<OnConnect>("OnConnect").StatusCode);
                }
                finally
                {
                    // The process is killed even when an assertion fails, so it never outlives the
                    // test.
                    device.Kill();
                }
            }
        }

        [Fact]
        public void Setconfig_of_a_stream_sets_the_encoder_bitrate()
        {
            var port = OnvifProxyTests.FreePort();
            using (var device = StartDevice(port))
            using (var session = new HostSession(Driver))
            {
                var stream = Entity(Caps(session, port), EntityType.VideoStream).Guid;
                // A setting sent to a stream lands on its profile: the bitrate limit is expected
                // on the device's first profile.
                session.Run($"setconfig {Unit} {stream:B} VideoInputBitRateLimit=2048");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig").StatusCode);
                Assert.Equal(2048, device.Profiles[0].Bitrate);
            }
        }

        [Fact]
        public void Recording_search_reports_the_camera_recording_as_one_final_sequence()
        {
            var port = OnvifProxyTests.FreePort();
            using (var device = StartDevice(port))
            using (var session = new HostSession(Driver))
            {
                var report = Search(session, Entity(Caps(session, port), EntityType.VideoEncoder).Guid);
                Assert.Equal("q1", report.Params.GetPairOfType(ParameterType.GUID).Value);
                Assert.Equal("true", report.Params.GetPairOfType(ParameterType.SWITCH).Value);
                // The timestamp is expected as RecordingFrom formatted to whole seconds, without
                // time-zone conversion, followed by ".000" milliseconds.
                Assert.Equal(device.RecordingFrom.ToString("yyyy-MM-ddTHH:mm:ss") + ".000", report.Params.GetPairOfType(ParameterType.TIMESTAMP).Value);
                // StartsWith is used because the channel string goes on past the track part.
                Assert.StartsWith("videosrc=vsrc0;recording=rec0;track=video0;", report.Params.GetPairOfType(ParameterType.VIDEO_CHANNEL_NAME).Value);
            }
        }

        [Fact]
        public void Recording_setup_gives_the_replay_uri_of_a_found_track()
        {
            var port = OnvifProxyTests.FreePort();
            using (var device = StartDevice(port))
            using (var session = new HostSession(Driver))
            {
                var encoder = Entity(Caps(session, port), EntityType.VideoEncoder).Guid;
                var channel = Search(session, encoder).Params.GetPairOfType(ParameterType.VIDEO_CHANNEL_NAME).Value;
                // The channel name from the search report is sent back unchanged, quoted together
                // with its key; the command name's casing is kept as the driver expects it.
                Assert.Equal(StatusCode.OK, Command(session, encoder, $"CONFiGURE_RECORDING \"VIDEO_CHANNEL_NAME={channel}\"").StatusCode);
                // The replay details arrive as a separate PlaybackStreamInfo event after the
                // command reply.
                var info = NextEvent(session, EventType.PlaybackStreamInfo);
                // The event reuses the CERTIFICATE_FILE_EXTENSION, CERTIFICATE_FILE and NAME slots
                // for the replay URI, the track and the RTSP headers, each header ending in '|'.
                Assert.Equal($"rtsp://127.0.0.1:{port}/replay/rec0", info.Params.GetPairOfType(ParameterType.CERTIFICATE_FILE_EXTENSION).Value);
                Assert.Equal("x-onvif-track:video0", info.Params.GetPairOfType(ParameterType.CERTIFICATE_FILE).Value);
                Assert.Equal("Require: onvif-replay|Rate-Control: no|", info.Params.GetPairOfType(ParameterType.NAME).Value);
            }
        }

        [Fact]
        public void Stream_start_and_stop_switch_the_profile_multicast()
        {
            var port = OnvifProxyTests.FreePort();
            using (var device = StartDevice(port))
            using (var session = new HostSession(Driver))
            {
                var stream = Entity(Caps(session, port), EntityType.VideoStream).Guid;
                // Starting a full stream turns on multicast for exactly the stream's profile, and
                // stopping it leaves no profile multicasting.
                Assert.Equal(StatusCode.OK, Command(session, stream, "OnFullStreamStart").StatusCode);
                Assert.Equal(new[] { "profile_1" }, device.Multicasting.ToArray());
                Assert.Equal(StatusCode.OK, Command(session, stream, "OnFullStreamStop").StatusCode);
                Assert.Empty(device.Multicasting);
            }
        }

        [Fact]
        public void Key_frame_request_is_answered()
        {
            var port = OnvifProxyTests.FreePort();
            using (var device = StartDevice(port))
            using (var session = new HostSession(Driver))
            {
                var stream = Entity(Caps(session, port), EntityType.VideoStream).Guid;
                Assert.Equal(StatusCode.OK, Command(session, stream, "OnKeyFrameRequest").StatusCode);
            }
        }

        [Fact]
        public void Reboot_command_reboots_the_camera()
        {
            var port = OnvifProxyTests.FreePort();
            using (var device = StartDevice(port))
            using (var session = new HostSession(Driver))
            {
                Caps(session, port);
                // The reboot command targets the unit itself, so the unit GUID is passed as the
                // entity.
                Assert.Equal(StatusCode.OK, Command(session, new Guid(Unit), "OnUnitReboot").StatusCode);
                Assert.Equal(1, device.Reboots);
            }
        }
    }
}
