/*
 * Drives one running media gateway host end to end through its RTSP port, its web API and SignalR
 * endpoint, its console commands and its role interface. The tests cover listening agents, licence
 * counting, redirection of requests between agents, web streaming and stream commands, PTZ, MP4
 * export and thumbnails. Every test shares one MediaGatewaySession fixture, so each must leave the
 * role as it found it: connections it adds are removed and web clients are disposed. Several tests
 * confirm this by checking again that the RTSP licence usage reads 0. Ports 15554 and 18080 belong
 * to the first agent, and 15555 and 18081 to the second.
 */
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
        /// <summary>
        /// Shared host session: xUnit builds it once and hands the same instance to every test
        /// here, so state left by one test is seen by the next, in no fixed order.
        /// </summary>
        private readonly MediaGatewaySession m_session;

        public MediaGatewayHostTests(MediaGatewaySession session)
        {
            m_session = session;
        }

        [Fact]
        public void The_role_starts_one_listening_agent_per_server_of_the_role()
        {
            // RoleStatus returns a text report, and the assertions search it as plain text.
            var status = m_session.Command("RoleStatus");

            // Exactly two listening agents, one per server of the role: a stopped or extra agent
            // changes the count.
            Assert.Equal(2, Regex.Matches(status, "Current State = Listening").Count);
            Assert.Contains("Rtsp port: 15554", status);
            Assert.Contains("Rtsp port: 15555", status);
            // Usage 0 also depends on every other test releasing what it takes, since they share
            // the host.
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
                // Payload type 26 is the static RTP type for JPEG with a 90000 Hz clock, so the
                // camera's SDP offers Motion JPEG video.
                Assert.Contains("m=video 0 RTP/AVP 26", describe);
                Assert.Contains("a=rtpmap:26 JPEG/90000", describe);

                // The Directory's licence licenses no HD video stream.
                var setup = MediaGatewaySession.Rtsp(stream, "SETUP", url, 2, "Transport: RTP/AVP/TCP;unicast;interleaved=0-1\r\n");
                // The licence check rejects SETUP with 403, so no session is counted.
                Assert.StartsWith("RTSP/1.0 403", setup);

                // TEARDOWN still answers 200 after the refused SETUP. The status check after the
                // using block confirms that nothing was counted.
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
                // The stream POST carries no web token, so the API answers 401.
                Assert.Equal(System.Net.HttpStatusCode.Unauthorized, post.StatusCode);

                // ResponseHeadersRead returns once the headers arrive, so the test can read the
                // first line of the connect response as it streams. That line must be a JSON
                // object whose C field holds a 36-character lowercase GUID text.
                using (var connect = client.GetAsync("http://127.0.0.1:18080/Media/signalr/connect", System.Net.Http.HttpCompletionOption.ResponseHeadersRead).Result)
                using (var reader = new System.IO.StreamReader(connect.Content.ReadAsStreamAsync().Result))
                    Assert.Matches("^\\{\"C\":\"[0-9a-f-]{36}\"\\}$", reader.ReadLine());
            }
        }

        [Fact]
        public void A_request_is_redirected_to_the_agent_that_already_streams_the_camera_else_to_the_least_busy_one()
        {
            // Casts the host's role so the test can call its redirection and connection methods
            // directly, without an agent in between.
            var role = (IMediaGatewayRole)m_session.Host.Role;
            string first = AgentInfo.GetAgentUri(MediaGatewaySession.FirstServer), second = AgentInfo.GetAgentUri(MediaGatewaySession.SecondServer);
            Guid camera = Guid.Parse(MediaGatewaySession.Camera), other = Guid.NewGuid(), third = Guid.NewGuid();
            // redirect asks the role where a request that reached agent should go for camera id
            // and usage. It keeps only the chosen agent's RTSP port: 15554 is the first agent,
            // 15555 the second.
            Func<string, Guid?, RequestedStreamUsage, int> redirect = (agent, id, usage) =>
                role.VerifyRequestRedirectionAsync(agent, AddressFamily.InterNetwork, CommunicationProtocol.Rtsp, id, usage).Result.RtspPort;
            // live builds the request that a connection is registered under: a relative live URI
            // for the camera and an empty Guid.
            Func<Guid, StreamRequest> live = id => new StreamRequest(new RtspServerUri($"/{id}/live"), Guid.Empty);

            // Equal loads: the request stays where it came.
            Assert.Equal(15554, redirect(first, camera, RequestedStreamUsage.Live));

            // Registering connection a on the second agent marks it as streaming the camera live.
            // The string key lets the same connection be removed later.
            Assert.True(role.AddServerConnectionAsync(second, live(camera), "a").Result);
            // The second agent streams the camera: a live request joins it, a playback one does not.
            Assert.Equal(15555, redirect(first, camera, RequestedStreamUsage.Live));
            // A playback request does not join the live stream, and the first agent, now the less
            // busy one, keeps it.
            Assert.Equal(15554, redirect(first, camera, RequestedStreamUsage.Playback));

            // The first agent streams two cameras, the second one: a new camera goes to the second.
            Assert.True(role.AddServerConnectionAsync(first, live(other), "b").Result);
            Assert.True(role.AddServerConnectionAsync(first, live(third), "c").Result);
            // After these adds the first agent holds 2 connections and the second 1. An unknown
            // camera has no streaming agent, so load alone decides and sends it to 15555.
            Assert.Equal(15555, redirect(first, Guid.NewGuid(), RequestedStreamUsage.Live));
            // A null camera is decided by load too: arriving at the second agent, it stays there.
            Assert.Equal(15555, redirect(second, null, RequestedStreamUsage.Live));
            // The first agent's own camera stays there.
            Assert.Equal(15554, redirect(second, other, RequestedStreamUsage.Live));

            // Each removal repeats the agent, request and key of its add. Without these, the
            // shared host would carry the load into later tests.
            role.RemoveServerConnectionAsync(second, live(camera), "a").Wait();
            role.RemoveServerConnectionAsync(first, live(other), "b").Wait();
            role.RemoveServerConnectionAsync(first, live(third), "c").Wait();
            // With every connection removed the loads are equal again, so the request stays on the
            // second agent, where it arrived.
            Assert.Equal(15555, redirect(second, camera, RequestedStreamUsage.Live));
        }

        [Fact]
        public void An_rtsp_session_is_counted_against_the_licence_and_a_web_session_is_not()
        {
            var role = (IMediaGatewayRole)m_session.Host.Role;
            var agent = AgentInfo.GetAgentUri(MediaGatewaySession.FirstServer);

            // The Directory's licence licenses nothing: the counted session is refused and not counted.
            Assert.False(role.RequestLicenseAsync(agent, "rtsp-1", LicenseKind.Rtsp).Result);
            // The WebClient kind is granted even though the licence grants no RTSP session, and
            // the RTSP usage count stays untouched.
            Assert.True(role.RequestLicenseAsync(agent, "web-1", LicenseKind.WebClient).Result);
            Assert.Contains("Rtsp License usage: 0", m_session.Command("RoleStatus"));

            // Releasing what was never counted takes nothing off.
            role.ReleaseLicenseAsync(agent, "rtsp-1", LicenseKind.Rtsp).Wait();
            // Releasing a refused RTSP id and an uncounted web id must not push the usage below 0.
            role.ReleaseLicenseAsync(agent, "web-1", LicenseKind.WebClient).Wait();
            Assert.Contains("Rtsp License usage: 0", m_session.Command("RoleStatus"));
        }

        [Fact]
        public void A_web_client_with_the_directorys_token_streams_the_camera_in_jpeg_pictures_over_signalr()
        {
            // Given arguments it does not accept, the webtoken console command reports (refused)
            // instead of a token.
            Assert.Contains("WebToken: (refused)", m_session.Command("webtoken operator wrong"));
            // Opens a web client on the second agent with the real token. Disposing it ends its
            // stream, so later tests see no web session.
            using (var web = new WebClient(m_session, MediaGatewaySession.SecondWebPort, m_session.WebToken()))
            {
                // PostStream creates a stream for the camera (201) and gives the StreamId used in
                // the paths below.
                Assert.Equal(System.Net.HttpStatusCode.Created, web.PostStream());
                Assert.Equal(System.Net.HttpStatusCode.OK, web.Send(System.Net.Http.HttpMethod.Post, $"streams/{web.StreamId}/commands", "{\"commandType\":\"Play\"}").Item1);

                // Waits for a receiveJpeg SignalR message whose text contains this stream's id.
                var picture = web.Next("receiveJpeg", web.StreamId.ToString());
                Assert.NotNull(picture);
                // The message's A array holds the stream id and then the picture in base64, and
                // the regex takes the second string.
                var jpeg = Convert.FromBase64String(Regex.Match(picture, "\"A\":\\[\"[^\"]+\",\"([^\"]+)\"").Groups[1].Value);
                // FF D8 is the JPEG start-of-image marker, so the decoded bytes begin a JPEG
                // picture.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { jpeg[0], jpeg[1] });
                // A web session is not counted against the licence.
                Assert.Contains("Rtsp License usage: 0", m_session.Command("RoleStatus"));
            }
        }

        [Fact]
        public void A_web_stream_is_paused_resumed_sought_sped_up_stepped_and_given_a_timeline_by_its_commands()
        {
            using (var web = new WebClient(m_session, MediaGatewaySession.SecondWebPort, m_session.WebToken()))
            {
                Assert.Equal(System.Net.HttpStatusCode.Created, web.PostStream());
                var commands = $"streams/{web.StreamId}/commands";
                // command posts a JSON body to the stream's commands path and keeps only the
                // status code.
                Func<string, System.Net.HttpStatusCode> command = json => web.Send(System.Net.Http.HttpMethod.Post, commands, json).Item1;

                Assert.Equal(System.Net.HttpStatusCode.OK, command("{\"commandType\":\"Pause\"}"));
                // Each state change is pushed as receivePlayerState. Pause is confirmed by the
                // text "State":4 and Resume by "State":3.
                Assert.NotNull(web.Next("receivePlayerState", "\"State\":4"));
                Assert.Equal(System.Net.HttpStatusCode.OK, command("{\"commandType\":\"Resume\"}"));
                Assert.NotNull(web.Next("receivePlayerState", "\"State\":3"));
                // Play may carry a seek time, a speed and a generation. Only the HTTP answer is
                // checked here, not the pictures.
                Assert.Equal(System.Net.HttpStatusCode.OK, command("{\"commandType\":\"Play\",\"seekTime\":\"2026-01-02T03:04:05Z\",\"speed\":2.0,\"generation\":1}"));
                Assert.Equal(System.Net.HttpStatusCode.OK, command("{\"commandType\":\"PlayNextFrame\"}"));
                Assert.Equal(System.Net.HttpStatusCode.OK, command("{\"commandType\":\"Play\"}"));

                // The PUT replaces the whole stream configuration. Setting hasTimeline with a
                // six-hour range makes the agent push timeline content for it.
                var configuration = $"{{\"camera\":\"{MediaGatewaySession.Camera}\",\"supportedVideoFormats\":[\"Mjpeg\"],\"selectedVideoFormat\":\"Mjpeg\",\"resolutionSource\":\"UseInputStream\",\"fpsSource\":\"UseInputStream\",\"speed\":4.0,\"generation\":2,\"hasTimeline\":true,\"timeline\":{{\"start\":\"2026-01-02T00:00:00Z\",\"end\":\"2026-01-02T06:00:00Z\"}}}}";
                Assert.Equal(System.Net.HttpStatusCode.OK, web.Send(System.Net.Http.HttpMethod.Put, $"streams/{web.StreamId}", configuration).Item1);
                Assert.NotNull(web.Next("receiveTimelineContent"));

                // A command for a stream the agent does not hold is refused.
                Assert.NotEqual(System.Net.HttpStatusCode.OK, web.Send(System.Net.Http.HttpMethod.Post, $"streams/{Guid.NewGuid()}/commands", "{\"commandType\":\"Pause\"}").Item1);
            }
        }

        [Fact]
        public void A_ptz_command_from_the_web_reaches_the_cameras_media_source()
        {
            // Traced lines go into a blocking queue, so the test can wait for the PTZ line with a
            // timeout.
            var traces = new System.Collections.Concurrent.BlockingCollection<string>();
            var listener = new Listener(traces);
            System.Diagnostics.Trace.Listeners.Add(listener);
            // The test relies on this subscription routing the media player proxy's information
            // messages to System.Diagnostics.Trace, where the listener collects them.
            Lantedor.Diagnostics.Logging.DebugMethodContext.SubscribeLogger(Lantedor.Diagnostics.Logging.Core.LogSeverity.INFORMATION, "Lantedor.Media.MediaPlayerProxy");
            try
            {
                using (var web = new WebClient(m_session, MediaGatewaySession.SecondWebPort, m_session.WebToken()))
                {
                    Assert.Equal(System.Net.HttpStatusCode.Created, web.PostStream());
                    // Sends preset 3 through the web API on the stream just created.
                    Assert.Equal(System.Net.HttpStatusCode.OK, web.Send(System.Net.Http.HttpMethod.Post, $"streams/{web.StreamId}/ptz/gotopreset", "{\"preset\":3}").Item1);

                    string trace = null;
                    // Takes one piece at a time, waiting up to 10 s for each, until a piece
                    // contains "PTZ ". If the queue stays empty that long, the loop ends with
                    // trace null and the next assertion fails.
                    while (traces.TryTake(out var line, 10000) && !(trace = line).Contains("PTZ "))
                        trace = null;
                    Assert.NotNull(trace);
                    // The expected text combines the command type's name, the values 3 and 0, and
                    // the camera id.
                    Assert.Contains($"PTZ {Lantedor.Synergis.Common.Enumerations.PtzCommandType.GotoPreset} 3 0 to camera {MediaGatewaySession.Camera}", trace);
                }
            }
            finally
            {
                // Unsubscribing and removing the listener in finally stops later tests from
                // filling a queue no one reads.
                Lantedor.Diagnostics.Logging.DebugMethodContext.UnsubscribeLogger(Lantedor.Diagnostics.Logging.Core.LogSeverity.INFORMATION, "Lantedor.Media.MediaPlayerProxy");
                System.Diagnostics.Trace.Listeners.Remove(listener);
            }
        }

        [Fact]
        public void An_rtsp_request_is_redirected_to_the_agent_that_streams_the_camera_to_a_web_client()
        {
            var url = $"rtsp://127.0.0.1:{MediaGatewaySession.RtspPort}/{MediaGatewaySession.Camera}/live";
            using (var web = new WebClient(m_session, MediaGatewaySession.SecondWebPort, m_session.WebToken()))
            {
                // The web stream on the second agent marks it as streaming the camera, so an RTSP
                // DESCRIBE sent to the first agent is answered 302.
                Assert.Equal(System.Net.HttpStatusCode.Created, web.PostStream());
                using (var client = MediaGatewaySession.Connect())
                {
                    var describe = MediaGatewaySession.Rtsp(client.GetStream(), "DESCRIBE", url, 1);
                    Assert.StartsWith("RTSP/1.0 302", describe);
                    // The Location adds redirected=true, which RtspServerUri exposes as
                    // Redirected.
                    Assert.Contains($"Location: rtsp://127.0.0.1:15555/{MediaGatewaySession.Camera}/live?redirected=true", describe);
                }
            }
            // The web stream is gone: the request stays on the first agent.
            using (var client = MediaGatewaySession.Connect())
                Assert.StartsWith("RTSP/1.0 200", MediaGatewaySession.Rtsp(client.GetStream(), "DESCRIBE", url, 1));
        }

        [Fact]
        public void A_web_client_exports_the_cameras_video_to_mp4_and_fetches_the_file()
        {
            using (var web = new WebClient(m_session, MediaGatewaySession.SecondWebPort, m_session.WebToken()))
            {
                // The export is bound to the client's SignalR connection id, which is where its
                // progress messages go.
                var created = web.Send(System.Net.Http.HttpMethod.Post, "exports/mp4",
                    $"{{\"camera\":\"{MediaGatewaySession.Camera}\",\"start\":\"2026-01-02T03:00:00Z\",\"end\":\"2026-01-02T03:00:05Z\",\"signalRConnectionId\":\"{web.ConnectionId}\"}}");
                Assert.Equal(System.Net.HttpStatusCode.Created, created.Item1);
                // The exportId from the created body names the export in the start and data paths.
                var export = Regex.Match(created.Item2, "\"exportId\":\"([^\"]+)\"").Groups[1].Value;
                Assert.Equal(System.Net.HttpStatusCode.OK, web.Send(System.Net.Http.HttpMethod.Post, $"exports/{export}/start").Item1);

                // Progress goes to the client until the export succeeds (status 1).
                Assert.NotNull(web.Next("receiveExportProgress", "\"Status\":1"));
                // Fetch returns the finished export as a zip archive, read here from memory.
                using (var zip = new System.IO.Compression.ZipArchive(new System.IO.MemoryStream(web.Fetch($"exports/{export}/data"))))
                {
                    var entry = Assert.Single(zip.Entries);
                    Assert.Equal("Lobby.mp4", entry.Name);
                    var header = new byte[8];
                    using (var mp4 = entry.Open())
                        mp4.Read(header, 0, 8);
                    // An MP4 file opens with a box whose size fills bytes 0-3 and whose type, at
                    // bytes 4-7, is ftyp.
                    Assert.Equal("ftyp", System.Text.Encoding.ASCII.GetString(header, 4, 4));
                }
                // Starting an export id that was never created gives 404.
                Assert.Equal(System.Net.HttpStatusCode.NotFound, web.Send(System.Net.Http.HttpMethod.Post, $"exports/{Guid.NewGuid()}/start").Item1);
            }
        }

        [Fact]
        public void A_web_client_is_sent_to_the_agent_that_streams_the_camera()
        {
            var token = m_session.WebToken();
            // Both clients share one token: first talks to port 18080, second to the second
            // agent's web port.
            using (var first = new WebClient(m_session, 18080, token))
            using (var second = new WebClient(m_session, MediaGatewaySession.SecondWebPort, token))
            {
                var path = $"cameras/{MediaGatewaySession.Camera}/availableServer";
                // With no stream anywhere, the first agent names itself as the available server.
                Assert.Contains("\"server\":\"http://127.0.0.1:18080/Media/\"", first.Send(System.Net.Http.HttpMethod.Post, path).Item2);

                Assert.Equal(System.Net.HttpStatusCode.Created, second.PostStream());
                // Once the second client streams the camera, the first agent points the camera's
                // requests to 18081.
                Assert.Contains("\"server\":\"http://127.0.0.1:18081/Media/\"", first.Send(System.Net.Http.HttpMethod.Post, path).Item2);
            }
        }

        [Fact]
        public void A_thumbnail_asked_from_the_web_goes_to_the_archive_through_the_directory_and_none_answers()
        {
            using (var web = new WebClient(m_session, MediaGatewaySession.SecondWebPort, m_session.WebToken()))
            {
                // No archiver runs here: the thumbnail query the agent routes through the Directory
                // gets no answer before the web call's long timeout.
                var thumbnail = web.Send(System.Net.Http.HttpMethod.Get, $"cameras/{MediaGatewaySession.Camera}/thumbnails/2026-01-02T03:00:00Z?width=160");
                Assert.Equal(System.Net.HttpStatusCode.GatewayTimeout, thumbnail.Item1);
            }
        }

        /// <summary>
        /// Trace listener that adds every written message, whether partial or a whole line, to the
        /// test's queue.
        /// </summary>
        private sealed class Listener : System.Diagnostics.TraceListener
        {
            private readonly System.Collections.Concurrent.BlockingCollection<string> m_lines;

            public Listener(System.Collections.Concurrent.BlockingCollection<string> lines)
            {
                m_lines = lines;
            }

            /// <summary>
            /// Write and WriteLine each add a separate item, so one traced line may arrive in
            /// pieces. The PTZ search checks each piece on its own.
            /// </summary>
            public override void Write(string message) => m_lines.Add(message);
            public override void WriteLine(string message) => m_lines.Add(message);
        }

        [Fact]
        public void An_unknown_camera_is_answered_camera_not_found()
        {
            using (var client = MediaGatewaySession.Connect())
            {
                var answer = MediaGatewaySession.Rtsp(client.GetStream(), "DESCRIBE", $"rtsp://127.0.0.1:{MediaGatewaySession.RtspPort}/{Guid.NewGuid()}/live", 1);
                // A new random GUID names no camera, and the agent answers status 470.
                Assert.StartsWith("RTSP/1.0 470", answer);
            }
        }
    }
}
