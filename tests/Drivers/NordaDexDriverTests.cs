/*
 * Runs the NordaDex driver through a HostSession against a NormetorCamera whose ONVIF services
 * listen on a free loopback port. xUnit builds a new instance per test, so each test gets a fresh
 * camera and session, and Dispose tears them down. Most tests go through J2kStream, which
 * connects, reads caps and picks the single jpeg2000 sub-stream; they then send commands or config
 * to that stream's GUID. The camera records what the driver wrote or requested (size, quality,
 * frame periods, stream codes) for the assertions. The last parser test feeds frames straight into
 * the stream parser with no host or camera.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Devices;
using Tests.Onvif;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 001 (NordaDex, Normetor units on the ONVIF driver 019): its jobs run from the example
    /// driver host against the NormetorCamera stand-in (ONVIF services on a free port, the JPEG 2000
    /// source on 8888, the port the driver fixes). Each reply is awaited at most 60 s.
    /// </summary>
    public class NordaDexDriverTests : IDisposable
    {
        private const string Driver = "NordaDex.dll";
        // 00000000-0000-0000-<0x4c, Normetor>-<the camera's MAC 00:11:22:33:44:55>.
        private const string Unit = "{00000000-0000-0000-004c-001122334455}";

        /// <summary>
        /// Created per test instance, so each test starts with an unconfigured camera and a new
        /// driver host.
        /// </summary>
        private readonly NormetorCamera m_camera = new NormetorCamera();
        private readonly HostSession m_session = new HostSession(Driver);

        public NordaDexDriverTests()
        {
            // The port comes from OnvifProxyTests.FreePort, so parallel runs do not collide on a
            // fixed ONVIF port.
            m_camera.Start(IPAddress.Loopback, new[] { OnvifProxyTests.FreePort() });
        }

        public void Dispose()
        {
            // The session is disposed before the camera it talks to.
            m_session.Dispose();
            m_camera.Dispose();
        }

        /// <summary>
        /// The unit is given as "-", so the driver must find the unit GUID itself; the MAC test
        /// reads it back from the reply. Credentials default to none, which the camera accepts
        /// until SetCredentials is called.
        /// </summary>
        private OnConnect Connect(string credentials = "")
        {
            m_session.Run($"connect - IPv4=127.0.0.1 ControlPort={m_camera.Onvif.Port} ArchiverIPv4=127.0.0.1 {credentials}");
            return m_session.Next<OnConnect>("OnConnect");
        }

        /// <summary>Connects, reads the caps and returns the JPEG 2000 stream.</summary>
        private EntityCaps J2kStream()
        {
            Assert.Equal(StatusCode.OK, Connect().StatusCode);
            m_session.Run($"caps {Unit}");
            var reply = m_session.Next<OnGetCapabilitiesParams>("OnGetCapabilities", 60);
            Assert.Equal(StatusCode.OK, reply.StatusCode);
            // Searches the sub-streams of every encoder, and Single throws unless exactly one
            // reports codec type jpeg2000.
            return reply.UnitCaps.SubEntities.Where(e => e.Type == EntityType.VideoEncoder).SelectMany(e => e.SubEntities)
                .Single(s => s.Params.GetPairOfType(ParameterType.CodecType).Value == "jpeg2000");
        }

        private OnCommand Command(EntityCaps entity, string command)
        {
            m_session.Run($"command {Unit} {entity.Guid:B} {command}");
            return m_session.Next<OnCommand>("OnSendCommand");
        }

        [Fact]
        public void Connect_identifies_the_camera_by_its_mac_and_fails_unauthorized_on_a_wrong_password()
        {
            // Once credentials are set, the camera checks them, so the wrong password must give
            // Unauthorized rather than a connection failure.
            m_camera.Onvif.SetCredentials("admin", "secret");
            Assert.Equal(StatusCode.Unauthorized, Connect("UserName=admin Password=wrong").StatusCode);
            string unitGuid;
            m_session.Run($"connect - IPv4=127.0.0.1 ControlPort={m_camera.Onvif.Port} UserName=admin Password=secret");
            // This overload also returns the unit GUID reported with the reply, which must be the
            // MAC-based constant.
            Assert.Equal(StatusCode.OK, m_session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
            Assert.Equal(Unit, unitGuid);
        }

        [Fact]
        public void Motion_of_a_video_source_reaches_the_host_on_the_encoder_of_that_source()
        {
            // The camera must advertise the motion alarm topic before the driver connects.
            m_camera.Onvif.Topics.Add(OnvifPtzEventTests.MotionAlarmTopic());
            Assert.Equal(StatusCode.OK, Connect().StatusCode);
            m_session.Run($"caps {Unit}");
            var encoders = m_session.Next<OnGetCapabilitiesParams>("OnGetCapabilities", 60).UnitCaps.SubEntities
                .Where(e => e.Type == EntityType.VideoEncoder).ToList();
            Assert.Equal(StatusCode.OK, Command(encoders[0], "OnUnitReady").StatusCode);
            m_camera.Onvif.RaiseEvent("tns1:VideoSource/MotionAlarm", "Source", "vsrc0", "State", "true");
            OnEvent motion;
            // Other events may arrive first, so the loop discards them until MotionDetected. Each
            // wait is limited to 30 s.
            do
            {
                motion = m_session.Next<OnEvent>("OnEvent", 30);
            }
            while (motion.EventType != EventType.MotionDetected);
            // Motion on source vsrc0 must be reported on one of the unit's encoders, not on the
            // unit. The test does not pin which encoder.
            Assert.Contains(encoders, e => e.Guid == motion.EntityGuid);
            Assert.Equal("on", motion.Params.GetPairOfType(ParameterType.MotionOn).Value);
        }

        [Fact]
        public void Caps_list_the_jpeg2000_stream_with_the_vendor_encoder_options()
        {
            var stream = J2kStream();
            Assert.Equal("1920x1080,960x540", stream.Params.GetPairOfType(ParameterType.VideoInputSize).Value);
            // The expected value is the rates 1 through 30 joined with commas: "1,2,…,30".
            Assert.Equal(string.Join(",", Enumerable.Range(1, 30)), stream.Params.GetPairOfType(ParameterType.VideoInputFrameRate).Value);
        }

        [Fact]
        public void Setconfig_writes_the_vendor_video_encoder_configuration_and_the_frame_period()
        {
            var stream = J2kStream();
            // Worked example: FpsValue=15 is written as a frame period of 1000000 / 15 = 66666
            // after truncation, as the assertion below checks.
            m_session.Run($"setconfig {Unit} {stream.Guid:B} QValue=50 FpsValue=15 VideoResolutionString=960x540");
            Assert.Equal(StatusCode.OK, m_session.Next<OnSetConfigParams>("OnSetConfig").StatusCode);
            Assert.Equal(new[] { 960, 540, 50 }, new[] { m_camera.Width, m_camera.Height, m_camera.Quality });
            Assert.Equal(66666, m_camera.Periods[NormetorCamera.J2kProfile]);
            Assert.Equal("j2kenc0", m_camera.Links[NormetorCamera.J2kProfile]);
        }

        [Fact]
        public void Stream_uri_is_the_stream_code()
        {
            var reply = Command(J2kStream(), "OnStreamUriRequest");
            Assert.Equal(StatusCode.OK, reply.StatusCode);
            // The reply carries the camera's stream code, not a URL.
            Assert.Equal("J2K01", reply.Params.Single(p => p.ParamEnum == ParameterType.VideoStreamUri).Value);
        }

        [Fact]
        public void Start_stream_forwards_the_jpeg2000_frames_as_rtp_to_the_archiver_once_and_stop_ends_it()
        {
            var stream = J2kStream();
            // Binding to port 0 lets the system choose a free UDP port, which is then passed to
            // the driver as the stream target.
            using (var archiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // A 10 s receive timeout makes a stream that never starts throw instead of hanging
                // the test.
                archiver.Client.ReceiveTimeout = 10000;
                var port = ((IPEndPoint)archiver.Client.LocalEndPoint).Port;
                Assert.Equal(StatusCode.OK, Command(stream, $"OnFullStreamStart SetupStreamingType=unicast_udp Port={port}").StatusCode);
                var from = new IPEndPoint(IPAddress.Any, 0);
                var packet = archiver.Receive(ref from);
                Assert.Equal(2, packet[0] >> 6);     // RTP version 2
                Assert.Equal(96, packet[1] & 0x7F);  // JPEG 2000 (RFC 5371), dynamic payload type
                // Starting the stream asked the camera for exactly one stream code.
                Assert.Equal("J2K01", m_camera.StreamCodes.Single());
                // A second start of a running stream (same profile) is refused.
                Assert.Equal(StatusCode.InvalidParameter, Command(stream, $"OnFullStreamStart SetupStreamingType=unicast_udp Port={port}").StatusCode);
                Assert.Equal(StatusCode.OK, Command(stream, "OnFullStreamStop").StatusCode);
            }
        }

        [Fact]
        public void The_stream_parser_skips_a_frame_of_another_codec_and_passes_the_jpeg2000_frames_after_it()
        {
            // Builds a 132-byte frame: a 32-byte header, then 100 payload bytes all set to fill.
            // The frame id goes at offset 7 and the payload length 100 at offset 11. The other
            // header bytes stay zero apart from the fixed leading four.
            Func<byte, byte, byte[]> frame = (id, fill) =>
            {
                var bytes = new byte[32 + 100];
                new byte[] { 0x33, 0x72, 0x31, 0x28, 0, 0, 0, id, 0, 0, 0, 100 }.CopyTo(bytes, 0);
                for (int i = 32; i < bytes.Length; i++)
                    bytes[i] = fill;
                return bytes;
            };
            var parser = new NordaDex.NormetorJpeg2000StreamParser();
            var received = new System.Collections.Generic.List<byte[]>();
            parser.OnDataReceived += (buffer, size) => received.Add(buffer.Take(size).ToArray());
            // Receiving is started before any data is fed in.
            parser.StartReceiving();
            parser.ReceiveStreamData(frame(0, 0xAA));
            parser.ReceiveStreamData(frame(1, 0xB1));
            parser.ReceiveStreamData(frame(1, 0xB2));
            // Each received frame collapses to its single distinct byte. The expected { 0xB1, 0xB2
            // } shows the id-0 frame was dropped and both id-1 payloads arrived whole and in
            // order.
            Assert.Equal(new byte[] { 0xB1, 0xB2 }, received.Select(f => f.Distinct().Single()));
        }

        [Fact]
        public void Start_stream_over_another_transport_is_an_invalid_parameter()
        {
            // Only unicast_udp is accepted. The request is refused before any stream code is
            // requested from the camera.
            var reply = Command(J2kStream(), "OnFullStreamStart SetupStreamingType=rtsp_tcp Port=5000");
            Assert.Equal(StatusCode.InvalidParameter, reply.StatusCode);
            Assert.Empty(m_camera.StreamCodes);
        }
    }
}
