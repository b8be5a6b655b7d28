/*
 * Runs the JVC unit driver through HostSession against a JvcCamera that serves HTTP api/param on a
 * free port and the event channel on JvcCamera.EventPort. JvcFixture owns both: it starts the
 * camera before the session and disposes the session first. It also holds the shared steps:
 * connect, caps, command, setconfig and a bounded wait for a request query. The test classes cover
 * connect, capabilities, configuration, commands and events. Each checks reply statuses and then
 * either the queries the camera recorded or its parameter table read by key, such as
 * encode(2).bitrate.
 */
using System;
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
    /// Driver 024 (JVC) run from the example driver host against the JvcCamera stand-in: HTTP
    /// api/param on a free port, the event channel on 32040 (the port the driver fixes).
    /// </summary>
    public sealed class JvcFixture : IDisposable
    {
        public const string Driver = "JVCUnitDriver.dll";
        /// <summary>
        /// Unit GUID returned by a successful connect. The tests address Stream1 through encode(1),
        /// which takes MJPEG settings, and Stream2 through encode(2), which takes MPEG-4 settings
        /// and destination 2.
        /// </summary>
        public const string Unit = "{00000000-0000-0000-0000-008088123456}";
        public const string Stream1 = "{00000001-0000-0001-0000-008088123456}";
        public const string Stream2 = "{00000001-0000-0002-0000-008088123456}";

        /// <summary>
        /// A non-null model overwrites system.model before the camera starts, so the driver reads
        /// it during connect.
        /// </summary>
        public JvcFixture(string model = null)
        {
            Camera = new JvcCamera { Log = System.IO.TextWriter.Null };
            if (model != null)
            {
                Camera["system.model"] = model;
            }
            Port = FreePort();
            // Listens on the free HTTP port and on the event port.
            Camera.Start(IPAddress.Loopback, new[] { Port, JvcCamera.EventPort });
            Session = new HostSession(Driver);
        }

        public JvcCamera Camera { get; private set; }
        public HostSession Session { get; private set; }
        public int Port { get; private set; }

        /// <summary>
        /// Binds port 0, reads the assigned port and releases it. The result serves both as the
        /// camera's port and, left unbound, as an address where nothing answers.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Defaults to the password the camera accepts and to the fixture's port; port lets a test
        /// aim at another address. Waits up to 30 s for OnConnect.
        /// </summary>
        public OnConnect Connect(string password = "jvc", int? port = null)
        {
            Session.Run($"connect - IPv4=127.0.0.1 ControlPort={port ?? Port} UserName=admin Password={password}");
            return Session.Next<OnConnect>("OnConnect", 30);
        }

        /// <summary>
        /// Connect and caps, both asserted OK; commands and setconfig address entities that exist
        /// only after this.
        /// </summary>
        public void ConnectAndGetCaps()
        {
            Assert.Equal(StatusCode.OK, Connect().StatusCode);
            Session.Run($"caps {Unit}");
            Assert.Equal(StatusCode.OK, Session.Next<OnGetCapabilitiesParams>("OnGetCapabilities").StatusCode);
        }

        /// <summary>
        /// An empty args string leaves a trailing space at the end of the command line.
        /// </summary>
        public OnCommand Command(string entity, string command, string args = "")
        {
            Session.Run($"command {Unit} {entity} {command} {args}");
            return Session.Next<OnCommand>("OnSendCommand");
        }

        public OnSetConfigParams SetConfig(string entity, string args)
        {
            Session.Run($"setconfig {Unit} {entity} {args}");
            return Session.Next<OnSetConfigParams>("OnSetConfig");
        }

        /// <summary>Waits (bounded) until the camera has received a request with that query.</summary>
        public void AssertRequested(string request, int seconds = 10)
        {
            // Polls every 100 ms for an exact match of the query string, and on timeout lists
            // every request received.
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!Camera.Requests.Contains(request))
            {
                Assert.True(DateTime.UtcNow < deadline, "camera never got " + request + "; got: " + string.Join(" | ", Camera.Requests));
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            // The session is disposed before the camera, so the driver is stopped while its peer
            // still exists.
            Session.Dispose();
            Camera.Dispose();
        }
    }

    public class JvcConnectTests
    {
        [Fact]
        public void Connect_reads_mac_and_model_and_names_the_unit_after_the_mac()
        {
            using (var jvc = new JvcFixture())
            {
                string unitGuid;
                // Written out in full to use the Next overload that returns the unit GUID.
                jvc.Session.Run($"connect - IPv4=127.0.0.1 ControlPort={jvc.Port} UserName=admin Password=jvc");
                Assert.Equal(StatusCode.OK, jvc.Session.Next<OnConnect>("OnConnect", out unitGuid, 30).StatusCode);
                Assert.Equal(JvcFixture.Unit, unitGuid);
                // MAC and model are read in a single api/param query.
                jvc.AssertRequested("api/param?network.interface.mac&system.model");
            }
        }

        [Fact]
        public void A_model_missing_from_the_configuration_is_refused()
        {
            using (var jvc = new JvcFixture("VN-X999"))
            {
                // The camera reports VN-X999, which connect refuses as an unsupported model.
                Assert.Equal(StatusCode.UnitModelNotSupported, jvc.Connect().StatusCode);
            }
        }

        [Fact]
        public void A_wrong_password_or_a_unit_that_does_not_answer_fails_the_connect()
        {
            using (var jvc = new JvcFixture())
            {
                // A wrong password and a port with no listener give the same status.
                Assert.Equal(StatusCode.UnitConnectionFailure, jvc.Connect("wrong").StatusCode);
                Assert.Equal(StatusCode.UnitConnectionFailure, jvc.Connect(port: JvcFixture.FreePort()).StatusCode);
                // After two failed connects no unit exists, so caps for Unit report
                // EntityNotFound.
                jvc.Session.Run($"caps {JvcFixture.Unit}");
                Assert.Equal(StatusCode.EntityNotFound, jvc.Session.Next<OnGetCapabilitiesParams>("OnGetCapabilities").StatusCode);
            }
        }
    }

    public class JvcCapabilitiesTests
    {
        [Fact]
        public void Caps_carry_the_network_settings_read_from_the_camera_and_reset_the_output_pin()
        {
            using (var jvc = new JvcFixture())
            {
                Assert.Equal(StatusCode.OK, jvc.Connect().StatusCode);
                jvc.Session.Run($"caps {JvcFixture.Unit}");
                var caps = jvc.Session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
                Assert.Equal(StatusCode.OK, caps.StatusCode);
                // The subnet mask and DHCP flag are values read from the camera.
                Assert.Equal("255.0.0.0", caps.UnitCaps.Params[ParameterType.IPv4SubnetMask].Value);
                Assert.Equal("false", caps.UnitCaps.Params[ParameterType.RRUseDHCP].Value);
                // Two input pins, and video encoder 1 holds two streams.
                Assert.Equal(2, caps.UnitCaps.GetSubEntityCapsList(EntityType.InputPin).Count);
                Assert.Equal(2, caps.UnitCaps.GetSubEntityCaps(EntityType.VideoEncoder, 1).SubEntities.Count);
                // Getting caps also writes a duration of 0 to output pin 1.
                jvc.AssertRequested("api/param?peripheral.output_pin.pin(1).duration=0");
            }
        }
    }

    public class JvcConfigTests
    {
        [Fact]
        public void Mjpeg_resolution_and_compression_go_to_encode_1()
        {
            using (var jvc = new JvcFixture())
            {
                jvc.ConnectAndGetCaps();
                // 640x480 is written as vga, and CompressionLevel 50 is written as quality 55k
                // with cbr_mode afs.
                var reply = jvc.SetConfig(JvcFixture.Stream1, "VideoInput_Stream_Resolution=640x480 CompressionLevel=50");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                Assert.Equal("vga", jvc.Camera["encode(1).framesize"]);
                Assert.Equal("afs", jvc.Camera["encode(1).cbr_mode"]);
                Assert.Equal("55k", jvc.Camera["encode(1).quality"]);
            }
        }

        [Fact]
        public void Mpeg4_settings_go_to_encode_2_and_a_new_destination_is_saved()
        {
            using (var jvc = new JvcFixture())
            {
                jvc.ConnectAndGetCaps();
                // 643 is ParameterType.Bitrate (the host parses names ignoring case, and BITRATE comes first).
                var reply = jvc.SetConfig(JvcFixture.Stream2, "643=512 KeyFrameInterval=300 VideoInput_Stream_FrameRate=15 MulticastDestinationAddress=239.1.2.3");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                // A new destination asks for a stream restart, and the driver also saves
                // destination 2 on the camera.
                Assert.True(reply.StreamNeedsToBeRestarted);
                Assert.Equal("512000", jvc.Camera["encode(2).bitrate"]);
                Assert.Equal("255", jvc.Camera["encode(2).iframeinterval"]);
                Assert.Equal("15", jvc.Camera["encode(2).framerate"]);
                Assert.Equal("cbr", jvc.Camera["encode(2).cbr_mode"]);
                Assert.Equal("239.1.2.3", jvc.Camera["network.destination(2).host"]);
                jvc.AssertRequested("api/param?network.destination(2).status=save");
            }
        }

        [Fact]
        public void On_a_megapixel_model_both_sizes_become_one_pattern_and_a_replaced_size_is_a_warning()
        {
            using (var jvc = new JvcFixture("VN-V685U"))
            {
                jvc.ConnectAndGetCaps();
                // MJPEG VGA cannot go with MPEG-4 QVGA: the camera gets pattern 2 (MJPEG 1280x960).
                var reply = jvc.SetConfig(JvcFixture.Stream1, "VideoInput_Stream_Resolution=640x480");
                // A warning, not an error: another pattern is applied, and the details name the
                // MJPEG size actually used.
                Assert.Equal(StatusCode.Warning, reply.StatusCode);
                Assert.Contains("MJPEG resolution: 1280x960", reply.StatusDetails);
                Assert.Equal("pattern2", jvc.Camera["system.mode"]);
            }
        }

        [Fact]
        public void A_value_the_camera_refuses_is_an_invalid_parameter()
        {
            using (var jvc = new JvcFixture())
            {
                jvc.ConnectAndGetCaps();
                // The camera rejects an empty HTTP port, which is reported as InvalidParameter.
                Assert.Equal(StatusCode.InvalidParameter, jvc.SetConfig(JvcFixture.Unit, "RRHTTPSendingPort=").StatusCode);
            }
        }
    }

    public class JvcCommandTests
    {
        [Fact]
        public void Stream_uris_name_the_encoder_of_each_stream()
        {
            using (var jvc = new JvcFixture())
            {
                jvc.ConnectAndGetCaps();
                // The frame-rate argument is copied into the MJPEG URI, and the MPEG-4 URI has
                // none. Both point at the camera's HTTP port.
                var mjpeg = jvc.Command(JvcFixture.Stream1, "OnStreamUriRequest", "VideoInput_Stream_FrameRate=15");
                Assert.Equal($"http://127.0.0.1:{jvc.Port}/api/video?encode=jpeg&framerate=15&boundary=on", mjpeg.Params.Single(p => p.ParamEnum == ParameterType.StreamUri).Value);
                var mpeg4 = jvc.Command(JvcFixture.Stream2, "OnStreamUriRequest");
                Assert.Equal($"http://127.0.0.1:{jvc.Port}/api/video?encode=mpeg4&boundary=on", mpeg4.Params.Single(p => p.ParamEnum == ParameterType.StreamUri).Value);
            }
        }

        [Fact]
        public void Start_and_stop_set_the_destination_of_the_stream()
        {
            using (var jvc = new JvcFixture())
            {
                jvc.ConnectAndGetCaps();
                // Start and stop on Stream2 both write network.destination(2).status.
                Assert.Equal(StatusCode.OK, jvc.Command(JvcFixture.Stream2, "OnFullStreamStart").StatusCode);
                Assert.Equal("start", jvc.Camera["network.destination(2).status"]);
                Assert.Equal(StatusCode.OK, jvc.Command(JvcFixture.Stream2, "OnFullStreamStop").StatusCode);
                Assert.Equal("stop", jvc.Camera["network.destination(2).status"]);
            }
        }

        [Fact]
        public void Reboot_stops_the_mpeg4_stream_then_restarts_the_system()
        {
            using (var jvc = new JvcFixture())
            {
                jvc.ConnectAndGetCaps();
                Assert.Equal(StatusCode.OK, jvc.Command(JvcFixture.Unit, "OnUnitReboot").StatusCode);
                var requests = jvc.Camera.Requests.ToList();
                // Destination 2 must be stopped before the system restart request appears.
                int stop = requests.IndexOf("api/param?network.destination(2).status=stop");
                Assert.True(stop >= 0);
                Assert.True(requests.IndexOf("api/param?system.status=restart") > stop);
            }
        }

        [Fact]
        public void After_an_http_port_change_the_reboot_restarts_the_http_configuration()
        {
            using (var jvc = new JvcFixture())
            {
                jvc.ConnectAndGetCaps();
                // Changing the HTTP port marks the next reboot as an HTTP configuration restart;
                // no system restart is sent.
                Assert.Equal(StatusCode.OK, jvc.SetConfig(JvcFixture.Unit, "RRHTTPSendingPort=8080").StatusCode);
                Assert.Equal("8080", jvc.Camera["network.http.port"]);
                Assert.Equal(StatusCode.OK, jvc.Command(JvcFixture.Unit, "OnUnitReboot").StatusCode);
                jvc.AssertRequested("api/param?network.http(configuration).status=restart");
                Assert.DoesNotContain("api/param?system.status=restart", jvc.Camera.Requests);
            }
        }

        [Fact]
        public void Identify_turns_on_and_the_timer_turns_it_off_after_30_seconds()
        {
            using (var jvc = new JvcFixture())
            {
                jvc.ConnectAndGetCaps();
                // Identify turns on at once. The 45 s bound covers the 30 s timer plus a margin.
                Assert.Equal(StatusCode.OK, jvc.Command(JvcFixture.Unit, "OnShowIdentify").StatusCode);
                Assert.Equal("on", jvc.Camera["camera.identify"]);
                jvc.AssertRequested("api/param?camera.identify=off", 45);
                Assert.Equal("off", jvc.Camera["camera.identify"]);
            }
        }

        [Fact]
        public void Ping_reads_the_mac_and_fails_once_the_camera_is_gone()
        {
            using (var jvc = new JvcFixture())
            {
                jvc.ConnectAndGetCaps();
                Assert.Equal(StatusCode.OK, jvc.Command(JvcFixture.Unit, "OnUnitPing").StatusCode);
                // With the camera gone and the session still alive, ping must fail, though its
                // exact status is not fixed.
                jvc.Camera.Dispose();
                Assert.NotEqual(StatusCode.OK, jvc.Command(JvcFixture.Unit, "OnUnitPing").StatusCode);
            }
        }
    }

    public class JvcEventTests
    {
        [Fact]
        public void Input_pin_and_motion_lines_on_port_32040_become_events()
        {
            using (var jvc = new JvcFixture())
            using (var events = new System.Collections.Concurrent.BlockingCollection<OnEvent>())
            {
                // Events are gathered as they come: some arrive before the reply to OnUnitReady.
                jvc.Session.Host.Received += (name, values) =>
                {
                    if (name == "OnEvent")
                    {
                        events.Add((OnEvent)XmlInterfaceHelpers.XMLDeSerializeObject((string)values[1]));
                    }
                };
                jvc.ConnectAndGetCaps();
                Assert.Equal(StatusCode.OK, jvc.Command(JvcFixture.Unit, "OnUnitReady").StatusCode);

                // On connection the camera sends the state of each pin; the first one of pin 1 is
                // the initial state.
                var pin1 = new Guid("00000071-0000-0000-0000-008088123456");
                // NextEvent drops every event that does not match, including other pins' initial
                // states.
                var initial = NextEvent(events, e => e.EventType == EventType.AlarmInputPinChanged && e.EntityGuid == pin1);
                Assert.True(initial.InitialState);
                Assert.Equal("open", initial.Params[ParameterType.RRPinStateValuePair].Value);

                // Closing pin 1 gives "close" with InitialState false.
                jvc.Camera.SetInputPin(1, true);
                var pin = NextEvent(events, e => e.EventType == EventType.AlarmInputPinChanged && e.EntityGuid == pin1 && e.Params[ParameterType.RRPinStateValuePair].Value == "close");
                Assert.False(pin.InitialState);

                jvc.Camera.SetMotion(true);
                // Motion is reported as "on" for sensor number 1.
                var motion = NextEvent(events, e => e.EventType == EventType.MotionDetected);
                Assert.Equal("on", motion.Params[ParameterType.RRConnectStatusVideoMotionSensor].Value);
                Assert.Equal("1", motion.Params[ParameterType.RRConnectStatusVideoMotionSensorNumber].Value);
            }
        }

        private static OnEvent NextEvent(System.Collections.Concurrent.BlockingCollection<OnEvent> events, Func<OnEvent, bool> wanted)
        {
            // Takes events until one matches or 20 s pass in total, and events that do not match
            // are consumed. Math.Max keeps the timeout at 0 once the deadline has passed, and
            // TryTake with 0 returns at once when the collection is empty.
            var deadline = DateTime.UtcNow.AddSeconds(20);
            OnEvent item;
            while (events.TryTake(out item, Math.Max(0, (int)(deadline - DateTime.UtcNow).TotalMilliseconds)))
            {
                if (wanted(item))
                {
                    return item;
                }
            }
            throw new TimeoutException("no such event within 20 s");
        }
    }
}
