/*
 * Drives RtspServerController over real TCP on loopback with hand-written RTSP requests, and
 * checks both what the handler receives and what the client gets back. The controller raises an
 * event for each DESCRIBE, SETUP or ANNOUNCE it accepts. The handler answers through the
 * controller, passing the request's Context so the response goes back on that request's
 * connection. Events are passed to the test thread through a BlockingCollection. Malformed
 * requests must leave it empty, because the controller answers them itself without raising an
 * event.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Lantedor.StreamManagement.EventArgs;
using Lantedor.StreamManagement.Role.Rtsp;
using Xunit;

namespace Tests.MediaRouter
{
    /// <summary>053's RTSP server controller on 127.0.0.1: a consumer's DESCRIBE reaches the role as a route request and gets the description; a request the code refuses gets its error.</summary>
    public class RtspRequestTests
    {
        /// <summary>
        /// Sends one request on a new connection, then reads the status line and headers up to the
        /// first empty line, followed by exactly Content-Length characters of body. It returns the
        /// headers, a blank line, then the body, which is empty when there is no Content-Length
        /// header.
        /// </summary>
        internal static string Ask(int port, string request)
        {
            using (var client = new TcpClient("127.0.0.1", port))
            {
                var stream = client.GetStream();
                var bytes = Encoding.ASCII.GetBytes(request);
                stream.Write(bytes, 0, bytes.Length);
                // The timeout applies to every read below, so an unanswered request fails after
                // ten seconds instead of hanging.
                client.ReceiveTimeout = 10000;
                var reader = new StreamReader(stream, Encoding.ASCII);
                var text = new StringBuilder();
                string line;
                int length = 0;
                // ReadLine strips the line ending, so each header line gets CR LF added back. The
                // loop also stops at end of stream, when ReadLine returns null.
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                {
                    text.Append(line).Append("\r\n");
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        length = int.Parse(line.Substring(15).Trim());
                }
                var body = new char[length];
                // ReadBlock keeps reading until length characters arrive or the stream ends. With
                // ASCII, the byte count in Content-Length equals the character count.
                reader.ReadBlock(body, 0, length);
                return text.ToString() + "\r\n" + new string(body);
            }
        }

        [Fact]
        public void Describe_and_setup_become_route_requests_answered_with_the_description_and_the_route_and_malformed_ones_are_refused()
        {
            // Same free-port step as elsewhere: bind port 0, note the port, and release it before
            // the controller binds it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var camera = Guid.NewGuid();
            var requests = new BlockingCollection<RouteRequestEventArgs>();
            using (var controller = new RtspServerController(true, string.Empty))
            {
                controller.DescriptionRequested += (sender, e) =>
                {
                    requests.Add(e);
                    // The route resolver's answer for a stream no one announced.
                    if (e.FusionStreamUri.Path.CollectionId != camera)
                        controller.SendErrorResponse(Lantedor.StreamManagement.Common.RouteRequestErrorCode.UriNotFound, "Stream not found", e.Context);
                    else
                        controller.SendDescriptionResponse("v=0\r\ns=" + e.FusionStreamUri.Path.CollectionId + "\r\n", e.Context);
                };
                controller.SetupRequested += (sender, e) =>
                {
                    requests.Add(e);
                    // The route found: the consumer is sent to a redirector's end point.
                    var builder = Lantedor.Net.Streaming.FusionStreamUriBuilder.Create(e.FusionStreamUri);
                    // Only the end point changes and the path is kept, so the Location still names
                    // the camera's id.
                    builder.EndPoint = "127.0.0.2:15600";
                    controller.SendSetupResponse(builder.Build(), Lantedor.Sentinel.Common.Config.Enumerations.NetworkTransports.Tcp, string.Empty, string.Empty, DateTime.MaxValue,
                        e.Context, e.RequestVersion, Lantedor.VideoSurveillance.Common.FeatureVersions.Current, Guid.Empty);
                };
                // The controller binds the free port found above.
                controller.StartListen(port, false);

                var url = "rtsp://127.0.0.1:" + port + "/Live/" + camera.ToString("N") + "/" + Guid.NewGuid().ToString("N");
                // The answer must echo CSeq 2, and X-ClientInfo is what the event exposes as
                // PrivateAddress.
                var answer = Ask(port, "DESCRIBE " + url + " RTSP/1.0\r\nCSeq: 2\r\nAccept: application/sdp\r\nX-ClientInfo: 127.0.0.1\r\n\r\n");
                RouteRequestEventArgs request;
                // The handler runs on the controller's side. TryTake waits up to ten seconds for
                // its event.
                Assert.True(requests.TryTake(out request, 10000));
                Assert.Equal(camera, request.FusionStreamUri.Path.CollectionId);
                Assert.Equal(IPAddress.Loopback, request.PrivateAddress);
                Assert.StartsWith("RTSP/1.0 200", answer);
                Assert.Contains("CSeq: 2", answer);
                Assert.Contains("s=" + camera, answer);

                // An unknown stream is answered 404 with the error's description.
                var unknown = Ask(port, "DESCRIBE rtsp://127.0.0.1:" + port + "/Live/" + Guid.NewGuid().ToString("N") + " RTSP/1.0\r\nCSeq: 6\r\nAccept: application/sdp\r\n\r\n");
                // The unknown stream still reaches the handler. The 404 comes from its UriNotFound
                // error, with the text quoted as the description.
                Assert.True(requests.TryTake(out request, 10000));
                Assert.StartsWith("RTSP/1.0 404", unknown);
                Assert.Contains("description=\"Stream not found\"", unknown);

                // A SETUP is answered with where the stream is (303 and its Location).
                var setup = Ask(port, "SETUP " + url + " RTSP/1.0\r\nCSeq: 4\r\nTransport: RTP/AVP/TCP;unicast;interleaved=0-1\r\nX-RtspClientVersion: 5.8\r\n\r\n");
                Assert.True(requests.TryTake(out request, 10000));
                Assert.StartsWith("RTSP/1.0 303", setup);
                // The Location is the handler's redirector end point, followed by the request's
                // path with the camera id.
                Assert.Contains("Location: rtsp://127.0.0.2:15600/Live/" + camera.ToString("N"), setup);

                // A DESCRIBE that does not accept SDP, or a SETUP without a transport, is refused before the role sees it.
                Assert.StartsWith("RTSP/1.0 500", Ask(port, "SETUP " + url + " RTSP/1.0\r\nCSeq: 5\r\n\r\n"));
                // Without Accept: application/sdp the answer is 400, while the SETUP without
                // Transport above got 500.
                var refused = Ask(port, "DESCRIBE " + url + " RTSP/1.0\r\nCSeq: 3\r\n\r\n");
                Assert.StartsWith("RTSP/1.0 400", refused);
                // Neither refused request raised an event, so nothing is left to take.
                Assert.Equal(0, requests.Count);
                controller.StopListen();
            }
        }
    
        [Fact]
        public void An_announce_names_its_owner_and_gets_the_multicast_end_points_assigned_to_its_streams()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Guid owner = Guid.NewGuid(), ownerType = Guid.NewGuid(), server = Guid.NewGuid();
            var announced = new BlockingCollection<Lantedor.StreamManagement.Role.EventArgs.StreamAnnouncementEventArgs>();
            var addresses = new Lantedor.StreamManagement.Role.MulticastManagement.MulticastAddressManager(null, new IPEndPoint(IPAddress.Parse("239.192.0.1"), 47806));
            using (var controller = new RtspServerController(true, string.Empty))
            {
                controller.AnnouncedReceived += (sender, e) =>
                {
                    announced.Add(e);
                    // Each announced medium is a new stream and gets the next free end point.
                    var sources = e.Sdp.Media.Select(m => new Lantedor.StreamManagement.Role.DataLayer.StreamSource()).ToList();
                    System.Collections.Generic.List<Lantedor.StreamManagement.MulticastManagement.MulticastAssignation> assignations;
                    addresses.GetMulticastAddressAssignationsForNewStreams(sources, out assignations);
                    // The assignations go back as the body of the announce response.
                    controller.SendAnnounceResponse(assignations, e.Context);
                };
                controller.StartListen(port, false);

                var sdp = "v=0\r\no=- 0 0 IN IP4 127.0.0.1\r\ns=streams\r\nm=video 0 RTP/AVP 96\r\nm=audio 0 RTP/AVP 97\r\n";
                // The owner id and owner type go in User-Agent's parentheses, Host gives port
                // 15560, and the server id header names the server. For this ASCII SDP, sdp.Length
                // equals its byte count.
                var answer = Ask(port, "ANNOUNCE rtsp://127.0.0.1:" + port + "/ RTSP/1.0\r\nCSeq: 7\r\nUser-Agent: Archiver/5.8 (" + owner + "; " + ownerType + ")\r\nHost: 127.0.0.1:15560\r\nX-LantedorServerId: " + server
                    + "\r\nContent-Type: application/sdp\r\nContent-Length: " + sdp.Length + "\r\n\r\n" + sdp);
                Lantedor.StreamManagement.Role.EventArgs.StreamAnnouncementEventArgs e2;
                Assert.True(announced.TryTake(out e2, 10000));
                // The event's owner is built from the headers: the id from User-Agent, the server
                // from the server id header and the RTSP port from Host.
                Assert.Equal(owner, e2.StreamOwner.Id);
                Assert.Equal(server, e2.StreamOwner.LantedorServer);
                Assert.Equal(15560, e2.StreamOwner.RtspPort);
                Assert.StartsWith("RTSP/1.0 200", answer);
                // The body starts four characters past the first CR LF CR LF.
                var assigned = Lantedor.StreamManagement.MulticastManagement.MulticastAssignation.FromXml(answer.Substring(answer.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4));
                Assert.Equal(new[] { "239.192.0.1:47806", "239.192.0.2:47806" }, assigned.Select(a => a.MulticastEndPoint.ToString()));

                // An announce that does not say which server it comes from is refused.
                Assert.StartsWith("RTSP/1.0 400", Ask(port, "ANNOUNCE rtsp://127.0.0.1:" + port + "/ RTSP/1.0\r\nCSeq: 8\r\nUser-Agent: Archiver/5.8 (" + owner + "; " + ownerType + ")\r\nHost: 127.0.0.1:15560\r\n\r\n"));
                controller.StopListen();
            }
        }
}
}
