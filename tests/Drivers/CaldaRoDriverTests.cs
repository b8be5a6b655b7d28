/*
 * Runs CaldaRoUnitDriver.dll through a HostSession against a CaldaRoRecorder on loopback. It
 * checks connect, capabilities, live UDP video, PTZ and playback from two sides: the status codes
 * the host prints back and the requests the recorder logged. CaldaRoFixture owns one recorder and
 * one session per test. Every command test first runs Connect and caps through ConnectAndGetCaps
 * before sending anything. Checks on the recorder poll its request log rather than read it once.
 * The last playback test bypasses the host and drives the SDK's Unit and PlaybackController
 * directly on a CCR dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Devices;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 021 (CaldaRo, through its SDK 018 GarvoNo) run from the example driver host against
    /// the CaldaRoRecorder stand-in on the ports the SDK fixes: 4001 (video equipment), 11001
    /// (storage manager), 8000+n (PTZ of input n); live video of input n on 5000+n.
    /// </summary>
    public sealed class CaldaRoFixture : IDisposable
    {
        /// <summary>
        /// Driver is the file the HostSession loads. Unit is the GUID the connect reply must
        /// return, and every caps and command line addresses it.
        /// </summary>
        public const string Driver = "CaldaRoUnitDriver.dll";
        public const string Unit = "{00000000-0000-0000-001e-7f0000010fa1}";
        /// <summary>
        /// Sub-entity GUIDs that commands target. Encoder1 is used for input 1's live and playback
        /// jobs. Ptz1 is input 1's PTZ, whose port answers. Ptz2 is input 2's PTZ, which the caps
        /// test shows as unsupported.
        /// </summary>
        public const string Encoder1 = "{00000100-0001-0000-001e-7f0000010fa1}";
        public const string Ptz1 = "{00000900-0001-0000-001e-7f0000010fa1}";
        public const string Ptz2 = "{00000900-0002-0000-001e-7f0000010fa1}";

        /// <summary>
        /// With startRecorder false nothing listens on ControlPort, so a connect must fail. The
        /// session is created either way, so Dispose always has both objects to close.
        /// </summary>
        public CaldaRoFixture(bool startRecorder = true)
        {
            // Setting Log to TextWriter.Null keeps the recorder's log output out of the test run.
            Recorder = new CaldaRoRecorder { Log = System.IO.TextWriter.Null };
            if (startRecorder)
            {
                Recorder.Start(IPAddress.Loopback, new[] { CaldaRoRecorder.ControlPort });
            }
            Session = new HostSession(Driver);
        }

        public CaldaRoRecorder Recorder { get; private set; }
        public HostSession Session { get; private set; }

        /// <summary>
        /// The model value carries escaped quotes so the connect line keeps it as one value despite
        /// its space. The caps test reads it back without the quotes.
        /// </summary>
        public OnConnect Connect(string model = "\"Caldaro NVR\"")
        {
            Session.Run($"connect - IPv4=127.0.0.1 ControlPort={CaldaRoRecorder.ControlPort} ModelName={model} ArchiverIPv4=127.0.0.1");
            return Session.Next<OnConnect>("OnConnect", 20);
        }

        /// <summary>
        /// Asserts OK after both connect and caps, so a broken step fails the test there rather
        /// than at a later command.
        /// </summary>
        public OnGetCapabilitiesParams ConnectAndGetCaps()
        {
            Assert.Equal(StatusCode.OK, Connect().StatusCode);
            Session.Run($"caps {Unit}");
            var caps = Session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
            Assert.Equal(StatusCode.OK, caps.StatusCode);
            return caps;
        }

        /// <summary>
        /// Builds "command &lt;unit&gt; &lt;entity&gt; &lt;command&gt; &lt;args&gt;"; with no args
        /// the line ends in a space. The reply's status is not checked, so callers assert the code
        /// they expect, including failures.
        /// </summary>
        public OnCommand Command(string entity, string command, string args = "")
        {
            Session.Run($"command {Unit} {entity} {command} {args}");
            return Session.Next<OnCommand>("OnSendCommand");
        }

        /// <summary>
        /// Polls the recorder's request log every 100 ms for a request that starts with the given
        /// text, compared ordinally, so a prefix such as "ptz1 moveCam(vP=10" matches however the
        /// call ends. With the default 5 s that is about 50 polls. Past the deadline the assertion
        /// fails, and its message lists every request seen, joined by " | ".
        /// </summary>
        public void AssertRequested(string request, int seconds = 5)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!Recorder.Requests.Any(r => r.StartsWith(request, StringComparison.Ordinal)))
            {
                Assert.True(DateTime.UtcNow < deadline, "recorder never got " + request + "; got: " + string.Join(" | ", Recorder.Requests));
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Ends the driver host session before stopping the recorder it was talking to.
        /// </summary>
        public void Dispose()
        {
            Session.Dispose();
            Recorder.Dispose();
        }
    }

    public class CaldaRoConnectTests
    {
        [Fact]
        public void Connect_reads_the_recorder_and_caps_count_one_encoder_and_one_ptz_per_input()
        {
            using (var caldaro = new CaldaRoFixture())
            {
                string unitGuid;
                // The connect line is spelled out here instead of using Connect, so the out
                // overload of Next can hand back the unit GUID the driver reports.
                caldaro.Session.Run($"connect - IPv4=127.0.0.1 ControlPort=4001 ModelName=\"Caldaro NVR\" ArchiverIPv4=127.0.0.1");
                Assert.Equal(StatusCode.OK, caldaro.Session.Next<OnConnect>("OnConnect", out unitGuid, 20).StatusCode);
                Assert.Equal(CaldaRoFixture.Unit, unitGuid);
                // During connect the driver must have asked the recorder's control port for its
                // network adapters.
                caldaro.AssertRequested("control getNetworkAdapterInfos()");

                caldaro.Session.Run($"caps {CaldaRoFixture.Unit}");
                var caps = caldaro.Session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
                Assert.Equal(StatusCode.OK, caps.StatusCode);
                Assert.Equal("Caldaro NVR", caps.UnitCaps.Params[ParameterType.Brand_ModelName].Value);
                // One VideoEncoder per recorder input, in input order: input 1 reports pal and
                // input 2 reports ntsc.
                var encoders = caps.UnitCaps.GetSubEntityCapsList(EntityType.VideoEncoder);
                Assert.Equal(2, encoders.Count);
                Assert.Equal("pal", encoders[0].Params[ParameterType.EncoderVideoStandard].Value);
                Assert.Equal("ntsc", encoders[1].Params[ParameterType.EncoderVideoStandard].Value);
            }
        }

        [Fact]
        public void Caps_mark_ptz_only_on_the_inputs_whose_ptz_port_answers()
        {
            using (var caldaro = new CaldaRoFixture())
            {
                // Both inputs get a PtzMotor entity, but SupportsPtz is "true" only for input 1,
                // whose PTZ port answered while caps were read.
                var ptz = caldaro.ConnectAndGetCaps().UnitCaps.GetSubEntityCapsList(EntityType.PtzMotor);
                Assert.Equal(2, ptz.Count);
                Assert.Equal("true", ptz[0].Params[ParameterType.SupportsPtz].Value);
                Assert.Equal("false", ptz[1].Params[ParameterType.SupportsPtz].Value);
            }
        }

        [Fact]
        public void An_input_name_with_braces_does_not_fail_the_connect()
        {
            using (var caldaro = new CaldaRoFixture())
            {
                // Inputs[1] is the second input. Its name holds braces like a format placeholder,
                // and the connect must still return OK.
                caldaro.Recorder.Inputs[1].Name = "Gate {2}";
                Assert.Equal(StatusCode.OK, caldaro.Connect().StatusCode);
            }
        }

        [Fact]
        public void A_recorder_that_does_not_answer_fails_the_connect()
        {
            using (var caldaro = new CaldaRoFixture(startRecorder: false))
            {
                // No recorder is listening, so the connect ends in CommunicationFailure rather
                // than OK.
                Assert.Equal(StatusCode.CommunicationFailure, caldaro.Connect().StatusCode);
            }
        }
    }

    public class CaldaRoLiveTests
    {
        [Fact]
        public void Start_stream_sends_video_to_the_archiver_port_and_stop_ends_it()
        {
            using (var caldaro = new CaldaRoFixture())
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                caldaro.ConnectAndGetCaps();
                // The UdpClient was bound to port 0, so the system picked a free port. That port
                // is read back and sent as StreamingConnectionPort, so the recorder's video lands
                // on this socket.
                int port = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
                Assert.Equal(StatusCode.OK, caldaro.Command(CaldaRoFixture.Encoder1, "OnFullStreamStart",
                    $"StreamingConnectionTransportType=unicast_udp StreamingConnectionPort={port}").StatusCode);
                // The 5000 ms timeout makes Receive throw instead of blocking forever when no
                // datagram arrives.
                udp.Client.ReceiveTimeout = 5000;
                IPEndPoint from = null;
                // The first datagram's payload must start with the recorder's text for input 1's
                // camera.
                Assert.StartsWith("CALDARO Camera 1", System.Text.Encoding.ASCII.GetString(udp.Receive(ref from)));

                Assert.Equal(StatusCode.OK, caldaro.Command(CaldaRoFixture.Encoder1, "OnFullStreamStop").StatusCode);
                // The stop is confirmed on the recorder side by polling input 1's Destination
                // every 100 ms until it is cleared, failing after 5 s.
                var deadline = DateTime.UtcNow.AddSeconds(5);
                while (caldaro.Recorder.Inputs[0].Destination != null)
                {
                    Assert.True(DateTime.UtcNow < deadline, "the stream never stopped");
                    Thread.Sleep(100);
                }
            }
        }

        [Fact]
        public void An_unknown_transport_is_refused()
        {
            using (var caldaro = new CaldaRoFixture())
            {
                caldaro.ConnectAndGetCaps();
                // unicast_udp is the transport shown working. "tcp" is refused with
                // InvalidParameter.
                Assert.Equal(StatusCode.InvalidParameter, caldaro.Command(CaldaRoFixture.Encoder1, "OnFullStreamStart",
                    "StreamingConnectionTransportType=tcp").StatusCode);
            }
        }

        [Fact]
        public void Bitmap_header_comes_from_the_video_port_parameters()
        {
            using (var caldaro = new CaldaRoFixture())
            {
                caldaro.ConnectAndGetCaps();
                // The bitmap header is built from the recorder's video1 parameters. The test
                // requires both the getParams request and the resulting 704 by 576 size.
                var reply = caldaro.Command(CaldaRoFixture.Encoder1, "OnGetStreamBitmapHeader");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                Assert.Equal("704", reply.Params.Single(p => p.ParamEnum == ParameterType.BitmapInfoHeaderWidth).Value);
                Assert.Equal("576", reply.Params.Single(p => p.ParamEnum == ParameterType.BitmapInfoHeaderHeight).Value);
                caldaro.AssertRequested("video1 getParams(nop=0)");
            }
        }
    }

    public class CaldaRoPtzTests
    {
        [Fact]
        public void Pan_tilt_goes_to_the_inputs_ptz_port()
        {
            using (var caldaro = new CaldaRoFixture())
            {
                caldaro.ConnectAndGetCaps();
                // Speeds pass straight through on input 1's PTZ connection: PAN_SPEED 10 and
                // TILT_SPEED 5 become vP=10, vT=5, with vZ=0 on a pan-tilt move. Preset 3 becomes
                // showPrepos(position=3).
                Assert.Equal(StatusCode.OK, caldaro.Command(CaldaRoFixture.Ptz1, "StartPanTilt", "PAN_SPEED=10 TILT_SPEED=5").StatusCode);
                caldaro.AssertRequested("ptz1 moveCam(vP=10, vT=5, vZ=0)");
                Assert.Equal(StatusCode.OK, caldaro.Command(CaldaRoFixture.Ptz1, "OnUnitGotoPresetPosition", "GOTO_PRESET=3").StatusCode);
                caldaro.AssertRequested("ptz1 showPrepos(position=3)");
            }
        }

        [Fact]
        public void Zoom_tele_after_wide_zooms_in()
        {
            using (var caldaro = new CaldaRoFixture())
            {
                caldaro.ConnectAndGetCaps();
                // The tele command carries no ZOOM_SPEED, so the 30 in the expected request must
                // come from the earlier wide command. AssertRequested searches every logged
                // request, so the wide request logged before it does not hide it.
                Assert.Equal(StatusCode.OK, caldaro.Command(CaldaRoFixture.Ptz1, "StartZoom", "ZOOM_DIRECTION=wide ZOOM_SPEED=30").StatusCode);
                Assert.Equal(StatusCode.OK, caldaro.Command(CaldaRoFixture.Ptz1, "StartZoom", "ZOOM_DIRECTION=tele").StatusCode);
                caldaro.AssertRequested("ptz1 moveCam(vP=0, vT=0, vZ=30)");
            }
        }

        [Fact]
        public void A_ptz_port_that_does_not_answer_fails_the_command()
        {
            using (var caldaro = new CaldaRoFixture())
            {
                // Input 2's PTZ port accepts connections and never replies.
                var silent = new TcpListener(IPAddress.Loopback, CaldaRoRecorder.PtzBase + 2);
                // The listener is started before ConnectAndGetCaps, so input 2's PTZ port already
                // accepts connections while caps are read and when the command is sent.
                silent.Start();
                try
                {
                    caldaro.ConnectAndGetCaps();
                    // Only a non-OK status is required; the exact code for a port that never
                    // replies is left open.
                    Assert.NotEqual(StatusCode.OK, caldaro.Command(CaldaRoFixture.Ptz2, "StartPanTilt", "PAN_SPEED=10").StatusCode);
                }
                finally
                {
                    // Stopping the listener in finally frees PtzBase + 2 even when an assertion
                    // throws.
                    silent.Stop();
                }
            }
        }

        [Fact]
        public void Ptz_on_an_input_without_ptz_port_names_the_port()
        {
            using (var caldaro = new CaldaRoFixture())
            {
                caldaro.ConnectAndGetCaps();
                var reply = caldaro.Command(CaldaRoFixture.Ptz2, "StartPanTilt", "PAN_SPEED=10");
                // With nothing on input 2's PTZ port the command is NotImplemented. The details
                // name 8002, which is PtzBase plus input number 2.
                Assert.Equal(StatusCode.NotImplemented, reply.StatusCode);
                Assert.Contains("8002", reply.StatusDetails);
            }
        }
    }

    public class CaldaRoPlaybackTests
    {
        [Fact]
        public void Query_sequence_lists_the_recording_intervals()
        {
            using (var caldaro = new CaldaRoFixture())
            {
                caldaro.ConnectAndGetCaps();
                // A 10:10 to 10:20 query window returns the whole recording interval that contains
                // it, 10:00 to 11:00, with milliseconds in the returned times.
                var reply = caldaro.Command(CaldaRoFixture.Encoder1, "QuerySequence",
                    "StartDateTimeRec=2024-01-01T10:10:00 StopDateTimeRec=2024-01-01T10:20:00");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                Assert.Equal("2024-01-01T10:00:00.000", reply.Params.Single(p => p.ParamEnum == ParameterType.StartDateTimeRec).Value);
                Assert.Equal("2024-01-01T11:00:00.000", reply.Params.Single(p => p.ParamEnum == ParameterType.StopDateTimeRec).Value);
                // The interval is read from the storage manager's protected log for "Camera 1",
                // requested with Fps=25.
                caldaro.AssertRequested("storage rpc_getProtectedLog(Fps=25, SourceName=\"Camera 1\")");
            }
        }

        [Fact]
        public void Playback_start_opens_the_recording_and_reports_its_interval()
        {
            using (var caldaro = new CaldaRoFixture())
            {
                caldaro.ConnectAndGetCaps();
                // Opening at 10:10 reports the start of the enclosing recording, 10:00, not the
                // requested time.
                var reply = caldaro.Command(CaldaRoFixture.Encoder1, "OnPlaybackStart", "StartDateTimeRec=2024-01-01T10:10:00");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                Assert.Equal("2024-01-01T10:00:00.000", reply.Params.Single(p => p.ParamEnum == ParameterType.StartDateTimeRec).Value);
            }
        }

        [Fact]
        public void Frames_of_the_opened_recording_reach_the_player()
        {
            // OnPlaybackStart ends at 018's OpenSequence, which only sets the player up; the
            // seek and frame reads that follow are 018's own, run here as a player calls them.
            using (var recorder = new CaldaRoRecorder { Log = System.IO.TextWriter.Null })
            using (var dispatcher = new Dispatcher(0, ThreadPriority.Normal, true, "CaldaRoPlayback"))
            using (var unit = new GarvoNo.Unit(new DispatcherQueue("CaldaRoPlayback", dispatcher)))
            using (var player = new GarvoNo.Sdk.Playback.PlaybackController(new DispatcherQueue("CaldaRoPlayer", dispatcher)))
            {
                // This queue runs the test's own iterators; Unit and PlaybackController each got
                // their own queue on the same dispatcher. As in the fixture, only ControlPort is
                // opened on the recorder.
                var queue = new DispatcherQueue("CaldaRoTest", dispatcher);
                recorder.Start(IPAddress.Loopback, new[] { CaldaRoRecorder.ControlPort });
                // One ResponseMsg is passed to both Connect and OpenSequence, so the IsOk check
                // below reads whatever OpenSequence left in it.
                var responseMsg = new ResponseMsg { ResponseParams = new ResponseParams() };
                Run(queue, () => unit.Connect("127.0.0.1", responseMsg));
                var start = new DateTime(2024, 1, 1, 10, 10, 0, DateTimeKind.Utc);
                // Opens input 1's recording at 10:10 UTC for the player.
                Run(queue, () => unit.OpenSequence(1, start, player, responseMsg));
                Assert.True(responseMsg.IsOk(), responseMsg.ResponseParams.StatusDetails);

                // Seek blocks until the first pushed file is open; the first frame is the seek time's.
                var read = System.Threading.Tasks.Task.Run(() => { player.Seek(start); var frame = player.GetFrame(); player.Close(); return frame; });
                // Seek blocks, so it runs on a pool task. Waiting at most 20000 ms bounds the test
                // instead of hanging it. Close runs inside the task, after the frame is read.
                Assert.True(read.Wait(20000), "seek never opened a file");
                // The frame's bytes are ASCII text naming frame 1 and the seek time.
                Assert.Equal("frame 1 at 2024-01-01T10:10:00.0000000Z", System.Text.Encoding.ASCII.GetString(read.Result.Data));
            }
        }

        /// <summary>
        /// Wraps one SDK iterator in a SafeIterativeTask, runs it on the queue and blocks until it
        /// ends. The test fails with "the SDK call never ended" if that takes longer than 20000.
        /// </summary>
        private static void Run(DispatcherQueue queue, Func<IEnumerator<ITask>> iterator)
        {
            Assert.True(CcrHelpers.CcrSyncTask(queue, new SafeIterativeTask(iterator), 20000), "the SDK call never ended");
        }
    }
}
