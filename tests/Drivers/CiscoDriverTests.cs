/*
 * Runs CiscoUnitDriver.dll against a CiscoCamera on loopback and checks its HTTP session handling
 * by counting the camera's logged requests and open sessions. Connect and ping each log in, read
 * the device info and log out, leaving no session open. A stream URI request instead keeps one
 * session open, with its ID inside the URI, until OnFullStreamStop logs it out. Failures are told
 * apart by status: connect reports UnitConnectionFailure for both a refused login and a camera
 * that is gone, while ping reports Unauthorized and RequestTimeout.
 */
using System;
using System.Linq;
using System.Net;
using Devices;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 014 (Cisco 4500 camera, HTTP XML API): its jobs run from the example driver host
    /// against the CiscoCamera stand-in on 127.0.0.1. Each reply is awaited at most 20 s (HostSession).
    /// </summary>
    public class CiscoDriverTests
    {
        private const string Driver = "CiscoUnitDriver.dll";
        private const string UnitGuid = "{00000000-0000-0000-0000-001bd5450014}";

        private static CiscoCamera StartCamera()
        {
            var camera = new CiscoCamera();
            // Port 0 lets the system pick the port, and camera.Port gives the chosen one to
            // ConnectLine.
            camera.Start(IPAddress.Loopback, new[] { 0 });
            return camera;
        }

        private static string ConnectLine(CiscoCamera camera, string password = "cisco")
        {
            return $"connect - IPv4=127.0.0.1 ControlPort={camera.Port} UserName=admin Password={password}";
        }

        private static void Connect(HostSession session, CiscoCamera camera)
        {
            session.Run(ConnectLine(camera));
            string unitGuid;
            Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
            Assert.Equal(UnitGuid, unitGuid);
        }

        /// <summary>
        /// Does not check the status, so tests can assert failures.
        /// </summary>
        private static OnCommand Command(HostSession session, string entity, string command)
        {
            session.Run($"command {UnitGuid} {entity} {command}");
            return session.Next<OnCommand>("OnSendCommand");
        }

        private static string Uri(OnCommand reply)
        {
            return reply.Params.Single(p => p.ParamEnum == ParameterType.OnSendCommand_GetURI_URI).Value;
        }

        [Fact]
        public void Connect_logs_in_reads_the_mac_and_logs_out()
        {
            using (var camera = StartCamera())
            using (var session = new HostSession(Driver))
            {
                Connect(session, camera);

                var requests = camera.Requests;
                // Exactly three requests: a login with the credentials in the query, a device-info
                // read under the returned session ID, then a logout of that session.
                Assert.Equal(3, requests.Length);
                Assert.Equal("/System.xml?action=login&userName=admin&password=cisco", requests[0]);
                Assert.StartsWith("/DeviceBasicInfo.xml?sessionID=", requests[1]);
                Assert.EndsWith("&action=logout", requests[2]);
                Assert.Empty(camera.OpenSessions);
            }
        }

        [Fact]
        public void Connect_with_a_wrong_password_or_to_a_unit_that_does_not_answer_fails()
        {
            using (var camera = StartCamera())
            using (var session = new HostSession(Driver))
            {
                session.Run(ConnectLine(camera, "wrong"));
                Assert.Equal(StatusCode.UnitConnectionFailure, session.Next<OnConnect>("OnConnect").StatusCode);
                // A refused login stops connect after its first request.
                Assert.Single(camera.Requests);

                // With the camera disposed, the same line still produces a connect reply, with the
                // same status as the refused login.
                camera.Dispose();
                session.Run(ConnectLine(camera));
                Assert.Equal(StatusCode.UnitConnectionFailure, session.Next<OnConnect>("OnConnect").StatusCode);
            }
        }

        [Fact]
        public void Ping_logs_in_again_and_checks_the_mac()
        {
            using (var camera = StartCamera())
            using (var session = new HostSession(Driver))
            {
                Connect(session, camera);
                Assert.Equal(StatusCode.OK, Command(session, UnitGuid, "OnUnitPing").StatusCode);
                // The ping's own login, info read and logout add three requests to the three made
                // by connect, giving six.
                Assert.Equal(6, camera.Requests.Length);
                Assert.Empty(camera.OpenSessions);

                // A MAC that no longer matches makes the ping InvalidParameter, and the session it
                // opened is still logged out.
                camera.MacAddress = "00:1B:D5:45:00:99";
                Assert.Equal(StatusCode.InvalidParameter, Command(session, UnitGuid, "OnUnitPing").StatusCode);
                Assert.Empty(camera.OpenSessions);
            }
        }

        [Fact]
        public void Ping_reports_a_changed_password_and_a_unit_that_stopped_answering()
        {
            using (var camera = StartCamera())
            using (var session = new HostSession(Driver))
            {
                Connect(session, camera);

                camera.Password = "changed";
                Assert.Equal(StatusCode.Unauthorized, Command(session, UnitGuid, "OnUnitPing").StatusCode);

                camera.Dispose();
                Assert.Equal(StatusCode.RequestTimeout, Command(session, UnitGuid, "OnUnitPing").StatusCode);
            }
        }

        [Fact]
        public void GetStreamUri_keeps_one_session_open_until_StopStream_logs_it_out()
        {
            using (var camera = StartCamera())
            using (var session = new HostSession(Driver))
            {
                Connect(session, camera);
                session.Run($"caps {UnitGuid}");
                var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
                // ToString("B") gives the braced GUID form that command lines use.
                var encoder = caps.UnitCaps.SubEntities.Single(e => e.Type == EntityType.VideoEncoder).Guid.ToString("B");

                var reply = Command(session, encoder, "OnStreamUriRequest");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                var sessionId = Assert.Single(camera.OpenSessions);
                var uri = Uri(reply);
                // The ID of the session kept open is embedded in the RTSP URI.
                Assert.Equal("rtsp://127.0.0.1:554/StreamingSetting?version=1.0&sessionID=" + sessionId + "&action=getRTSPStream&ChannelID=1&ChannelName=Channel1", uri);

                // A second request reuses the open session: the URI is the same and there is still
                // only one session.
                Assert.Equal(uri, Uri(Command(session, encoder, "OnStreamUriRequest")));
                Assert.Single(camera.OpenSessions);

                Assert.Equal(StatusCode.OK, Command(session, encoder, "OnFullStreamStop").StatusCode);
                Assert.Empty(camera.OpenSessions);

                Assert.Equal(StatusCode.OK, Command(session, encoder, "OnStreamUriRequest").StatusCode);
                // After the logout, the next request logs in again and gets a different session
                // ID.
                Assert.NotEqual(sessionId, Assert.Single(camera.OpenSessions));
            }
        }

        [Fact]
        public void GetStreamUri_fails_when_the_login_is_refused()
        {
            using (var camera = StartCamera())
            using (var session = new HostSession(Driver))
            {
                Connect(session, camera);
                camera.Password = "changed";
                // The encoder GUID is written out because this test reads no caps. A refused login
                // gives DriverInternalError and leaves no session open.
                var reply = Command(session, "{00000001-0000-0000-0000-001bd5450014}", "OnStreamUriRequest");
                Assert.Equal(StatusCode.DriverInternalError, reply.StatusCode);
                Assert.Empty(camera.OpenSessions);
            }
        }
    }
}
