/*
 * Runs the VMS driver end to end. Each test starts an in-process VMS server on loopback, opens a
 * HostSession that loads the driver DLL, sends it text commands and reads the matching callbacks.
 * It then checks what the server recorded in Calls, Logins and its PTZ fields. Connect must come
 * before caps, and caps before commands to the encoder or PTZ entity. The using blocks dispose the
 * server and the session at the end of every test.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using Devices;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 026 (cameras behind a Pelco VMS server, through 027's SOAP clients): its jobs run from
    /// the example driver host against the PelcoVmsServer stand-in on 127.0.0.1.
    /// </summary>
    public class PelcoVmsDriverTests
    {
        private const string Driver = "PelcoVMSUnitDriver.dll";
        // The stand-in's first camera (uuid a1b2c3d4-...-026), with the driver's disambiguator '<'.
        private const string Unit = "{a1b2c33c-0000-4000-8000-000000000026}";
        private const string Encoder = "{00000001-0000-4000-8000-000000000026}";
        private const string Ptz = "{00000091-0000-4000-8000-000000000026}";

        private static PelcoVmsServer StartServer()
        {
            var server = new PelcoVmsServer();
            // Both ports are given as 0, so the tests never hard-code addresses and read the real
            // ones back through ServiceUri and RtspPort.
            server.Start(IPAddress.Loopback, new[] { 0, 0 });
            return server;
        }

        private static OnConnect Connect(HostSession session, PelcoVmsServer server, string password = "pelco")
        {
            // Only the password varies in the login line; "pelco" is accepted by the server and
            // any other value takes the failure path.
            session.Run($"connect {Unit} IPv4=127.0.0.1 ServiceUri={server.ServiceUri} UserName=admin Password={password}");
            // Every helper pairs one Run with one Next for the named callback, so replies are
            // consumed in the order the commands were issued.
            return session.Next<OnConnect>("OnConnect");
        }

        private static OnCommand Command(HostSession session, string entity, string command)
        {
            session.Run($"command {Unit} {entity} {command}");
            return session.Next<OnCommand>("OnSendCommand");
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times at 100 ms, about 10 s in all, because the server sees PTZ
            // moves and logout only after the driver has replied; the final assert evaluates the
            // condition again so a timeout fails the test instead of passing silently.
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        [Fact]
        public void Connect_logs_in_pages_the_device_list_and_reads_each_description()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                Assert.Equal(StatusCode.OK, Connect(session, server).StatusCode);
                Assert.Single(server.Logins);
                Assert.Contains("GetDevices", server.Calls);
                Assert.Contains("GetPage", server.Calls);
                // Two GET /device/ calls mean the driver fetched one description for each of the
                // server's two devices after paging the list.
                Assert.Equal(2, server.Calls.Count(c => c.StartsWith("GET /device/")));
            }
        }

        [Fact]
        public void Connect_with_a_wrong_password_fails_and_adds_no_server()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                // A rejected login surfaces as EntityNotFound, and the empty Logins and missing
                // GetDevices show the driver stopped before listing devices.
                Assert.Equal(StatusCode.EntityNotFound, Connect(session, server, "wrong").StatusCode);
                Assert.Empty(server.Logins);
                Assert.DoesNotContain("GetDevices", server.Calls);
            }
        }

        [Fact]
        public void Capabilities_report_the_camera_its_stream_and_its_ptz()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                Connect(session, server);
                session.Run($"caps {Unit}");
                var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
                Assert.Equal(StatusCode.OK, caps.StatusCode);
                // The camera's name arrives as PARAM_VIDEO_SOURCE_NAME, and the GetVelocityLimits
                // and RTSP DESCRIBE calls show caps also queried the PTZ limits and probed the
                // stream.
                Assert.Contains(caps.UnitCaps.Params, p => p.ParamEnum == ParameterType.PARAM_VIDEO_SOURCE_NAME && p.Value == "Lobby PTZ");
                Assert.Contains(caps.UnitCaps.SubEntities, s => s.Type == EntityType.PtzMotor && s.Number == 1);
                Assert.Contains("GetVelocityLimits", server.Calls);
                Assert.Contains("RTSP DESCRIBE", server.Calls);
            }
        }

        [Fact]
        public void Stream_uri_is_the_rtsp_address_the_server_lists()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                Connect(session, server);
                session.Run($"caps {Unit}");
                session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
                var reply = Command(session, Encoder, "OnStreamUriRequest");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                // The expected URI is built from the server's own RtspPort, so the driver must
                // pass on the listed RTSP address unchanged.
                Assert.Equal($"rtsp://127.0.0.1:{server.RtspPort}/stream1", reply.Params.Single(p => p.ParamEnum == ParameterType.PARAM_STREAM_URI).Value);
            }
        }

        [Fact]
        public void Ptz_pans_zooms_runs_a_preset_and_reads_the_position()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                Connect(session, server);
                session.Run($"caps {Unit}");
                session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
                // Pan speed 50 and tilt speed -20 must reach the server as a positive X and a
                // negative Y velocity; only the signs are checked, not any scaling.
                Assert.Equal(StatusCode.OK, Command(session, Ptz, "StartPanTilt PTZMotor_PanSpeed=50 PTZMotor_TiltSpeed=-20").StatusCode);
                WaitFor(() => server.VelocityX > 0 && server.VelocityY < 0);
                Assert.Equal(StatusCode.OK, Command(session, Ptz, "StartZoom PtzZoomDirection=wide").StatusCode);
                WaitFor(() => server.LastLens.StartsWith("Zoom"));
                // Preset code 3 must arrive as the script PRESET3, so presets are run through
                // ExecuteScript.
                Assert.Equal(StatusCode.OK, Command(session, Ptz, "OnUnitGotoPresetPosition PtzSpecificCommandCode=3").StatusCode);
                WaitFor(() => server.Scripts.Contains("ExecuteScript PRESET3"));
                var position = Command(session, Ptz, "OnUnitGetCurrentPosition");
                Assert.Equal(StatusCode.OK, position.StatusCode);
                // The position comes back with two decimals: 10.00 for pan and 20.00 for tilt.
                Assert.Equal("10.00", position.Params.Single(p => p.ParamEnum == ParameterType.PAN_POSITION).Value);
                Assert.Equal("20.00", position.Params.Single(p => p.ParamEnum == ParameterType.TILT_POSITION).Value);
            }
        }

        [Fact]
        public void Ping_succeeds_and_disconnect_logs_out()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                Connect(session, server);
                // Ping is addressed with "-" in place of an entity GUID.
                Assert.Equal(StatusCode.OK, Command(session, "-", "OnUnitPing").StatusCode);
                session.Run($"disconnect {Unit}");
                Assert.Equal(StatusCode.OK, session.Next<ResponseParams>("OnDisconnect").StatusCode);
                // Logout is awaited because the server sees it after OnDisconnect has been
                // reported; Logins back at zero shows the session opened by Connect was closed.
                WaitFor(() => server.Calls.Contains("UserLogout") && server.Logins.Count == 0);
            }
        }

        [Fact]
        public void Discovery_logs_in_pages_the_device_list_and_reports_each_camera()
        {
            using (var server = StartServer())
            using (var session = new HostSession(Driver))
            {
                // Discovery runs without a connect: the service URI and credentials travel as
                // discovery parameters, and the driver logs in by itself.
                session.Run($"discover StartDiscovery UnitSpecific_ServiceUri={server.ServiceUri} DriverUserName=admin DriverUserPassword=pelco");
                var first = session.Next<OnDiscoveryEvent>("OnDiscoveryEvent");
                var second = session.Next<OnDiscoveryEvent>("OnDiscoveryEvent");
                Assert.Equal(DiscoveryEventType.UnitDiscovered, first.DiscoveryEventType);
                Assert.Equal(Unit, first.Params.Single(p => p.ParamEnum == ParameterType.OnDiscovered_UnitGuid).Value);
                // The first UnitDiscovered event carries the first camera's GUID and the second
                // carries the name Gate, following the server's device order.
                Assert.Equal("Gate", second.Params.Single(p => p.ParamEnum == ParameterType.UnitFriendlyName).Value);
                Assert.Equal(DiscoveryEventType.DiscoveryCompleted, session.Next<OnDiscoveryEvent>("OnDiscoveryEvent").DiscoveryEventType);
                // UserLogout after DiscoveryCompleted shows that discovery closes the login it
                // opened.
                Assert.Contains("UserLogout", server.Calls);
            }
        }
    }
}
