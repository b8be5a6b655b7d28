/*
 * Runs the WeltaTec driver in a HostSession against a WeltaTecEncoder listening on loopback, and
 * checks each job's reply against what the encoder logged: request names, save count, per-stream
 * configuration, serial connections and bytes. The encoder always binds its fixed control and
 * serial ports, so a test holds only one encoder at a time, and the connect line carries no
 * credentials. ConnectAndGetCaps connects, checks the GUID built from the encoder's MAC and
 * returns the unit capabilities. Commands then address streams and the serial port by GUIDs with
 * the same tail. Serial events are caught through Host.Received because they can arrive before the
 * command's reply.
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
    /// Driver 025 (WeltaTec / ATEME encoders, binary TCP protocol on the fixed port 5001, serial
    /// pass-through on 5002): its jobs run from the example driver host against the WeltaTecEncoder
    /// stand-in on 127.0.0.1. Each reply is awaited at most 20 s (HostSession).
    /// </summary>
    public class WeltaTecDriverTests
    {
        private const string Driver = "WeltaTec.dll";
        // From the stand-in's MAC 00:1A:2B:3C:4D:25 and the driver's disambiguator 40 (0x28).
        private const string Unit = "{00000000-0000-0000-0028-001a2b3c4d25}";
        // Input 2's second stream: the unit's one-based stream 1 + 2*1 + 1 = 4.
        private const string Input2Stream2 = "00000002-0000-0002-0028-001a2b3c4d25";
        /// <summary>
        /// Written without braces, unlike Unit; new Guid accepts either form, and the command line
        /// passes it as typed.
        /// </summary>
        private const string SerialPort = "00000061-0000-0000-0028-001a2b3c4d25";

        private static WeltaTecEncoder StartEncoder(int protocolVersion = 1)
        {
            // Protocol version 1 is the one the driver accepts; with 2 the connect fails with
            // "Invalid protocol".
            var encoder = new WeltaTecEncoder { ProtocolVersion = protocolVersion };
            encoder.Start(IPAddress.Loopback, new[] { WeltaTecEncoder.DefaultControlPort, WeltaTecEncoder.DefaultSerialPort });
            return encoder;
        }

        private static string ConnectLine(string model = "VSIP4")
        {
            // The port matches the encoder's fixed control port, and no user name or password is
            // sent.
            return "connect - IPv4=127.0.0.1 ControlPort=5001 ModelName=" + model;
        }

        private static EntityCaps ConnectAndGetCaps(HostSession session)
        {
            session.Run(ConnectLine());
            string unitGuid;
            Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
            Assert.Equal(Unit, unitGuid);
            session.Run("caps " + Unit);
            var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
            Assert.Equal(StatusCode.OK, caps.StatusCode);
            return caps.UnitCaps;
        }

        private static OnCommand Command(HostSession session, string entity, string command)
        {
            session.Run($"command {Unit} {entity} {command}");
            return session.Next<OnCommand>("OnSendCommand");
        }

        private static OnSetConfigParams SetConfig(HostSession session, string entity, string pairs)
        {
            session.Run($"setconfig {Unit} {entity} {pairs}");
            return session.Next<OnSetConfigParams>("OnSetConfig");
        }

        [Fact]
        public void Connect_reads_the_mac_from_the_board_description()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                session.Run(ConnectLine());
                string unitGuid;
                Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
                Assert.Equal(Unit, unitGuid);
                // Connect sends exactly one request, the board description, whose MAC yields the
                // unit GUID.
                Assert.Equal(new[] { "GetBoardDescription" }, encoder.Requests);
            }
        }

        [Fact]
        public void Connect_fails_for_an_unknown_model_a_wrong_protocol_and_a_unit_that_does_not_answer()
        {
            using (var session = new HostSession(Driver))
            {
                using (var encoder = StartEncoder())
                {
                    // Each encoder is disposed at the end of its block, so the next one can bind
                    // the same fixed ports.
                    session.Run(ConnectLine("VSIP9"));
                    Assert.Equal(StatusCode.UnitModelNotSupported, session.Next<OnConnect>("OnConnect").StatusCode);
                }
                using (var encoder = StartEncoder(protocolVersion: 2))
                {
                    session.Run(ConnectLine());
                    var reply = session.Next<OnConnect>("OnConnect");
                    // A protocol mismatch surfaces as UnknownError, and only its details name the
                    // cause.
                    Assert.Equal(StatusCode.UnknownError, reply.StatusCode);
                    Assert.Contains("Invalid protocol", reply.StatusDetails);
                }
                // With no encoder running, connect reports UnitError.
                session.Run(ConnectLine());
                Assert.Equal(StatusCode.UnitError, session.Next<OnConnect>("OnConnect").StatusCode);
            }
        }

        [Fact]
        public void Capabilities_read_the_board_every_presentation_name_and_probe_the_serial_port()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                var caps = ConnectAndGetCaps(session);
                // Connect's board read is followed by two more in capabilities, then one
                // streaming-configuration read per one-based stream 1 to 4.
                Assert.Equal(
                    new[] { "GetBoardDescription", "GetBoardDescription", "GetBoardDescription",
                            "GetStreamingConfiguration 1", "GetStreamingConfiguration 2", "GetStreamingConfiguration 3", "GetStreamingConfiguration 4" },
                    encoder.Requests);
                // The four streams are counted across all video encoders, so the total holds
                // however they are grouped.
                Assert.Equal(4, caps.GetSubEntityCapsList(EntityType.VideoEncoder).Sum(e => e.GetSubEntityCapsList(EntityType.VideoStream).Count));
                var serial = caps.GetSubEntityCapsList(EntityType.SerialPort).Single();
                Assert.Equal(new Guid(SerialPort), serial.Guid);
                // The comparison ignores case, so either "true" or "True" passes.
                Assert.Equal("true", serial.Params[ParameterType.AlwaysAvailable].Value, StringComparer.OrdinalIgnoreCase);
            }
        }

        [Fact]
        public void Ping_reads_the_board_type()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session);
                Assert.Equal(StatusCode.OK, Command(session, "-", "OnUnitPing").StatusCode);
                // A ping's last request is a board description read.
                Assert.Equal("GetBoardDescription", encoder.Requests.Last());
            }
        }

        [Fact]
        public void GetStreamUri_names_the_presentation_of_the_interleaved_stream_index()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session);
                var reply = Command(session, Input2Stream2, "OnStreamUriRequest");
                Assert.Equal(StatusCode.OK, reply.StatusCode);
                // Stream 4's presentation name, read during capabilities, becomes the path of the
                // rtsp address on port 554.
                Assert.Equal("rtsp://127.0.0.1:554/input2_stream2", reply.Params.Single(p => p.ParamEnum == ParameterType.StreamUri).Value);
            }
        }

        [Fact]
        public void SetConfig_writes_the_multicast_address_and_port_and_saves_only_on_a_change()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session);
                Assert.Equal(StatusCode.OK, SetConfig(session, Input2Stream2, "IPAddress=239.1.2.3 Port=6000").StatusCode);
                var stream = encoder.GetStream(4);
                Assert.Equal("239.1.2.3", stream.MulticastAddress);
                Assert.Equal(6000, stream.MulticastPort);
                // Only the address and port come from the setconfig; the encoder's stream 4 then
                // holds TTL 128, multicast still off and TCP on, and one save was made.
                Assert.Equal(128, stream.Ttl);
                Assert.False(stream.IsMulticast);
                Assert.True(stream.EnableTcp);
                Assert.Equal(1, encoder.Saves);

                // The same values again: the driver reads stream 4's configuration, finds nothing
                // changed, and writes and saves nothing.
                Assert.Equal(StatusCode.OK, SetConfig(session, Input2Stream2, "IPAddress=239.1.2.3 Port=6000").StatusCode);
                Assert.Equal("GetStreamingConfiguration 4", encoder.Requests.Last());
                Assert.Equal(1, encoder.Saves);
            }
        }

        [Fact]
        public void StartStream_and_StopStream_switch_the_streams_multicast()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session);
                // Start switches stream 4's multicast on and stop switches it off, each through a
                // SetStreamingConfiguration 4 write.
                Assert.Equal(StatusCode.OK, Command(session, Input2Stream2, "OnFullStreamStart").StatusCode);
                Assert.True(encoder.GetStream(4).IsMulticast);
                Assert.Equal(StatusCode.OK, Command(session, Input2Stream2, "OnFullStreamStop").StatusCode);
                Assert.False(encoder.GetStream(4).IsMulticast);
                Assert.Equal("SetStreamingConfiguration 4", encoder.Requests.Last());
            }
        }

        [Fact]
        public void Serial_data_goes_through_the_pass_through_connection_and_the_reply_comes_back_as_an_event()
        {
            using (var encoder = StartEncoder())
            using (var session = new HostSession(Driver))
            {
                ConnectAndGetCaps(session);
                Assert.Equal(StatusCode.OK, Command(session, SerialPort, "OnFullStreamStart").StatusCode);
                // The pass-through connection (the second after the capabilities' probe) is opened in the
                // background: wait for the unit to take it.
                var deadline = DateTime.UtcNow.AddSeconds(5);
                while (encoder.SerialConnections < 2 && DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(50);
                }
                // A further 200 ms pause follows once the second connection is seen, before any
                // bytes are sent.
                Thread.Sleep(200);

                var bytes = new byte[] { 0x81, 0x01, 0x06, 0x01, 0xFF };
                // The echo's event may come before the command's reply, and Next skips what it passes
                // over: catch the event on its own.
                var events = new System.Collections.Concurrent.BlockingCollection<string>();
                // Every OnEvent is kept here, unfiltered; the event type is checked after
                // deserializing.
                session.Host.Received += (name, values) => { if (name == "OnEvent") events.Add((string)values[1]); };
                // The host's command line carries no bytes: the same SendCommand call with hexData.
                var command = new Command { EntityGuid = new Guid(SerialPort), CommandType = CommandType.OnSerialDataSend, hexData = bytes };
                // The command is serialized to XML and passed straight to the driver's
                // SendCommand, the way the host sends its own command lines.
                session.Host.Driver.SendCommand(Unit, XmlInterfaceHelpers.SerializeObject(command), 1000);
                Assert.Equal(StatusCode.OK, session.Next<OnCommand>("OnSendCommand").StatusCode);
                string eventXml;
                // TryTake waits at most 10000 ms; on timeout the message names the missing event.
                Assert.True(events.TryTake(out eventXml, 10000), "No OnEvent within 10 s");
                var ev = (OnEvent)XmlInterfaceHelpers.XMLDeSerializeObject(eventXml);
                Assert.Equal(EventType.GenericData, ev.EventType);
                Assert.Equal(new Guid(SerialPort), ev.EntityGuid);
                Assert.Equal(bytes, ev.hexData);
                // The event carries the bytes back unchanged, and the encoder logged the same
                // bytes on the pass-through connection.
                Assert.Equal(bytes, encoder.SerialReceived);

                // Stopping closes the serial job, which must also answer OK.
                Assert.Equal(StatusCode.OK, Command(session, SerialPort, "OnFullStreamStop").StatusCode);
            }
        }
    }
}
