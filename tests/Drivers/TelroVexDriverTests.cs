/*
 * Runs driver jobs through a HostSession against a TelroVexEncoder listening on loopback. Each
 * test then checks the deserialized replies the host received and what the encoder recorded: its
 * request log, values read back through Get, its reset count and serial bytes. Most tests run
 * connect and then caps through ConnectAndGetCaps before issuing commands or config. Entities are
 * addressed by the fixed GUID constants, which all end in the same twelve hex digits as the unit.
 * Each test owns its encoder and session in using blocks, and disposing the encoder partway
 * through is how a unit that stops answering is produced.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using Devices;
using UnitDriverBase;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 035 (DrasaNo / "Mango" encoders: XML pages over HTTP, RTSP addresses, virtual serial
    /// over TCP): its jobs run from the example driver host against the TelroVexEncoder stand-in on
    /// 127.0.0.1. Each reply is awaited at most 20 s (HostSession).
    /// </summary>
    public class TelroVexDriverTests
    {
        /// <summary>
        /// HostSession combines this file name with the test's base directory, so the driver must
        /// be copied next to the test assembly.
        /// </summary>
        private const string Driver = "TelroVex.dll";
        /// <summary>
        /// The quote characters are part of the value, so the model name with its spaces and
        /// parenthesis reaches the space-separated connect line as one ModelName token.
        /// </summary>
        private const string Model = "\"Raven-HX104 (Single Input)\"";
        /// <summary>
        /// The last twelve hex digits, 000f7c350001, are the MAC the encoder reports
        /// (00:0F:7C:35:00:01, checked in the config test), and connect returns this GUID as the
        /// unit's name.
        /// </summary>
        private const string Unit = "{00000000-0000-0000-0000-000f7c350001}";
        /// <summary>
        /// The two stream GUIDs below differ from this one only in the third group: 0001 for the
        /// H.264 stream and 0002 for the MJPEG stream, in the order the capabilities list the
        /// codecs.
        /// </summary>
        private const string Encoder = "{00000001-0000-0000-0000-000f7c350001}";
        private const string H264Stream = "{00000001-0000-0001-0000-000f7c350001}";
        private const string MjpegStream = "{00000001-0000-0002-0000-000f7c350001}";
        private const string InputPin = "{00000071-0000-0000-0000-000f7c350001}";
        private const string OutputPin = "{00000081-0000-0000-0000-000f7c350001}";
        private const string SerialPort = "{00000061-0000-0000-0000-000f7c350001}";

        /// <summary>The serial port on a free port, unless the driver's fixed one (22344) is asked for.</summary>
        private static TelroVexEncoder StartEncoder(int serialPort = 0)
        {
            var encoder = new TelroVexEncoder();
            // The port array is {0, serialPort}, and 0 in the serial slot means a free port per
            // the summary above; tests read the encoder's control port back through encoder.Port
            // instead of fixing it.
            encoder.Start(IPAddress.Loopback, new[] { 0, serialPort });
            return encoder;
        }

        private static string ConnectLine(int port, string password = "admin", string model = Model)
        {
            // The defaults produce a connect that succeeds, and tests override only the password
            // or the model to reach the individual failure codes.
            return $"connect - IPv4=127.0.0.1 ControlPort={port} UserName=admin Password={password} ModelName={model} ArchiverIPv4=127.0.0.1";
        }

        private static void ConnectAndGetCaps(HostSession session, TelroVexEncoder encoder)
        {
            session.Run(ConnectLine(encoder.Port));
            // Both steps are asserted OK here, so a later failure points at the step under test
            // and not at the setup.
            Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect").StatusCode);
            session.Run("caps " + Unit);
            Assert.Equal(StatusCode.OK, session.Next<OnGetCapabilitiesParams>("OnGetCapabilities").StatusCode);
        }

        private static OnCommand Command(HostSession session, string entity, string command)
        {
            session.Run($"command {Unit} {entity} {command}");
            // Command replies come back under the OnSendCommand callback, not under the command's
            // own name, and Next discards any other callback received before it, including events.
            return session.Next<OnCommand>("OnSendCommand");
        }

        private static OnSetConfigParams SetConfig(HostSession session, string entity, string pairs)
        {
            // pairs is passed through unchanged as space-separated Name=Value tokens, and several
            // settings can go in one call.
            session.Run($"setconfig {Unit} {entity} {pairs}");
            return session.Next<OnSetConfigParams>("OnSetConfig");
        }

        [Fact]
        public void Connect_reads_the_network_settings_and_names_the_unit_by_its_mac()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                session.Run(ConnectLine(encoder.Port));
                string unitGuid;
                // unitGuid is the first value of the callback, taken by the out overload of Next.
                Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
                Assert.Equal(Unit, unitGuid);
                // The connect makes exactly one request: a read of the network settings page,
                // which is where the MAC comes from.
                Assert.Equal(new[] { "GET /user/NetworkSettings.xml" }, encoder.Requests);
            }
        }

        [Fact]
        public void Connect_with_a_wrong_password_an_unknown_model_or_to_a_unit_that_does_not_answer_fails()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                // The wrong password is tried first so that Requests is still empty from the start
                // of the test when it is checked.
                session.Run(ConnectLine(encoder.Port, password: "wrong"));
                Assert.Equal(StatusCode.UnitConnectionFailure, session.Next<OnConnect>("OnConnect").StatusCode);
                Assert.Empty(encoder.Requests);

                // The encoder is still running here, so this step gets the model-specific code and
                // not a connection failure.
                session.Run(ConnectLine(encoder.Port, model: "Raven-HX999"));
                Assert.Equal(StatusCode.UnitModelNotSupported, session.Next<OnConnect>("OnConnect").StatusCode);

                encoder.Dispose();
                // After Dispose nothing listens on that port, and only a non-OK status is required
                // here, unlike the exact codes above.
                session.Run(ConnectLine(encoder.Port));
                Assert.NotEqual(StatusCode.OK, session.Next<OnConnect>("OnConnect").StatusCode);
            }
        }

        [Fact]
        public void Capabilities_carry_the_input_state_network_settings_and_codec_of_the_video_standard()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                session.Run(ConnectLine(encoder.Port));
                Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect").StatusCode);
                session.Run("caps " + Unit);
                var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
                Assert.Equal(StatusCode.OK, caps.StatusCode);

                var unit = caps.UnitCaps;
                // Parameter values arrive as strings, which is why the DHCP flag is compared as
                // "false".
                Assert.Equal("255.255.255.0", unit.Params[ParameterType.SubnetMask].Value);
                Assert.Equal("false", unit.Params[ParameterType.E_Device_DHCPEnabled].Value);
                // The stand-in reports four PAL channels; the single-input model keeps channel 1.
                var encoderCaps = unit.SubEntities.Single(e => e.Type == EntityType.VideoEncoder);
                Assert.Equal("pal", encoderCaps.Params[ParameterType.MediaMode].Value);
                // The codecs are listed h264 first and mjpeg second, which matches the third group
                // of the H264Stream and MjpegStream GUIDs.
                Assert.Equal(new[] { "h264", "mjpeg" }, encoderCaps.SubEntities.Select(s => s.Params[ParameterType.VideoInput_Stream_Codec].Value));
                // TTL input 0 at "0" is pin 1 "close".
                Assert.Equal("close", unit.SubEntities.Single(e => e.Type == EntityType.InputPin).Params[ParameterType.CurrentState].Value);
                // Requests accumulates across connect and caps: the first NetworkSettings read
                // belongs to the connect and the remaining four to the capability read, in that
                // order.
                Assert.Equal(
                    new[] { "GET /user/NetworkSettings.xml", "GET /user/GetTTLStatus.xml", "GET /user/NetworkSettings.xml", "GET /user/AnalogVideoSettings.xml", "GET /user/TTL_STATUS.xml" },
                    encoder.Requests);
            }
        }

        [Fact]
        public void Capabilities_of_a_unit_that_stopped_answering_report_the_failed_request()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                session.Run(ConnectLine(encoder.Port));
                Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect").StatusCode);
                // The connect has already succeeded, so only the capability read meets the stopped
                // encoder and reports the specific RequestTimeout code.
                encoder.Dispose();
                session.Run("caps " + Unit);
                Assert.Equal(StatusCode.RequestTimeout, session.Next<OnGetCapabilitiesParams>("OnGetCapabilities").StatusCode);
            }
        }

        [Fact]
        public void Stream_uri_is_the_rtsp_address_of_the_stream_codec_with_its_converted_parameters()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, encoder);

                var reply = Command(session, MjpegStream, "OnStreamUriRequest");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                // Without parameters the path is port 554, the codec name and cam=0 for the
                // model's single channel.
                Assert.Equal("rtsp://127.0.0.1:554/mjpeg?cam=0", reply.Params.Single(p => p.ParamEnum == ParameterType.StreamPath).Value);

                // PAL base 25 / 12.5 fps = frame divisor 2; kbit/s to bit/s; 50 % on 1..99 = 50.
                reply = Command(session, H264Stream, "OnStreamUriRequest E_GenericStreamProfile_TransportProtocol=multicast_udp FRAMERATE=12.5 BITRATE=512 QUALITY=50 E_StreamType=Primary");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                // multicast_udp puts "?multicast/" in front of the codec, and the converted values
                // follow cam=0 as framerate, const_bitrate and q.
                Assert.Equal("rtsp://127.0.0.1:554/?multicast/h264?cam=0&framerate=2&const_bitrate=512000&q=50", reply.Params.Single(p => p.ParamEnum == ParameterType.StreamPath).Value);
            }
        }

        [Fact]
        public void Ping_reads_the_unit_and_fails_once_it_stops_answering()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, encoder);
                // "-" in the entity position addresses the unit itself and not one of its
                // entities.
                Assert.Equal(StatusCode.OK, Command(session, "-", "OnUnitPing").StatusCode);
                encoder.Dispose();
                // The same command fails once the encoder is disposed, so the ping must query the
                // unit and not return a cached result.
                Assert.NotEqual(StatusCode.OK, Command(session, "-", "OnUnitPing").StatusCode);
            }
        }

        [Fact]
        public void Reboot_calls_the_reset_cgi_once()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, encoder);
                Assert.Equal(StatusCode.OK, Command(session, "-", "OnUnitReboot").StatusCode);
                // Both reboots report OK, yet the encoder counts a single reset, so the second
                // request does not reach the reset CGI.
                Assert.Equal(StatusCode.OK, Command(session, "-", "OnUnitReboot").StatusCode);
                Assert.Equal(1, encoder.Resets);
            }
        }

        [Fact]
        public void Config_writes_the_output_pin_analog_video_and_network_pages_back_to_the_unit()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, encoder);

                Assert.Equal(StatusCode.OK, SetConfig(session, OutputPin, "CurrentState=close").StatusCode);
                // Output "close" is written as "1", while capabilities report input "0" as
                // "close", so the two directions use opposite values.
                Assert.Equal("1", encoder.Get("TTL_Status/OUTPUT_TTLS/TTL_OUT/status/value"));

                Assert.Equal(StatusCode.OK, SetConfig(session, Encoder, "E_VideoChannelBrightness=80 E_VideoChannelHue=100").StatusCode);
                Assert.Equal("80", encoder.Get("AnalogVideoSettings/Channel/Brightness/value"));
                // Brightness 80 is stored as 80 but Hue 100 is stored as 50, so the two settings
                // are not converted the same way.
                Assert.Equal("50", encoder.Get("AnalogVideoSettings/Channel/Hue/value"));

                // The mask is made contiguous before it is written; the other settings are kept.
                Assert.Equal(StatusCode.OK, SetConfig(session, "-", "SubnetMask=255.255.0.3 DefaultGateway=127.0.0.2").StatusCode);
                Assert.Equal("255.255.0.0", encoder.Get("NetworkSettings/SubnetMask/value"));
                Assert.Equal("127.0.0.2", encoder.Get("NetworkSettings/DefaultGateway/value"));
                // The MAC read at connect is written back unchanged alongside the new mask and
                // gateway.
                Assert.Equal("00:0F:7C:35:00:01", encoder.Get("NetworkSettings/MAC_Address/value"));

                var reply = SetConfig(session, H264Stream, "E_GenericStreamProfile_FrameRate=15");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                // A frame-rate change on a stream is reported as needing a stream restart rather
                // than taking effect on the running stream.
                Assert.True(reply.StreamNeedsToBeRestarted);
            }
        }

        [Fact]
        public void Input_pin_changes_reach_the_host_once_the_unit_is_ready()
        {
            // The event server is one per process (port 8008) and keeps the first driver that
            // registered: start it afresh for this session's driver.
            EventHttpServer.Instance.CleanUpServerForTests();
            // The finally block resets the server even when an assertion fails, so later tests can
            // register their own driver.
            try
            {
                using (var encoder = StartEncoder())
                using (var session = new HostSession(Driver))
                {
                    ConnectAndGetCaps(session, encoder);
                    // OnUnitReady configures the unit's event posting, and the four values below
                    // are what it wrote to the encoder.
                    Assert.Equal(StatusCode.OK, Command(session, "-", "OnUnitReady").StatusCode);
                    Assert.Equal("true", encoder.Get("VideoAnalyticsEventManager/PostEvent1/checked"));
                    Assert.Equal("127.0.0.1", encoder.Get("VideoAnalyticsEventManager/PostEvent1/value"));
                    Assert.Equal(EventHttpServer.Instance.GetPort().ToString(), encoder.Get("VideoAnalyticsEventManager/Port/value"));
                    // new Guid(Unit) prints in lowercase without braces, so the URI does not carry
                    // the Unit constant as written.
                    Assert.Equal("/mangoevents?guid=" + new Guid(Unit), encoder.Get("VideoAnalyticsEventManager/PostEventURI/value"));

                    // Raising TTL input 0 to "1" is the reverse of the "0"/"close" reading in
                    // capabilities, so the event must report "open".
                    Assert.Single(encoder.SetInput(0, "1"));
                    OnEvent ev;
                    string unitGuid;
                    do
                    {
                        // Other events are skipped until the pin change arrives; each wait lasts
                        // at most 10 s, and Next throws TimeoutException when nothing comes.
                        ev = session.Next<OnEvent>("OnEvent", out unitGuid, 10);
                    }
                    while (ev.EventType != EventType.AlarmInputPinChanged);
                    Assert.Equal(Unit, unitGuid);
                    // TTL input 0 is reported against the InputPin entity GUID.
                    Assert.Equal(new Guid(InputPin), ev.EntityGuid);
                    Assert.Equal("open", ev.Params[ParameterType.CurrentState].Value);
                }
            }
            finally
            {
                EventHttpServer.Instance.CleanUpServerForTests();
            }
        }

        [Fact]
        public void Serial_port_sends_its_settings_word_when_started()
        {
            // 22344 is the driver's fixed serial port per StartEncoder's summary, so the encoder
            // must listen there for the driver to connect.
            using (var encoder = StartEncoder(22344))
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, encoder);
                // Settings taken before the start go into the 4-byte word sent on connection:
                // 19200 baud (code 6), rs232 (port 0), 8 data bits, 1 stop bit, even parity (2 << 21).
                Assert.Equal(StatusCode.OK, SetConfig(session, SerialPort, "E_DeviceSerialPortBaud=19200 E_DeviceSerialPortParity=even").StatusCode);
                Assert.Equal(StatusCode.OK, Command(session, SerialPort, "OnFullStreamStart").StatusCode);
                var deadline = DateTime.UtcNow.AddSeconds(5);
                // The settings word arrives asynchronously after the stream start, so the test
                // polls for up to 5 s, with 0 meaning nothing has been received yet.
                while (encoder.SerialSettings == 0 && DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(50);
                }
                // 6 | (2 << 21) = 6 + 4194304 = 4194310, so rs232, 8 data bits and 1 stop bit all
                // contribute zero bits to the word.
                Assert.Equal(6u | (2u << 21), encoder.SerialSettings);

                Assert.Equal(StatusCode.OK, Command(session, SerialPort, "OnFullStreamStop").StatusCode);
            }
        }

        [Fact]
        public void Serial_data_reaches_the_encoder_and_its_echo_comes_back_as_an_event()
        {
            using (var encoder = StartEncoder(22344))
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session, encoder);
                Assert.Equal(StatusCode.OK, Command(session, SerialPort, "OnFullStreamStart").StatusCode);
                var deadline = DateTime.UtcNow.AddSeconds(5);
                // The settings word is sent on connection, so its arrival shows the TCP link is up
                // before any data is sent.
                while (encoder.SerialSettings == 0 && DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(50);
                }

                // The echo may come before the command's reply, which Next would skip: it is
                // taken as the host gets it.
                var echoes = new System.Collections.Concurrent.BlockingCollection<object[]>();
                // The handler is attached before the send, so the echo is caught even if it
                // arrives before the command's reply; values[1] is the serialized event XML, and
                // the text GenericData selects the echo.
                session.Host.Received += (name, values) =>
                {
                    if (name == "OnEvent" && ((string)values[1]).Contains("GenericData"))
                    {
                        echoes.Add(values);
                    }
                };
                Assert.Equal(StatusCode.OK, Command(session, SerialPort, "OnSerialDataSend hexData=0A1B2C3D").StatusCode);
                object[] values;
                // The test waits up to 10000 ms, and false here means the echo never arrived.
                Assert.True(echoes.TryTake(out values, 10000));
                // The echo bypassed Next, so it is deserialized here by the same helper Next uses.
                var echo = (OnEvent)XmlInterfaceHelpers.XMLDeSerializeObject((string)values[1]);
                Assert.Equal(Unit, values[0]);
                Assert.Equal(new Guid(SerialPort), echo.EntityGuid);
                // Both directions carry the four bytes parsed from the hexData text "0A1B2C3D".
                Assert.Equal(new byte[] { 0x0A, 0x1B, 0x2C, 0x3D }, echo.hexData);
                Assert.Equal(new byte[] { 0x0A, 0x1B, 0x2C, 0x3D }, encoder.SerialReceived);
            }
        }
    }
}
