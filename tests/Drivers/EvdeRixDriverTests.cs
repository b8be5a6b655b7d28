/*
 * Runs the ONVIF-server driver through a HostSession against an EvdeRixServer that listens on
 * loopback on a free port, with one server and one session per test. Each test first connects a
 * unit by its GUID. It then sends caps, command, setconfig or discover lines and reads the
 * driver's reply under the matching callback name. The GUID constants tie the server's profiles to
 * units and streams, so the caps and discovery results are compared against them directly. Command
 * lines are always addressed to the Lobby unit, which every test except discovery connects first.
 */
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Devices;
using Tests.Onvif;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 067 (Dallabex server over ONVIF: the server's profiles, grouped by video source, are
    /// its cameras; with discovery): its jobs run from the example driver host against the
    /// EvdeRixServer stand-in on 127.0.0.1. Each reply is awaited at most 20 s (HostSession).
    /// </summary>
    public class EvdeRixDriverTests
    {
        /// <summary>
        /// File name of the driver assembly that each HostSession loads.
        /// </summary>
        private const string Driver = "EvdeRix.dll";
        // GUIDs the driver makes from the MAC in a video source token, with its disambiguator 122 (0x7A).
        private const string Lobby = "{00000000-0000-0000-007a-001a2b3c4d5e}";
        /// <summary>
        /// Stream GUIDs keep Lobby's MAC and disambiguator, put 1 in the first group and the
        /// stream's index in the third group: 1 for main and 2 for sub. The caps test expects them
        /// in that order, H264 then MJPEG.
        /// </summary>
        private const string LobbyMain = "{00000001-0000-0001-007a-001a2b3c4d5e}";
        private const string LobbySub = "{00000001-0000-0002-007a-001a2b3c4d5e}";
        /// <summary>
        /// Differs from Lobby only in the last MAC byte, 5e against 5f. Discovery reports it
        /// second, and connect refuses it with UnitConnectionFailure.
        /// </summary>
        private const string Garage = "{00000000-0000-0000-007a-001a2b3c4d5f}";

        /// <summary>
        /// Binds only the given loopback port. Callers wrap the server in using so the port is
        /// released when the test ends.
        /// </summary>
        private static EvdeRixServer StartServer(int port)
        {
            var server = new EvdeRixServer();
            server.Start(IPAddress.Loopback, new[] { port });
            return server;
        }

        /// <summary>
        /// Returns only the status of the next OnConnect reply. The default password admin is the
        /// one the server accepts; the refusal test passes another.
        /// </summary>
        private static StatusCode Connect(HostSession session, string unitGuid, int port, string password = "admin")
        {
            session.Run($"connect {unitGuid} IPv4=127.0.0.1 ControlPort={port} UserName=admin Password={password}");
            return session.Next<OnConnect>("OnConnect").StatusCode;
        }

        /// <summary>
        /// The unit part of the line is always Lobby, and entityGuid picks the unit itself or one
        /// of its streams. The reply is read under the OnSendCommand name.
        /// </summary>
        private static OnCommand Command(HostSession session, string entityGuid, string command)
        {
            session.Run($"command {Lobby} {entityGuid} {command}");
            return session.Next<OnCommand>("OnSendCommand");
        }

        [Fact]
        public void Connect_finds_the_camera_among_the_server_profiles_and_caps_give_one_stream_per_profile()
        {
            // The same free port goes to the server and to every connect line of the test.
            var port = OnvifProxyTests.FreePort();
            using (StartServer(port))
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, Connect(session, Lobby, port));

                session.Run($"caps {Lobby}");
                var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
                Assert.Equal(StatusCode.OK, caps.StatusCode);
                // The video encoder sub-entity holds the streams, one per server profile of the
                // Lobby camera.
                var streams = caps.UnitCaps.SubEntities.Single(e => e.Type == EntityType.VideoEncoder).SubEntities;
                Assert.Equal(new[] { "H264 stream", "MJPEG stream" }, streams.Select(s => s.Name));
                Assert.Equal(new[] { LobbyMain, LobbySub }, streams.Select(s => s.Guid.ToString("B")));
            }
        }

        [Fact]
        public void Caps_give_the_audio_encoder_of_a_camera_whose_profile_has_one()
        {
            var port = OnvifProxyTests.FreePort();
            using (var server = StartServer(port))
            using (var session = new HostSession(Driver))
            {
                XNamespace tt = "http://www.onvif.org/ver10/schema";
                // The hook edits the XML of each profile the server sends. Only lobby_main gets an
                // audio encoder configuration, placed right after its video encoder configuration,
                // so caps should hold exactly one audio encoder.
                server.Onvif.VendorProfile = (profile, xml) =>
                {
                    if (profile.Token == "lobby_main")
                    {
                        xml.Element(tt + "VideoEncoderConfiguration").AddAfterSelf(new XElement(tt + "AudioEncoderConfiguration", new XAttribute("token", "aenc0"),
                            new XElement(tt + "Name", "Audio"), new XElement(tt + "UseCount", 1), new XElement(tt + "Encoding", "G711"),
                            new XElement(tt + "Bitrate", 64), new XElement(tt + "SampleRate", 8)));
                    }
                };
                // The hook is installed before connect, so no profile is served without it.
                Assert.Equal(StatusCode.OK, Connect(session, Lobby, port));

                session.Run($"caps {Lobby}");
                var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
                Assert.Equal(StatusCode.OK, caps.StatusCode);
                var audio = caps.UnitCaps.SubEntities.Single(e => e.Type == EntityType.AudioEncoder);
                // The Bitrate element of 64 comes back as the string 64 under the audio encoder
                // bitrate parameter.
                Assert.Equal("64", audio.Params[ParameterType.AudioEncoderBitrate].Value);
            }
        }

        [Fact]
        public void Connect_refuses_an_offline_camera_and_a_wrong_password()
        {
            var port = OnvifProxyTests.FreePort();
            using (StartServer(port))
            {
                using (var session = new HostSession(Driver))
                {
                    // Garage is a camera the server lists, yet connect refuses it with
                    // UnitConnectionFailure.
                    Assert.Equal(StatusCode.UnitConnectionFailure, Connect(session, Garage, port));
                }
                // A fresh driver: the first one keeps its connection to the server.
                using (var session = new HostSession(Driver))
                {
                    // A wrong password against the same server gives the same status as the
                    // offline camera.
                    Assert.Equal(StatusCode.UnitConnectionFailure, Connect(session, Lobby, port, "wrong"));
                }
            }
        }

        [Fact]
        public void Stream_uri_is_asked_for_the_profile_of_the_stream_and_an_unknown_stream_type_is_refused()
        {
            var port = OnvifProxyTests.FreePort();
            using (StartServer(port))
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, Connect(session, Lobby, port));
                session.Run($"caps {Lobby}");
                // Caps is read, and its reply discarded, before the stream URI is asked for.
                session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");

                // With rtsp_tcp, the URI is built from the server's loopback address and port,
                // with the sub profile token lobby_sub as its path.
                var reply = Command(session, LobbySub, "OnStreamUriRequest CommStreamType=rtsp_tcp");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                Assert.Equal($"rtsp://127.0.0.1:{port}/lobby_sub", reply.Params.Single(p => p.ParamEnum == ParameterType.CommStreamUri).Value);

                // An unrecognised CommStreamType such as webrtc gets InvalidParameter instead of a
                // URI.
                Assert.Equal(StatusCode.InvalidParameter, Command(session, LobbySub, "OnStreamUriRequest CommStreamType=webrtc").StatusCode);
            }
        }

        [Fact]
        public void Start_and_stop_stream_and_setconfig_are_accepted_since_the_client_streams_from_the_uri()
        {
            var port = OnvifProxyTests.FreePort();
            using (StartServer(port))
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, Connect(session, Lobby, port));
                // Both commands are answered OK while nothing about the media is checked.
                Assert.Equal(StatusCode.OK, Command(session, LobbyMain, "OnFullStreamStart").StatusCode);
                Assert.Equal(StatusCode.OK, Command(session, LobbyMain, "OnFullStreamStop").StatusCode);

                // The reply to setconfig comes under OnSetConfig, not OnSendCommand.
                session.Run($"setconfig {Lobby} {LobbyMain} VideoEntityType=h264");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig").StatusCode);
            }
        }

        [Fact]
        public void Ping_reads_the_server_again_and_fails_once_the_camera_is_offline()
        {
            var port = OnvifProxyTests.FreePort();
            using (var server = StartServer(port))
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, Connect(session, Lobby, port));
                // The first ping succeeds while the profiles are unchanged.
                Assert.Equal(StatusCode.OK, Command(session, Lobby, "OnUnitPing").StatusCode);

                foreach (var profile in server.Onvif.Profiles.Where(p => p.Name.StartsWith("Lobby")))
                {
                    // Every Lobby profile gets LastUpdate 30001, and only after that is the next
                    // ping refused with InvalidParameter.
                    profile.LastUpdate = 30001;
                }
                Assert.Equal(StatusCode.InvalidParameter, Command(session, Lobby, "OnUnitPing").StatusCode);
            }
        }

        [Fact]
        public void Discovery_reports_each_camera_of_the_server_then_completes()
        {
            var port = OnvifProxyTests.FreePort();
            using (StartServer(port))
            using (var session = new HostSession(Driver))
            {
                // Discovery takes the port as UnitSpecific_ControlPort and the password as
                // UserPassword, not the keys the connect line uses.
                session.Run($"discover StartDiscovery IPv4=127.0.0.1 UnitSpecific_ControlPort={port} UserName=admin UserPassword=admin");
                // The discovery command is acknowledged first, and the events follow as separate
                // replies.
                Assert.Equal(StatusCode.OK, session.Next<OnDiscoveryCommand>("OnSendDiscoveryCommand").StatusCode);

                string unitGuid;
                // This overload of Next also hands back the GUID of the unit the event is about.
                var lobby = session.Next<OnDiscoveryEvent>("OnDiscoveryEvent", out unitGuid);
                Assert.Equal(Lobby, unitGuid);
                Assert.Equal(DiscoveryEventType.UnitDiscovered, lobby.DiscoveryEventType);
                Assert.Equal("Lobby", lobby.Params[ParameterType.OnDiscovered_UnitName].Value);
                // The control port is reported as a string under OnConnect_UnitPort.
                Assert.Equal(port.ToString(), lobby.Params[ParameterType.OnConnect_UnitPort].Value);

                Assert.Equal("Garage", session.Next<OnDiscoveryEvent>("OnDiscoveryEvent", out unitGuid).Params[ParameterType.OnDiscovered_UnitName].Value);
                Assert.Equal(Garage, unitGuid);
                // The order is checked strictly: Lobby, then Garage, then DiscoveryCompleted.
                Assert.Equal(DiscoveryEventType.DiscoveryCompleted, session.Next<OnDiscoveryEvent>("OnDiscoveryEvent").DiscoveryEventType);
            }
        }
    }
}
