/*
 * Each test checks one behaviour that drivers share, through the driver base's own types or
 * through a HostSession that runs the Offline driver. The offline tests put the driver's data in a
 * TempFolder and dispose both it and the session at the end of their using blocks, even when an
 * assertion fails. The expiry test uses reflection to reach the driver object inside the host's
 * adapter and its private expiry check. The event server is one instance per process, so its test
 * resets it before and after use.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Microsoft.Ccr.Core;
using Tests.Offline;
using UnitDriverBase;
using UnitDriverCommon;
using Xunit;

namespace Tests.DriverBase
{
    /// <summary>
    /// The rules of 064/065 that every driver's jobs rest on, seen through the Offline driver.
    /// </summary>
    public class DriverBaseRulesTests
    {
        [Fact]
        public void Messages_keep_their_type_and_pairs_through_xml()
        {
            // RequiresResponse is set to false so that the test can check that a false value
            // survives the XML round trip.
            var command = new Command { EntityGuid = Guid.NewGuid(), CommandType = CommandType.OnUnitGotoPresetPosition, RequiresResponse = false };
            // The pair carries both a number (2) and a double (12.5); after the round trip Num is
            // expected to be 2 and Value the string "12.5".
            command.Params.Add(new ParamValuePair(ParameterType.PTZMotor_PanOffset, 2, 12.5));
            // UpdateOrAdd gives no number, so the pair read back is expected to have NumSpecified
            // false and the bool written as lowercase "true".
            command.Params.UpdateOrAdd(ParameterType.AssumeVideoDateAsLocal, true);

            // The cast only works if the XML keeps the object's type, which is what the test name
            // claims.
            var back = (Command)XmlInterfaceHelpers.XMLDeSerializeObject(XmlInterfaceHelpers.SerializeObject(command));

            Assert.Equal(command.EntityGuid, back.EntityGuid);
            Assert.Equal(CommandType.OnUnitGotoPresetPosition, back.CommandType);
            Assert.False(back.RequiresResponse);
            Assert.Equal(2, back.Params[ParameterType.PTZMotor_PanOffset].Num);
            Assert.Equal("12.5", back.Params[ParameterType.PTZMotor_PanOffset].Value);
            Assert.False(back.Params[ParameterType.AssumeVideoDateAsLocal].NumSpecified);
            Assert.Equal("true", back.Params[ParameterType.AssumeVideoDateAsLocal].Value);
        }

        /// <summary>
        /// The key converters the map is built with: KeyToNumber turns a one-letter key into its
        /// place in the alphabet ("a" gives 1, "c" gives 'c' - 'a' + 1 = 3), and NumberToKey does
        /// the reverse (3 gives "c"). Both ignore the value.
        /// </summary>
        private static int KeyToNumber(string key, string value) => key[0] - 'a' + 1;
        private static string NumberToKey(int number, string value) => ((char)('a' + number - 1)).ToString();

        // The map 019's event manager files its subscriptions in, read back from a binary copy.
        [Fact]
        public void A_multi_key_map_read_back_from_a_binary_copy_still_adds_and_removes_through_it_and_its_views()
        {
            var map = new ThreadSafeMultiKeyDictionary<string, int, string>(KeyToNumber, NumberToKey);
            map.Add("a", 1, "first");
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, map);
            // The stream is rewound so that the second formatter reads the copy from its start.
            stream.Position = 0;
            var copy = (ThreadSafeMultiKeyDictionary<string, int, string>)new BinaryFormatter().Deserialize(stream);

            copy.Add("b", 2, "second");
            // Only the main key "c" is given here, so the alternate key must come from
            // KeyToNumber("c") = 3; that is why Alternate[3] is expected to read "third".
            copy.Main["c"] = "third";
            Assert.Equal("third", copy.Alternate[3]);
            // "a"/1 was added before the binary copy, so removing it checks that entries read back
            // are linked in both views.
            Assert.True(copy.Remove("a", 1));
            Assert.False(copy.Alternate.ContainsKey(1));
        }

        [Fact]
        public void A_configuration_merged_with_its_parent_gets_copies_of_the_parents_sub_entities()
        {
            var parent = new EntityCapsConfiguration { Type = EntityType.Unit };
            parent.SubEntitiesCapsConfiguration.Add(new EntityCapsConfiguration { Type = EntityType.VideoEncoder });
            // The child has no sub-entities, so the merged configuration takes its sub-entities
            // from the parent.
            var merged = new EntityCapsConfiguration(new EntityCapsConfiguration { Type = EntityType.Unit }, parent);

            // A capability is written to the merged sub-entity; the parent's stays empty only if
            // the merge copied the sub-entity and did not share it.
            merged.SubEntitiesCapsConfiguration[0].Capabilities.UpdateOrAdd(ParameterType.FPS, 5);
            Assert.Empty(parent.SubEntitiesCapsConfiguration[0].Capabilities);
        }

        [Fact]
        public void Connect_refuses_another_units_guid_and_a_unit_already_connected()
        {
            using (var folder = new TempFolder())
            using (var session = new HostSession(OfflineDriverTests.Driver))
            {
                var unitGuid = OfflineDriverTests.Connect(session, "first", folder.Path);

                // The same guid with a different UnitName is expected to give
                // UnitModelNotSupported.
                session.Run($"connect {unitGuid} ModelName=\"Network Share\" UnitName=second Path={folder.Path}");
                Assert.Equal(StatusCode.UnitModelNotSupported, session.Next<OnConnect>("OnConnect").StatusCode);

                // The same guid and the same name as the connected unit give UnitGuidInUse.
                session.Run($"connect {unitGuid} ModelName=\"Network Share\" UnitName=first Path={folder.Path}");
                Assert.Equal(StatusCode.UnitGuidInUse, session.Next<OnConnect>("OnConnect").StatusCode);
            }
        }

        [Fact]
        public void Commands_reach_only_known_units_and_unsupported_ones_say_so()
        {
            using (var folder = new TempFolder())
            using (var session = new HostSession(OfflineDriverTests.Driver))
            {
                var unitGuid = OfflineDriverTests.Connect(session, "routed", folder.Path);

                // A guid that no connect returned, with "-" for the entity, is expected to give
                // EntityNotFound.
                session.Run($"command {Guid.NewGuid()} - OnUnitPing");
                Assert.Equal(StatusCode.EntityNotFound, session.Next<OnCommand>("OnSendCommand").StatusCode);

                // The Offline driver is expected to answer a reboot with NotImplemented.
                session.Run($"command {unitGuid} {unitGuid} OnUnitReboot");
                Assert.Equal(StatusCode.NotImplemented, session.Next<OnCommand>("OnSendCommand").StatusCode);
            }
        }

        [Fact]
        public void A_unit_that_gets_no_command_for_a_whole_period_is_removed()
        {
            using (var folder = new TempFolder())
            using (var session = new HostSession(OfflineDriverTests.Driver))
            {
                var unitGuid = OfflineDriverTests.Connect(session, "idle", folder.Path);
                // Reflection reads the adapter's private m_driver field to get the driver object,
                // then finds the private CheckForExpiredUnits method on AbstractUnitDriver.
                var driver = typeof(UnitDriverComAdapter).GetField("m_driver", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session.Host.Driver);
                var check = typeof(AbstractUnitDriver).GetMethod("CheckForExpiredUnits", BindingFlags.NonPublic | BindingFlags.Instance);

                // The check is called with a single null argument, then a ping shows the unit is
                // still there after one check.
                check.Invoke(driver, new object[] { null });
                session.Run($"command {unitGuid} {unitGuid} OnUnitPing");
                Assert.Equal(StatusCode.OK, session.Next<OnCommand>("OnSendCommand").StatusCode);

                // There is no command between these two checks, so a whole period passes without
                // one; the test expects the ping that follows to find no unit.
                check.Invoke(driver, new object[] { null });
                check.Invoke(driver, new object[] { null });
                System.Threading.Thread.Sleep(500);
                session.Run($"command {unitGuid} {unitGuid} OnUnitPing");
                Assert.Equal(StatusCode.EntityNotFound, session.Next<OnCommand>("OnSendCommand").StatusCode);
            }
        }

        [Fact]
        public void Plus_scheme_streams_without_a_codec_each_get_their_own_guid()
        {
            var stream = new EntityCapsConfiguration { Type = EntityType.VideoStream, NumberOfInstances = 2, NumberOfInstancesSpecified = true };
            var encoder = new EntityCapsConfiguration { Type = EntityType.VideoEncoder, SubEntitiesCapsConfiguration = { stream } };
            // InternalCapabilities is set to null, so the builder has to build the unit without
            // internal capabilities.
            var unit = new EntityCapsConfiguration { Type = EntityType.Unit, InternalCapabilities = null, SubEntitiesCapsConfiguration = { encoder } };
            var unitGuid = CommonGuidHelpers.GenerateGuidFromMacAddr("00:11:22:33:44:55");

            var caps = new EntityCapsBuilder(unit).BuildEntityCaps(unitGuid, EntityCapsBuilder.GuidScheme.Plus, new ConnectParams { GuidScheme = "Plus" });

            Assert.Equal(unitGuid, caps.Guid);
            // The single encoder's stream config has two instances; Distinct counts 2 only if each
            // instance got its own guid.
            Assert.Equal(2, caps.SubEntities.Single().SubEntities.Select(s => s.Guid).Distinct().Count());
        }

        [Fact]
        public void Caps_whose_sub_entity_fails_to_build_are_not_returned_half_built()
        {
            // The null in the encoder's sub-entity list makes the build fail; the test expects an
            // exception and no caps object.
            var encoder = new EntityCapsConfiguration { Type = EntityType.VideoEncoder, SubEntitiesCapsConfiguration = { null } };
            var unit = new EntityCapsConfiguration { Type = EntityType.Unit, SubEntitiesCapsConfiguration = { encoder } };

            Assert.ThrowsAny<Exception>(() => new EntityCapsBuilder(unit).BuildEntityCaps(Guid.NewGuid()));
        }

        [Fact]
        public void A_cancellable_operation_whose_token_is_already_cancelled_still_answers()
        {
            var cancelled = new CancellationTokenSource();
            cancelled.Cancel();
            // The token is cancelled before the call, and the action does nothing.
            Port<Exception> failures = CcrHelpers.DoCancellableAsyncOperation(() => { }, cancelled.Token);

            Exception e = null;
            var deadline = DateTime.UtcNow.AddSeconds(60);
            // Test takes an item if one is there. The loop polls every 20 ms for up to 60 s; if
            // nothing arrives, e stays null and the assertion fails.
            while (!failures.Test(out e) && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(20);
            }
            Assert.IsAssignableFrom<OperationCanceledException>(e);
        }

        [Fact]
        public void A_refused_connect_reaches_the_exception_port_made_for_a_null_one()
        {
            // Binding to port 0 makes the system pick a free port. Stopping the listener leaves
            // that port closed, so a connect to it is refused.
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Port<EmptyValue> connected = null;
            Port<Exception> failures = null;
            // Both ports go in as null by ref; failures.Test below would throw unless Connect sets
            // failures to a new port.
            UnitDriverBase.CCR.ApmToCcrAdapters.Connect(new System.Net.Sockets.TcpClient(), IPAddress.Loopback, closedPort, ref connected, ref failures);

            Exception e = null;
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (!failures.Test(out e) && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(20);
            }
            Assert.IsAssignableFrom<System.Net.Sockets.SocketException>(e);
        }

        /// <summary>
        /// Gathers event texts in a blocking collection so that the test thread can wait for them;
        /// errors get an "error: " prefix, which makes them fail the body comparison.
        /// </summary>
        private class EventSink : IEventCallBack
        {
            public readonly BlockingCollection<string> Texts = new BlockingCollection<string>();
            public void OnInternalEvent(Guid unitGuid, string eventString, HttpListenerRequest eventRequest) { Texts.Add(eventString); }
            public void OnInternalError(Guid unitGuid, ResponseParams responseParams) { Texts.Add("error: " + responseParams.StatusDetails); }
        }

        [Fact]
        public void An_event_body_longer_than_one_read_reaches_the_handler_whole()
        {
            EventHttpServer.Instance.CleanUpServerForTests();
            try
            {
                var sink = new EventSink();
                EventHttpServer.Instance.AddEventHandler("rulesevents", sink);
                // 25,000 characters, enough that the server has to read the body more than once,
                // as the test name says.
                var body = new string('e', 25000);
                using (var client = new WebClient { Proxy = null })
                {
                    // Proxy = null makes WebClient go straight to the loopback server. The path
                    // segment matches the handler name registered above.
                    client.UploadString($"http://127.0.0.1:{EventHttpServer.Instance.GetPort()}/rulesevents/?guid={Guid.NewGuid()}", body);
                }

                string text;
                // Waits up to 60 s for the handler to get the body.
                Assert.True(sink.Texts.TryTake(out text, 60000));
                Assert.Equal(body, text);
            }
            finally
            {
                EventHttpServer.Instance.CleanUpServerForTests();
            }
        }
    }
}
