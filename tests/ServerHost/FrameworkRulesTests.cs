/*
 * Exercises the service portal, the user-command dispatcher, the RTSP server and the SDP parser
 * through their public calls, one rule per test. Services are created in a portal host and then
 * reached by host proxy, domain proxy or full gspot URI. User commands are found by name among
 * target objects and called with string arguments. The RTSP tests write raw request text to a
 * loopback socket, and Exchange reads back one parsed response for each request. The digest test
 * builds the client side of the handshake with Md5, so a request reaches the handler only with the
 * right password.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Net.Streaming.Rtsp.Message.Authentication;
using Lantedor.Net.Streaming.Rtsp.Requests;
using Lantedor.Net.Streaming.Rtsp.Server;
using Lantedor.Net.Streaming.Sdp;
using Lantedor.Net.Streaming.Sdp.Media;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.GSpot;
using Lantedor.ServiceModel.Publishing;
using Lantedor.Synergis.Common.Enumerations;
using Xunit;
using Commands = global::ServerHost.UserCommands;

namespace Tests.ServerHost
{
    /// <summary>The rules of the service framework and the RTSP server that roles and agents rest on.</summary>
    public class FrameworkRulesTests
    {
        /// <summary>
        /// The contract every lookup below asks for by type parameter; the portal hands back the
        /// EchoService object through it.
        /// </summary>
        public interface IEcho
        {
            string Uri { get; }
        }

        /// <summary>
        /// EchoService does not implement this, so asking the portal for it by the service's URI
        /// must fail.
        /// </summary>
        public interface IOther
        {
        }

        private class EchoService : LantedorService, IEcho
        {
            public string Uri { get; private set; }
            /// <summary>
            /// Counts OnInitialize runs; the test expects 1 after two create calls, so a second
            /// CreateServiceIfNotExist for the same name must not initialize again.
            /// </summary>
            public int Initialized { get; private set; }

            protected override void OnInitialize()
            {
                Initialized++;
                // ServiceUri is already set when OnInitialize runs; the test expects it to equal
                // GSpotProtocol.CreateUri(server, "Agents", "echo").
                Uri = ServiceUri;
            }
        }

        [Fact]
        public void A_service_is_created_once_per_uri_and_reached_through_its_interface()
        {
            var portal = new ServicePortal();
            var server = Guid.NewGuid();
            portal.AddHost(server);
            // Destroying the "Agents" domain at the end of the test is what takes the service
            // down.
            var info = new ServiceDomainCreationInfo("Agents", LoadingStrategyType.AppDomainPerService);
            // The URI the service is expected to get, built from the host id, the domain name and
            // the service name.
            var uri = GSpotProtocol.CreateUri(server, "Agents", "echo");

            IEcho first, second;
            // The "/" host proxy reaches the only host added to the portal; true means the service
            // was created by this call.
            Assert.True(portal.CreateServiceHostProxy("/").CreateServiceIfNotExist<EchoService, IEcho>(info, "echo", out first));
            // Naming the same host by its gspot URI returns false and hands back the existing
            // service instead of a new one.
            Assert.False(portal.CreateServiceHostProxy(GSpotProtocol.CreateUri(server.ToString())).CreateServiceIfNotExist<EchoService, IEcho>(info, "echo", out second));
            Assert.Same(first, second);
            Assert.Equal(1, ((EchoService)first).Initialized);
            Assert.Equal(uri, first.Uri);
            Assert.Same(first, portal.CreateServiceProxy<IEcho>(uri));
            Assert.Same(first, portal.CreateServiceDomainProxy("gspot://localhost/Agents").CreateServiceProxy<IEcho>("echo"));
            // Asking for an interface the service lacks throws rather than returning null.
            Assert.Throws<InvalidOperationException>(() => portal.CreateServiceProxy<IOther>(uri));

            // This host id was never added, so the proxy reports the host unavailable and refuses
            // to create services.
            var unknownHost = portal.CreateServiceHostProxy(GSpotProtocol.CreateUri(Guid.NewGuid().ToString()));
            Assert.False(unknownHost.IsHostAvailable);
            Assert.Throws<InvalidOperationException>(() => unknownHost.CreateServiceIfNotExist<EchoService>(info, "echo"));

            ServiceLostEventArgs lost = null;
            // The subscription is made before the domain is destroyed, and lost is checked as soon
            // as DestroyServiceDomain returns, so the event is raised during that call.
            ServiceProxy.SubscribeServiceLost(first, (sender, e) => lost = e);
            portal.CreateServiceHostProxy("/").DestroyServiceDomain("Agents");
            Assert.Equal(uri, lost.ServiceUri);
            Assert.True(((EchoService)first).IsDisposed);
            // Once the domain is gone, the service object is disposed and its URI no longer
            // resolves.
            Assert.Throws<InvalidOperationException>(() => portal.CreateServiceProxy<IEcho>(uri));
        }

        /// <summary>
        /// Inside this test class the name hides System.Console; Find offers only its methods
        /// marked UserCommand.
        /// </summary>
        private class Console
        {
            [UserCommand("Test commands")]
            public string Lockdown(bool activate, int units, PtzLockState state, Guid camera, string note = "none")
            {
                // Joins every converted argument into one string so each conversion shows in the
                // expected value.
                return activate + " " + units + " " + state + " " + camera + " " + note;
            }

            [UserCommand("Test commands")]
            public async Task<int> CountAsync()
            {
                // Yields so the returned task is still incomplete; Call must still wait for it and
                // hand back 42.
                await Task.Yield();
                return 42;
            }

            /// <summary>
            /// Public but without the attribute, so Find does not offer it.
            /// </summary>
            public void NotACommand()
            {
            }
        }

        [Fact]
        public void A_user_command_is_found_by_name_and_called_with_converted_arguments()
        {
            var camera = Guid.NewGuid();
            // Maps a camera name to its id; any other name gives null, which Call reports as an
            // ArgumentException.
            Func<string, Guid?> resolve = name => name == "LobbyPtz" ? camera : (Guid?)null;
            // The plain object has no commands, so Find has to look past the first target.
            var targets = new object[] { new object(), new Console() };

            // "lockdown" finds Lockdown, so the name match ignores case; Item1 and Item2 go back
            // to Call unchanged.
            var lockdown = Commands.Find(targets, "lockdown");
            // Worked example: "true" becomes True, "3" becomes 3, "locked" parses to
            // PtzLockState.Locked despite its case, "LobbyPtz" goes through resolve to the camera
            // id, and the missing note takes its default "none".
            Assert.Equal("True 3 Locked " + camera + " none", Commands.Call(lockdown.Item1, lockdown.Item2, new[] { "true", "3", "locked", "LobbyPtz" }, resolve));
            // "-" in a Guid slot yields Guid.Empty even though resolve gives null for it, and a
            // fifth argument replaces the default note.
            Assert.Equal("False 0 Timer " + Guid.Empty + " why", Commands.Call(lockdown.Item1, lockdown.Item2, new[] { "false", "0", "Timer", "-", "why" }, resolve));
            var count = Commands.Find(targets, "CountAsync");
            // Call waits for the Task<int> and returns its result rather than the task.
            Assert.Equal(42, Commands.Call(count.Item1, count.Item2, new string[0], resolve));
            Assert.Null(Commands.Find(targets, "NotACommand"));

            // "maybe" is not a bool.
            Assert.Throws<ArgumentException>(() => Commands.Call(lockdown.Item1, lockdown.Item2, new[] { "maybe", "3", "locked", "LobbyPtz" }, resolve));
            // resolve gives null for "Garage", so the camera argument cannot be filled.
            Assert.Throws<ArgumentException>(() => Commands.Call(lockdown.Item1, lockdown.Item2, new[] { "true", "3", "locked", "Garage" }, resolve));
            // Two arguments leave state and camera, which have no defaults, unfilled.
            Assert.Throws<ArgumentException>(() => Commands.Call(lockdown.Item1, lockdown.Item2, new[] { "true", "3" }, resolve));
        }

        /// <summary>
        /// Writes one raw request and blocks up to 10 s for the parsed response; the request text
        /// is the failure message, so a hang names the request that got no answer. Calls must
        /// alternate with the server's replies, because each one takes the next response off the
        /// shared stream.
        /// </summary>
        private static RtspResponse Exchange(NetworkStream stream, string request)
        {
            var bytes = Encoding.UTF8.GetBytes(request);
            stream.Write(bytes, 0, bytes.Length);
            var response = RtspResponse.ReadAsync(stream);
            Assert.True(response.Wait(10000), request);
            return response.Result;
        }

        [Fact]
        public void An_rtsp_request_is_parsed_and_answered_with_its_status_and_cseq()
        {
            // The client connects to server.Port rather than to the 0 passed here; the eighth
            // argument, null here, is where the authentication test passes its IPasswordProvider.
            using (var server = new RtspServer(0, "Test", TimeSpan.Zero, null, false, null, null, null, RtspServer.IpVersion.IPv4Only, 0, -1))
            {
                server.MessageReceived += (sender, e) =>
                {
                    var transport = e.Message.Header.GetHeaderField("Transport") as RtspHeaderTransport;
                    // Only a SETUP whose Transport parses and is valid gets past this check; the
                    // second request's Transport, which has no client ports, fails it.
                    if (!(e.Message is RtspSetupRequest) || transport == null || !transport.IsValid)
                    {
                        ((IRtspServerCallback)sender).SendResponse(e, RtspResponseStatusCodes.UnsupportedTransport);
                        return;
                    }
                    // The server ports are set on the client's own Transport object, which is sent
                    // back, so the reply echoes the client's fields followed by
                    // server_port=6000-6001.
                    transport.ServerPortRtp = 6000;
                    transport.ServerPortRtcp = 6001;
                    var response = new RtspResponse();
                    response.Header.AddHeaderField(transport);
                    // The Session value carries a timeout parameter, but the parsed response's
                    // Session property gives only "a1b2".
                    response.Header.AddHeaderField(new RtspHeaderField("Session", "a1b2;timeout=60"));
                    ((IRtspServerCallback)sender).SendResponse(e, response);
                };
                using (var client = new TcpClient("127.0.0.1", server.Port))
                {
                    var stream = client.GetStream();
                    // CSeq 5 comes back unchanged even though the handler never sets it.
                    var accepted = Exchange(stream, "SETUP rtsp://127.0.0.1/camera/track1 RTSP/1.0\r\nCSeq: 5\r\nTransport: RTP/AVP;unicast;client_port=5000-5001\r\n\r\n");
                    Assert.Equal("RTSP/1.0 200 OK", accepted.FirstLine);
                    Assert.Equal(5, accepted.CSeq);
                    Assert.Equal("RTP/AVP;unicast;client_port=5000-5001;server_port=6000-6001", accepted.Header.GetHeaderField("Transport").Value);
                    Assert.Equal("a1b2", accepted.Header.Session);

                    // The handler adds no Session header when it refuses, yet the reply carries
                    // the request's a1b2, so a reply built from a bare status copies Session as
                    // well as CSeq from the request.
                    var refused = Exchange(stream, "SETUP rtsp://127.0.0.1/camera/track1 RTSP/1.0\r\nCSeq: 6\r\nSession: a1b2\r\nTransport: RTP/AVP;unicast\r\n\r\n");
                    Assert.Equal(RtspResponseStatusCodes.UnsupportedTransport, refused.Status);
                    Assert.Equal(6, refused.CSeq);
                    Assert.Equal("a1b2", refused.Header.Session);

                    // The request is preceded by an interleaved binary frame: '$', channel 0, a
                    // two-byte length of 2, then the two bytes "ab". The server must skip exactly
                    // that frame and parse the DESCRIBE after it, which the handler then refuses
                    // because it is not a SETUP.
                    var interleaved = Exchange(stream, "$\u0000\u0000\u0002abDESCRIBE rtsp://127.0.0.1/camera RTSP/1.0\r\nCSeq: 7\r\n\r\n");
                    Assert.Equal(RtspResponseStatusCodes.UnsupportedTransport, interleaved.Status);
                    Assert.Equal(7, interleaved.CSeq);
                }
            }
        }

        [Fact]
        public void A_session_description_keeps_its_lines_and_is_handed_out_with_its_own_control()
        {
            var sdp = SessionDescriptor.Parse("v=0\r\no=- 1 1 IN IP4 127.0.0.1\r\ns=Lobby\r\nc=IN IP4 127.0.0.1\r\nt=0 0\r\na=X-ServerVersion: 5.6\r\n"
                + "m=video 0 RTP/AVP 96 97\r\ni=Lobby camera\r\na=rtpmap:96 H264/90000\r\na=rtpmap:97 JPEG/90000\r\na=Transport: 4\r\n"
                + "m=audio 0 RTP/AVP 0\r\na=recvonly\r\n");
            Assert.Equal("- 1 1 IN IP4 127.0.0.1", sdp.Owner);
            // The attribute "X-ServerVersion: 5.6" is split at its colon with the following space
            // dropped.
            Assert.Equal("5.6", sdp.Attributes["X-ServerVersion"]);
            Assert.Equal(new[] { MediaType.Video, MediaType.Audio }, new[] { sdp.Media[0].Media, sdp.Media[1].Media });
            // Payload formats are the numbers after RTP/AVP on the m= line, kept in order.
            Assert.Equal(new[] { 96, 97 }, sdp.Media[0].PayloadFormats);
            Assert.Equal("Lobby camera", sdp.Media[0].Title);
            // A flag attribute with no value is kept under its name with a null value.
            Assert.Null(sdp.Media[1].Attributes["recvonly"]);

            // The copy constructor gives the copy its own attribute dictionary, so adding to it
            // leaves the parsed media unchanged.
            var copy = new MediaDescriptor(sdp.Media[0]);
            copy.Attributes["X-StreamUrl"] = "rtsp://127.0.0.1/lobby";
            Assert.False(sdp.Media[0].Attributes.ContainsKey("X-StreamUrl"));

            var text = sdp.ToString();
            Assert.Contains("c=IN IP4 127.0.0.1\r\nt=0 0\r\n", text);
            Assert.Contains("a=rtpmap:96 H264/90000\r\n", text);
            Assert.Contains("a=rtpmap:97 JPEG/90000\r\n", text);
            // Serializing, parsing again and serializing again gives identical text.
            Assert.Equal(text, SessionDescriptor.Parse(text).ToString());

            // The result is SDP text, parsed again here: the given URL becomes the session's
            // control, each media's Transport attribute is dropped, and each media gets trackID
            // set to its index.
            var handedOut = SessionDescriptor.Parse(sdp.SanitizeTransportAndControl("rtsp://127.0.0.1:554/lobby"));
            Assert.Equal("rtsp://127.0.0.1:554/lobby", handedOut.Attributes["control"]);
            Assert.False(handedOut.Media[0].Attributes.ContainsKey("Transport"));
            Assert.Equal(new[] { "trackID=0", "trackID=1" }, new[] { handedOut.Media[0].Attributes["control"], handedOut.Media[1].Attributes["control"] });
            // A line that is not in type=value form makes Parse throw.
            Assert.Throws<InvalidDataException>(() => SessionDescriptor.Parse("v=0\r\nnot sdp\r\n"));
        }

        /// <summary>
        /// Knows a single user, admin with password secret, and returns false for every other name.
        /// </summary>
        private class Passwords : IPasswordProvider
        {
            public bool GetPassword(string username, out string password)
            {
                password = username == "admin" ? "secret" : null;
                return password != null;
            }
        }

        /// <summary>
        /// Lowercase hex MD5 of the UTF-8 text, the form in which the digest strings below are
        /// built.
        /// </summary>
        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty).ToLowerInvariant();
        }

        [Fact]
        public void Only_a_request_with_the_users_digest_credentials_reaches_an_authenticating_server()
        {
            // Collects the Authorization user name of each request that gets past the server's
            // check to the handler.
            var reached = new List<string>();
            // The realm in the digest below is the same text as the second constructor argument.
            using (var server = new RtspServer(0, "Gateway", TimeSpan.Zero, null, false, null, null, new Passwords(), RtspServer.IpVersion.IPv4Only, 0, -1) { IsAuthenticationEnabled = true })
            {
                server.MessageReceived += (sender, e) =>
                {
                    reached.Add(((RtspHeaderAuthorization)e.Message.Header.GetHeaderField("Authorization")).Username);
                    ((IRtspServerCallback)sender).SendResponse(e, RtspResponseStatusCodes.OK);
                };
                using (var client = new TcpClient("127.0.0.1", server.Port))
                {
                    var stream = client.GetStream();
                    // With no Authorization header the reply is 401 with a challenge, and the
                    // handler is not called.
                    var challenge = Exchange(stream, "DESCRIBE rtsp://127.0.0.1/camera RTSP/1.0\r\nCSeq: 1\r\n\r\n");
                    Assert.Equal(RtspResponseStatusCodes.Unauthorized, challenge.Status);
                    Assert.Equal(1, challenge.CSeq);
                    var authenticate = challenge.Header.GetHeaderField("WWW-Authenticate").Value;
                    // Takes everything after nonce=" and trims the trailing quotes, so it relies
                    // on nonce being the last parameter in the header: Digest realm="Gateway",
                    // nonce="n1" yields n1.
                    var nonce = authenticate.Substring(authenticate.IndexOf("nonce=\"", StringComparison.Ordinal) + 7).TrimEnd('"');

                    // response = MD5(MD5(user:Gateway:password) : nonce : MD5(DESCRIBE:uri)), so
                    // only the password Passwords returns produces the hash the server expects.
                    Func<string, string, string> digest = (user, password) =>
                        "Digest username=\"" + user + "\", realm=\"Gateway\", nonce=\"" + nonce + "\", uri=\"rtsp://127.0.0.1/camera\", response=\""
                        + Md5(Md5(user + ":Gateway:" + password) + ":" + nonce + ":" + Md5("DESCRIBE:rtsp://127.0.0.1/camera")) + "\"";
                    // The right user with the wrong password is refused again, and the handler is
                    // still not reached.
                    var wrong = Exchange(stream, "DESCRIBE rtsp://127.0.0.1/camera RTSP/1.0\r\nCSeq: 2\r\nAuthorization: " + digest("admin", "guess") + "\r\n\r\n");
                    Assert.Equal(RtspResponseStatusCodes.Unauthorized, wrong.Status);
                    var right = Exchange(stream, "DESCRIBE rtsp://127.0.0.1/camera RTSP/1.0\r\nCSeq: 3\r\nAuthorization: " + digest("admin", "secret") + "\r\n\r\n");
                    Assert.Equal(RtspResponseStatusCodes.OK, right.Status);
                    Assert.Equal(3, right.CSeq);
                }
            }
            // Exactly one entry, proving that the two refused requests never reached the handler.
            Assert.Equal(new[] { "admin" }, reached);
        }
    }
}
