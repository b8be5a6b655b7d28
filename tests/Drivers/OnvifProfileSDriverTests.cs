/*
 * Tests that drive the ONVIF Profile S unit driver against one OnvifDevice with profile PTZ spaces
 * enabled. The constructor starts the device on a free port, and xUnit builds a new instance per
 * test, so each test gets a fresh device and host session. Both are released in Dispose. Connect
 * identifies the camera model and can add credentials, and Caps asserts OK at each step. Command
 * and SetConfig send entity GUIDs exactly as written, so the constants must already be in the form
 * the host expects. Tests set device state before or between driver calls and then read it back
 * from m_device.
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
    /// Driver 016 (ONVIF Profile S, on 059/060): its jobs run from the example driver host against
    /// the ONVIF device stand-in on 127.0.0.1. Each reply is awaited at most 20 s (HostSession).
    /// </summary>
    public class OnvifProfileSDriverTests : IDisposable
    {
        private const string Driver = "OnvifProfileSUnitDriver.dll";
        // 00000000-0000-0000-<78>-<the camera's MAC 00:11:22:33:44:55>.
        private const string Unit = "{00000000-0000-0000-004e-001122334455}";
        /// <summary>
        /// The stream and PTZ entity GUIDs the driver builds for this camera, written without
        /// braces and sent verbatim by Command and SetConfig.
        /// </summary>
        private const string Stream1 = "00000001-0000-0001-004e-001122334455";
        private const string Ptz = "00000091-0000-0000-004e-001122334455";

        private readonly OnvifDevice m_device = new OnvifDevice { ProfilePtzSpaces = true };
        /// <summary>
        /// The session is created with the instance, so the host runs before the device starts in
        /// the constructor.
        /// </summary>
        private readonly HostSession m_session = new HostSession(Driver);

        public OnvifProfileSDriverTests()
        {
            m_device.Start(IPAddress.Loopback, new[] { Onvif.OnvifProxyTests.FreePort() });
        }

        public void Dispose()
        {
            // The session is released before the device, so the host is gone before the camera
            // stops answering.
            m_session.Dispose();
            m_device.Dispose();
        }

        private OnConnect Connect(string credentials = "")
        {
            // With no credentials the line ends in a space. Tests that set credentials pass them
            // here as extra connect parameters.
            m_session.Run($"connect - IPv4=127.0.0.1 ControlPort={m_device.Port} ModelName=OnvifProfileS {credentials}");
            return m_session.Next<OnConnect>("OnConnect");
        }

        private EntityCaps Caps()
        {
            Assert.Equal(StatusCode.OK, Connect().StatusCode);
            m_session.Run($"caps {Unit}");
            // Unlike the generic driver tests, the caps reply here uses the default wait.
            var reply = m_session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
            Assert.Equal(StatusCode.OK, reply.StatusCode);
            return reply.UnitCaps;
        }

        private OnCommand Command(string entity, string command)
        {
            m_session.Run($"command {Unit} {entity} {command}");
            return m_session.Next<OnCommand>("OnSendCommand");
        }

        private StatusCode SetConfig(string entity, string parameters)
        {
            m_session.Run($"setconfig {Unit} {entity} {parameters}");
            return m_session.Next<OnSetConfigParams>("OnSetConfig").StatusCode;
        }

        [Fact]
        public void Connect_identifies_the_camera_by_its_mac()
        {
            string unitGuid;
            m_session.Run($"connect - IPv4=127.0.0.1 ControlPort={m_device.Port} ModelName=OnvifProfileS");
            Assert.Equal(StatusCode.OK, m_session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
            Assert.Equal(Unit, unitGuid);
        }

        [Fact]
        public void Connect_with_a_username_token_and_fails_unauthorized_on_a_wrong_password()
        {
            // Credentials are set after the device has started, and the next connect already has
            // to honour them.
            m_device.SetCredentials("admin", "secret");
            Assert.Equal(StatusCode.Unauthorized, Connect("UserName=admin Password=wrong").StatusCode);
            // The same session connects again after the refusal, so a failed connect must not
            // block a later one.
            Assert.Equal(StatusCode.OK, Connect("UserName=admin Password=secret").StatusCode);
        }

        [Fact]
        public void Caps_map_each_profile_to_a_stream_with_its_encoder_options_and_add_network_and_ptz()
        {
            var caps = Caps();
            Assert.Equal("127.0.0.1", caps.Params.GetPairOfType(ParameterType.IpAddress).Value);
            // The device answers the gateway query with its default gateway, which caps report as
            // a unit parameter.
            Assert.Equal("127.0.0.254", caps.Params.GetPairOfType(ParameterType.Gateway).Value);
            Assert.Equal("OnvifStandIn", caps.Params.GetPairOfType(ParameterType.Brand_ModelName).Value);
            var encoder = caps.SubEntities.Single(e => e.Type == EntityType.VideoEncoder);
            // Each device profile becomes one stream under a single encoder, named in profile
            // order.
            Assert.Equal(new[] { "H264 Onvif Video Stream 1", "H264 Onvif Video Stream 2" }, encoder.SubEntities.Select(s => s.Name));
            // The first stream lists every resolution the encoder offers, comma-separated, while
            // the second reports only its current resolution.
            Assert.Equal("1920x1080,640x360", encoder.SubEntities[0].Params.GetPairOfType(ParameterType.VideoInputResolution).Value);
            Assert.Equal("640x360", encoder.SubEntities[1].Params.GetPairOfType(ParameterType.VideoInput_Stream_Resolution).Value);
            var ptz = caps.SubEntities.Single(e => e.Type == EntityType.PtzMotor);
            Assert.Equal("true", ptz.Params.GetPairOfType(ParameterType.Pan).Value);
            // The preset count from caps is the limit that the full-preset test fills.
            Assert.Equal("16", ptz.Params.GetPairOfType(ParameterType.PresetCount).Value);
            // No audio encoder entity is built, because the device offers no audio.
            Assert.DoesNotContain(caps.SubEntities, e => e.Type == EntityType.AudioEncoder);
        }

        [Fact]
        public void Caps_still_read_the_device_information_after_the_camera_refuses_the_gateway_query()
        {
            // With no gateway the device refuses the gateway query, and caps must still succeed
            // and simply omit the Gateway parameter.
            m_device.Gateway = null;
            var caps = Caps();
            Assert.False(caps.Params.Contains(ParameterType.Gateway));
            Assert.Equal("Lantedor Test", caps.Params.GetPairOfType(ParameterType.Manufacturer).Value);
        }

        [Fact]
        public void Setconfig_writes_the_video_encoder_configuration()
        {
            Caps();
            // The GOP size is sent along with the other settings but not checked; only width and
            // frame rate are read back from profile_1.
            Assert.Equal(StatusCode.OK, SetConfig(Stream1, "VideoInputResolution=640x360 VideoInputFpsLimit=15 VideoInputGopSize=20"));
            var profile = m_device.Profiles.Single(p => p.Token == "profile_1");
            Assert.Equal(640, profile.Width);
            Assert.Equal(15, profile.FrameRate);
        }

        [Fact]
        public void Setconfig_writes_the_address_and_the_gateway()
        {
            Caps();
            Assert.Equal(StatusCode.OK, SetConfig(Unit, "IpAddress=127.0.0.2 SubnetMask=255.255.0.0 Dhcp=false Gateway=127.0.0.253"));
            Assert.Equal("127.0.0.2", m_device.ManualAddress);
            Assert.Equal(16, m_device.PrefixLength);
            Assert.Equal(false, m_device.Dhcp);
            Assert.Equal("127.0.0.253", m_device.Gateway);
        }

        [Fact]
        public void Stream_uri_is_the_profiles_rtsp_uri_at_the_connect_address()
        {
            Caps();
            // This driver's stream-URI command uses VideoConnectionType and answers in the
            // StreamURI parameter, unlike the generic driver.
            var reply = Command(Stream1, "OnStreamUriRequest VideoConnectionType=rtsp_tcp");
            Assert.Equal(StatusCode.OK, reply.StatusCode);
            Assert.Equal($"rtsp://127.0.0.1:{m_device.Port}/profile_1", reply.Params.Single(p => p.ParamEnum == ParameterType.StreamURI).Value);
        }

        [Fact]
        public void Ping_reads_the_camera_and_reboot_is_sent()
        {
            Caps();
            Assert.Equal(StatusCode.OK, Command(Unit, "OnUnitPing").StatusCode);
            Assert.Equal(StatusCode.OK, Command(Unit, "OnUnitReboot").StatusCode);
        }

        [Fact]
        public void Continuous_pan_tilt_moves_and_stops_the_camera()
        {
            Caps();
            // Moving must already be true when the reply comes back, so this driver finishes the
            // camera call before answering.
            Assert.Equal(StatusCode.OK, Command(Ptz, "StartPanTilt PAN_TILT_COMMAND=50 PAN_TILT_TRAVELTIME=-20").StatusCode);
            Assert.True(m_device.Moving);
            Assert.Equal(StatusCode.OK, Command(Ptz, "StopPanTilt").StatusCode);
            Assert.False(m_device.Moving);
        }

        [Fact]
        public void Presets_are_set_recalled_and_cleared_as_Omni_presets()
        {
            Caps();
            // The position is set directly on the device, so the stored preset has to capture Pan
            // 0.5.
            m_device.Position = new OnvifDevice.PtzPosition { Pan = 0.5f };
            Assert.Equal(StatusCode.OK, Command(Ptz, "OnUnitSetPresetPosition PRESET_NUMBER=3").StatusCode);
            // The preset number is stored under the driver's own preset name for that number,
            // which later goto and delete commands look up.
            Assert.Contains("Omni3", m_device.Presets.Keys);
            // The position is reset before the goto, so Pan returning to 0.5 can only come from
            // the recalled preset.
            m_device.Position = new OnvifDevice.PtzPosition();
            Assert.Equal(StatusCode.OK, Command(Ptz, "OnUnitGotoPresetPosition PRESET_NUMBER=3").StatusCode);
            Assert.Equal(0.5f, m_device.Position.Pan);
            Assert.Equal(StatusCode.OK, Command(Ptz, "OnUnitDeletePresetPosition PRESET_NUMBER=3").StatusCode);
            Assert.DoesNotContain("Omni3", m_device.Presets.Keys);
        }

        [Fact]
        public void A_full_camera_loses_its_first_foreign_preset_to_a_new_one()
        {
            // 16 presets fill the device to the count caps report, and none of them carries the
            // driver's naming.
            for (var i = 0; i < 16; i++)
                m_device.Presets["preset" + i] = new OnvifDevice.PtzPosition();
            Caps();
            // Setting preset 5 on the full device has to free a slot: preset0, the first preset
            // not named by the driver, is removed and the new one is added.
            Assert.Equal(StatusCode.OK, Command(Ptz, "OnUnitSetPresetPosition PRESET_NUMBER=5").StatusCode);
            Assert.DoesNotContain("preset0", m_device.Presets.Keys);
            Assert.Contains("Omni5", m_device.Presets.Keys);
        }
    }
}
