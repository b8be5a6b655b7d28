/*
 * Checks two rules of the Access Manager role: how its read model turns role events into the flags
 * of the service state, and how a role finds a port it shares with another role on the same
 * server. The first test passes each state that Apply returns into the next Apply call. The second
 * copies the role in a saved directory file, then changes the copy's id, name and first int value.
 * It saves the result to the temp folder, loads the role assembly into a host and reruns diagnose
 * until a conflict line is printed. The third builds a directory with two roles, marks both
 * started and asks each role's custom event strategy whether it logs a door reader's event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Lantedor.AccessControl.AccessManager;
using Lantedor.AccessControl.AccessManager.Config;
using Lantedor.AccessControl.AccessManager.RoleEntity;
using Lantedor.AccessControl.AccessManager.Strategies;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Xunit;
using Host = global::ServerHost.ServerHost;

namespace Tests.AccessManager
{
    /// <summary>The Access Manager role's rules: its state's transitions and the port conflicts between two roles of one server.</summary>
    public class AccessManagerRoleRulesTests
    {
        [Fact]
        public void TheReportingAndLoggingLimitFlagsFollowTheLastEventOfEachPair()
        {
            var role = Guid.NewGuid();
            var now = DateTime.UtcNow;
            var logic = new RoleLogicReadModel();
            var state = AccessManagerRoleServiceState.Empty;
            // Each result is assigned back to state because the asserts read the state that Apply
            // returns; without the assignment they would still see Empty.
            state = logic.Apply(state, new RoleEvent.ReportingSubsystemBecameUp(role, now));
            state = logic.Apply(state, new RoleEvent.LoggingDiskLimitReached(role, now, "C:", "server", 10));
            Assert.True(state.ReportingSubsystemIsUp);
            Assert.True(state.LoggingDiskLimitReached);
            // The down event and the finished event come after their pairs, so both flags must now
            // read false, whatever the numbers passed with the limit events.
            state = logic.Apply(state, new RoleEvent.ReportingSubsystemBecameDown(role, now));
            state = logic.Apply(state, new RoleEvent.LoggingDiskLimitReachFinished(role, now, "C:", "server", 1000));
            Assert.False(state.ReportingSubsystemIsUp);
            Assert.False(state.LoggingDiskLimitReached);
        }

        [Fact]
        public void ASecondAccessManagerOnTheServerUsingAPortOfTheRolesExtensionIsAConflict()
        {
            var directory = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "037.xml"));
            // The XElement copy constructor makes a deep copy, so the edits below change only the
            // second role and the loaded role stays as it was.
            var other = new XElement(directory.Root.Element("Role"));
            other.SetAttributeValue("Id", "c0a37a11-0000-4000-8000-000000000099");
            other.SetAttributeValue("Name", "Access Manager 2");
            // Only the copy's first int element moves to 4051, so the test expects no line about
            // port 4051. Port 4070 of the extension is the same in both roles and must be reported
            // as shared with the copy's id.
            other.Descendants("int").First().Value = "4051";
            directory.Root.Element("Role").AddAfterSelf(other);
            // The file name in the temp folder is fixed, so each run overwrites the file from the
            // last run.
            var path = Path.Combine(Path.GetTempPath(), "037-conflict.xml");
            directory.Save(path);
            var printed = new List<string>();
            using (var host = new Host(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LantedorAccessControlAccessManag.dll"), path, TextWriter.Null))
            {
                // Received may be raised on another thread, so every read or write of printed
                // holds its lock.
                host.Received += (name, values) => { lock (printed) printed.Add(name + ": " + string.Join(" ", values)); };
                // Until retries the lambda until it returns true or the limit of 30 runs out. Each
                // try runs diagnose again because the first pass may not yet report the conflict.
                AccessManagerRoleFixture.Until(() =>
                {
                    host.Execute("diagnose");
                    lock (printed) return printed.Any(l => l.Contains("is also used by role"));
                }, 30);
                lock (printed)
                {
                    var conflict = printed.First(l => l.Contains("is also used by role"));
                    Assert.Contains("Port 4070 of extension 0a380000-0000-4000-8000-000000000038", conflict);
                    Assert.Contains("c0a37a11-0000-4000-8000-000000000099", conflict);
                    Assert.DoesNotContain(printed, l => l.Contains("Port 4051"));
                }
            }
        }

        /// <summary>
        /// A minimal configuration source: only GeneralConfig is a real object, so the strategy can
        /// read CustomEventMasterRole from it, and the other two configs are null.
        /// </summary>
        private sealed class Settings : IConfigurationSource
        {
            public AccessControlOfflineSyncConfig SyncConfig => null;
            public AccessControlGeneralConfig GeneralConfig { get; } = new AccessControlGeneralConfig();
            public AccessControlAcaasConfig AcaasConfig => null;
        }

        [Fact]
        public void ACustomEventOfADoorReaderIsLoggedByTheMasterRoleAloneWhenTwoAccessManagersRun()
        {
            // Two running Access Managers; the configured master is not the one whose guid sorts first.
            var first = new Guid("c0a37a11-0000-4000-8000-000000000001");
            var master = new Guid("c0a37a11-0000-4000-8000-000000000002");
            var type = Lantedor.Synergis.Common.Config.Define.RoleGuids.AccessManager;
            var path = Path.Combine(Path.GetTempPath(), "037-custom-events.xml");
            new XDocument(new XElement("Directory",
                new XElement("Role", new XAttribute("Id", first), new XAttribute("Name", "Access Manager 1"), new XAttribute("Type", type)),
                new XElement("Role", new XAttribute("Id", master), new XAttribute("Name", "Access Manager 2"), new XAttribute("Type", type)))).Save(path);
            // The two-role file is loaded into an in-process directory server and connected to,
            // which gives the proxy that the strategy reads roles from.
            var proxy = Lantedor.Directory.StandIn.DirectoryServer.Load(path).Connect(ApplicationType.Undefined);
            var logged = new List<Guid>();
            // Both roles are marked Started before any strategy is built, so each strategy sees
            // two running Access Managers.
            foreach (var role in new[] { first, master })
                proxy.GetEntity<IBORole>(role).SetRunningState(DateTime.UtcNow, RunningState.Started);
            foreach (var role in new[] { first, master })
            {
                // Each role gets a new Settings naming the second guid as master, and its own
                // strategy, as each running role would have.
                var settings = new Settings();
                settings.GeneralConfig.CustomEventMasterRole = master;
                if (new CustomEventLoggingStrategy(role, settings, proxy).ShouldLogCustomEventForEntity(new Tests.ClientLibraries.FakeEntity(EntityType.DoorReader)))
                    logged.Add(role);
            }

            // The list must hold the master exactly once. The role whose guid sorts first must not
            // log, and the master must not be skipped.
            Assert.Equal(new[] { master }, logged);
        }
    }
}
