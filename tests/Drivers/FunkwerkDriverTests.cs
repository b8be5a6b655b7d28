using System.Linq;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 015 (Funkwerk VNS encoders behind the vendor's managed FunkwerkAPI): its jobs run from
    /// the example driver host against the FunkwerkAPI stand-in in stubs/, which talks to no device
    /// and keeps the registered units and running streams itself. Each reply is awaited at most 20 s.
    /// </summary>
    public class FunkwerkDriverTests
    {
        private const string Driver = "FunkwerkUnitDriver.dll";
        // Disambiguator 100 (0x64), 127.0.0.1, control port 80.
        private const string UnitGuid = "{00000000-0000-0000-0064-7f0000010050}";
        /// <summary>
        /// Every test connects with this line; the unknown-model test changes only ModelName.
        /// </summary>
        private const string ConnectLine = "connect - IPv4=127.0.0.1 ControlPort=80 UserName=admin Password=pw ModelName=VNS ArchiverIPv4=127.0.0.1";

        private static string Connect(HostSession session)
        {
            session.Run(ConnectLine);
            string unitGuid;
            Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
            Assert.Equal(UnitGuid, unitGuid);
            session.Run($"caps {UnitGuid}");
            var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
            Assert.Equal(StatusCode.OK, caps.StatusCode);
            // Returns the GUID of the encoder's only stream in braced "B" form, the form the
            // commands use.
            return caps.UnitCaps.SubEntities.Single(e => e.Type == EntityType.VideoEncoder)
                .SubEntities.Single(e => e.Type == EntityType.VideoStream).Guid.ToString("B");
        }

        private static StatusCode Command(HostSession session, string entity, string command)
        {
            session.Run($"command {UnitGuid} {entity} {command}");
            return session.Next<OnCommand>("OnSendCommand").StatusCode;
        }

        [Fact]
        public void Connect_registers_the_unit_and_ping_finds_it()
        {
            using (var session = new HostSession(Driver))
            {
                Connect(session);
                // Ping succeeds because connecting registered the unit with the API.
                Assert.Equal(StatusCode.OK, Command(session, UnitGuid, "OnUnitPing"));
            }
        }

        [Fact]
        public void Connect_with_an_unknown_model_fails()
        {
            using (var session = new HostSession(Driver))
            {
                session.Run(ConnectLine.Replace("ModelName=VNS", "ModelName=Unknown"));
                Assert.Equal(StatusCode.UnitModelNotSupported, session.Next<OnConnect>("OnConnect").StatusCode);
            }
        }

        [Fact]
        public void SetConfig_is_accepted_and_leaves_the_unit_as_it_is()
        {
            using (var session = new HostSession(Driver))
            {
                var stream = Connect(session);
                // setconfig is answered OK without changing the unit.
                session.Run($"setconfig {UnitGuid} {stream} VideoCodecType=h264");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig").StatusCode);
            }
        }

        [Fact]
        public void StartStream_unicast_to_the_archiver_then_StopStream()
        {
            using (var session = new HostSession(Driver))
            {
                var stream = Connect(session);
                // A unicast start needs the delivery protocol and a port; the destination address
                // is the archiver given at connect.
                Assert.Equal(StatusCode.OK, Command(session, stream, "OnFullStreamStart DeliveryProtocol=unicast_udp Unicast_Port=5000"));
                Assert.Equal(StatusCode.OK, Command(session, stream, "OnFullStreamStop"));
            }
        }

        [Fact]
        public void StartStream_multicast_to_a_group_and_refuses_an_address_that_is_not_one()
        {
            using (var session = new HostSession(Driver))
            {
                var stream = Connect(session);
                Assert.Equal(StatusCode.OK, Command(session, stream, "OnFullStreamStart DeliveryProtocol=multicast_udp Multicast_Address_IPv4=239.1.2.3 Multicast_Port=5002"));
                Assert.Equal(StatusCode.UnitError, Command(session, stream, "OnFullStreamStart DeliveryProtocol=multicast_udp Multicast_Address_IPv4=127.0.0.1 Multicast_Port=5002"));
            }
        }

        [Fact]
        public void StartStream_refuses_an_unknown_stream_or_a_request_without_a_delivery_protocol()
        {
            using (var session = new HostSession(Driver))
            {
                var stream = Connect(session);
                // This GUID shares the unit's tail but names an entity the unit lacks, so the
                // driver answers EntityNotFound. A start without DeliveryProtocol is answered
                // InvalidParameter.
                Assert.Equal(StatusCode.EntityNotFound, Command(session, "{00000001-0000-0009-0064-7f0000010050}", "OnFullStreamStart DeliveryProtocol=unicast_udp Unicast_Port=5000"));
                Assert.Equal(StatusCode.InvalidParameter, Command(session, stream, "OnFullStreamStart"));
            }
        }
    }
}
