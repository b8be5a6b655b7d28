using System;
using System.Collections.Concurrent;
using System.IO;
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
        private static string Ask(int port, string request)
        {
            using (var client = new TcpClient("127.0.0.1", port))
            {
                var stream = client.GetStream();
                var bytes = Encoding.ASCII.GetBytes(request);
                stream.Write(bytes, 0, bytes.Length);
                client.ReceiveTimeout = 10000;
                var reader = new StreamReader(stream, Encoding.ASCII);
                var text = new StringBuilder();
                string line;
                int length = 0;
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                {
                    text.AppendLine(line);
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        length = int.Parse(line.Substring(15).Trim());
                }
                var body = new char[length];
                reader.ReadBlock(body, 0, length);
                return text.ToString() + "\r\n" + new string(body);
            }
        }

        [Fact]
        public void Describe_and_setup_become_route_requests_answered_with_the_description_and_the_route_and_malformed_ones_are_refused()
        {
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
                    controller.SendDescriptionResponse("v=0\r\ns=" + e.FusionStreamUri.Path.CollectionId + "\r\n", e.Context);
                };
                controller.SetupRequested += (sender, e) =>
                {
                    requests.Add(e);
                    // The route found: the consumer is sent to a redirector's end point.
                    var builder = Lantedor.Net.Streaming.FusionStreamUriBuilder.Create(e.FusionStreamUri);
                    builder.EndPoint = "127.0.0.2:15600";
                    controller.SendSetupResponse(builder.Build(), Lantedor.Sentinel.Common.Config.Enumerations.NetworkTransports.Tcp, string.Empty, string.Empty, DateTime.MaxValue,
                        e.Context, e.RequestVersion, Lantedor.VideoSurveillance.Common.FeatureVersions.Current, Guid.Empty);
                };
                controller.StartListen(port, false);

                var url = "rtsp://127.0.0.1:" + port + "/Live/" + camera.ToString("N") + "/" + Guid.NewGuid().ToString("N");
                var answer = Ask(port, "DESCRIBE " + url + " RTSP/1.0\r\nCSeq: 2\r\nAccept: application/sdp\r\nX-ClientInfo: 127.0.0.1\r\n\r\n");
                RouteRequestEventArgs request;
                Assert.True(requests.TryTake(out request, 10000));
                Assert.Equal(camera, request.FusionStreamUri.Path.CollectionId);
                Assert.Equal(IPAddress.Loopback, request.PrivateAddress);
                Assert.StartsWith("RTSP/1.0 200", answer);
                Assert.Contains("CSeq: 2", answer);
                Assert.Contains("s=" + camera, answer);

                // A SETUP is answered with where the stream is (303 and its Location).
                var setup = Ask(port, "SETUP " + url + " RTSP/1.0\r\nCSeq: 4\r\nTransport: RTP/AVP/TCP;unicast;interleaved=0-1\r\nX-RtspClientVersion: 5.8\r\n\r\n");
                Assert.True(requests.TryTake(out request, 10000));
                Assert.StartsWith("RTSP/1.0 303", setup);
                Assert.Contains("Location: rtsp://127.0.0.2:15600/Live/" + camera.ToString("N"), setup);

                // A DESCRIBE that does not accept SDP, or a SETUP without a transport, is refused before the role sees it.
                Assert.StartsWith("RTSP/1.0 500", Ask(port, "SETUP " + url + " RTSP/1.0\r\nCSeq: 5\r\n\r\n"));
                var refused = Ask(port, "DESCRIBE " + url + " RTSP/1.0\r\nCSeq: 3\r\n\r\n");
                Assert.StartsWith("RTSP/1.0 400", refused);
                Assert.Equal(0, requests.Count);
                controller.StopListen();
            }
        }
    }
}
