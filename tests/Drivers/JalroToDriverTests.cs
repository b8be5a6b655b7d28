/*
 * Drives the serial and video encoder driver through a HostSession against a JalroToEncoder
 * started on loopback. The tests check both the driver's replies and what the encoder recorded:
 * its MxIp requests, web page requests, serial frames and UART variables. MPEG-2 tests connect
 * with model C-23e and read caps before sending commands, while H.264 tests use the model name
 * H264-Encoder. Replies are awaited with explicit timeouts, mostly 10 s. SilentUnit binds a socket
 * that never answers, which lets tests make the driver's requests go unanswered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Devices;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// The Siqura driver's jobs (010_JalroTo), run from the example driver host against the
    /// JalroToEncoder stand-in: MPEG-2 units (C-23e) identified over MxIp, their transmitter
    /// destinations read over MxIp and their MPEG-TS forwarded as RTP, the UART set over MxIp and
    /// serial data sent as "NKFS" frames; H.264 units identified by their web page, with the RTSP
    /// address and raw serial data.
    /// </summary>
    public class JalroToDriverTests
    {
        /// <summary>
        /// File name of the driver assembly that each HostSession loads.
        /// </summary>
        public const string Driver = "JalroTo.dll";
        // An MPEG-2 unit's GUID is its MAC (02:00:5A:10:00:23) with no disambiguator.
        private const string Mpeg2Unit = "{00000000-0000-0000-0000-02005a100023}";
        /// <summary>
        /// The second transmitter, with 2 in the first group and the same MAC. The empty-datagram
        /// test sends to TransportStreamPorts[1] and then starts this transmitter.
        /// </summary>
        private const string Transmitter2 = "{00000002-0000-0000-0000-02005a100023}";
        /// <summary>
        /// The MPEG-2 unit's serial port, with 0x61 in the first group.
        /// </summary>
        private const string Mpeg2SerialPort = "{00000061-0000-0000-0000-02005a100023}";

        private static JalroToEncoder StartEncoder(string model = "C-23e")
        {
            var encoder = new JalroToEncoder { Model = model };
            // Port 0 lets the system pick a free port, which tests then read back from
            // encoder.Port.
            encoder.Start(IPAddress.Loopback, new[] { 0 });
            return encoder;
        }

        private static OnConnect Connect(HostSession session, int port, string model, out string unitGuid, string password = "admin")
        {
            // A dash stands where a unit GUID would go. The driver's own GUID comes back through
            // the out parameter with the reply, which is awaited for up to 10 s. ArchiverIPv4 is
            // loopback, where the archiver socket of the streaming tests listens.
            session.Run($"connect - IPv4=127.0.0.1 ControlPort={port} UserName=admin Password={password} ModelName={model} ArchiverIPv4=127.0.0.1");
            return session.Next<OnConnect>("OnConnect", out unitGuid, 10);
        }

        private static EntityCaps Caps(HostSession session, string unitGuid)
        {
            session.Run($"caps {unitGuid}");
            // Fails the test at once unless caps is OK, so callers get the UnitCaps tree directly.
            var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities", 10);
            Assert.Equal(StatusCode.OK, caps.StatusCode);
            return caps.UnitCaps;
        }

        private static OnCommand Command(HostSession session, string unitGuid, string line)
        {
            // The line the caller passes must start with the entity GUID, followed by the command
            // and its parameters.
            session.Run($"command {unitGuid} {line}");
            return session.Next<OnCommand>("OnSendCommand", 10);
        }

        /// <summary>The driver host's command line has no serial bytes, so this one goes to the driver as the host sends it.</summary>
        private static OnCommand SendSerial(HostSession session, string unitGuid, Guid serialPort, byte[] data)
        {
            // hexData carries the raw bytes. The command is serialized to XML and handed to the
            // driver with 99 as the last argument, and the reply is read as usual.
            var command = new Command { EntityGuid = serialPort, CommandType = CommandType.OnSerialDataSend, hexData = data };
            session.Host.Driver.SendCommand(unitGuid, XmlInterfaceHelpers.SerializeObject(command), 99);
            return session.Next<OnCommand>("OnSendCommand", 10);
        }

        private static byte[] WaitFor(Func<byte[][]> received, int count)
        {
            var deadline = DateTime.UtcNow.AddSeconds(5);
            // Polls every 50 ms until count items have arrived or 5 s have passed. If nothing
            // arrived, Last throws and the test fails.
            while (received().Length < count && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(50);
            }
            return received().Last();
        }

        [Fact]
        public void Mpeg2_connect_reads_mac_and_model_over_mxip_and_names_the_unit_from_its_mac()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                string unitGuid;
                Assert.Equal(StatusCode.OK, Connect(session, encoder.Port, "C-23e", out unitGuid).StatusCode);
                Assert.Equal(Mpeg2Unit, unitGuid);
                // Bytes 12 to 14 of each MxIp request are read as group, variable and a third
                // byte. Connect must send exactly two requests, MAC then model, each with 2 in the
                // third byte.
                var asked = encoder.MxIpRequests.Select(r => Tuple.Create(r[12], r[13], r[14])).ToArray();
                Assert.Equal(new[] { Tuple.Create(JalroToEncoder.GroupMac, JalroToEncoder.VarMac, (byte)2), Tuple.Create(JalroToEncoder.GroupInfo, JalroToEncoder.VarModel, (byte)2) }, asked);
            }
        }

        [Fact]
        public void Mpeg2_connect_refuses_a_unit_of_another_model()
        {
            using (var encoder = StartEncoder("C-23e"))
            using (var session = new HostSession(Driver))
            {
                string unitGuid;
                // The encoder reports C-23e while the connect line asks for C-20e, so the driver
                // replies UnitModelNotSupported.
                var reply = Connect(session, encoder.Port, "C-20e", out unitGuid);
                Assert.Equal(StatusCode.UnitModelNotSupported, reply.StatusCode);
            }
        }

        [Fact]
        public void Mpeg2_caps_list_the_transmitters_whose_destinations_are_read_over_mxip_and_ping_reads_the_mac()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                string unitGuid;
                Assert.Equal(StatusCode.OK, Connect(session, encoder.Port, "C-23e", out unitGuid).StatusCode);
                var caps = Caps(session, unitGuid);

                Assert.Equal("mpeg2", caps.Params[ParameterType.VideoInput_Stream_Codec].Value);
                // One video encoder per transmitter, which gives three.
                Assert.Equal(3, caps.SubEntities.Count(e => e.Type == EntityType.VideoEncoder));
                // Destination slot 3 (address 0x0C, port 0x0D) of each transmitter group.
                var transmitterGets = encoder.MxIpRequests.Where(r => r[12] >= 0x0A && r[12] <= 0x0C).Select(r => r[12] << 8 | r[13]).ToArray();
                // Groups 0x0A to 0x0C are the three transmitters, each asked for its address and
                // then its port. For example, 0x0A0C is group 0x0A, variable 0x0C.
                Assert.Equal(new[] { 0x0A0C, 0x0A0D, 0x0B0C, 0x0B0D, 0x0C0C, 0x0C0D }, transmitterGets);

                // Counting the requests first isolates the ping's requests. There must be exactly
                // one, and it goes to the MAC group.
                var before = encoder.MxIpRequests.Length;
                Assert.Equal(StatusCode.OK, Command(session, unitGuid, $"{unitGuid} OnUnitPing").StatusCode);
                Assert.Equal(JalroToEncoder.GroupMac, encoder.MxIpRequests.Skip(before).Single()[12]);
            }
        }

        [Fact]
        public void Mpeg2_StartStream_forwards_the_transmitters_mpeg_ts_as_mpeg2_rtp_until_StopStream()
        {
            using (var encoder = StartEncoder())
            using (var archiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var session = new HostSession(Driver))
            {
                // A 5 s ReceiveTimeout makes Receive throw instead of blocking if nothing is
                // forwarded.
                archiver.Client.ReceiveTimeout = 5000;
                int archiverPort = ((IPEndPoint)archiver.Client.LocalEndPoint).Port;
                string unitGuid;
                Assert.Equal(StatusCode.OK, Connect(session, encoder.Port, "C-23e", out unitGuid).StatusCode);
                Caps(session, unitGuid);

                // DestinationPort is the archiver socket's own port.
                Assert.Equal(StatusCode.OK, Command(session, unitGuid, $"{Transmitter2} OnFullStreamStart TransportProtocol=unicast_udp DestinationPort={archiverPort}").StatusCode);
                var any = new IPEndPoint(IPAddress.Any, 0);
                var packets = Enumerable.Range(0, 5).Select(_ => archiver.Receive(ref any)).ToArray();
                // RFC 2250: payload type 32, a 4-byte MPEG video header, then the picture.
                Assert.All(packets, p => Assert.Equal(32, p[1] & 0x7F));
                // Past the 12-byte RTP header and the 4-byte video header, at least one packet
                // must begin with 00 00 01 B3, the MPEG sequence header start code.
                Assert.Contains(packets, p => p.Skip(16).Take(4).SequenceEqual(new byte[] { 0, 0, 1, 0xB3 }));

                Assert.Equal(StatusCode.OK, Command(session, unitGuid, $"{Transmitter2} OnFullStreamStop").StatusCode);
                // The 300 ms wait lets packets already in flight arrive. The loop drains them, and
                // after another 500 ms no new datagram may be waiting.
                Thread.Sleep(300);
                archiver.Client.ReceiveTimeout = 200;
                while (archiver.Available > 0)
                {
                    archiver.Receive(ref any);
                }
                Thread.Sleep(500);
                Assert.Equal(0, archiver.Available);
            }
        }

        [Fact]
        public void Mpeg2_an_empty_datagram_on_a_transmitter_port_does_not_stop_the_forwarding()
        {
            using (var encoder = StartEncoder())
            using (var archiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var sender = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var session = new HostSession(Driver))
            {
                int archiverPort = ((IPEndPoint)archiver.Client.LocalEndPoint).Port;
                string unitGuid;
                Assert.Equal(StatusCode.OK, Connect(session, encoder.Port, "C-23e", out unitGuid).StatusCode);
                Caps(session, unitGuid);

                // Shorter than the unit's 32-byte header: dropped, and the packets after it are still handled.
                sender.Send(new byte[0], 0, new IPEndPoint(IPAddress.Loopback, encoder.TransportStreamPorts[1]));
                Assert.Equal(StatusCode.OK, Command(session, unitGuid, $"{Transmitter2} OnFullStreamStart TransportProtocol=unicast_udp DestinationPort={archiverPort}").StatusCode);
                var any = new IPEndPoint(IPAddress.Any, 0);
                for (int i = 0; i < 5; i++)
                {
                    // Poll waits 5,000,000 µs, which is 5 s, for each of the five packets, so a
                    // stalled forward fails the test instead of blocking it.
                    Assert.True(archiver.Client.Poll(5000000, SelectMode.SelectRead));
                    Assert.Equal(32, archiver.Receive(ref any)[1] & 0x7F);
                }
            }
        }

        [Fact]
        public void Mpeg2_SetConfig_sets_the_uart_over_mxip_and_a_rate_the_unit_refuses_is_reported()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                string unitGuid;
                Assert.Equal(StatusCode.OK, Connect(session, encoder.Port, "C-23e", out unitGuid).StatusCode);
                Caps(session, unitGuid);

                // Both settings are then read back from the encoder's UART variables as strings.
                session.Run($"setconfig {unitGuid} {Mpeg2SerialPort} BitRate=19200 SerialPort_StopBits=2");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig", 10).StatusCode);
                Assert.Equal("19200", encoder.Variable(JalroToEncoder.GroupUart, JalroToEncoder.VarBitRate));
                Assert.Equal("2", encoder.Variable(JalroToEncoder.GroupUart, JalroToEncoder.VarStopBit));

                // 12345 is not an accepted rate. The driver answers with OnError instead of
                // OnSetConfig, and the bit rate from the earlier setconfig stays at 19200.
                session.Run($"setconfig {unitGuid} {Mpeg2SerialPort} BitRate=12345");
                var error = session.Next<ResponseParams>("OnError", 10);
                Assert.Equal(StatusCode.NotImplemented, error.StatusCode);
                Assert.Equal("Unsupported baud rate", error.StatusDetails);
                Assert.Equal("19200", encoder.Variable(JalroToEncoder.GroupUart, JalroToEncoder.VarBitRate));
            }
        }

        [Fact]
        public void Mpeg2_serial_data_goes_out_as_an_nkfs_frame_with_the_uart_settings()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                string unitGuid;
                Assert.Equal(StatusCode.OK, Connect(session, encoder.Port, "C-23e", out unitGuid).StatusCode);
                Caps(session, unitGuid);

                // No setconfig runs in this test, so the frame carries the UART settings the
                // encoder starts with.
                Assert.Equal(StatusCode.OK, SendSerial(session, unitGuid, new Guid(Mpeg2SerialPort), new byte[] { 0xA0, 0x01 }).StatusCode);
                var frame = WaitFor(() => encoder.SerialData, 1);
                // "NKFS", header length 4, 8 data bits, no parity, no flow control, sequence 1, 0,
                // one stop bit, 2 bytes, 9600 baud big-endian, each byte after 0xF8.
                Assert.Equal(new byte[] { (byte)'N', (byte)'K', (byte)'F', (byte)'S', 4, 8, 0, 0, 1, 0, 0, 2, 0, 0, 0x25, 0x80, 0xF8, 0xA0, 0xF8, 0x01 }, frame);
            }
        }

        /// <summary>A unit on 127.0.0.1 that takes the MxIp requests and never answers.</summary>
        private static UdpClient SilentUnit(int port)
        {
            // Address reuse lets this socket bind a port that an encoder has just released, as the
            // StopStream test needs.
            var unit = new UdpClient { ExclusiveAddressUse = false };
            unit.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            unit.Client.Bind(new IPEndPoint(IPAddress.Loopback, port));
            return unit;
        }

        [Fact]
        public void Mpeg2_connect_to_a_unit_whose_replies_are_lost_ends_with_an_error()
        {
            using (var unit = SilentUnit(0))
            using (var session = new HostSession(Driver))
            {
                // The bound port is read back, because port 0 let the system choose it.
                int port = ((IPEndPoint)unit.Client.LocalEndPoint).Port;
                session.Run($"connect - IPv4=127.0.0.1 ControlPort={port} UserName=admin Password=admin ModelName=C-23e ArchiverIPv4=127.0.0.1");
                // The MAC and the model name requests each wait 10 s for their reply.
                Assert.NotEqual(StatusCode.OK, session.Next<OnConnect>("OnConnect", 30).StatusCode);
            }
        }

        [Fact]
        public void Mpeg2_connect_whose_request_cannot_be_sent_ends_with_an_error_at_once()
        {
            using (var session = new HostSession(Driver))
            {
                // No datagram can be sent to port 0.
                session.Run("connect - IPv4=127.0.0.1 ControlPort=0 UserName=admin Password=admin ModelName=C-23e ArchiverIPv4=127.0.0.1");
                // An answer must come within 5 s, far sooner than the 30 s allowed when the
                // requests are sent but never answered.
                Assert.NotEqual(StatusCode.OK, session.Next<OnConnect>("OnConnect", 5).StatusCode);
            }
        }

        [Fact]
        public void Mpeg2_StopStream_ends_a_ping_that_still_waits_for_the_unit()
        {
            // The encoder is not in a using block because it is disposed partway through to free
            // its port for SilentUnit.
            var encoder = StartEncoder();
            using (var session = new HostSession(Driver))
            {
                string unitGuid;
                Assert.Equal(StatusCode.OK, Connect(session, encoder.Port, "C-23e", out unitGuid).StatusCode);
                encoder.Dispose();
                using (SilentUnit(encoder.Port))
                {
                    // The ping goes first, and the 500 ms pause leaves its request waiting for a
                    // reply before the stop is sent.
                    session.Run($"command {unitGuid} {unitGuid} OnUnitPing");
                    Thread.Sleep(500);
                    session.Run($"command {unitGuid} {Transmitter2} OnFullStreamStop");
                    // The ping's request is dropped by the stop, so the ping answers with it, well
                    // before its 10 s wait for the reply is over.
                    var answers = new[] { session.Next<OnCommand>("OnSendCommand", 5), session.Next<OnCommand>("OnSendCommand", 5) };
                    // Two replies are read, one for the ping and one for the stop. Their order is
                    // not assumed, so the test only requires one of them to be the ping's.
                    Assert.Contains(answers, a => a.CommandType == CommandType.OnUnitPing);
                }
            }
        }

        [Fact]
        public void H264_connect_reads_the_web_page_and_gives_the_rtsp_address_ping_and_raw_serial_data()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                string unitGuid;
                Assert.Equal(StatusCode.OK, Connect(session, encoder.Port, "H264-Encoder", out unitGuid).StatusCode);
                // Connect for the H.264 model requests the web page once, at the path /.
                Assert.Equal(new[] { "/" }, encoder.Pages);
                var caps = Caps(session, unitGuid);
                var stream = caps.SubEntities.Single(e => e.Type == EntityType.VideoEncoder).SubEntities.Single();

                var uri = Command(session, unitGuid, $"{stream.Guid:B} OnStreamUriRequest");
                // The RTSP address is given on port 554, not on the encoder's port.
                Assert.Equal("rtsp://127.0.0.1:554/video/input1/encoder1/transmitter1", uri.Params.Single(p => p.ParamEnum == ParameterType.RtspMainStreamUri).Value);

                Assert.Equal(StatusCode.OK, Command(session, unitGuid, $"{unitGuid} OnUnitPing").StatusCode);
                // The ping requests the web page again, which makes two page requests in total.
                Assert.Equal(2, encoder.Pages.Length);

                var serialPort = caps.SubEntities.Single(e => e.Type == EntityType.SerialPort);
                SendSerial(session, unitGuid, serialPort.Guid, new byte[] { 0x81, 0x01, 0x06, 0x01 });
                // Serial data for the H.264 unit arrives unchanged, with no NKFS framing.
                Assert.Equal(new byte[] { 0x81, 0x01, 0x06, 0x01 }, WaitFor(() => encoder.SerialData, 1));
            }
        }

        [Fact]
        public void H264_connect_refuses_a_wrong_password_an_unknown_model_and_a_unit_that_does_not_answer()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                string unitGuid;
                // The same session is reused for each refused connect: a wrong password gives
                // Unauthorized, and the unknown model Other gives UnitError.
                Assert.Equal(StatusCode.Unauthorized, Connect(session, encoder.Port, "H264-Encoder", out unitGuid, "wrong").StatusCode);
                Assert.Equal(StatusCode.UnitError, Connect(session, encoder.Port, "Other", out unitGuid).StatusCode);

                // The listener only reserves a free port and is stopped at once, so nothing
                // answers on that port when the driver connects.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int silentPort = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var silent = Connect(session, silentPort, "H264-Encoder", out unitGuid);
                Assert.NotEqual(StatusCode.OK, silent.StatusCode);
            }
        }
    }
}
