/*
 * Tests the SeldeTix driver end to end. Each test starts a SeldeTixCamera on loopback and opens a
 * HostSession on the driver. It sends text command lines through Run and reads the driver's
 * replies and events with Next. It then checks the reply status together with the state or request
 * log the camera kept. Connect must come first, because every later line addresses the unit GUID
 * it returns. Most tests then ask for caps, because that step programs the camera's motion and
 * event settings and builds the entities that the PTZ and stream commands name. The event server
 * is shared by the whole process, so every session is opened through NewSession.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using Devices;
using UnitDriverBase;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 011 SeldeTix ("Evderel" cameras over HTTP cgi-bin, RTSP and camera-pushed HTTP events):
    /// its jobs run from the example driver host against the SeldeTixCamera stand-in on 127.0.0.1.
    /// Each reply is awaited at most 20 s (HostSession).
    /// </summary>
    public class SeldeTixDriverTests
    {
        /// <summary>
        /// File name of the driver assembly that HostSession loads for every test here.
        /// </summary>
        private const string Driver = "SeldeTix.dll";
        /// <summary>
        /// The unit GUID the connect reply must carry for this camera. Every caps, command and
        /// setconfig line addresses the unit with it.
        /// </summary>
        private const string Unit = "{00000000-0000-0000-0032-00408c123456}";
        /// <summary>
        /// The video encoder entity, which differs from Unit only in its first group. The camera's
        /// motion hits are reported against this entity.
        /// </summary>
        private const string Encoder = "{00000001-0000-0000-0032-00408c123456}";
        /// <summary>
        /// The PTZ motor entity that every pan, tilt, zoom, focus, preset and autofocus command is
        /// sent to.
        /// </summary>
        private const string Ptz = "{00000091-0000-0000-0032-00408c123456}";

        private static SeldeTixCamera StartCamera()
        {
            var camera = new SeldeTixCamera();
            // Port 0 leaves the choice of a free port to the system. The connect lines read the
            // actual port back from Port.
            camera.Start(IPAddress.Loopback, new[] { 0 });
            return camera;
        }

        /// <summary>
        /// The event server is one per process and keeps the first driver that registered; a new
        /// session starts it again so that camera hits reach this session's driver.
        /// </summary>
        private static HostSession NewSession()
        {
            // This must run before the HostSession is built. Otherwise the server would still hold
            // an earlier test's driver, and this test's motion hits would go there.
            EventHttpServer.Instance.CleanUpServerForTests();
            return new HostSession(Driver);
        }

        /// <summary>
        /// Builds the connect line with the credentials and model the camera accepts by default. A
        /// test overrides password or model to provoke a failure, or passes a nonzero port to name
        /// a port it read before closing the camera.
        /// </summary>
        private static string ConnectLine(SeldeTixCamera camera, string password = "pass", string model = "\"Evderel Camera\"", int port = 0)
        {
            // The model name carries its own quotes so that the space inside it stays part of one
            // value.
            return $"connect - IPv4=127.0.0.1 ControlPort={(port == 0 ? camera.Port : port)} UserName=root Password={password} ModelName={model} ArchiverIPv4=127.0.0.1";
        }

        /// <summary>
        /// Connects and insists on an OK reply for Unit, so every test that starts here has a live
        /// unit to address.
        /// </summary>
        private static void Connect(HostSession session, SeldeTixCamera camera)
        {
            session.Run(ConnectLine(camera));
            string unitGuid;
            // Next waits for the named reply and also hands out the unit GUID it came with.
            Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
            Assert.Equal(Unit, unitGuid);
        }

        /// <summary>
        /// Asks for the unit's capabilities and returns them after requiring OK. The caps tests
        /// show that this call also writes the camera's motion and event settings.
        /// </summary>
        private static EntityCaps Caps(HostSession session)
        {
            session.Run($"caps {Unit}");
            var reply = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
            Assert.Equal(StatusCode.OK, reply.StatusCode);
            return reply.UnitCaps;
        }

        private static OnCommand Command(HostSession session, string entity, string command)
        {
            // The entity and the command follow the unit GUID. Unit-level commands in these tests
            // pass - as the entity.
            session.Run($"command {Unit} {entity} {command}");
            return session.Next<OnCommand>("OnSendCommand");
        }

        /// <summary>
        /// Reads one parameter from a command reply. Single throws if the reply lacks the parameter
        /// or carries it twice, which fails the test.
        /// </summary>
        private static string Value(OnCommand reply, ParameterType type)
        {
            return reply.Params.Single(p => p.ParamEnum == type).Value;
        }

        /// <summary>
        /// Besides the OK reply and GUID that Connect checks, the camera must have logged the
        /// request listing its eth0 MAC address.
        /// </summary>
        [Fact]
        public void Connect_identifies_the_camera_by_the_mac_it_lists_in_param_cgi()
        {
            using (var camera = StartCamera())
            using (var session = NewSession())
            {
                Connect(session, camera);
                Assert.Contains("/cgi-bin/admin/param.cgi?action=list&group=Network.eth0.MACAddress", camera.Requests);
            }
        }

        /// <summary>
        /// Three failures are tried in turn on one session. A wrong password gives Unauthorized, an
        /// unrecognised model gives UnitConnectionFailure, and a closed camera gives
        /// RequestTimeout.
        /// </summary>
        [Fact]
        public void Connect_with_a_wrong_password_an_unknown_model_or_to_a_unit_that_does_not_answer_fails()
        {
            using (var camera = StartCamera())
            using (var session = NewSession())
            {
                session.Run(ConnectLine(camera, password: "wrong"));
                Assert.Equal(StatusCode.Unauthorized, session.Next<OnConnect>("OnConnect").StatusCode);

                session.Run(ConnectLine(camera, model: "\"Other Camera\""));
                Assert.Equal(StatusCode.UnitConnectionFailure, session.Next<OnConnect>("OnConnect").StatusCode);

                // The port is read before Dispose, so the last connect line still names the port
                // the camera used, where nothing answers any more.
                var port = camera.Port;
                camera.Dispose();
                session.Run(ConnectLine(camera, port: port));
                Assert.Equal(StatusCode.RequestTimeout, session.Next<OnConnect>("OnConnect").StatusCode);
            }
        }

        /// <summary>
        /// A default camera yields one full PTZ motor and three streams under encoder 1. On the
        /// camera, the motion window M0 alone is on with TimeInterval 1, and action A8 of event E1
        /// points at server H0.
        /// </summary>
        [Fact]
        public void Caps_list_the_ptz_kind_and_the_streams_the_camera_has_on_and_program_its_motion_events()
        {
            using (var camera = StartCamera())
            using (var session = NewSession())
            {
                Connect(session, camera);
                var caps = Caps(session);

                Assert.Equal("PTZ Full", caps.GetSubEntityCapsList(EntityType.PtzMotor).Single().Name);
                // The streams are looked up under the video encoder with index 1.
                var streams = caps.GetSubEntityCaps(EntityType.VideoEncoder, 1).GetSubEntityCapsList(EntityType.VideoStream);
                // "640x480,1920x1080,disable": MJPEG (entry 0) and H.264 stream 1 on, stream 2 off.
                Assert.Equal(new[] { "true", "false", "true" }, streams.Select(s => s.Params[ParameterType.VideoStreamEnabled].Value));

                Assert.Equal("yes", camera["Event.E1.Actions.A8.Enabled"]);
                Assert.Equal("H0", camera["Event.E1.Actions.A8.Server"]);
                Assert.Equal("1", camera["Motion.M0.TimeInterval"]);
                // Enumerable.Range(1, 9) yields 1 through 9, so windows M1 to M9 are each checked
                // to be off.
                Assert.All(Enumerable.Range(1, 9), i => Assert.Equal("no", camera["Motion.M" + i + ".Enabled"]));
                Assert.Equal("yes", camera["Motion.M0.Enabled"]);
            }
        }

        /// <summary>
        /// A second caps call still talks to the camera but must send no action=update request,
        /// because the values it reads are already in place.
        /// </summary>
        [Fact]
        public void Caps_again_only_read_back_what_the_camera_already_has()
        {
            using (var camera = StartCamera())
            using (var session = NewSession())
            {
                Connect(session, camera);
                Caps(session);
                // Requests is the camera's log of request paths. Counting it before the second
                // call lets Skip isolate what that call sent.
                var before = camera.Requests.Length;
                Caps(session);
                var again = camera.Requests.Skip(before).ToArray();
                Assert.NotEmpty(again);
                Assert.DoesNotContain(again, r => r.Contains("action=update"));
            }
        }

        /// <summary>
        /// Changing Properties.PTZ.PTZ before connecting turns the PTZ motor into the zoom-focus
        /// kind, which also accepts the autofocus specific command.
        /// </summary>
        [Fact]
        public void A_zoom_focus_camera_gets_the_zoom_focus_ptz_and_push_autofocus()
        {
            using (var camera = StartCamera())
            using (var session = NewSession())
            {
                camera["Properties.PTZ.PTZ"] = "Z/F cam";
                Connect(session, camera);
                Assert.Equal("PTZ Zoom Focus", Caps(session).GetSubEntityCapsList(EntityType.PtzMotor).Single().Name);

                // The specific command code travels in the PtzPresetNumber parameter as the
                // integer value of AutoFocusOn. The camera then records pushaf under autofocus.
                Assert.Equal(StatusCode.OK, Command(session, Ptz, "SpecificCommand PtzPresetNumber=" + (int)PTZSpecificCommandCode.AutoFocusOn).StatusCode);
                Assert.Equal("pushaf", camera["autofocus"]);
            }
        }

        [Fact]
        public void SetConfig_points_the_camera_at_the_event_server_and_its_hits_become_motion_on_then_off()
        {
            using (var camera = StartCamera())
            using (var session = NewSession())
            {
                Connect(session, camera);
                Caps(session);
                // After this setconfig, event E1 is on and HTTP server H0 points at the process
                // event server's port, under the path the assertion shows.
                session.Run($"setconfig {Unit} {Unit} MotionDetectionEnabled=true ControlPlane=Primary");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig").StatusCode);
                Assert.Equal("yes", camera["Event.E1.Enabled"]);
                Assert.Equal("http://127.0.0.1:" + EventHttpServer.Instance.GetPort() + "/evderelevents/", camera["EventServers.HTTP.H0.Address"]);
                // Guid.ToString() prints the bare GUID without braces, so the custom parameter
                // holds guid= followed by that text.
                Assert.Equal("guid=" + new Guid(Unit), camera["Event.E1.Actions.A8.CustomParams"]);

                // OnUnitReady goes to the unit before any hit is sent; the hits are only expected
                // back as events after it.
                Assert.Equal(StatusCode.OK, Command(session, "-", "OnUnitReady").StatusCode);
                // Two hits come in a row: the first must return a value, and the second must not
                // raise a second on event, since the next event read has to be off.
                Assert.NotNull(camera.Motion());
                camera.Motion();

                string unitGuid;
                // The on event comes tagged with Unit and is reported against the encoder entity.
                var on = session.Next<OnEvent>("OnEvent", out unitGuid);
                Assert.Equal(Unit, unitGuid);
                Assert.Equal(EventType.MotionDetected, on.EventType);
                Assert.Equal(new Guid(Encoder), on.EntityGuid);
                Assert.Equal("on", on.Params[ParameterType.EventName].Value);
                // Repeated hits keep the motion on; it goes off 2 s after the last one.
                Assert.Equal("off", session.Next<OnEvent>("OnEvent", 10).Params[ParameterType.EventName].Value);
            }
        }

        /// <summary>
        /// One setconfig both turns motion off and moves the M0 window. M0 and E1 end up off, the
        /// window edges take 10, 20, 30 and 40, and exactly three update requests reach the camera.
        /// </summary>
        [Fact]
        public void SetConfig_turning_motion_off_and_moving_the_zone_sends_only_the_changes()
        {
            using (var camera = StartCamera())
            using (var session = NewSession())
            {
                Connect(session, camera);
                Caps(session);
                var before = camera.Requests.Length;
                session.Run($"setconfig {Unit} {Unit} MotionDetectionEnabled=false HardwarePreferenceMotionDetectionRoiPosition=1 MotionDetectionRoiPosition=10,20,30,40");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig").StatusCode);

                Assert.Equal("no", camera["Motion.M0.Enabled"]);
                Assert.Equal("no", camera["Event.E1.Enabled"]);
                Assert.Equal(new[] { "10", "20", "30", "40" }, new[] { "Top", "Left", "Bottom", "Right" }.Select(s => camera["Motion.M0." + s]));
                // Only requests sent after the caps call are counted, and of those only the ones
                // that write settings.
                Assert.Equal(3, camera.Requests.Skip(before).Count(r => r.Contains("action=update")));
            }
        }

        /// <summary>
        /// With the hardware preference set but no window given, M0 still has to be switched off.
        /// </summary>
        [Fact]
        public void SetConfig_with_the_hardware_preference_but_no_zone_still_turns_motion_off()
        {
            using (var camera = StartCamera())
            using (var session = NewSession())
            {
                Connect(session, camera);
                Caps(session);
                session.Run($"setconfig {Unit} {Unit} MotionDetectionEnabled=false HardwarePreferenceMotionDetectionRoiPosition=1");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig").StatusCode);
                Assert.Equal("no", camera["Motion.M0.Enabled"]);
            }
        }

        /// <summary>
        /// The stream entities differ in their third group: 0001 gives h264, 0002 gives h264_2 and
        /// 0003 gives jpeg. The reply carries the rtsp uri, on port 554, in its VideoResolution
        /// parameter.
        /// </summary>
        [Fact]
        public void The_stream_uri_is_the_cameras_rtsp_path_for_the_stream()
        {
            using (var camera = StartCamera())
            using (var session = NewSession())
            {
                Connect(session, camera);
                Caps(session);
                Assert.Equal("rtsp://127.0.0.1:554/h264", Value(Command(session, "{00000001-0000-0001-0032-00408c123456}", "OnStreamUriRequest"), ParameterType.VideoResolution));
                Assert.Equal("rtsp://127.0.0.1:554/h264_2", Value(Command(session, "{00000001-0000-0002-0032-00408c123456}", "OnStreamUriRequest"), ParameterType.VideoResolution));
                Assert.Equal("rtsp://127.0.0.1:554/jpeg", Value(Command(session, "{00000001-0000-0003-0032-00408c123456}", "OnStreamUriRequest"), ParameterType.VideoResolution));
            }
        }

        /// <summary>
        /// Speeds reach the camera clamped: pan 150 becomes 100 while tilt -20 passes as is. A zoom
        /// toward wide at 40 is sent as -40, far focus with no speed given is sent as -80, and each
        /// stop sends zeros.
        /// </summary>
        [Fact]
        public void Continuous_pan_tilt_zoom_and_focus_moves_go_to_ptz_cgi_with_clamped_speeds()
        {
            using (var camera = StartCamera())
            using (var session = NewSession())
            {
                Connect(session, camera);
                Caps(session);
                Assert.Equal(StatusCode.OK, Command(session, Ptz, "StartPanTilt PTZMotor_PanSpeed=150 PTZMotor_TiltSpeed=-20").StatusCode);
                Assert.Equal("100,-20", camera["continuouspantiltmove"]);
                Command(session, Ptz, "StopPanTilt");
                Assert.Equal("0,0", camera["continuouspantiltmove"]);

                Command(session, Ptz, "StartZoom PTZMotor_ZoomDirection=wide PTZMotor_ZoomSpeed=40");
                Assert.Equal("-40", camera["continuouszoommove"]);
                Command(session, Ptz, "StopZoom");
                Assert.Equal("0", camera["continuouszoommove"]);

                Command(session, Ptz, "StartFocus PTZMotor_FocusDirection=far");
                Assert.Equal("-80", camera["continuousfocusmove"]);
                Command(session, Ptz, "StopFocus");
                Assert.Equal("0", camera["continuousfocusmove"]);
            }
        }

        [Fact]
        public void Absolute_and_relative_moves_and_the_position_read_back()
        {
            using (var camera = StartCamera())
            using (var session = NewSession())
            {
                Connect(session, camera);
                Caps(session);
                // PtzPan and PtzTilt are in hundredths, so 4500 and -1000 reach the camera as 45
                // and -10. PtzZoom 250 is written as 592 on the camera's scale.
                Assert.Equal(StatusCode.OK, Command(session, Ptz, "OnAbsoluteMove PtzPan=4500 PtzTilt=-1000 PtzZoom=250").StatusCode);
                Assert.Equal(new[] { "45", "-10", "592" }, new[] { camera["pan"], camera["tilt"], camera["zoom"] });

                // The position is read back from the camera and formatted with two decimals; the
                // zoom of 592 comes back as 2.50.
                var position = Command(session, Ptz, "OnUnitGetCurrentPosition");
                Assert.Equal(StatusCode.OK, position.StatusCode);
                Assert.Equal("45.00", Value(position, ParameterType.PAN_POSITION));
                Assert.Equal("-10.00", Value(position, ParameterType.TILT_POSITION));
                Assert.Equal("2.50", Value(position, ParameterType.ZOOM_POSITION));

                // Relative values add to the current position: pan 45 + 5 = 50, tilt stays at -10,
                // and zoom 2.50 + 1.00 = 3.50.
                Command(session, Ptz, "GoToRelativePosition PtzPan=500 PtzTilt=0 PtzZoom=100");
                Assert.Equal("50", camera["pan"]);
                Assert.Equal("-10", camera["tilt"]);
                Assert.Equal("3.50", Value(Command(session, Ptz, "OnUnitGetCurrentPosition"), ParameterType.ZOOM_POSITION));
            }
        }

        /// <summary>
        /// Preset 3 is stored at pan 30 and the camera is then moved to pan 10. Recalling preset 3
        /// must bring pan back to 30, and deleting it removes it from the camera.
        /// </summary>
        [Fact]
        public void Presets_are_stored_recalled_and_removed_on_the_camera()
        {
            using (var camera = StartCamera())
            using (var session = NewSession())
            {
                Connect(session, camera);
                Caps(session);
                Command(session, Ptz, "OnAbsoluteMove PtzPan=3000 PtzTilt=500 PtzZoom=100");
                Assert.Equal(StatusCode.OK, Command(session, Ptz, "OnUnitSetPresetPosition PtzPresetNumber=3").StatusCode);
                Assert.True(camera.HasPreset(3));

                Command(session, Ptz, "OnAbsoluteMove PtzPan=1000 PtzTilt=500 PtzZoom=100");
                Assert.Equal("10", camera["pan"]);
                Assert.Equal(StatusCode.OK, Command(session, Ptz, "OnUnitGotoPresetPosition PtzPresetNumber=3").StatusCode);
                Assert.Equal("30", camera["pan"]);

                Assert.Equal(StatusCode.OK, Command(session, Ptz, "OnUnitDeletePresetPosition PtzPresetNumber=3").StatusCode);
                Assert.False(camera.HasPreset(3));
            }
        }

        /// <summary>
        /// Both reboot commands answer OK, but the camera counts only one restart.
        /// </summary>
        [Fact]
        public void Reboot_asks_restart_cgi_once()
        {
            using (var camera = StartCamera())
            using (var session = NewSession())
            {
                Connect(session, camera);
                Caps(session);
                Assert.Equal(StatusCode.OK, Command(session, "-", "OnUnitReboot").StatusCode);
                Assert.Equal(1, camera.Restarts);
                Assert.Equal(StatusCode.OK, Command(session, "-", "OnUnitReboot").StatusCode);
                Assert.Equal(1, camera.Restarts);
            }
        }

        /// <summary>
        /// The first ping after connect sends exactly one request, the MAC list. The ping right
        /// after the camera is closed still answers OK, since the camera was heard from less than 5
        /// s earlier.
        /// </summary>
        [Fact]
        public void Ping_reads_the_mac_unless_the_camera_was_heard_from_in_the_last_5_seconds()
        {
            using (var camera = StartCamera())
            using (var session = NewSession())
            {
                Connect(session, camera);
                var before = camera.Requests.Length;
                Assert.Equal(StatusCode.OK, Command(session, "-", "OnUnitPing").StatusCode);
                Assert.Equal(new[] { "/cgi-bin/admin/param.cgi?action=list&group=Network.eth0.MACAddress" }, camera.Requests.Skip(before));

                camera.Dispose();
                Assert.Equal(StatusCode.OK, Command(session, "-", "OnUnitPing").StatusCode);
                // 5500 ms passes the 5 s window with a margin, so the next ping must reach the
                // closed camera and time out.
                Thread.Sleep(5500);
                Assert.Equal(StatusCode.RequestTimeout, Command(session, "-", "OnUnitPing").StatusCode);
            }
        }
    }
}
