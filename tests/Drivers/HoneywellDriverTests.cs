/*
 * Runs the Honeywell unit driver end to end. Each test starts a HoneywellEncoder on a loopback
 * port picked by the system and opens a HostSession on the driver DLL. It then feeds host command
 * lines (connect, caps, command, setconfig, disconnect) and reads the driver's callbacks in order
 * with Next. Assertions check the reply status and then what the encoder recorded: its Requests
 * list, which holds message names in the order the driver sent them, or its CodecParams and
 * LocalDeviceConfiguration XML after a write. Stream commands and setconfig are only sent after
 * connect and caps have both succeeded. The using blocks dispose the session before the encoder.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using Devices;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 034 (Honeywell encoder, XML messages over RTSP SET_PARAMETER): its jobs run from the
    /// example driver host against the HoneywellEncoder stand-in on 127.0.0.1. Each reply is awaited
    /// at most 20 s (HostSession).
    /// </summary>
    public class HoneywellDriverTests
    {
        /// <summary>
        /// DLL name that every HostSession in this class loads.
        /// </summary>
        private const string Driver = "HoneywellUnitDriver.dll";
        // Disambiguator 150 (0x96) and the stand-in's MAC 00:40:84:00:00:34.
        private const string UnitGuid = "{00000000-0000-0000-0096-004084000034}";
        /// <summary>
        /// Differs from UnitGuid only in its first group. The capabilities test compares it with
        /// the VideoEncoder sub-entity's GUID in "B" format, which is braces and lowercase hex.
        /// </summary>
        private const string Encoder = "{00000001-0000-0000-0096-004084000034}";
        /// <summary>
        /// The stream number sits in the second group. VideoStream(encoder, 1) is the Presentation
        /// written for Stream1, and VideoStream(encoder, 2) is the one written for Stream2.
        /// </summary>
        private const string Stream1 = "{00000001-0000-0001-0096-004084000034}";
        private const string Stream2 = "{00000001-0000-0002-0096-004084000034}";

        /// <summary>
        /// Port 0 lets the system assign a free port. ConnectLine reads it back through
        /// encoder.Port, so tests do not depend on a fixed port.
        /// </summary>
        private static HoneywellEncoder StartEncoder()
        {
            var encoder = new HoneywellEncoder();
            encoder.Start(IPAddress.Loopback, new[] { 0 });
            return encoder;
        }

        /// <summary>
        /// The default model is the one the driver accepts; passing another name, such as
        /// "Unknown", makes the connect end in UnitConnectionFailure.
        /// </summary>
        private static string ConnectLine(HoneywellEncoder encoder, string model = "HoneywellEncoder")
        {
            return $"connect - IPv4=127.0.0.1 ControlPort={encoder.Port} ModelName={model}";
        }

        /// <summary>
        /// Shared first step for the stream tests. Connect must report OK before caps are asked for
        /// UnitGuid, and the test fails at the first non-OK status.
        /// </summary>
        private static OnGetCapabilitiesParams ConnectAndGetCaps(HostSession session, HoneywellEncoder encoder)
        {
            session.Run(ConnectLine(encoder));
            Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect").StatusCode);
            session.Run($"caps {UnitGuid}");
            var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
            Assert.Equal(StatusCode.OK, caps.StatusCode);
            return caps;
        }

        /// <summary>
        /// Sends a command name with no arguments to one entity under UnitGuid and returns the
        /// matching OnSendCommand reply.
        /// </summary>
        private static OnCommand Command(HostSession session, string entity, string command)
        {
            session.Run($"command {UnitGuid} {entity} {command}");
            return session.Next<OnCommand>("OnSendCommand");
        }

        /// <summary>
        /// Single throws if the parameter type is missing or repeated, so every lookup also asserts
        /// that exactly one such parameter exists.
        /// </summary>
        private static string Param(EntityCaps caps, ParameterType type)
        {
            return caps.Params.Single(p => p.ParamEnum == type).Value;
        }

        /// <summary>
        /// The number is 1-based: 1 selects the first Presentation in the encoder's current
        /// CodecParams, and its VideoStream child holds Resolution, FPS, bitRate, GOP and
        /// CompressionRatio.
        /// </summary>
        private static XElement VideoStream(HoneywellEncoder encoder, int number)
        {
            return encoder.CodecParams.Element("PresentationList").Elements("Presentation").ElementAt(number - 1).Element("VideoStream");
        }

        [Fact]
        public void Connect_reads_the_mac_from_the_device_settings()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                session.Run(ConnectLine(encoder));
                string unitGuid;
                // The out overload also yields the unit GUID, which the driver built from the MAC
                // in the GetDeviceSettings reply.
                Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
                Assert.Equal(UnitGuid, unitGuid);
                // Connect sends exactly one request and asks for no capabilities yet.
                Assert.Equal(new[] { "GetDeviceSettings" }, encoder.Requests);
            }
        }

        [Fact]
        public void Connect_to_an_unknown_model_or_a_unit_that_does_not_answer_fails()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                session.Run(ConnectLine(encoder, "Unknown"));
                Assert.Equal(StatusCode.UnitConnectionFailure, session.Next<OnConnect>("OnConnect").StatusCode);

                // After Dispose nothing answers on that port, although encoder.Port still gives
                // the same number. The second connect therefore targets a silent address and ends
                // as UnknownError, not UnitConnectionFailure.
                encoder.Dispose();
                session.Run(ConnectLine(encoder));
                Assert.Equal(StatusCode.UnknownError, session.Next<OnConnect>("OnConnect").StatusCode);
            }
        }

        [Fact]
        public void Capabilities_come_from_the_streamer_caps_motion_zones_and_video_standard()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                // UnitCaps is the unit entity. The encoder is its only VideoEncoder sub-entity,
                // and the streams sit below the encoder.
                var caps = ConnectAndGetCaps(session, encoder).UnitCaps;
                Assert.Equal("2.1.0.34", Param(caps, ParameterType.ServerVersion));
                var videoEncoder = caps.SubEntities.Single(e => e.Type == EntityType.VideoEncoder);
                Assert.Equal(Encoder, videoEncoder.Guid.ToString("B"));
                // The motion zone count is reported on the encoder entity, not on the streams.
                Assert.Equal("4", Param(videoEncoder, ParameterType.MotionZoneCount));

                var mpeg4 = videoEncoder.SubEntities.Single(e => e.Guid.ToString("B") == Stream1);
                Assert.Equal("1280x720,704x576,640x480,352x288", Param(mpeg4, ParameterType.VideoResolutions));
                Assert.Equal("64", Param(mpeg4, ParameterType.MinVideoBitrate));
                Assert.Equal("8000", Param(mpeg4, ParameterType.MaxVideoBitrate));
                Assert.Equal("2", Param(mpeg4, ParameterType.MinAutomaticIFrameRate));
                // With the default video standard the frame-rate list ends at 25; the NTSC test
                // below shows it ending at 30 instead.
                Assert.EndsWith(",24,25", Param(mpeg4, ParameterType.ActualFrameRates));

                var mjpeg = videoEncoder.SubEntities.Single(e => e.Guid.ToString("B") == Stream2);
                Assert.Equal("640x480,352x288", Param(mjpeg, ParameterType.VideoResolutions));
                // Getting caps costs three further requests, in this order, after the
                // GetDeviceSettings sent by connect.
                Assert.Equal(new[] { "GetDeviceSettings", "GetStreamerCapabilities", "GetLocalDeviceConfiguration", "GetCodecParams" }, encoder.Requests);
            }
        }

        [Fact]
        public void Capabilities_of_an_ntsc_unit_go_up_to_30_frames()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                // Set before connect and caps, because the frame-rate list is produced while caps
                // are read.
                encoder.VideoStandard = "NTSC";
                var caps = ConnectAndGetCaps(session, encoder).UnitCaps;
                // First stream under the only sub-entity, which is the encoder.
                var stream = caps.SubEntities.Single().SubEntities.First();
                Assert.EndsWith(",29,30", Param(stream, ParameterType.ActualFrameRates));
            }
        }

        [Fact]
        public void GetStreamUri_gives_the_stream_address_on_the_unit()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, encoder);
                // Only the stream entity is named. The URI uses the unit's address, port 554 and a
                // path for stream 2.
                var reply = Command(session, Stream2, "OnStreamUriRequest");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                Assert.Equal("rtsp://127.0.0.1:554/stream2", reply.Params.Single(p => p.ParamEnum == ParameterType.Uri).Value);
            }
        }

        [Fact]
        public void Ping_asks_for_the_mac_again_and_fails_when_the_unit_does_not_answer()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                session.Run(ConnectLine(encoder));
                Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect").StatusCode);
                // Ping sends GetDeviceSettings again, so the count goes from 1 (the connect) to 2.
                Assert.Equal(StatusCode.OK, Command(session, UnitGuid, "OnUnitPing").StatusCode);
                Assert.Equal(2, encoder.Requests.Count(r => r == "GetDeviceSettings"));

                encoder.Dispose();
                // With the encoder gone, ping reports UnknownError, the same status as a connect
                // to a unit that does not answer.
                Assert.Equal(StatusCode.UnknownError, Command(session, UnitGuid, "OnUnitPing").StatusCode);
            }
        }

        [Fact]
        public void Ping_fails_when_another_unit_answers_at_the_address()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                session.Run(ConnectLine(encoder));
                Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect").StatusCode);
                // Changing the MAC after connect makes the next GetDeviceSettings reply describe a
                // different unit. Because it no longer matches the connected GUID, ping reports
                // UnrecognizedUnit.
                encoder.MacAddress = "00:40:84:00:00:35";
                Assert.Equal(StatusCode.UnrecognizedUnit, Command(session, UnitGuid, "OnUnitPing").StatusCode);
            }
        }

        [Fact]
        public void SetConfig_of_a_stream_writes_the_whole_codec_block_back()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, encoder);
                // Worked values: 704x576 is split into width 704 and height 576, and 2000 kbps
                // becomes 2000000. AutomaticIFrameRate 100 ends as MaxGOP 60, and
                // CompressionRatioPercentage 100 becomes Q5.
                session.Run($"setconfig {UnitGuid} {Stream1} VideoResolution=704x576 DefaultFrameRate=20 VideoBitrate=2000 CompressionRatioPercentage=100 AutomaticIFrameRate=100");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig").StatusCode);

                var stream = VideoStream(encoder, 1);
                Assert.Equal("704", (string)stream.Element("Resolution").Element("width"));
                Assert.Equal("576", (string)stream.Element("Resolution").Element("height"));
                Assert.Equal("20", (string)stream.Element("FPS"));
                // CBR: the bitrate in bps, the maximum unset; the I-frame interval kept in the caps' 2..60.
                Assert.Equal("2000000", (string)stream.Element("bitRate").Element("VideoBitRate"));
                Assert.Equal("-1", (string)stream.Element("bitRate").Element("MaxBitRate"));
                Assert.Equal("60", (string)stream.Element("GOP").Element("MaxGOP"));
                Assert.Equal("Q5", (string)stream.Element("CompressionRatio"));
                // The whole stream block goes out as one CodecParams message, which is the last
                // request sent.
                Assert.Equal("CodecParams", encoder.Requests.Last());
            }
        }

        [Fact]
        public void SetConfig_keeps_the_second_stream_at_15_frames_from_640_wide()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, encoder);
                // Asks for 25 frames at 640x480 on stream 2 with variable bitrate off. The unit is
                // written 15 frames, yet the reply is still OK, so the lower limit is applied
                // rather than refused.
                session.Run($"setconfig {UnitGuid} {Stream2} VideoResolution=640x480 DefaultFrameRate=25 EnableVariableBitRate=false VideoBitrate=1500");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig").StatusCode);

                var stream = VideoStream(encoder, 2);
                Assert.Equal("15", (string)stream.Element("FPS"));
                // EnableVariableBitRate=false selects CBR mode: 1500 kbps is written as 1500000
                // bps, and MaxBitRate is -1.
                Assert.Equal("CBR", (string)stream.Element("bitRate").Element("BitRateMode"));
                Assert.Equal("1500000", (string)stream.Element("bitRate").Element("VideoBitRate"));
                Assert.Equal("-1", (string)stream.Element("bitRate").Element("MaxBitRate"));
            }
        }

        [Fact]
        public void SetConfig_refused_by_the_unit_gives_invalid_parameter()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, encoder);
                // 30 frames/s on a PAL unit.
                session.Run($"setconfig {UnitGuid} {Stream1} DefaultFrameRate=30");
                // The refused write leaves FPS at its earlier 25.
                Assert.Equal(StatusCode.InvalidParameter, session.Next<OnSetConfigParams>("OnSetConfig").StatusCode);
                Assert.Equal("25", (string)VideoStream(encoder, 1).Element("FPS"));
            }
        }

        [Fact]
        public void SetConfig_of_motion_detection_writes_the_numbered_zones()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, encoder);
                // The host's setconfig line has no zone numbers, so the message is built here the
                // same way, with Num set on the zone's pairs.
                var setConfig = new SetConfigParams { EntityGuid = new Guid(Stream1) };
                setConfig.Params.Add(new ParamValuePair(ParameterType.MotionDetection, true));
                setConfig.Params.Add(new ParamValuePair(ParameterType.MotionZoneEnabled, 2, true));
                setConfig.Params.Add(new ParamValuePair(ParameterType.MotionZone, 2, "0.1,0.2,0.5,0.6"));
                setConfig.Params.Add(new ParamValuePair(ParameterType.MotionZoneSensitivity, 2, 80));
                // Goes straight to the driver's SetConfig and skips the host's line parser. The
                // reply still comes back through the session as OnSetConfig.
                session.Host.Driver.SetConfig(UnitGuid, XmlInterfaceHelpers.SerializeObject(setConfig), 100);
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig").StatusCode);

                // ElementAt(1) is the second MD element, matching zone number 2 in the pairs.
                // Traced from 0.1,0.2,0.5,0.6: MDX is left 0.2, giving 20, and MDY is top 0.1,
                // giving 10. MDW is 0.6-0.2, giving 40, and MDH is 0.5-0.1, giving 40. Sensitivity
                // 80 passes unchanged and enabled becomes 1.
                var zone = encoder.LocalDeviceConfiguration.Element("MDLIST").Elements("MD").ElementAt(1);
                // top,left,bottom,right as 0..1: position on 1..100, size on 1..99.
                Assert.Equal(new[] { "1", "20", "10", "40", "40", "80" },
                    new[] { "MDEN", "MDX", "MDY", "MDW", "MDH", "MDSEN" }.Select(n => (string)zone.Element(n)).ToArray());
                // All zone settings go out in one LocalDeviceConfiguration write.
                Assert.Equal("LocalDeviceConfiguration", encoder.Requests.Last());
            }
        }

        [Fact]
        public void UnitReady_pulls_motion_events_until_disconnect()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, encoder);
                // OnUnitReady starts the event subscription; its events then arrive through the
                // session as OnEvent.
                Assert.Equal(StatusCode.OK, Command(session, UnitGuid, "OnUnitReady").StatusCode);

                // The subscription first reports the state of the enabled zone 1.
                var first = session.Next<OnEvent>("OnEvent");
                Assert.Equal(EventType.MotionDetected, first.EventType);
                // Motion events carry the encoder entity's GUID, not a stream's.
                Assert.Equal(Encoder, first.EntityGuid.ToString("B"));
                Assert.Equal("off", first.Params.Single(p => p.ParamEnum == ParameterType.MotionActivity).Value);

                // Zone 3 becoming active yields an event with activity "on" and zone number 3.
                encoder.RaiseMotion(3, true);
                var motion = session.Next<OnEvent>("OnEvent");
                Assert.Equal("on", motion.Params.Single(p => p.ParamEnum == ParameterType.MotionActivity).Value);
                Assert.Equal("3", motion.Params.Single(p => p.ParamEnum == ParameterType.MotionZoneNumber).Value);

                session.Run($"disconnect {UnitGuid}");
                Assert.Equal(StatusCode.OK, session.Next<ResponseParams>("OnDisconnect").StatusCode);
                // The encoder is disposed, then a short pause. A subscription started again after
                // disconnect would have added a second SubscribeAnalyticsEvent, so the count of
                // one shows that pulling stopped.
                encoder.Dispose();
                Thread.Sleep(200);
                Assert.Equal(1, encoder.Requests.Count(r => r == "SubscribeAnalyticsEvent"));
            }
        }
    }
}
