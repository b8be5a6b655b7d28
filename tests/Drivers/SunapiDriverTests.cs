/*
 * Tests the SUNAPI recorder driver mostly through a HostSession, against a SunapiRecorder on
 * loopback. The recorder records every request path and keeps state the tests read back, such as
 * presets, PTZ positions, iris, auto-run, output state and restart count. Most tests connect
 * first, then fetch capabilities before sending entity commands by the entity GUIDs. Those GUIDs
 * share the unit's MAC tail and differ in their first group. Some tests bypass the host and use
 * the SunapiCommon pieces directly: the event manager and event client against the recorder or a
 * raw TCP socket, the page retriever on a CCR dispatcher, and the XML explorer under a German
 * culture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Devices;
using Microsoft.Ccr.Core;
using SunapiCommon.Http;
using UnitDriverBase;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 009 (SUNAPI recorders, with 063 SunapiCommon): its jobs run from the example driver
    /// host against the SunapiRecorder stand-in on 127.0.0.1. Each reply is awaited at most 20 s
    /// (HostSession); discovery waits for the driver's 10 s of silence.
    /// </summary>
    public class SunapiDriverTests
    {
        private const string Driver = "SunapiUnitDriver.dll";
        // 00000000-0000-0000-<0x82>-<the recorder's MAC>.
        private const string UnitGuid = "{00000000-0000-0000-0082-0009184a0009}";
        private const string Encoder1 = "00000001-0000-0000-0082-0009184a0009";
        private const string Stream1 = "00000001-0000-0001-0082-0009184a0009";
        private const string Ptz = "00000091-0000-0000-0082-0009184a0009";
        private const string InputPin2 = "00000072-0000-0000-0082-0009184a0009";
        private const string OutputPin1 = "00000081-0000-0000-0082-0009184a0009";

        private static SunapiRecorder StartRecorder()
        {
            var recorder = new SunapiRecorder();
            recorder.Start(IPAddress.Loopback, new[] { 0 });
            return recorder;
        }

        /// <summary>
        /// Returns the connect line rather than sending it, so tests can change one field at a
        /// time. The defaults are the recorder's accepted password and the one model the
        /// configuration lists.
        /// </summary>
        private static string ConnectLine(SunapiRecorder recorder, string password = "4321", string model = "SRM-872")
        {
            return $"connect - IPv4=127.0.0.1 ControlPort={recorder.Port} UserName=admin Password={password} ModelName={model}";
        }

        /// <summary>
        /// Asserts both the OK status and the unit GUID, so every test that uses it also checks
        /// that the GUID comes from the MAC.
        /// </summary>
        private static void Connect(HostSession session, SunapiRecorder recorder)
        {
            session.Run(ConnectLine(recorder));
            string unitGuid;
            Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
            Assert.Equal(UnitGuid, unitGuid);
        }

        /// <summary>
        /// Fails the test unless the caps reply is OK, then hands back the unit's capability tree
        /// for further checks.
        /// </summary>
        private static EntityCaps Capabilities(HostSession session)
        {
            session.Run($"caps {UnitGuid}");
            var reply = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
            Assert.Equal(StatusCode.OK, reply.StatusCode);
            return reply.UnitCaps;
        }

        private static OnCommand Command(HostSession session, string entity, string command)
        {
            session.Run($"command {UnitGuid} {entity} {command}");
            return session.Next<OnCommand>("OnSendCommand");
        }

        private static string Value(OnCommand reply, ParameterType type)
        {
            // Single throws if the parameter is missing or repeated, so a malformed reply fails
            // the test at this point.
            return reply.Params.Single(p => p.ParamEnum == type).Value;
        }

        [Fact]
        public void Connect_reads_the_device_info_and_derives_the_unit_guid_from_the_mac()
        {
            using (var recorder = StartRecorder())
            using (var session = new HostSession(Driver))
            {
                Connect(session, recorder);
                // The exact deviceinfo view path must be among the requests connect made.
                Assert.Contains("/stw-cgi/system.cgi?msubmenu=deviceinfo&action=view", recorder.Requests);
            }
        }

        [Fact]
        public void Connect_fails_on_a_wrong_password_an_unknown_model_a_camera_and_a_silent_unit()
        {
            using (var recorder = StartRecorder())
            using (var session = new HostSession(Driver))
            {
                session.Run(ConnectLine(recorder, password: "wrong"));
                Assert.Equal(StatusCode.Unauthorized, session.Next<OnConnect>("OnConnect").StatusCode);

                // The caps come from the model family the host names; SunapiUnitConfiguration.xml has SRM-872 only.
                session.Run(ConnectLine(recorder, model: "XRN-9999"));
                // Only "not OK" is asserted, because the status for an unknown model is not fixed
                // here.
                Assert.NotEqual(StatusCode.OK, session.Next<OnConnect>("OnConnect").StatusCode);

                // As written the driver makes units of recorders only (CreateUnit gives none for a camera).
                recorder.DeviceType = "NWC";
                session.Run(ConnectLine(recorder));
                // A device that reports itself as "NWC" gets its own status, distinct from the
                // unsupported type below.
                Assert.Equal(StatusCode.UnitConnectionFailure, session.Next<OnConnect>("OnConnect").StatusCode);

                recorder.DeviceType = "Doorbell";
                session.Run(ConnectLine(recorder));
                Assert.Equal(StatusCode.UnitModelNotSupported, session.Next<OnConnect>("OnConnect").StatusCode);

                // After Dispose nothing answers on the port, so the connect must end in a request
                // timeout.
                recorder.Dispose();
                session.Run(ConnectLine(recorder));
                Assert.Equal(StatusCode.RequestTimeout, session.Next<OnConnect>("OnConnect").StatusCode);
            }
        }

        [Fact]
        public void Capabilities_come_from_the_attributes_and_the_profiles_of_each_channel()
        {
            using (var recorder = StartRecorder())
            using (var session = new HostSession(Driver))
            {
                Connect(session, recorder);
                var caps = Capabilities(session);

                var types = caps.SubEntities.Select(e => e.Type).ToList();
                // The counts come from the recorder's attributes: two video encoders, two audio
                // encoders, two inputs, one output and one PTZ motor.
                Assert.Equal(2, types.Count(t => t == EntityType.VideoEncoder));
                Assert.Equal(2, types.Count(t => t == EntityType.AudioEncoder));
                Assert.Equal(2, types.Count(t => t == EntityType.InputPin));
                Assert.Equal(1, types.Count(t => t == EntityType.OutputPin));
                Assert.Equal(1, types.Count(t => t == EntityType.PtzMotor));
                var encoder = caps.SubEntities.First(e => e.Type == EntityType.VideoEncoder);
                Assert.Equal(new Guid(Encoder1), encoder.Guid);
                Assert.Equal(new Guid(Stream1), encoder.SubEntities.Single(e => e.Type == EntityType.VideoStream).Guid);
                // The MAC is reported upper-case with colons, while the GUIDs carry the same six
                // bytes in lower-case hex.
                Assert.Equal("00:09:18:4A:00:09", caps.Params.Single(p => p.ParamEnum == ParameterType.MacAddress).Value);
                Assert.Equal("ZB4V60000009", caps.Params.Single(p => p.ParamEnum == ParameterType.SerialNumber).Value);
                Assert.Contains(recorder.Requests, r => r == "/stw-cgi/attributes.cgi/attributes");
                // Profiles are read per channel; this is the request for the channel with number
                // 1.
                Assert.Contains(recorder.Requests, r => r == "/stw-cgi/media.cgi?msubmenu=videoprofile&action=view&Channel=1");
            }
        }

        [Fact]
        public void Audio_decoders_list_the_recorders_decoding_types()
        {
            using (var recorder = StartRecorder())
            using (var session = new HostSession(Driver))
            {
                Connect(session, recorder);
                var decoders = Capabilities(session).SubEntities.Where(e => e.Type == EntityType.AudioDecoder).ToList();
                Assert.Equal(2, decoders.Count);
                // Each of the two decoders must list exactly "g711" as its supported format.
                Assert.All(decoders, d => Assert.Equal("g711", d.Params.Single(p => p.ParamEnum == ParameterType.SupportedAudioFormats).Value));
            }
        }

        [Fact]
        public void Stream_uri_is_the_recorders_rtsp_uri_for_the_channels_network_profile()
        {
            using (var recorder = StartRecorder())
            using (var session = new HostSession(Driver))
            {
                Connect(session, recorder);
                Capabilities(session);

                var reply = Command(session, Stream1, "OnStreamUriRequest StreamType=rtsp_tcp");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                // Stream1 maps to LiveChannel/0 and profile1 on RTSP port 554. The tcp suffix
                // follows the rtsp_tcp stream type that was asked for.
                Assert.Equal("rtsp://127.0.0.1:554/LiveChannel/0/media.smp/profile1/tcp", Value(reply, ParameterType.RtspUri));
            }
        }

        [Fact]
        public void Ptz_presets_moves_and_position_reach_the_recorder()
        {
            using (var recorder = StartRecorder())
            using (var session = new HostSession(Driver))
            {
                Connect(session, recorder);
                Capabilities(session);

                Assert.Equal(StatusCode.OK, Command(session, Ptz, "OnUnitSetPresetPosition SpecificCommandValue=3").StatusCode);
                // Presets[0] is the recorder's preset list for channel 0. The set command must
                // have added preset 3 to it.
                Assert.Contains(3, recorder.Presets[0]);
                Assert.Equal(StatusCode.OK, Command(session, Ptz, "OnUnitGotoPresetPosition SpecificCommandValue=3").StatusCode);
                Assert.Equal(30, recorder.Positions[0][0]);

                Assert.Equal(StatusCode.OK, Command(session, Ptz, "StartPanTilt PTZMotor_PanSpeed=50 PTZMotor_TiltSpeed=-20").StatusCode);
                // The recorder keeps channel 0's last continuous move as pan,tilt,zoom speeds.
                // Zoom stays 0 because no zoom speed was given.
                Assert.Equal("50,-20,0", recorder.ContinuousMoves[0]);
                Assert.Equal(StatusCode.OK, Command(session, Ptz, "StopPanTilt").StatusCode);
                // StopPanTilt replaces that entry with "stop".
                Assert.Equal("stop", recorder.ContinuousMoves[0]);

                Assert.Equal(StatusCode.OK, Command(session, Ptz, "OnUnitGotoAbsolutePosition PanPosition=5000 TiltPosition=1000 ZoomPosition=200").StatusCode);
                var position = Command(session, Ptz, "OnUnitGetCurrentPosition");
                Assert.Equal(StatusCode.OK, position.StatusCode);
                // Each position is read back as one hundredth of the value sent, with two
                // decimals: 5000 gives "50.00", 1000 gives "10.00" and 200 gives "2.00".
                Assert.Equal("50.00", Value(position, ParameterType.PAN_POSITION));
                Assert.Equal("10.00", Value(position, ParameterType.TILT_POSITION));
                Assert.Equal("2.00", Value(position, ParameterType.ZOOM_POSITION));
            }
        }

        [Fact]
        public void Iris_and_auto_run_commands_set_the_recorders_image_and_ptz_configuration()
        {
            using (var recorder = StartRecorder())
            using (var session = new HostSession(Driver))
            {
                Connect(session, recorder);
                Capabilities(session);

                Assert.Equal(StatusCode.OK, Command(session, Ptz, "SpecificCommand SpecificCommandValue=AutoIrisOn").StatusCode);
                Assert.Equal("Auto", recorder.IrisMode);
                // Closing steps through the F-numbers the recorder lists (F2.0, then F2.8, then F4.0).
                Assert.Equal(StatusCode.OK, Command(session, Ptz, "StartIris PTZIrisDir=close").StatusCode);
                // The iris moves in steps over time, so the loop polls every 50 ms for up to 5 s.
                // The assertion after it then reports the last F-number if the deadline passed.
                var deadline = DateTime.UtcNow.AddSeconds(5);
                while (recorder.IrisFno != "F4.0" && DateTime.UtcNow < deadline)
                {
                    System.Threading.Thread.Sleep(50);
                }
                Assert.Equal("F4.0", recorder.IrisFno);
                // Setting an F-number leaves the recorder's iris mode at Manual, no longer Auto.
                Assert.Equal("Manual", recorder.IrisMode);
                Assert.Equal(StatusCode.OK, Command(session, Ptz, "StopIris").StatusCode);

                Assert.Equal(StatusCode.OK, Command(session, Ptz, "SpecificCommand SpecificCommandValue=StopAutoRun").StatusCode);
                Assert.Equal("Off", recorder.AutoRunMode);
                Assert.Equal(StatusCode.OK, Command(session, Ptz, "SpecificCommand SpecificCommandValue=StartAutoRun").StatusCode);
                Assert.Equal("Home", recorder.AutoRunMode);
                // StartAutoRun must have sent channel 0's autorun set with mode Home and an
                // activation time of 30.
                Assert.Contains("/stw-cgi/ptzconfig.cgi?msubmenu=autorun&action=set&Channel=0&Mode=Home&ActivationTime=30", recorder.Requests);
            }
        }

        [Fact]
        public void UnitReady_relays_the_monitor_streams_motion_and_alarm_input_events()
        {
            using (var recorder = StartRecorder())
            using (var session = new HostSession(Driver))
            {
                Connect(session, recorder);
                Capabilities(session);
                // The event relay starts only with OnUnitReady, after connect and capabilities.
                Assert.Equal(StatusCode.OK, Command(session, UnitGuid, "OnUnitReady").StatusCode);

                recorder.SetEvent("Channel.0.MotionDetection", true);
                OnEvent motion;
                // Other events, such as current states or "off" changes, can come first. The loop
                // skips them until motion "on" arrives, and each Next waits at most 20 s, so a
                // missing event fails the test.
                do
                {
                    motion = session.Next<OnEvent>("OnEvent");
                } while (motion.EventType != EventType.MotionDetected || motion.Params.Single(p => p.ParamEnum == ParameterType.MotionEventState).Value != "on");
                // Motion of recorder channel 0 is reported on the first video encoder's entity.
                Assert.Equal(new Guid(Encoder1), motion.EntityGuid);

                recorder.SetEvent("AlarmInput.2", true);
                OnEvent input;
                do
                {
                    input = session.Next<OnEvent>("OnEvent");
                } while (input.EventType != EventType.AlarmInputPinChanged || input.Params.Single(p => p.ParamEnum == ParameterType.DigitalIoMonitorLogic).Value != "active");
                // Alarm input 2 of the recorder is reported on the InputPin2 entity.
                Assert.Equal(new Guid(InputPin2), input.EntityGuid);
            }
        }

        [Fact]
        public void A_restarted_event_stream_is_kept_when_the_stream_it_replaced_ends_its_last_read()
        {
            // Uses the event manager directly, without the host. The two wait handles let the test
            // block until data arrives or a read error is raised.
            using (var recorder = StartRecorder())
            using (var manager = new SunapiCommon.SunapiEventManager(null, "Sunapi", 60000, 60))
            using (var data = new AutoResetEvent(false))
            using (var stale = new ManualResetEvent(false))
            {
                var connectParams = new ConnectParams { IPv4 = "127.0.0.1", ControlPort = (uint)recorder.Port, UserName = "admin", Password = "4321" };
                var client = manager.Create(new SunapiCommon.SunapiUnitInfo(connectParams, "Sunapi", Guid.NewGuid(), null), 15);
                // A minimal attribute tree: the monitor action of eventstatus with one alarm
                // input, so the client has exactly one event to follow.
                client.GetEventCaps(SunapiCommon.SunapiXmlExplorer.Build("<cgis><cgi name=\"eventstatus\"><submenu name=\"eventstatus\"><action name=\"monitor\">" +
                    "<parameter name=\"AlarmInput\"><dataType><csv><entry value=\"1\"/></csv></dataType></parameter></action></submenu></cgi></cgis>"));
                client.EntityCaps = new EntityCaps();
                // Each ExpiryTimeUpdated is taken as a sign that the stream delivered data.
                client.ExpiryTimeUpdated += (s, e) => data.Set();
                client.Error += (s, e) => stale.Set();
                client.StartEventStream();
                Assert.True(data.WaitOne(20000));
                // The number of monitor requests it took to open the first stream, used below to
                // expect exactly one more opening.
                int opened = recorder.Requests.Count(r => r.Contains("action=monitor"));

                // As the expiry timer does; the first stream's pending read then ends with an error.
                client.RestartEventStream(null);
                Assert.True(stale.WaitOne(20000));
                // Cleared so the wait below can only be satisfied by data arriving after the
                // restart.
                data.Reset();
                recorder.SetEvent("AlarmInput.1", true);
                // Data reaching the client after the first stream's error shows that the restarted
                // stream was kept.
                Assert.True(data.WaitOne(20000));
                // One more stream, opened as the first one was.
                Assert.Equal(2 * opened, recorder.Requests.Count(r => r.Contains("action=monitor")));
            }
        }

        // A unit that answers the monitor request with a finished page (its length given) ends the stream at once:
        // the reads then complete synchronously, and the end must be reported once and end the reading.
        [Fact]
        public void A_monitor_stream_that_ends_is_reported_once_and_is_no_longer_read()
        {
            // A one-connection HTTP server: it reads the request, answers with a complete page,
            // and holds the socket open for 3 s. The stream therefore ends by its length, not by a
            // close.
            var unit = new TcpListener(IPAddress.Loopback, 0);
            unit.Start();
            new Thread(() =>
            {
                using (var connection = unit.AcceptTcpClient())
                {
                    var stream = connection.GetStream();
                    stream.Read(new byte[4096], 0, 4096);
                    // Content-Length 20 covers "AlarmInput.1=False" (18 bytes) plus CRLF (2), so
                    // the body is complete once it has been read.
                    byte[] page = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 20\r\n\r\nAlarmInput.1=False\r\n");
                    stream.Write(page, 0, page.Length);
                    Thread.Sleep(3000);
                }
            }) { IsBackground = true }.Start();
            try
            {
                var connectParams = new ConnectParams { IPv4 = "127.0.0.1", ControlPort = (uint)((IPEndPoint)unit.LocalEndpoint).Port, UserName = "admin", Password = "4321" };
                var client = new SunapiCommon.SunapiEventClient(new SunapiCommon.SunapiUnitInfo(connectParams, "Sunapi", Guid.NewGuid(), null), 15);
                client.GetEventCaps(SunapiCommon.SunapiXmlExplorer.Build("<cgis><cgi name=\"eventstatus\"><submenu name=\"eventstatus\"><action name=\"monitor\">" +
                    "<parameter name=\"AlarmInput\"><dataType><csv><entry value=\"1\"/></csv></dataType></parameter></action></submenu></cgi></cgis>"));
                client.EntityCaps = new EntityCaps();
                int errors = 0;
                client.Error += (s, e) => Interlocked.Increment(ref errors);
                client.StartEventStream();
                // Two seconds fit within the server's 3 s hold, so any further error report would
                // come from re-reading the ended stream, not from the socket closing.
                Thread.Sleep(2000);

                Assert.Equal(1, errors);
                // StopEventStream runs on a task with a 5 s limit, so a hang fails the test
                // instead of blocking it.
                Assert.True(System.Threading.Tasks.Task.Run(() => client.StopEventStream()).Wait(5000));
            }
            finally
            {
                // Stopping the listener in finally frees the port even when an assertion fails.
                unit.Stop();
            }
        }

        [Fact]
        public void Recordings_are_searched_on_the_timeline_and_replayed_from_the_record_profile()
        {
            using (var recorder = StartRecorder())
            using (var session = new HostSession(Driver))
            {
                Connect(session, recorder);
                Capabilities(session);

                // The search runs on its own (its reply may come before or after the results event).
                session.Run($"command {UnitGuid} {Stream1} QuerySequence UnitPlayback_Sequence_QueryContextId=q1");
                // Next passes over the command reply, so this waits for the results event whatever
                // order the two arrive in.
                var sequences = session.Next<OnEvent>("OnEvent");
                Assert.Equal(EventType.SendSequenceData, sequences.EventType);
                // Two EventSearchStartTime values mean two recordings were found. EndOfItems
                // "true" says they all came in this one event.
                Assert.Equal(2, sequences.Params.Count(p => p.ParamEnum == ParameterType.EventSearchStartTime));
                Assert.Equal("true", sequences.Params.Single(p => p.ParamEnum == ParameterType.EndOfItems).Value);

                session.Run($"command {UnitGuid} {Stream1} OnPlaybackStart");
                var replay = session.Next<OnEvent>("OnEvent");
                Assert.Equal(EventType.PlaybackStreamInfo, replay.EventType);
                // Playback uses the PlaybackChannel path with the same channel 0 and profile1 as
                // live.
                Assert.Equal("rtsp://127.0.0.1:554/PlaybackChannel/0/media.smp/profile1/tcp", replay.Params.Single(p => p.ParamEnum == ParameterType.StreamUrl).Value);
                // Here the stream info event comes before the command's reply, and the reply is
                // read second.
                Assert.Equal(StatusCode.OK, session.Next<OnCommand>("OnSendCommand").StatusCode);
            }
        }

        [Fact]
        public void Ping_checks_the_mac_and_that_the_recorder_answers_and_reboot_restarts_it()
        {
            using (var recorder = StartRecorder())
            using (var session = new HostSession(Driver))
            {
                Connect(session, recorder);
                Capabilities(session);

                Assert.Equal(StatusCode.OK, Command(session, UnitGuid, "OnUnitPing").StatusCode);
                Assert.Equal(StatusCode.OK, Command(session, UnitGuid, "OnUnitReboot").StatusCode);
                // The reboot must reach the recorder exactly once.
                Assert.Equal(1, recorder.Restarts);

                recorder.MacAddress = "00:09:18:4A:00:99";
                // Ping compares the MAC with the one the unit was connected with. A changed MAC
                // makes the unit unrecognized.
                Assert.Equal(StatusCode.UnrecognizedUnit, Command(session, UnitGuid, "OnUnitPing").StatusCode);

                recorder.Dispose();
                // With the recorder gone, the ping's request times out.
                Assert.Equal(StatusCode.RequestTimeout, Command(session, UnitGuid, "OnUnitPing").StatusCode);
            }
        }

        /// <summary>
        /// Discovery's scan goes to 127.0.0.1 (DeviceDiscoverIpAddress through SetDiscoverySpecificConfig,
        /// so the shipped file keeps its broadcast default); the recorder answers, then 10 s of silence
        /// complete it. The recorder's answer can come before the command's reply, so the test waits
        /// for the discovery events alone (Next passes over the reply).
        /// </summary>
        [Fact]
        public void Discovery_at_the_configured_address_finds_the_recorder()
        {
            using (var recorder = StartRecorder())
            using (var session = new HostSession(Driver))
            {
                // The recorder must be listening for discovery before the scan starts, otherwise
                // it could miss the request.
                Assert.True(recorder.DiscoveryListening);
                var config = new SetConfigParams();
                config.Params.Add(new ParamValuePair(ParameterType.DeviceDiscoverIpAddress, "127.0.0.1"));
                // The address is set on the host's discovery object directly, as serialized
                // SetConfigParams, not by a command line.
                session.Host.Discovery.SetDiscoverySpecificConfig(XmlInterfaceHelpers.SerializeObject(config));
                session.Run("discover StartDiscovery");
                string unitGuid;
                var found = session.Next<OnDiscoveryEvent>("OnDiscoveryEvent", out unitGuid);
                Assert.Equal(DiscoveryEventType.UnitDiscovered, found.DiscoveryEventType);
                Assert.Equal(UnitGuid, unitGuid);
                Assert.Equal("127.0.0.1", found.Params.GetValue(ParameterType.DiscoveryParamIpAddressV4));
                // The discovered HTTP port must be the recorder's actual port, so connect could
                // use it unchanged.
                Assert.Equal(recorder.Port.ToString(), found.Params.GetValue(ParameterType.DiscoveryParamHttpPort));
                Assert.Equal(DiscoveryEventType.DiscoveryCompleted, session.Next<OnDiscoveryEvent>("OnDiscoveryEvent", out unitGuid).DiscoveryEventType);
                // The completion event carries the empty GUID, since it belongs to no unit.
                Assert.Equal(Guid.Empty.ToString("B"), unitGuid);
            }
        }

        /// <summary>
        /// Only one discovery can listen on the reply port: one started while it is taken still completes.
        /// </summary>
        [Fact]
        public void Discovery_completes_when_its_reply_port_is_taken()
        {
            using (var taken = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            using (var session = new HostSession(Driver))
            {
                // With ReuseAddress off and the port bound on Any, the driver's own bind on that
                // port has to fail.
                taken.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
                taken.Bind(new IPEndPoint(IPAddress.Any, 7613));
                var config = new SetConfigParams();
                config.Params.Add(new ParamValuePair(ParameterType.DeviceDiscoverIpAddress, "127.0.0.1"));
                session.Host.Discovery.SetDiscoverySpecificConfig(XmlInterfaceHelpers.SerializeObject(config));
                session.Run("discover StartDiscovery");
                Assert.Equal(DiscoveryEventType.DiscoveryCompleted, session.Next<OnDiscoveryEvent>("OnDiscoveryEvent").DiscoveryEventType);
            }
        }

        /// <summary>
        /// The reboot a discovery client sends to one unit.
        /// </summary>
        [Fact]
        public void Reboot_from_discovery_restarts_the_recorder()
        {
            using (var recorder = StartRecorder())
            using (var session = new HostSession(Driver))
            {
                // Discovery's reboot takes UnitSpecific_ControlPort and UserPassword, not
                // connect's ControlPort and Password.
                session.Run($"discover RebootUnit IPv4=127.0.0.1 UnitSpecific_ControlPort={recorder.Port} UserName=admin UserPassword=4321");
                Assert.Equal(StatusCode.OK, session.Next<OnDiscoveryCommand>("OnSendDiscoveryCommand").StatusCode);
                Assert.Equal(1, recorder.Restarts);
            }
        }

        [Fact]
        public void Reboot_from_discovery_with_a_wrong_password_fails()
        {
            using (var recorder = StartRecorder())
            using (var session = new HostSession(Driver))
            {
                session.Run($"discover RebootUnit IPv4=127.0.0.1 UnitSpecific_ControlPort={recorder.Port} UserName=admin UserPassword=wrong");
                Assert.Equal(StatusCode.Unauthorized, session.Next<OnDiscoveryCommand>("OnSendDiscoveryCommand").StatusCode);
                // The refused login must not have restarted the recorder.
                Assert.Equal(0, recorder.Restarts);
            }
        }

        [Fact]
        public void Output_pin_state_is_set_on_the_recorders_local_output()
        {
            using (var recorder = StartRecorder())
            using (var session = new HostSession(Driver))
            {
                Connect(session, recorder);
                Capabilities(session);
                session.Run($"setconfig {UnitGuid} {OutputPin1} OutputPinIdleState=close");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig").StatusCode);
                // An idle state of "close" is set on the recorder's local output as "On".
                Assert.Equal("On", recorder.LocalOutputState);
            }
        }

        [Fact]
        public void A_refused_request_is_read_with_its_error_code_and_details()
        {
            using (var recorder = StartRecorder())
            using (var dispatcher = new Dispatcher(0, ThreadPriority.Normal, true, "Sunapi"))
            {
                var connectParams = new ConnectParams { IPv4 = "127.0.0.1", ControlPort = (uint)recorder.Port, UserName = "admin", Password = "4321" };
                // Asks the PTZ control to use preset 9, which has not been set on the recorder, so
                // the request is refused.
                var presetValues = new SunapiValuePairList { ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Preset, "9") };
                var request = new SunapiCgiRequestMsg(connectParams, SunapiMsgCgi.PtzControl, SunapiMsgSubmenu.Preset, SunapiMsgAction.Control, presetValues);
                var responseMsg = new ResponseMsg();
                var page = new SunapiHttpResponseMsg();
                // The retriever runs as a CCR task on the dispatcher's queue, and the assertion
                // requires completion within 20000 ms. The refusal details then land in page.
                Assert.True(CcrHelpers.CcrSyncTask(new DispatcherQueue("Sunapi", dispatcher), new SafeIterativeTask(() => new SunapiHttpPageRetriever().GetWebPage(request, responseMsg, page)), 20000));
                Assert.Equal("608", page.Params.GetValue(SunapiMsgParam.ErrorCode));
                Assert.Equal("Preset not found", page.Params.GetValue(SunapiMsgParam.ErrorDetails));
            }
        }

        [Fact]
        public void A_decimal_attribute_is_read_with_its_point_whatever_the_thread_culture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // German culture uses a comma as its decimal separator, so a parse that follows the
            // thread culture would misread "1.5".
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                float value;
                Assert.True(SunapiCommon.SunapiXmlExplorer.Build("<attribute name=\"Max\" value=\"1.5\"/>").GetAttribute("value", out value));
                Assert.Equal(1.5f, value);
            }
            finally
            {
                // Restoring the culture in finally keeps later code on this thread from running
                // under de-DE.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
