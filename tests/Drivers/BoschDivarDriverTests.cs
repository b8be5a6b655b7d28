/*
 * Runs the Divar 700 driver's connect, caps, live video, PTZ, setconfig, polling, sequence query
 * and playback jobs through a HostSession against a BoschDivarDvr object on loopback. The recorder
 * starts on a system-chosen port, and its Port is used in the connect line and to restart it on
 * the same port. Tests check the host's replies and the recorder's recorded Requests, sessions,
 * jobs, PTZ strings, settings and reboots. Live and playback video arrive on a local UdpClient
 * whose port is passed in the commands. Command and NextEvent skip replies and events that are not
 * the ones the test waits for.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Devices;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 003 (Divar 700 recorder, HTTP cli.cgi) with 002 (GalbeTro.Depacketizer): its jobs run
    /// from the example driver host against the BoschDivarDvr stand-in on 127.0.0.1.
    /// </summary>
    public class BoschDivarDriverTests
    {
        private const string Driver = "BoschDivar700UnitDriver.dll";
        /// <summary>
        /// The unit guid connect is expected to return; the entity guids below share its last two
        /// groups.
        /// </summary>
        private const string Unit = "{00000000-0000-0000-0013-000463700700}";
        private const string Input1 = "{00000a00-0001-0000-0013-000463700700}";
        private const string Stream1 = "{00000a01-0001-0000-0013-000463700700}";
        private const string Stream2 = "{00000a01-0002-0000-0013-000463700700}";
        private const string Ptz1 = "{00000900-0001-0000-0013-000463700700}";

        private static BoschDivarDvr StartDvr()
        {
            var dvr = new BoschDivarDvr();
            // Port 0 lets the system pick the port; dvr.Port reports the one chosen.
            dvr.Start(IPAddress.Loopback, new[] { 0 });
            return dvr;
        }

        /// <summary>
        /// "divar" is the password the recorder accepts; "wrong" gives Unauthorized below.
        /// </summary>
        private static string ConnectLine(int port, string password = "divar")
        {
            return $"connect - IPv4=127.0.0.1 ControlPort={port} UserName=admin Password={password} ArchiverIPv4=127.0.0.1";
        }

        /// <summary>
        /// Connects, checks the unit guid, and returns the whole caps reply with the default wait.
        /// </summary>
        private static OnGetCapabilitiesParams ConnectAndCaps(HostSession session, BoschDivarDvr dvr)
        {
            session.Run(ConnectLine(dvr.Port));
            string unitGuid;
            Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
            Assert.Equal(Unit, unitGuid);
            session.Run($"caps {Unit}");
            var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
            Assert.Equal(StatusCode.OK, caps.StatusCode);
            return caps;
        }

        /// <summary>
        /// Replies for other entities are dropped, and "-" takes the first reply that comes. The
        /// loop ends only when a matching reply arrives or Next gives up.
        /// </summary>
        private static OnCommand Command(HostSession session, string entity, string command)
        {
            session.Run($"command {Unit} {entity} {command}");
            while (true)
            {
                // The reply of an earlier command to another entity (the sequence query's) may come first.
                var reply = session.Next<OnCommand>("OnSendCommand");
                if (entity == "-" || reply.EntityGuid == new Guid(entity))
                {
                    return reply;
                }
            }
        }

        /// <summary>
        /// Drops events of other types. The seconds limit applies to each Next call, not to the
        /// whole wait.
        /// </summary>
        private static OnEvent NextEvent(HostSession session, EventType type, int seconds = 10)
        {
            while (true)
            {
                var onEvent = session.Next<OnEvent>("OnEvent", seconds);
                if (onEvent.EventType == type)
                {
                    return onEvent;
                }
            }
        }

        [Fact]
        public void Connect_reads_the_model_logs_on_with_the_scrambled_password_and_reads_the_mac()
        {
            using (var dvr = StartDvr())
            using (var session = new HostSession(Driver))
            {
                session.Run(ConnectLine(dvr.Port));
                string unitGuid;
                Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
                Assert.Equal(Unit, unitGuid);
                // The requests are expected in order: model number, login, then MAC. The login
                // must not carry the password as plain "password=divar", and exactly one session
                // stays open.
                var requests = dvr.Requests;
                Assert.Contains("cmd=MR-MODEL-NUMBER", requests[0]);
                Assert.Contains("cmd=MR-REMOTE-VALIDATE-LOGIN", requests[1]);
                Assert.DoesNotContain("password=divar", requests[1]);
                Assert.Contains("cmd=MR-NETWORK-MAC", requests[2]);
                Assert.Single(dvr.OpenSessions);
            }
        }

        [Fact]
        public void Connect_with_a_wrong_password_or_to_a_recorder_that_does_not_answer_fails()
        {
            using (var dvr = StartDvr())
            using (var session = new HostSession(Driver))
            {
                session.Run(ConnectLine(dvr.Port, "wrong"));
                Assert.Equal(StatusCode.Unauthorized, session.Next<OnConnect>("OnConnect").StatusCode);
                // A refused login leaves no open session on the recorder.
                Assert.Empty(dvr.OpenSessions);

                dvr.Dispose();
                session.Run(ConnectLine(dvr.Port));
                // After Dispose nothing answers on the port; any status but OK passes.
                Assert.NotEqual(StatusCode.OK, session.Next<OnConnect>("OnConnect").StatusCode);
            }
        }

        [Fact]
        public void Capabilities_keep_the_connected_inputs_mark_pal_ones_and_enable_the_controllable_ptz_heads()
        {
            using (var dvr = StartDvr())
            using (var session = new HostSession(Driver))
            {
                var caps = ConnectAndCaps(session, dvr);
                var inputs = caps.UnitCaps.SubEntities.Where(e => e.Type == EntityType.VideoInput).ToList();
                // Four video inputs are expected, and each one's format is read from its first
                // sub-entity.
                Assert.Equal(4, inputs.Count);
                Assert.Equal(new[] { "PAL", "PAL", "NTSC", "NTSC" },
                    inputs.Select(i => i.SubEntities[0].Params.Single(p => p.ParamEnum == ParameterType.ProfileXVideoInputFormat).Value));
                var enabled = caps.UnitCaps.SubEntities.Where(e => e.Type == EntityType.PtzMotor)
                    .Where(e => e.Params.Single(p => p.ParamEnum == ParameterType.IsEnabled).Value == "true").Select(e => e.Number);
                // Only PTZ heads 1 and 3 are expected to report IsEnabled "true".
                Assert.Equal(new uint[] { 1, 3 }, enabled);
            }
        }

        [Fact]
        public void Live_video_goes_to_the_archiver_as_h264_rtp_and_stop_cancels_the_recorder_job()
        {
            using (var dvr = StartDvr())
            using (var session = new HostSession(Driver))
            using (var archiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                ConnectAndCaps(session, dvr);
                var port = ((IPEndPoint)archiver.Client.LocalEndPoint).Port;
                // The archiver's local UDP port goes in as CameraViewPort, so the recorder's
                // stream is sent there.
                Assert.Equal(StatusCode.OK, Command(session, Stream1, $"OnFullStreamStart TransportProtocol=unicast_udp CameraViewPort={port}").StatusCode);
                // Exactly one recorder job is open, with the value 1.
                Assert.Equal(1u, dvr.OpenJobs.Values.Single());

                archiver.Client.ReceiveTimeout = 5000;
                var from = new IPEndPoint(IPAddress.Any, 0);
                // Times out with a SocketException after 5 s if no packet comes. The checks read
                // the RTP header: its first byte, and the payload type in the low seven bits of
                // the second byte.
                var packet = archiver.Receive(ref from);
                Assert.Equal(0x80, packet[0]);
                Assert.Equal(96, packet[1] & 0x7F);

                Assert.Equal(StatusCode.OK, Command(session, Stream1, "OnFullStreamStop").StatusCode);
                Assert.Empty(dvr.OpenJobs);
            }
        }

        [Fact]
        public void Ptz_moves_and_presets_reach_the_recorder()
        {
            using (var dvr = StartDvr())
            using (var session = new HostSession(Driver))
            {
                ConnectAndCaps(session, dvr);
                // The signed speeds -30 and 20 go out unsigned as 30 and 20, and pan left (2) plus
                // tilt up (8) gives functionCode 10.
                Assert.Equal(StatusCode.OK, Command(session, Ptz1, "StartPanTilt CamMvHorizontalSpeed=-30 CamMvVerticalSpeed=20").StatusCode);
                // Pan left (2) and tilt up (8), the speeds without their sign.
                Assert.Equal("VARSPEED-PTZ:panSpeed=30&tiltSpeed=20&zoomSpeed=0&focusSpeed=0&irisSpeed=0&functionCode=10", dvr.Ptz(0));
                Assert.Equal(StatusCode.OK, Command(session, Ptz1, "StopPanTilt").StatusCode);
                // Stopping sends the same command with functionCode 0.
                Assert.EndsWith("functionCode=0", dvr.Ptz(0));
                Assert.Equal(StatusCode.OK, Command(session, Ptz1, "OnUnitSetPresetPosition PresetNumber=3").StatusCode);
                Assert.Equal("PREPOS-SET:presetNumber=3", dvr.Ptz(0));
            }
        }

        [Fact]
        public void Frame_rate_and_resolution_go_to_every_profile_and_reboot_resets_the_recorder()
        {
            using (var dvr = StartDvr())
            using (var session = new HostSession(Driver))
            {
                ConnectAndCaps(session, dvr);
                // Stream2 is expected to map to VideoInput(1). Frame rate 7 should become
                // "QuarterSpeed" and 2CIF should become "CIF2"; profiles 0 and 5 are checked as
                // samples of every profile.
                session.Run($"setconfig {Unit} {Stream2} DvrCameraFrameRate=7 DvrCameraResolution=2CIF");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig").StatusCode);
                Assert.Equal("QuarterSpeed", dvr.Setting("Behaviour.Profile(0).VideoInput(1).Record.Normal.IPS"));
                Assert.Equal("CIF2", dvr.Setting("Behaviour.Profile(5).VideoInput(1).Record.Normal.Resolution"));

                // "-" sends the reboot to the unit itself.
                Assert.Equal(StatusCode.OK, Command(session, "-", "OnUnitReboot").StatusCode);
                Assert.Equal(1, dvr.Reboots);
            }
        }

        [Fact]
        public void Video_loss_from_the_poll_raises_a_signal_event()
        {
            using (var dvr = StartDvr())
            using (var session = new HostSession(Driver))
            {
                // Set before connect, so the first poll after caps already sees the loss; the
                // event is expected on the input whose guid carries 0002.
                dvr.VideoLossMap = 2;
                ConnectAndCaps(session, dvr);
                // Waits up to 12 s for each event, which is longer than the 5 s poll.
                var onEvent = NextEvent(session, EventType.VideoEncoderSignalChanged, 12);
                Assert.Equal(new Guid("{00000a00-0002-0000-0013-000463700700}"), onEvent.EntityGuid);
                Assert.Equal("lost", onEvent.Params.Single(p => p.ParamEnum == ParameterType.VideoLost).Value);
                Assert.Equal(StatusCode.OK, Command(session, "-", "OnUnitPing").StatusCode);
            }
        }

        [Fact]
        public void A_failed_video_loss_poll_leaves_polling_on_so_caps_and_the_ping_recover()
        {
            using (var dvr = StartDvr())
            using (var session = new HostSession(Driver))
            {
                ConnectAndCaps(session, dvr);
                // The recorder stops answering for one poll (5 s after caps), then answers again.
                dvr.Dispose();
                // The 7 s pause covers the poll that fails while the recorder is down, so the ping
                // after it gets UnitConnectionFailure.
                System.Threading.Thread.Sleep(7000);
                Assert.Equal(StatusCode.UnitConnectionFailure, Command(session, "-", "OnUnitPing").StatusCode);
                // Restarts the recorder on the same port so that the driver's address is still
                // valid.
                dvr.Start(IPAddress.Loopback, new[] { dvr.Port });

                session.Run($"caps {Unit}");
                Assert.Equal(StatusCode.OK, session.Next<OnGetCapabilitiesParams>("OnGetCapabilities").StatusCode);
                // The ping succeeds after another poll only if the failed poll left polling
                // running.
                System.Threading.Thread.Sleep(7000);
                Assert.Equal(StatusCode.OK, Command(session, "-", "OnUnitPing").StatusCode);
            }
        }

        [Fact]
        public void Timeline_query_reports_the_recorded_sequences_and_playback_streams_until_the_sequence_end()
        {
            using (var dvr = StartDvr())
            using (var session = new HostSession(Driver))
            using (var archiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                ConnectAndCaps(session, dvr);
                var now = DateTime.UtcNow;
                // Formats times as UTC ISO strings with invariant culture; the "Z" is correct
                // because now comes from UtcNow.
                Func<DateTime, string> iso = t => t.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
                // Asks for sequences from 90 to 40 minutes ago on Input1.
                session.Run($"command {Unit} {Input1} QuerySequence To=s1 UTCOffset=c1 SerialPort_Speed=false GetStart={iso(now.AddMinutes(-90))} GetEnd={iso(now.AddMinutes(-40))}");
                int sequences = 0;
                while (true)
                {
                    var data = NextEvent(session, EventType.SendSequenceData);
                    // The sequence count is summed over every SendSequenceData event until one
                    // carries HasEndOfQuery.
                    sequences += data.Params.Count(p => p.ParamEnum == ParameterType.SequenceNumberStarts);
                    if (data.Params.Any(p => p.ParamEnum == ParameterType.HasEndOfQuery))
                    {
                        break;
                    }
                }
                // Recorded before and after the stand-in's ten-minute gap.
                Assert.Equal(2, sequences);

                var port = ((IPEndPoint)archiver.Client.LocalEndPoint).Port;
                // Playback is addressed by a guid of the test's choosing, since OpenReplay sets it
                // up.
                const string playback = "{11111111-0000-0000-0000-000000000001}";
                var open = Command(session, playback, $"OpenReplay PortNumber={port} RecordChannelIds={Input1}");
                Assert.Equal(StatusCode.OK, open.StatusCode);
                Assert.Equal("h264", open.Params.Single(p => p.ParamEnum == ParameterType.VideoInput_Stream_Codec).Value);
                var start = now.AddMinutes(-100);
                // Playback starts 100 minutes ago, and the sequence end is one second later, so
                // the end comes almost at once.
                Assert.Equal(StatusCode.OK, Command(session, playback, $"OnPlaybackStart PlaybackStartTime={iso(start)} SequenceNumberEnds={iso(start.AddSeconds(1))} IsReverse=false").StatusCode);
                // The flag is compared without regard to case.
                Assert.Equal("True", NextEvent(session, EventType.PlaybackStartOrResumed).Params.Single(p => p.ParamEnum == ParameterType.PlaybackStartSent).Value, ignoreCase: true);
                archiver.Client.ReceiveTimeout = 5000;
                var from = new IPEndPoint(IPAddress.Any, 0);
                Assert.Equal(0x80, archiver.Receive(ref from)[0]);
                // The end of the sequence detaches the camera and asks for a restart there.
                NextEvent(session, EventType.PlaybackStartTimeChanged);
                Assert.Equal(StatusCode.OK, Command(session, playback, "OnPlaybackPause").StatusCode);
                Assert.Equal(StatusCode.OK, Command(session, playback, "OnPlaybackStop").StatusCode);
            }
        }

        [Fact]
        public void A_playback_start_before_its_open_is_refused()
        {
            using (var dvr = StartDvr())
            using (var session = new HostSession(Driver))
            {
                ConnectAndCaps(session, dvr);
                // This guid never had an OpenReplay, so the start is expected to be refused with
                // InvalidParameter.
                Assert.Equal(StatusCode.InvalidParameter, Command(session, "{11111111-0000-0000-0000-000000000002}", "OnPlaybackStart").StatusCode);
            }
        }
    }
}
