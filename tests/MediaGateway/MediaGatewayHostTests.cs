using System;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Lantedor.Media.Gateway;
using Lantedor.Media.Gateway.Role;
using Lantedor.Media.Gateway.Utility;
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
        public void The_web_interface_serves_signalr_connections_and_refuses_a_stream_without_a_web_token()
        {
            using (var client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(20) })
            {
                var post = client.PostAsync("http://127.0.0.1:18080/Media/api/v1/streams",
                    new System.Net.Http.StringContent("{\"camera\":\"" + MediaGatewaySession.Camera + "\"}", System.Text.Encoding.UTF8, "application/json")).Result;
                Assert.Equal(System.Net.HttpStatusCode.Unauthorized, post.StatusCode);

                using (var connect = client.GetAsync("http://127.0.0.1:18080/Media/signalr/connect", System.Net.Http.HttpCompletionOption.ResponseHeadersRead).Result)
                using (var reader = new System.IO.StreamReader(connect.Content.ReadAsStreamAsync().Result))
                    Assert.Matches("^\\{\"C\":\"[0-9a-f-]{36}\"\\}$", reader.ReadLine());
            }
        }

        [Fact]
        public void A_request_is_redirected_to_the_agent_that_already_streams_the_camera_else_to_the_least_busy_one()
        {
            var role = (IMediaGatewayRole)m_session.Host.Role;
            string first = AgentInfo.GetAgentUri(MediaGatewaySession.FirstServer), second = AgentInfo.GetAgentUri(MediaGatewaySession.SecondServer);
            Guid camera = Guid.Parse(MediaGatewaySession.Camera), other = Guid.NewGuid(), third = Guid.NewGuid();
            Func<string, Guid?, RequestedStreamUsage, int> redirect = (agent, id, usage) =>
                role.VerifyRequestRedirectionAsync(agent, AddressFamily.InterNetwork, CommunicationProtocol.Rtsp, id, usage).Result.RtspPort;
            Func<Guid, StreamRequest> live = id => new StreamRequest(new RtspServerUri($"/{id}/live"), Guid.Empty);

            // Equal loads: the request stays where it came.
            Assert.Equal(15554, redirect(first, camera, RequestedStreamUsage.Live));

            Assert.True(role.AddServerConnectionAsync(second, live(camera), "a").Result);
            // The second agent streams the camera: a live request joins it, a playback one does not.
            Assert.Equal(15555, redirect(first, camera, RequestedStreamUsage.Live));
            Assert.Equal(15554, redirect(first, camera, RequestedStreamUsage.Playback));

            // The first agent streams two cameras, the second one: a new camera goes to the second.
            Assert.True(role.AddServerConnectionAsync(first, live(other), "b").Result);
            Assert.True(role.AddServerConnectionAsync(first, live(third), "c").Result);
            Assert.Equal(15555, redirect(first, Guid.NewGuid(), RequestedStreamUsage.Live));
            Assert.Equal(15555, redirect(second, null, RequestedStreamUsage.Live));
            // The first agent's own camera stays there.
            Assert.Equal(15554, redirect(second, other, RequestedStreamUsage.Live));

            role.RemoveServerConnectionAsync(second, live(camera), "a").Wait();
            role.RemoveServerConnectionAsync(first, live(other), "b").Wait();
            role.RemoveServerConnectionAsync(first, live(third), "c").Wait();
            Assert.Equal(15555, redirect(second, camera, RequestedStreamUsage.Live));
        }

        [Fact]
        public void An_rtsp_session_is_counted_against_the_licence_and_a_web_session_is_not()
        {
            var role = (IMediaGatewayRole)m_session.Host.Role;
            var agent = AgentInfo.GetAgentUri(MediaGatewaySession.FirstServer);

            // The Directory's licence licenses nothing: the counted session is refused and not counted.
            Assert.False(role.RequestLicenseAsync(agent, "rtsp-1", LicenseKind.Rtsp).Result);
            Assert.True(role.RequestLicenseAsync(agent, "web-1", LicenseKind.WebClient).Result);
            Assert.Contains("Rtsp License usage: 0", m_session.Command("RoleStatus"));

            // Releasing what was never counted takes nothing off.
            role.ReleaseLicenseAsync(agent, "rtsp-1", LicenseKind.Rtsp).Wait();
            role.ReleaseLicenseAsync(agent, "web-1", LicenseKind.WebClient).Wait();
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
