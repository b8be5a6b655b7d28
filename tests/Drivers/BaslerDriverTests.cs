/*
 * Runs the Basler driver's connect, caps, stream-URI, setconfig, command and event jobs through a
 * HostSession against a BaslerCamera object that listens on a free loopback port. Each test starts
 * its own camera and session, connects with ConnectLine and reads caps through ConnectAndGetCaps,
 * then sends command and setconfig lines. It checks the host's replies, and it checks the camera's
 * parameters through Get and its Reboots and Trigger members to see what the driver wrote. The
 * alarm test also resets the shared event server around its session.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Devices;
using UnitDriverBase;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 033 (Basler IP cameras, parameter CGI): its jobs run from the example driver host
    /// against the BaslerCamera stand-in on 127.0.0.1. Each reply is awaited at most 20 s (HostSession).
    /// </summary>
    public class BaslerDriverTests
    {
        /// <summary>
        /// The driver assembly that HostSession loads.
        /// </summary>
        private const string Driver = "BaslerUnitDriver.dll";
        // From the stand-in's MAC 00:30:53:0A:0B:0C.
        private const string UnitGuid = "{00000000-0000-0000-0000-0030530a0b0c}";
        /// <summary>
        /// Entity guids that the command and setconfig lines address; each ends in the same MAC
        /// digits as UnitGuid.
        /// </summary>
        private const string H264Stream = "00000001-0000-0001-0000-0030530a0b0c";
        private const string MjpegStream = "00000001-0000-0004-0000-0030530a0b0c";
        private const string InputPin1 = "00000071-0000-0000-0000-0030530a0b0c";
        private const string VideoEncoder = "00000001-0000-0000-0000-0030530a0b0c";

        /// <summary>
        /// Lets the system choose a free loopback port by binding port 0, then frees it. Nothing
        /// listens on the port afterwards, which is how the timeout case gets a camera that does
        /// not answer.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// An optional model name is set before Start so that the camera reports it from its first
        /// reply.
        /// </summary>
        private static BaslerCamera StartCamera(out int port, string model = null)
        {
            var camera = new BaslerCamera();
            if (model != null)
            {
                camera.Set("SysInfo.ModelName", model);
            }
            port = FreePort();
            camera.Start(IPAddress.Loopback, new[] { port });
            return camera;
        }

        /// <summary>
        /// "-" stands where the unit guid would go, since connect is what returns it. The default
        /// password is the one the camera accepts: "wrong" gives Unauthorized below.
        /// </summary>
        private static string ConnectLine(int port, string password = "admin")
        {
            return $"connect - IPv4=127.0.0.1 ControlPort={port} UserName=admin Password={password} ArchiverIPv4=127.0.0.1";
        }

        /// <summary>
        /// Checks that connect names the unit by the guid built from the camera's MAC, then waits
        /// up to 40 s for caps instead of the default 20 s.
        /// </summary>
        private static EntityCaps ConnectAndGetCaps(HostSession session, int port)
        {
            session.Run(ConnectLine(port));
            string unitGuid;
            Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
            Assert.Equal(UnitGuid, unitGuid);
            session.Run($"caps {UnitGuid}");
            var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities", 40);
            Assert.Equal(StatusCode.OK, caps.StatusCode);
            return caps.UnitCaps;
        }

        private static OnCommand Command(HostSession session, string entity, string command)
        {
            // The line is unit guid, target entity, then the command with any Name=value
            // parameters.
            session.Run($"command {UnitGuid} {entity} {command}");
            return session.Next<OnCommand>("OnSendCommand", 40);
        }

        /// <summary>The next camera alarm event (the driver's auth-scheme notices are skipped).</summary>
        private static OnEvent NextAlarm(HostSession session)
        {
            OnEvent ev;
            // Keeps reading events until one is not a BetterAuthSchemeEvent, so it waits on
            // HostSession's own limit for each event.
            do
            {
                ev = session.Next<OnEvent>("OnEvent");
            }
            while (ev.EventType == EventType.BetterAuthSchemeEvent);
            return ev;
        }

        [Fact]
        public void Connect_names_the_unit_by_its_mac_and_caps_map_the_streams_to_the_camera_encoders()
        {
            int port;
            using (var camera = StartCamera(out port))
            using (var session = new HostSession(Driver))
            {
                var caps = ConnectAndGetCaps(session, port);

                Assert.Equal("BIP2-1300c", caps.Params.GetPairOfType(ParameterType.ProductName).Value);
                // Encoder slots H_264, JPEG, Off: the first H.264 and the first MJPEG stream are on.
                var h264 = caps.GetSubEntityCapsFromGuid(new Guid(H264Stream));
                // The third argument makes the comparison ignore case.
                Assert.Equal("true", h264.Params.GetPairOfType(ParameterType.StreamEnable).Value, true);
                Assert.Equal("10000", h264.Params.GetPairOfType(ParameterType.VideoChannelBitRateMax).Value);
                Assert.Equal("30,15,7", h264.Params.GetPairOfType(ParameterType.FrameRateAvailableList).Value);
                Assert.Equal("true", caps.GetSubEntityCapsFromGuid(new Guid(MjpegStream)).Params.GetPairOfType(ParameterType.StreamEnable).Value, true);
                // The 0002 stream has no encoder slot in H_264, JPEG, Off, so it is expected to be
                // disabled.
                Assert.Equal("false", caps.GetSubEntityCapsFromGuid(new Guid("00000001-0000-0002-0000-0030530a0b0c")).Params.GetPairOfType(ParameterType.StreamEnable).Value, true);
                // I/O group 0 is the camera's input: input pin 1 is used.
                Assert.Equal("true", caps.GetSubEntityCapsFromGuid(new Guid(InputPin1)).Params.GetPairOfType(ParameterType.IsUsed).Value, true);

                // The setup after the caps arms the input alarm and raw serial forwarding.
                var deadline = DateTime.UtcNow.AddSeconds(20);
                // The setup runs after the caps reply, so the test polls Serial.Mode every 100 ms
                // for up to 20 s. The two other settings are read right after with no wait of
                // their own.
                while (camera.Get("Serial.Mode") != "S_RAW" && DateTime.UtcNow < deadline)
                {
                    System.Threading.Thread.Sleep(100);
                }
                Assert.Equal("S_RAW", camera.Get("Serial.Mode"));
                Assert.Equal("1", camera.Get("Alarm.SourceEnable[PIO]"));
                Assert.Equal("1", camera.Get("Streaming.Multicast"));
            }
        }

        [Fact]
        public void Connect_reports_a_wrong_password_and_a_camera_that_does_not_answer()
        {
            int port;
            using (var camera = StartCamera(out port))
            using (var session = new HostSession(Driver))
            {
                session.Run(ConnectLine(port, "wrong"));
                Assert.Equal(StatusCode.Unauthorized, session.Next<OnConnect>("OnConnect").StatusCode);

                // A free port with nothing listening is expected to give RequestTimeout, not a
                // refusal status.
                session.Run(ConnectLine(FreePort()));
                Assert.Equal(StatusCode.RequestTimeout, session.Next<OnConnect>("OnConnect").StatusCode);
            }
        }

        [Fact]
        public void Stream_uri_is_rtsp_for_h264_and_the_mjpeg_cgi_for_mjpeg()
        {
            int port;
            using (var camera = StartCamera(out port))
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, port);

                var h264 = Command(session, H264Stream, "OnStreamUriRequest");
                Assert.Equal(StatusCode.OK, h264.StatusCode);
                // The H.264 URI uses RTSP port 554 whatever the control port is; the MJPEG URI
                // below uses the control port.
                Assert.Equal("rtsp://127.0.0.1:554/h264?buffer=0&mode=live", h264.Params.Single(p => p.ParamEnum == ParameterType.StreamUri).Value);

                var mjpeg = Command(session, MjpegStream, "OnStreamUriRequest");
                Assert.Equal($"http://127.0.0.1:{port}/cgi-bin/mjpeg?buffer=1&mode=live", mjpeg.Params.Single(p => p.ParamEnum == ParameterType.StreamUri).Value);

                // StreamMode=multicast_udp switches the H.264 URI to its multicast form.
                var multicast = Command(session, H264Stream, "OnStreamUriRequest StreamMode=multicast_udp");
                Assert.Equal("rtsp://127.0.0.1:554/h264?multicast", multicast.Params.Single(p => p.ParamEnum == ParameterType.StreamUri).Value);
            }
        }

        [Fact]
        public void SetConfig_writes_network_settings_and_the_stream_quality_within_the_camera_range()
        {
            int port;
            using (var camera = StartCamera(out port))
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, port);

                session.Run($"setconfig {UnitGuid} {UnitGuid} VideoDataStaticIP=127.0.0.9 VideoDataStaticMask=255.255.0.0");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig", 40).StatusCode);
                Assert.Equal("127.0.0.9", camera.Get("Network.IPAddress"));
                Assert.Equal("16", camera.Get("Network.NetPrefix"));

                // The camera's quality range is 1..100; the stream is encoder slot 0.
                session.Run($"setconfig {UnitGuid} {H264Stream} VideoChannelQuality=150");
                var reply = session.Next<OnSetConfigParams>("OnSetConfig", 40);
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                Assert.True(reply.StreamNeedsToBeRestarted);
                Assert.Equal("100", camera.Get("Stream.Quality[0]"));
            }
        }

        [Fact]
        public void SetConfig_on_a_stream_with_no_encoder_slot_is_ok_and_sends_nothing()
        {
            int port;
            using (var camera = StartCamera(out port))
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, port);

                // Encoder slots H_264, JPEG, Off: the second MJPEG stream has no slot and is off.
                session.Run($"setconfig {UnitGuid} 00000001-0000-0005-0000-0030530a0b0c VideoChannelQuality=60");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig", 40).StatusCode);
                // Slot 1 still reads 70 and not the 60 sent, which shows nothing was written to
                // the camera.
                Assert.Equal("70", camera.Get("Stream.Quality[1]"));
            }
        }

        [Fact]
        public void Motion_mask_of_a_stream_reaches_the_camera_placed_by_the_stream_cropping()
        {
            int port;
            using (var camera = StartCamera(out port))
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, port);

                // The MJPEG stream is the JPEG slot, cropped to the sensor's centre quarter: the
                // stream's left-half mask lands on blocks 8-15 of rows 2-5 of the 32x8 grid.
                session.Run($"setconfig {UnitGuid} {MjpegStream} Mask=FFFF0000*8");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig", 40).StatusCode);
                Assert.Equal("00000000,00000000,00FF0000,00FF0000,00FF0000,00FF0000,00000000,00000000", camera.Get("Motion.Mask[0]"));

                // The H.264 slot is not cropped: the mask goes as it is.
                session.Run($"setconfig {UnitGuid} {H264Stream} Mask=FFFF0000*8");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig", 40).StatusCode);
                // Both streams write Motion.Mask[0], so this overwrites the cropped mask from
                // above.
                Assert.Equal(string.Join(",", Enumerable.Repeat("FFFF0000", 8)), camera.Get("Motion.Mask[0]"));
            }
        }

        [Fact]
        public void Ping_reads_the_mac_again_and_reboot_runs_the_camera_reboot()
        {
            int port;
            // The camera is not in a using block because the test disposes it partway through, to
            // make the last ping time out.
            var camera = StartCamera(out port);
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, port);

                Assert.Equal(StatusCode.OK, Command(session, UnitGuid, "OnUnitReboot").StatusCode);
                // Reboots counts the reboot requests the camera received.
                Assert.Equal(1, camera.Reboots);
                Assert.Equal(StatusCode.OK, Command(session, UnitGuid, "OnUnitPing").StatusCode);

                camera.Dispose();
                Assert.Equal(StatusCode.RequestTimeout, Command(session, UnitGuid, "OnUnitPing").StatusCode);
            }
        }

        [Fact]
        public void Camera_alarms_reach_the_host_as_input_pin_and_motion_events_once_the_unit_is_ready()
        {
            int port;
            // The event server is one per process (port 8008) and keeps the first driver that
            // registered: start it afresh for this session's driver.
            EventHttpServer.Instance.CleanUpServerForTests();
            try
            {
                using (var camera = StartCamera(out port))
                using (var session = new HostSession(Driver))
                {
                    ConnectAndGetCaps(session, port);
                    // Choosing the primary stream points the camera's HTTP alarm action at the driver;
                    // Motion=True turns on the motion alarm source.
                    session.Run($"setconfig {UnitGuid} {H264Stream} EncoderStream=Primary");
                    Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig", 40).StatusCode);
                    session.Run($"setconfig {UnitGuid} {VideoEncoder} Motion=True");
                    Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig", 40).StatusCode);
                    // The alarms are triggered only after OnUnitReady, since the events are
                    // expected once the unit is ready.
                    Assert.Equal(StatusCode.OK, Command(session, UnitGuid, "OnUnitReady").StatusCode);

                    // Trigger fires the camera's alarm source by name; its result must be
                    // non-null.
                    Assert.NotNull(camera.Trigger("PIO"));
                    var input = NextAlarm(session);
                    Assert.Equal(EventType.AlarmInputPinChanged, input.EventType);
                    Assert.Equal(new Guid(InputPin1), input.EntityGuid);
                    Assert.Equal("close", input.Params[ParameterType.InputState].Value);

                    Assert.NotNull(camera.Trigger("Motion"));
                    var motion = NextAlarm(session);
                    Assert.Equal(EventType.MotionDetected, motion.EventType);
                    Assert.Equal("on", motion.Params[ParameterType.State].Value);
                    // end: true ends the motion alarm, which is expected to arrive as State "off".
                    Assert.NotNull(camera.Trigger("Motion", end: true));
                    Assert.Equal("off", NextAlarm(session).Params[ParameterType.State].Value);
                }
            }
            finally
            {
                EventHttpServer.Instance.CleanUpServerForTests();
            }
        }
    }
}
