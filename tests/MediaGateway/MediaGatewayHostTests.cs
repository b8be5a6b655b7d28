using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.MediaGateway
{
    /// <summary>044's jobs as the server host runs them (one host for the class: its agents hold fixed ports).</summary>
    public class MediaGatewayHostTests : IClassFixture<MediaGatewaySession>
    {
        private readonly MediaGatewaySession m_session;

        public MediaGatewayHostTests(MediaGatewaySession session)
        {
            m_session = session;
        }

        [Fact]
        public void The_role_starts_one_listening_agent_per_server_of_the_role()
        {
            var status = m_session.Command("RoleStatus");

            Assert.Equal(2, Regex.Matches(status, "Current State = Listening").Count);
            Assert.Contains("Rtsp port: 15554", status);
            Assert.Contains("Rtsp port: 15555", status);
            Assert.Contains("Rtsp License usage: 0", status);
        }

        [Fact]
        public void An_rtsp_client_gets_the_cameras_sdp_and_its_setup_is_refused_by_the_licence()
        {
            var url = $"rtsp://127.0.0.1:{MediaGatewaySession.RtspPort}/{MediaGatewaySession.Camera}/live";
            using (var client = MediaGatewaySession.Connect())
            {
                var stream = client.GetStream();

                var describe = MediaGatewaySession.Rtsp(stream, "DESCRIBE", url, 1, "Accept: application/sdp\r\n");
                Assert.StartsWith("RTSP/1.0 200", describe);
                Assert.Contains("m=video 0 RTP/AVP 26", describe);
                Assert.Contains("a=rtpmap:26 JPEG/90000", describe);

                // The Directory's licence licenses no HD video stream.
                var setup = MediaGatewaySession.Rtsp(stream, "SETUP", url, 2, "Transport: RTP/AVP/TCP;unicast;interleaved=0-1\r\n");
                Assert.StartsWith("RTSP/1.0 403", setup);

                Assert.StartsWith("RTSP/1.0 200", MediaGatewaySession.Rtsp(stream, "TEARDOWN", url, 3));
            }
            Assert.Contains("Rtsp License usage: 0", m_session.Command("RoleStatus"));
        }

        [Fact]
        public void An_unknown_camera_is_answered_camera_not_found()
        {
            using (var client = MediaGatewaySession.Connect())
            {
                var answer = MediaGatewaySession.Rtsp(client.GetStream(), "DESCRIBE", $"rtsp://127.0.0.1:{MediaGatewaySession.RtspPort}/{Guid.NewGuid()}/live", 1);
                Assert.StartsWith("RTSP/1.0 470", answer);
            }
        }
    }
}
