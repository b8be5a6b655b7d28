/*
 * Runs CanonUnitDriver.dll against a CanonCamera on a free loopback port. It checks that a
 * stream's bit-rate mode is read from, and written to, the camera's settings page, and how connect
 * and setconfig fail. xUnit builds a new instance for every test, so each test gets a fresh camera
 * and session from the constructor. Dispose closes the session before the camera.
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
    /// Driver 022 (Canon, on 019): its jobs run from the example driver host against the
    /// CanonCamera stand-in (ONVIF plus the admin/-set- settings page) on 127.0.0.1. Each reply is
    /// awaited at most 20 s (HostSession).
    /// </summary>
    public class CanonDriverTests : IDisposable
    {
        private const string Driver = "CanonUnitDriver.dll";
        // 00000000-0000-0000-<77>-<the camera's MAC 00:11:22:33:44:55>.
        private const string Unit = "{00000000-0000-0000-004d-001122334455}";

        private readonly CanonCamera m_camera = new CanonCamera();
        private readonly HostSession m_session = new HostSession(Driver);

        public CanonDriverTests()
        {
            m_camera.SetCredentials("admin", "canon");
            // FreePort supplies the listening port. The credentials set here are the ones Connect
            // sends by default.
            m_camera.Start(IPAddress.Loopback, new[] { Onvif.OnvifProxyTests.FreePort() });
        }

        public void Dispose()
        {
            m_session.Dispose();
            m_camera.Dispose();
        }

        private OnConnect Connect(string password = "canon")
        {
            m_session.Run($"connect - IPv4=127.0.0.1 ControlPort={m_camera.Port} UserName=admin Password={password} ArchiverIPv4=127.0.0.1");
            return m_session.Next<OnConnect>("OnConnect");
        }

        private EntityCaps Caps()
        {
            Assert.Equal(StatusCode.OK, Connect().StatusCode);
            m_session.Run($"caps {Unit}");
            var reply = m_session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
            Assert.Equal(StatusCode.OK, reply.StatusCode);
            return reply.UnitCaps;
        }

        /// <summary>
        /// Returns the number-th VideoStream under the single VideoEncoder. Single throws unless
        /// there is exactly one encoder, and ElementAt throws if there are too few streams.
        /// </summary>
        private static EntityCaps Stream(EntityCaps caps, int number)
        {
            return caps.SubEntities.Single(e => e.Type == EntityType.VideoEncoder).SubEntities.Where(s => s.Type == EntityType.VideoStream).ElementAt(number);
        }

        private StatusCode SetConfig(EntityCaps entity, string parameters)
        {
            // Returns only the status code; callers check the camera's Settings themselves.
            m_session.Run($"setconfig {Unit} {entity.Guid} {parameters}");
            return m_session.Next<OnSetConfigParams>("OnSetConfig").StatusCode;
        }

        [Fact]
        public void Connect_identifies_the_camera_by_its_mac_and_fails_unauthorized_on_a_wrong_password()
        {
            // A wrong password comes back Unauthorized, and that does not stop the next connect
            // from succeeding.
            Assert.Equal(StatusCode.Unauthorized, Connect("wrong").StatusCode);
            string unitGuid;
            m_session.Run($"connect - IPv4=127.0.0.1 ControlPort={m_camera.Port} UserName=admin Password=canon ArchiverIPv4=127.0.0.1");
            Assert.Equal(StatusCode.OK, m_session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
            Assert.Equal(Unit, unitGuid);
        }

        [Fact]
        public void Caps_read_the_h264_streams_bit_rate_mode_from_the_settings_page()
        {
            // Set before caps so the value the driver reads is known: dh00-0 at "0" must appear in
            // caps as variable bit rate. The request carrying el=dh00-0 shows that caps read this
            // setting.
            m_camera.Settings["dh00-0"] = "0";
            var stream = Stream(Caps(), 0);
            Assert.Contains(m_camera.Requests, r => r.Contains("el=dh00-0"));
            // Both flags are compared with ignoreCase true.
            Assert.Equal("true", stream.Params.GetPairOfType(ParameterType.EncoderVariableBitRate).Value, true);
            Assert.Equal("true", stream.Params.GetPairOfType(ParameterType.Stream_UseConstantBitRate).Value, true);
        }

        [Fact]
        public void Setconfig_writes_a_changed_bit_rate_mode_only()
        {
            var stream = Stream(Caps(), 0);
            Assert.Equal(StatusCode.OK, SetConfig(stream, "EncoderVariableBitRate=true"));
            Assert.Equal("0", m_camera.Settings["dh00-0"]);
            // Requests containing pt=4 are counted before and after a second, identical setconfig.
            // An unchanged count shows that a value the camera already holds is not written again.
            var writes = m_camera.Requests.Count(r => r.Contains("pt=4"));
            Assert.Equal(StatusCode.OK, SetConfig(stream, "EncoderVariableBitRate=true"));
            Assert.Equal(writes, m_camera.Requests.Count(r => r.Contains("pt=4")));
        }

        [Fact]
        public void A_setting_the_camera_does_not_hold_gives_unrecognized_parameter()
        {
            var stream = Stream(Caps(), 0);
            // The setting is removed after caps, so the driver already knows the stream and only
            // the write finds the setting missing.
            m_camera.Settings.Remove("dh00-0");
            Assert.Equal(StatusCode.UnrecognizedParameter, SetConfig(stream, "EncoderVariableBitRate=true"));
        }
    }
}
