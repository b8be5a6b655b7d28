/*
 * Tests the driver against a simulated camera that answers ONVIF, SUNAPI and the older cgi-bin
 * pages. The constructor creates one camera and one host session for each test, and Dispose
 * releases them. Caps connects and fetches the capabilities, whose sub-entities supply the GUIDs
 * that Command and SetConfig address. After each command the test checks the state the camera
 * recorded: SUNAPI moves and positions, focus mode, aux outputs, WiseStream, detection type and
 * ROIs. The model name given at connect picks the PTZ path: SNP-6320 uses SUNAPI and SNP-3302 the
 * cgi-bin pages.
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
    /// Driver 020 (Hanwha/Samsung, on 019 and 063): its jobs run from the example driver host
    /// against the SamsungCamera stand-in (ONVIF plus SUNAPI and the legacy cgi-bin pages) on
    /// 127.0.0.1. Each reply is awaited at most 20 s (HostSession).
    /// </summary>
    public class SamsungDriverTests : IDisposable
    {
        private const string Driver = "SamsungUnitDriver.dll";
        // 00000000-0000-0000-<70>-<the camera's MAC 00:11:22:33:44:55>.
        private const string Unit = "{00000000-0000-0000-0046-001122334455}";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh camera and
        /// session, and Dispose runs after each one.
        /// </summary>
        private readonly SamsungCamera m_camera = new SamsungCamera();
        private readonly HostSession m_session = new HostSession(Driver);

        public SamsungDriverTests()
        {
            // Only admin with 4321 is accepted, which is why Connect defaults the password to
            // 4321.
            m_camera.SetCredentials("admin", "4321");
            // The port comes from OnvifProxyTests.FreePort and reaches the driver as ControlPort
            // through m_camera.Port.
            m_camera.Start(IPAddress.Loopback, new[] { Onvif.OnvifProxyTests.FreePort() });
        }

        public void Dispose()
        {
            m_session.Dispose();
            m_camera.Dispose();
        }

        private OnConnect Connect(string password = "4321", string model = "SNP-6320")
        {
            // The unit GUID is "-" because it is unknown until the driver reads the camera's MAC;
            // the reply then names it, as the first test checks.
            m_session.Run($"connect - IPv4=127.0.0.1 ControlPort={m_camera.Port} UserName=admin Password={password} Manufacturer=Hanwha/Samsung ModelName={model} ArchiverIPv4=127.0.0.1");
            return m_session.Next<OnConnect>("OnConnect");
        }

        private EntityCaps Caps(string model = "SNP-6320")
        {
            Assert.Equal(StatusCode.OK, Connect(model: model).StatusCode);
            m_session.Run($"caps {Unit}");
            // Caps gets a wait of 40 instead of the default, since it queries several camera
            // interfaces.
            var reply = m_session.Next<OnGetCapabilitiesParams>("OnGetCapabilities", 40);
            Assert.Equal(StatusCode.OK, reply.StatusCode);
            return reply.UnitCaps;
        }

        private static EntityCaps Entity(EntityCaps caps, EntityType type)
        {
            // First throws when no sub-entity has that type, so a missing PTZ or encoder fails the
            // test at this point.
            return caps.SubEntities.First(e => e.Type == type);
        }

        private OnCommand Command(EntityCaps entity, string command)
        {
            m_session.Run($"command {Unit} {entity.Guid} {command}");
            return m_session.Next<OnCommand>("OnSendCommand");
        }

        private StatusCode SetConfig(EntityCaps entity, string parameters)
        {
            m_session.Run($"setconfig {Unit} {entity.Guid} {parameters}");
            return m_session.Next<OnSetConfigParams>("OnSetConfig").StatusCode;
        }

        [Fact]
        public void Connect_identifies_the_camera_by_its_mac_and_fails_unauthorized_on_a_wrong_password()
        {
            // A wrong password gives Unauthorized; the same session then connects with the
            // manufacturer given as plain "Samsung", so both manufacturer names are accepted.
            Assert.Equal(StatusCode.Unauthorized, Connect("wrong").StatusCode);
            string unitGuid;
            m_session.Run($"connect - IPv4=127.0.0.1 ControlPort={m_camera.Port} UserName=admin Password=4321 Manufacturer=Samsung ModelName=SNP-6320 ArchiverIPv4=127.0.0.1");
            Assert.Equal(StatusCode.OK, m_session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
            Assert.Equal(Unit, unitGuid);
        }

        [Fact]
        public void Sunapi_ptz_moves_and_reports_its_position()
        {
            var ptz = Entity(Caps(), EntityType.PtzMotor);
            Assert.Equal(StatusCode.OK, Command(ptz, "StartPanTilt PTZMotor_PanSpeed=50 PTZMotor_TiltSpeed=-20").StatusCode);
            // Entry 0 of ContinuousMoves is anything but "stop" while moving and "stop" after
            // StopPanTilt.
            Assert.NotEqual("stop", m_camera.Sunapi.ContinuousMoves[0]);
            Assert.Equal(StatusCode.OK, Command(ptz, "StopPanTilt").StatusCode);
            Assert.Equal("stop", m_camera.Sunapi.ContinuousMoves[0]);
            // Positions are sent in hundredths: pan 5000 reads back as 50.00 and zoom 200 as 2.00.
            Assert.Equal(StatusCode.OK, Command(ptz, "OnUnitGotoAbsolutePosition PanPosition=5000 TiltPosition=1000 ZoomPosition=200").StatusCode);
            var position = Command(ptz, "OnUnitGetCurrentPosition");
            Assert.Equal("50.00", position.Params.Single(p => p.ParamEnum == ParameterType.PAN_POSITION).Value);
            Assert.Equal("2.00", position.Params.Single(p => p.ParamEnum == ParameterType.ZOOM_POSITION).Value);
        }

        [Fact]
        public void A_legacy_ptz_head_moves_relatively_through_the_cgi_bin_pages()
        {
            var ptz = Entity(Caps("SNP-3302"), EntityType.PtzMotor);
            // Pan entry [0][0] starts at 20; a relative pan of 1000 hundredths adds 10, giving
            // 30.00, and a tilt of 500 gives 5.00.
            m_camera.Sunapi.Positions[0][0] = 20;
            Assert.Equal(StatusCode.OK, Command(ptz, "GoToRelativePosition PanPosition=1000 TiltPosition=500 ZoomPosition=0").StatusCode);
            // The move must go through /cgi-bin/ptz.cgi, since this model takes the legacy path.
            Assert.Contains(m_camera.Requests, r => r.StartsWith("/cgi-bin/ptz.cgi?mode=", StringComparison.Ordinal));
            var position = Command(ptz, "OnUnitGetCurrentPosition");
            Assert.Equal("30.00", position.Params.Single(p => p.ParamEnum == ParameterType.PAN_POSITION).Value);
            Assert.Equal("5.00", position.Params.Single(p => p.ParamEnum == ParameterType.TILT_POSITION).Value);
        }

        [Fact]
        public void The_simple_focus_encoder_command_and_the_aux_commands_go_to_their_sunapi_pages()
        {
            var caps = Caps();
            // SimpleFocus goes to the unit's own GUID as an output trigger, not to the PTZ entity.
            Assert.Equal(StatusCode.OK, Command(caps, "OnOutputTrigger InputPortCommand=SimpleFocus").StatusCode);
            Assert.Equal("SimpleFocus", m_camera.FocusMode);
            var ptz = Entity(caps, EntityType.PtzMotor);
            Assert.Equal(StatusCode.OK, Command(ptz, "SetAux SpecificCommandValue=1").StatusCode);
            // Single shows that exactly one aux output was touched; SetAux turns it On and
            // ClearAux turns it Off.
            Assert.Equal("On", m_camera.Aux.Values.Single());
            Assert.Equal(StatusCode.OK, Command(ptz, "ClearAux SpecificCommandValue=1").StatusCode);
            Assert.Equal("Off", m_camera.Aux.Values.Single());
        }

        [Fact]
        public void Caps_add_the_vendor_motion_ptz_and_specific_capabilities_from_sunapi()
        {
            var caps = Caps();
            // Features carries the manufacturer string given at connect.
            Assert.Equal("Hanwha/Samsung", caps.Params.GetPairOfType(ParameterType.Features).Value);
            var encoder = Entity(caps, EntityType.VideoEncoder);
            // MaxNumberRoi and the VendorSpecificCaps XML come from the SUNAPI queries made during
            // caps.
            Assert.Equal("2", encoder.Params.GetPairOfType(ParameterType.MaxNumberRoi).Value);
            Assert.Contains("<WizeStreamSupported>true</WizeStreamSupported>", encoder.Params.GetPairOfType(ParameterType.VendorSpecificCaps).Value);
            Assert.Contains("<AutoRunSupported>true</AutoRunSupported>", encoder.Params.GetPairOfType(ParameterType.VendorSpecificCaps).Value);
            Assert.Equal("true", Entity(caps, EntityType.PtzMotor).Params.GetPairOfType(ParameterType.PtzPan).Value);
            // The driver turns the camera's motion detection on when it finds it off.
            Assert.Equal("MotionDetection", m_camera.DetectionType);
        }

        [Fact]
        public void Setconfig_of_the_vendor_specific_config_sets_wisestream_and_the_auto_run()
        {
            var encoder = Entity(Caps(), EntityType.VideoEncoder);
            // The whole VendorSpecificConfig value is wrapped in double quotes so that the host
            // command line keeps it as one parameter despite the space inside AutoRunConfig.
            var config = "\"VendorSpecificConfig=<SunapiVideoEncoderSpecificXmlConfig><Ptz><AutoRunConfig Mode='Off'/></Ptz>" +
                         "<WiseStreamMode>Low</WiseStreamMode></SunapiVideoEncoderSpecificXmlConfig>\"";
            Assert.Equal(StatusCode.OK, SetConfig(encoder, config));
            Assert.Equal("Low", m_camera.WiseStream);
            Assert.Equal("Off", m_camera.Sunapi.AutoRunMode);
        }

        [Fact]
        public void Setconfig_of_a_stream_switches_the_hardware_motion_detection()
        {
            var caps = Caps();
            var stream = Entity(caps, EntityType.VideoEncoder).SubEntities.First(e => e.Type == EntityType.VideoStream);
            // MotionHardwareEnabled=false sets the camera's detection type to Off even though
            // MotionDetection stays true.
            Assert.Equal(StatusCode.OK, SetConfig(stream, "MotionDetection=true MotionHardwareEnabled=false"));
            Assert.Equal("Off", m_camera.DetectionType);
        }

        [Fact]
        public void A_motion_zone_keeps_its_x_and_y_fractions_apart()
        {
            var stream = Entity(Caps(), EntityType.VideoEncoder).SubEntities.First(e => e.Type == EntityType.VideoStream);
            // The config is built as an object instead of a command line so that its parameters
            // can carry zone index 1.
            var config = new SetConfigParams { EntityGuid = stream.Guid };
            config.Params.Add(new ParamValuePair(ParameterType.MotionDetection, true));
            config.Params.Add(new ParamValuePair(ParameterType.MotionHardwareEnabled, true));
            config.Params.Add(new ParamValuePair(ParameterType.MotionDetectEnabled, 1, true));
            // The coordinates are x 0.1, y 0.5, then 0.2, 0.6; scaled, x 0.1 becomes 192 and y 0.5
            // becomes 540, so swapped fractions would break the "192,540," prefix.
            config.Params.Add(new ParamValuePair(ParameterType.MotionRoiCoordinates, 1, "0.1,0.5,0.2,0.6"));
            // The XML is passed straight to Driver.SetConfig with the unit GUID and 1, and the
            // reply still arrives as OnSetConfig through the session.
            m_session.Host.Driver.SetConfig(Unit, XmlInterfaceHelpers.SerializeObject(config), 1);
            Assert.Equal(StatusCode.OK, m_session.Next<OnSetConfigParams>("OnSetConfig").StatusCode);
            // The camera's ROI range is 0..1919 by 0..1079.
            Assert.StartsWith("192,540,", m_camera.Rois["1"]);
        }

        [Fact]
        public void Setconfig_of_an_encoder_sets_its_image_brightness_through_onvif_imaging()
        {
            var encoder = Entity(Caps(), EntityType.VideoEncoder);
            Assert.Equal(StatusCode.OK, SetConfig(encoder, "VideoInput_Brightness=80"));
            // Brightness 80 goes through ONVIF imaging, not SUNAPI, and the camera stores it as a
            // float.
            Assert.Equal(80f, m_camera.Onvif.Brightness);
        }

        [Fact]
        public void A_unit_that_does_not_answer_gives_a_communication_failure()
        {
            // The port is read before the camera is disposed so that the connect targets a port
            // with nothing listening; the wait of 40 allows for the failed attempts.
            var port = m_camera.Port;
            m_camera.Dispose();
            m_session.Run($"connect - IPv4=127.0.0.1 ControlPort={port} UserName=admin Password=4321 Manufacturer=Samsung ModelName=SNP-6320 ArchiverIPv4=127.0.0.1");
            Assert.Equal(StatusCode.CommunicationFailure, m_session.Next<OnConnect>("OnConnect", 40).StatusCode);
        }
    }
}
