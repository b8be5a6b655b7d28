/*
 * Runs DalraVan.dll against a DalraVanEncoder on loopback. Connect and ping read the MAC, caps
 * report the unit, its streams and PTZ and also configure the encoder's RTSP server, and commands
 * drive stream URIs, multicast settings, reboot and two PTZ protocols. The encoder exposes its
 * parameter store through an indexer and logs each request path, so tests check either a stored
 * value or the last request. Every test first connects and reads caps through ConnectAndGetCaps.
 * Command asserts OK, so commands expected to fail are sent through the session directly.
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
    /// Driver 008 (Quaretia encoder, HTTP nvc-cgi + RTSP): its jobs run from the example driver host
    /// against the DalraVanEncoder stand-in on 127.0.0.1. Each reply is awaited at most 20 s
    /// (HostSession); every command waits for its reply before the next is sent.
    /// </summary>
    public class DalraVanDriverTests
    {
        private const string Driver = "DalraVan.dll";
        // Disambiguator 120 (0x78) and the stand-in's MAC 00:13:E2:00:00:08.
        private const string UnitGuid = "{00000000-0000-0000-0078-0013e2000008}";
        /// <summary>
        /// H264Stream is the entity the URI and multicast tests address; its settings land in the
        /// server.rtsp.s0 parameters.
        /// </summary>
        private const string H264Stream = "{00000001-0000-0001-0078-0013e2000008}";

        private static DalraVanEncoder StartEncoder()
        {
            var encoder = new DalraVanEncoder();
            // Port 0 lets the system pick the port, and encoder.Port passes it to ConnectLine.
            encoder.Start(IPAddress.Loopback, new[] { 0 });
            return encoder;
        }

        private static string ConnectLine(DalraVanEncoder encoder, string password = "pass")
        {
            // ModelName is sent with the connect, but the DeviceModel in caps still comes from the
            // encoder.
            return $"connect - IPv4=127.0.0.1 ControlPort={encoder.Port} UserName=root Password={password} ModelName=Quaretia";
        }

        private static OnGetCapabilitiesParams ConnectAndGetCaps(HostSession session, DalraVanEncoder encoder)
        {
            session.Run(ConnectLine(encoder));
            string unitGuid;
            Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
            Assert.Equal(UnitGuid, unitGuid);
            session.Run($"caps {UnitGuid}");
            var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
            Assert.Equal(StatusCode.OK, caps.StatusCode);
            return caps;
        }

        /// <summary>
        /// The braced GUID of the single PtzMotor entity, in the form command lines use.
        /// </summary>
        private static string Ptz(OnGetCapabilitiesParams caps)
        {
            return caps.UnitCaps.SubEntities.Single(e => e.Type == EntityType.PtzMotor).Guid.ToString("B");
        }

        private static OnCommand Command(HostSession session, string entity, string command)
        {
            // Fails the test on any status but OK, so this helper only suits commands meant to
            // succeed.
            session.Run($"command {UnitGuid} {entity} {command}");
            var reply = session.Next<OnCommand>("OnSendCommand");
            Assert.Equal(StatusCode.OK, reply.StatusCode);
            return reply;
        }

        private static string Value(OnCommand reply, ParameterType type)
        {
            return reply.Params.Single(p => p.ParamEnum == type).Value;
        }

        [Fact]
        public void Connect_reads_the_mac_and_names_the_unit_after_it()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                session.Run(ConnectLine(encoder));
                string unitGuid;
                Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
                Assert.Equal(UnitGuid, unitGuid);
                // Reading the MAC is the last request connect makes.
                Assert.Equal("/nvc-cgi/admin/param.fcgi?action=list&group=Network.eth0.mac", encoder.Requests.Last());
            }
        }

        [Fact]
        public void Connect_with_a_wrong_password_or_to_a_unit_that_does_not_answer_fails()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                session.Run(ConnectLine(encoder, "wrong"));
                // A refused password gives Unauthorized. Once the encoder is disposed, the same
                // line gives RequestTimeout.
                Assert.Equal(StatusCode.Unauthorized, session.Next<OnConnect>("OnConnect").StatusCode);

                encoder.Dispose();
                session.Run(ConnectLine(encoder));
                Assert.Equal(StatusCode.RequestTimeout, session.Next<OnConnect>("OnConnect").StatusCode);
            }
        }

        [Fact]
        public void Caps_report_the_unit_its_streams_and_ptz_and_prepare_the_rtsp_server()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                var caps = ConnectAndGetCaps(session, encoder);

                // Model and version come from the encoder, not from the ModelName on the connect
                // line.
                Assert.Equal("QE-1000", caps.UnitCaps.Params.Single(p => p.ParamEnum == ParameterType.DeviceModel).Value);
                Assert.Equal("1.0.8", caps.UnitCaps.Params.Single(p => p.ParamEnum == ParameterType.DeviceModelVersion).Value);
                var streams = caps.UnitCaps.SubEntities.Single(e => e.Type == EntityType.VideoEncoder).SubEntities;
                // Two streams reported, one entity per codec each; stream 0 runs H.264, stream 1 MJPEG.
                Assert.Equal(6, streams.Count);
                // Keeps the entities whose Enable is "true" and sorts their codec names, so the
                // check holds whatever order the entities come in.
                var enabled = streams.Where(s => s.Params.Any(p => p.ParamEnum == ParameterType.Enable && p.Value == "true"))
                                     .Select(s => s.Params.Single(p => p.ParamEnum == ParameterType.VideoCodecType).Value).OrderBy(c => c);
                Assert.Equal(new[] { "h264", "mjpeg" }, enabled);
                var ptz = caps.UnitCaps.SubEntities.Single(e => e.Type == EntityType.PtzMotor);
                // With the default PTZ protocol, caps advertise reading the position; the pelco-d
                // test below shows the opposite.
                Assert.Contains(ptz.Params, p => p.ParamEnum == ParameterType.PTZMotor_GetPositionSupported && p.Value == "true");

                // DoPostGetCapabilitiesSetup: NAL mode, RTSP server on port 554, unicast and multicast RTP on.
                Assert.Equal("vcl", encoder["server.rtsp.s0.h264type"]);
                Assert.Equal("yes", encoder["server.rtsp.s0.enable"]);
                Assert.Equal("554", encoder["server.rtsp.s0.port"]);
                // Each of the four RTP groups, unicast and multicast for rtp0 and rtp1, must be
                // enabled with a packet size of 1500.
                foreach (var group in new[] { "server.rtsp.s0.unicast.rtp0", "server.rtsp.s0.unicast.rtp1", "server.rtsp.s0.rtp0", "server.rtsp.s0.rtp1" })
                {
                    Assert.Equal("yes", encoder[group + ".enable"]);
                    Assert.Equal("1500", encoder[group + ".packetsize"]);
                }
            }
        }

        [Fact]
        public void GetStreamUri_names_the_rtsp_path_of_the_stream_and_transport()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, encoder);
                // The same stream gives two paths by transport: unicast_udp maps to ch0_unicast_0
                // and multicast_udp to ch0_multicast_0, both on port 554 of the encoder's address.
                Assert.Equal("rtsp://127.0.0.1:554/ch0_unicast_0",
                    Value(Command(session, H264Stream, "OnStreamUriRequest UnicastMulticastType=unicast_udp"), ParameterType.Uri));
                Assert.Equal("rtsp://127.0.0.1:554/ch0_multicast_0",
                    Value(Command(session, H264Stream, "OnStreamUriRequest UnicastMulticastType=multicast_udp"), ParameterType.Uri));
            }
        }

        [Fact]
        public void SetConfig_sets_the_stream_multicast_address_and_port()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, encoder);
                // MulticastIp and Network_MulticastPort are written to the rtp0 group of s0.
                session.Run($"setconfig {UnitGuid} {H264Stream} MulticastIp=239.1.1.8 Network_MulticastPort=5008");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig").StatusCode);
                Assert.Equal("239.1.1.8", encoder["server.rtsp.s0.rtp0.ipaddress"]);
                Assert.Equal("5008", encoder["server.rtsp.s0.rtp0.port"]);
            }
        }

        [Fact]
        public void Ping_reads_the_mac_and_fails_once_the_unit_stops_answering()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, encoder);
                // Command asserts the ping is OK. Its last request is the same MAC read that
                // connect makes.
                Command(session, UnitGuid, "OnUnitPing");
                Assert.Equal("/nvc-cgi/admin/param.fcgi?action=list&group=Network.eth0.mac", encoder.Requests.Last());

                encoder.Dispose();
                // Sent directly because Command would fail on the non-OK status. A ping to a
                // disposed encoder gives UnknownError, not the RequestTimeout that connect gives.
                session.Run($"command {UnitGuid} {UnitGuid} OnUnitPing");
                Assert.Equal(StatusCode.UnknownError, session.Next<OnCommand>("OnSendCommand").StatusCode);
            }
        }

        [Fact]
        public void Reboot_asks_for_a_warm_boot()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, encoder);
                Command(session, UnitGuid, "OnUnitReboot");
                // Exactly one reboot must reach the encoder.
                Assert.Equal(1, encoder.Reboots);
            }
        }

        [Fact]
        public void Tbt_ptz_moves_zooms_keeps_presets_runs_patterns_and_reads_the_position()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                var ptz = Ptz(ConnectAndGetCaps(session, encoder));

                // Moves with speeds 3 and -2. The stop then sends a zero pan-tilt move for ptzid
                // 1.
                Command(session, ptz, "StartPanTilt PTZMotor_PanSpeed=3 PTZMotor_TiltSpeed=-2");
                Command(session, ptz, "StopPanTilt");
                Assert.Equal("/nvc-cgi/ptz/ptz2.fcgi?ptzid=1&cpantiltmove=0,0", encoder.Requests.Last());
                Command(session, ptz, "StartZoom PTZMotor_ZoomSpeed=50 ZoomDir=tele");
                Command(session, ptz, "StopZoom");
                // After both stops the encoder still holds 3, -2 and 50 for pan, tilt and zoom.
                Assert.Equal(new[] { 3.0, -2.0, 50.0 }, new[] { encoder.Pan, encoder.Tilt, encoder.Zoom });

                // Preset 3 is saved while pan is 3. A speed-10 move follows, and going to preset 3
                // must bring pan back to 3.
                Command(session, ptz, "OnUnitSetPresetPosition PresetNumber=3");
                Command(session, ptz, "StartPanTilt PTZMotor_PanSpeed=10 PTZMotor_TiltSpeed=10");
                Command(session, ptz, "OnUnitGotoPresetPosition PresetNumber=3");
                Assert.Equal(3.0, encoder.Pan);
                Command(session, ptz, "OnUnitDeletePresetPosition PresetNumber=3");
                Assert.Empty(encoder.Presets);

                // PresetNumber also selects the pattern: 2 starts pattern 2, and stopping it sets
                // RunningPattern to -1.
                Command(session, ptz, "OnUnitStartPTZPattern PresetNumber=2");
                Assert.Equal(2, encoder.RunningPattern);
                Command(session, ptz, "OnUnitStopPTZPattern PresetNumber=2");
                Assert.Equal(-1, encoder.RunningPattern);

                // The test expects this specific command, with Generic_UDCP_Int_0=2, to leave
                // AutoFocus off.
                Command(session, ptz, "SpecificCommand Generic_UDCP_Int_0=2 PresetNumber=2");
                Assert.False(encoder.AutoFocus);

                var position = Command(session, ptz, "OnUnitGetCurrentPosition");
                // Positions come back with two decimals. For zoom, 1 + 0.50 × (20 − 1) = 10.50.
                Assert.Equal("3.00", Value(position, ParameterType.PAN_POSITION));
                Assert.Equal("-2.00", Value(position, ParameterType.TILT_POSITION));
                // 50 % of the zoom range 1..20 (the default MaxZoomFactor).
                Assert.Equal("10.50", Value(position, ParameterType.ZOOM_POSITION));
            }
        }

        [Fact]
        public void Tbt_iris_steps_repeat_until_stopped()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                var ptz = Ptz(ConnectAndGetCaps(session, encoder));
                // Iris steps repeat while the iris is started: after 1.3 s, at least two steps
                // must have reached the encoder.
                Command(session, ptz, "StartIris Direction=open");
                System.Threading.Thread.Sleep(1300);
                Command(session, ptz, "StopIris");
                // The 300 ms pause lets a step already sent arrive before the count is taken. The
                // count must then stay the same over the next second.
                System.Threading.Thread.Sleep(300);
                var steps = encoder.Iris;
                Assert.True(steps >= 2, "iris steps: " + steps);
                System.Threading.Thread.Sleep(1000);
                Assert.Equal(steps, encoder.Iris);
            }
        }

        [Fact]
        public void Pelco_ptz_moves_and_keeps_presets_but_does_not_read_the_position()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                // Set before connect so caps see a pelco-d camera, which then reports
                // CanGetPosition as false.
                encoder["System.Info.option.ptzcam"] = "pelco-d";
                var caps = ConnectAndGetCaps(session, encoder);
                var ptz = caps.UnitCaps.SubEntities.Single(e => e.Type == EntityType.PtzMotor);
                Assert.Contains(ptz.Params, p => p.ParamEnum == ParameterType.CanGetPosition && p.Value == "false");

                Command(session, ptz.Guid.ToString("B"), "StartPanTilt PTZMotor_PanSpeed=4 PTZMotor_TiltSpeed=1");
                Command(session, ptz.Guid.ToString("B"), "OnUnitSetPresetPosition PresetNumber=7");
                // Presets still work under pelco-d: preset 7 is the only one stored.
                Assert.Equal(new[] { 7 }, encoder.Presets);

                var requests = encoder.Requests.Length;
                // Asking for the position still returns OK, as Command asserts, but sends the
                // encoder no request.
                Command(session, ptz.Guid.ToString("B"), "OnUnitGetCurrentPosition");
                Assert.Equal(requests, encoder.Requests.Length);
            }
        }
    }
}
