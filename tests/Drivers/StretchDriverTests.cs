using System;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 012 (Stretch PCI encoder boards behind the native SDVR SDK, through 062). The SDK is
    /// a native DLL that is not here, so every board call ends in DllNotFoundException before any
    /// SDK result reaches 062's CheckError (no failure is counted, the process is never killed).
    /// Discovery thus finds no board, and a connect finds no board for the unit.
    /// </summary>
    public class StretchDriverTests
    {
        private const string Driver = "StretchUnitDriver.dll";
        private const string Board = "{00000000-0000-0000-0079-0123456789ab}";

        [Fact]
        public void Discovery_without_the_sdk_finds_no_board_and_completes()
        {
            using (var session = new HostSession(Driver))
            {
                session.Run("discover StartDiscovery");
                Assert.Equal(StatusCode.OK, session.Next<OnDiscoveryCommand>("OnSendDiscoveryCommand").StatusCode);
                string unitGuid;
                Assert.Equal(DiscoveryEventType.DiscoveryCompleted, session.Next<OnDiscoveryEvent>("OnDiscoveryEvent", out unitGuid).DiscoveryEventType);
                Assert.Equal(Guid.Empty.ToString("B"), unitGuid);
            }
        }

        [Fact]
        public void Connect_without_a_board_for_the_unit_reports_entity_not_found()
        {
            using (var session = new HostSession(Driver))
            {
                session.Run($"connect {Board} IPv4=127.0.0.1");
                Assert.Equal(StatusCode.EntityNotFound, session.Next<OnConnect>("OnConnect").StatusCode);
            }
        }
    }
}
