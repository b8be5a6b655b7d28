using System;
using System.Reflection;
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
            var command = new Command { EntityGuid = Guid.NewGuid(), CommandType = CommandType.OnUnitGotoPresetPosition, RequiresResponse = false };
            command.Params.Add(new ParamValuePair(ParameterType.PTZMotor_PanOffset, 2, 12.5));
            command.Params.UpdateOrAdd(ParameterType.AssumeVideoDateAsLocal, true);

            var back = (Command)XmlInterfaceHelpers.XMLDeSerializeObject(XmlInterfaceHelpers.SerializeObject(command));

            Assert.Equal(command.EntityGuid, back.EntityGuid);
            Assert.Equal(CommandType.OnUnitGotoPresetPosition, back.CommandType);
            Assert.False(back.RequiresResponse);
            Assert.Equal(2, back.Params[ParameterType.PTZMotor_PanOffset].Num);
            Assert.Equal("12.5", back.Params[ParameterType.PTZMotor_PanOffset].Value);
            Assert.False(back.Params[ParameterType.AssumeVideoDateAsLocal].NumSpecified);
            Assert.Equal("true", back.Params[ParameterType.AssumeVideoDateAsLocal].Value);
        }

        [Fact]
        public void A_configuration_merged_with_its_parent_gets_copies_of_the_parents_sub_entities()
        {
            var parent = new EntityCapsConfiguration { Type = EntityType.Unit };
            parent.SubEntitiesCapsConfiguration.Add(new EntityCapsConfiguration { Type = EntityType.VideoEncoder });
            var merged = new EntityCapsConfiguration(new EntityCapsConfiguration { Type = EntityType.Unit }, parent);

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

                session.Run($"connect {unitGuid} ModelName=\"Network Share\" UnitName=second Path={folder.Path}");
                Assert.Equal(StatusCode.UnitModelNotSupported, session.Next<OnConnect>("OnConnect").StatusCode);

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

                session.Run($"command {Guid.NewGuid()} - OnUnitPing");
                Assert.Equal(StatusCode.EntityNotFound, session.Next<OnCommand>("OnSendCommand").StatusCode);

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
                var driver = typeof(UnitDriverComAdapter).GetField("m_driver", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session.Host.Driver);
                var check = typeof(AbstractUnitDriver).GetMethod("CheckForExpiredUnits", BindingFlags.NonPublic | BindingFlags.Instance);

                check.Invoke(driver, new object[] { null });
                session.Run($"command {unitGuid} {unitGuid} OnUnitPing");
                Assert.Equal(StatusCode.OK, session.Next<OnCommand>("OnSendCommand").StatusCode);

                check.Invoke(driver, new object[] { null });
                check.Invoke(driver, new object[] { null });
                System.Threading.Thread.Sleep(500);
                session.Run($"command {unitGuid} {unitGuid} OnUnitPing");
                Assert.Equal(StatusCode.EntityNotFound, session.Next<OnCommand>("OnSendCommand").StatusCode);
            }
        }
    }
}
