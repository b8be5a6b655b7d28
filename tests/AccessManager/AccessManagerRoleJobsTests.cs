using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Devices;
using Lantedor.AccessControl.AccessManager;
using Lantedor.AccessControl.Domain;
using Lantedor.AccessControl.UnitManagement;
using Lantedor.AccessControl.Domain.Entities;
using Lantedor.Diagnostics.Logging;
using Xunit;
using Host = global::ServerHost.ServerHost;

namespace Tests.AccessManager
{
    /// <summary>
    /// The Access Manager role (037) loaded by the server host with examples/ServerHost/directories/037.xml,
    /// its VertX unit answered by the controller stand-in. SQL Server is not here: the role's own
    /// reporting on/off debug command tells it its activity log went down and up, with the writer of
    /// the database its settings name (which does not answer), which starts the role's unit management.
    /// </summary>
    public sealed class AccessManagerRoleFixture : IDisposable
    {
        /// <summary>
        /// These ids must match units in the directory file the host loads. Lobby is expected to
        /// connect and Garage never to.
        /// </summary>
        public static readonly Guid Lobby = new Guid("7e3b1c52-9d4a-4b8e-8f6b-2a1d5c3e4f37");
        public static readonly Guid Garage = new Guid("7e3b1c52-9d4a-4b8e-8f6b-2a1d5c3e4f38");

        public readonly VertXController Controller = new VertXController();
        public readonly Host Host;
        public readonly List<string> Printed = new List<string>();
        public readonly Lines Traces = new Lines();
        private readonly LogLevel m_level;

        /// <summary>The lines written to the trace listener.</summary>
        public sealed class Lines : System.Diagnostics.TraceListener
        {
            private readonly List<string> m_lines = new List<string>();
            /// <summary>
            /// Write and WriteLine each add an entry, so a message written in pieces is stored as
            /// several entries and WaitFor matches each one on its own.
            /// </summary>
            public override void Write(string message) { lock (m_lines) m_lines.Add(message); }
            public override void WriteLine(string message) { lock (m_lines) m_lines.Add(message); }

            /// <summary>The first line holding the text, waited for.</summary>
            public string WaitFor(string text, int seconds = 20)
            {
                string found = null;
                // The line is read inside the lock because the listener may add lines meanwhile.
                // Text that is never traced ends in a TimeoutException from Until.
                Until(() => { lock (m_lines) return (found = m_lines.FirstOrDefault(l => l.Contains(text))) != null; }, seconds);
                return found;
            }
        }

        public AccessManagerRoleFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var web = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Controller.Start(IPAddress.Loopback, new[] { 4050, 4070, web });
            // The role's traces (units, doors, syslog) are what these jobs print.
            m_level = GlobalLogManager.MinimumLevel;
            // The unit, door and syslog lines the tests wait for are traced at Information level,
            // so the minimum level is lowered to it. The old level is kept for Dispose.
            GlobalLogManager.MinimumLevel = LogLevel.Information;
            System.Diagnostics.Trace.Listeners.Add(Traces);
            Environment.SetEnvironmentVariable("VERTX_SETUP", "http:" + web);
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Host = new Host(Path.Combine(baseDirectory, "LantedorAccessControlAccessManag.dll"), Path.Combine(baseDirectory, "directories", "037.xml"), TextWriter.Null);
            // Printed is locked here and by the tests that read it, since both touch the same
            // list.
            Host.Received += (name, values) => { lock (Printed) Printed.Add(name + ": " + string.Join(" ", values)); };
            Role = (AccessManagerRole)Host.Role;
            // The role's own debug command, as the host's script runs it.
            Host.Execute("ReportingOnOffLoop 1 300");
            // These are located only after the debug command, because Locate answers once the
            // activity log is up.
            Units = Locate<UnitExtensions>();
            Commands = Locate<ExtensionCommandProcessor>();
            // Connected throws InvalidOperationException for an unconnected unit, as the Garage
            // test shows, so that counts as not yet. The wait allows 60 seconds.
            Until(() => { try { return Units.Connected(Lobby) != null; } catch (InvalidOperationException) { return false; } }, 60);
        }

        public AccessManagerRole Role { get; }
        public UnitExtensions Units { get; }
        public ExtensionCommandProcessor Commands { get; }

        /// <summary>What the role's container holds, as the role asks it (once its activity log is up).</summary>
        public T Locate<T>() where T : class
        {
            // Each try posts a LocateService command with a fresh TaskCompletionSource and blocks
            // on its Result. A failure arrives as an AggregateException and is retried after 200
            // ms while tries is below 50, so about 10 seconds of failures pass before the 51st
            // propagates.
            for (var tries = 0; ; tries++)
            {
                var located = new TaskCompletionSource<object>();
                Role.Service.Post(new RoleCommand.LocateService { ServiceType = typeof(T), InstancesToRegister = new Tuple<Type, object>[0], Result = located });
                try
                {
                    return (T)located.Task.Result;
                }
                catch (AggregateException) when (tries < 50)
                {
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// Polls every 50 ms and throws TimeoutException once the deadline has passed with the
        /// condition still false. The condition is checked first, so one that already holds returns
        /// at once.
        /// </summary>
        public static void Until(Func<bool> condition, int seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("The condition did not hold within " + seconds + " s.");
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            Host.Dispose();
            Controller.Dispose();
            System.Diagnostics.Trace.Listeners.Remove(Traces);
            GlobalLogManager.MinimumLevel = m_level;
        }
    }

    public class AccessManagerRoleJobsTests : IClassFixture<AccessManagerRoleFixture>
    {
        private readonly AccessManagerRoleFixture m_role;

        public AccessManagerRoleJobsTests(AccessManagerRoleFixture role)
        {
            m_role = role;
        }

        [Fact]
        public void TheUnitOfTheDirectoryIsEnrolledAndConnected()
        {
            Assert.NotNull(m_role.Units.Connected(AccessManagerRoleFixture.Lobby));
            Assert.Equal("Yes", m_role.Controller.WebConfig["EncComms"]);
            Assert.Contains(m_role.Controller.Log, m => m.StartsWith("0019;"));
        }

        [Fact]
        public void AManualUnlockActionPulsesTheFrontDoorStrike()
        {
            m_role.Host.Execute("action UnlockDoorOnDoorOpening Recipient=\"Front door\" SourceEvent=CustomEvent");
            // The action runs in the role, not in this thread, so the output is polled rather than
            // read once.
            AccessManagerRoleFixture.Until(() => m_role.Controller.Output(1));
        }

        [Fact]
        public void BuzzerActionsTurnTheDoorReadersBuzzerOnAndOff()
        {
            m_role.Host.Execute("action SoundBuzzer Recipient=\"Front door\"");
            AccessManagerRoleFixture.Until(() => m_role.Controller.Output(3));
            m_role.Host.Execute("action SilenceBuzzer Recipient=\"Front door\"");
            AccessManagerRoleFixture.Until(() => !m_role.Controller.Output(3));
        }

        [Fact]
        public void MaintenanceModeActionSetsTheBackDoorStrikesLogicalInput()
        {
            m_role.Host.Execute("action SetDoorMaintenanceAction Recipient=\"Back door\" Door=\"Back door\" Enabled=true");
            AccessManagerRoleFixture.Until(() => m_role.Controller.LogicalInputs.Contains(16402u));
            m_role.Host.Execute("action SetDoorMaintenanceAction Recipient=\"Back door\" Door=\"Back door\" Enabled=false");
            AccessManagerRoleFixture.Until(() => !m_role.Controller.LogicalInputs.Contains(16402u));
        }

        [Fact]
        public void ATriggerOutputActionPulsesTheUnitsOutputWithTheBehavior()
        {
            m_role.Host.Execute("action TriggerOutput Recipient=\"Lobby relay\" GuidPayload=\"Relay pulse\" SourceEvent=CustomEvent");
            AccessManagerRoleFixture.Until(() => m_role.Controller.Output(4));
        }

        [Fact]
        public void LockdownOfAllUnitsIsPushedToTheUnitBySynchronization()
        {
            m_role.Host.Execute("LockdownAllUnits true " + AccessManagerRoleFixture.Lobby);
            // File returns null until the schedule file is pushed, and ?. with == true treat that
            // as not yet, for up to 30 seconds.
            AccessManagerRoleFixture.Until(() => File("/mnt/flash/TaskConfig/Schedules")?.Contains("Lockdown=1") == true, 30);
            m_role.Host.Execute("LockdownAllUnits false " + AccessManagerRoleFixture.Lobby);
            AccessManagerRoleFixture.Until(() => File("/mnt/flash/TaskConfig/Schedules")?.Contains("Lockdown=0") == true, 30);
        }

        [Fact]
        public void AnAlarmOfTheControllerArrivesAsAUnitEvent()
        {
            m_role.Controller.SetInput(2, true);
            // WaitFor finds the line by the input's value text, and the assert checks that the
            // same line names the unit and the event.
            Assert.Contains("Unit " + AccessManagerRoleFixture.Lobby + " event 1060;", m_role.Traces.WaitFor(";1002;1"));
            m_role.Controller.SetInput(2, false);
        }

        [Fact]
        public void AnOfflineSyncActionPushesTheCardDatabaseOfTheTwoCardholders()
        {
            m_role.Host.Execute("action TriggerOfflineSynchronizationAction Recipient=\"Access Manager\"");
            AccessManagerRoleFixture.Until(() => File("/mnt/data/config/IdentDB") != null, 30);
            // Splitting on both CR and LF with empty entries removed accepts either line ending.
            // The two cardholders must appear in this order.
            var ident = File("/mnt/data/config/IdentDB").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "H10301,12,1001,0", "H10301,12,1002,1" }, ident);
        }

        [Fact]
        public void TheOfflineLogsAreDownloadedWhenTheUnitConnects()
        {
            Assert.Contains("downloaded", m_role.Traces.WaitFor("Unit " + AccessManagerRoleFixture.Lobby + " offline logs"));
        }

        [Fact]
        public void ADiscoveryActionAsksEachUnitOnItsDiscoveryPort()
        {
            m_role.Host.Execute("action TriggerDiscovery Recipient=\"Access Manager\"");
            Assert.DoesNotContain("no answer", m_role.Traces.WaitFor("Discovery of unit VertX lobby"));
            // The garage unit gets no answer, and its line may take up to 30 seconds to appear.
            Assert.Contains("no answer", m_role.Traces.WaitFor("Discovery of unit VertX garage", 30));
        }

        [Fact]
        public void TheRoleRunsAndDiagnosesItselfAndItsUnit()
        {
            m_role.Host.Execute("diagnose");
            m_role.Host.Execute("diagnose \"VertX lobby\"");
            lock (m_role.Printed)
            {
                // The role's one issue: its activity-log database, which does not answer here.
                var diagnoses = m_role.Printed.Where(l => l.StartsWith("Diagnose: ")).ToList();
                // Printed keeps lines from every test, so only the last two Diagnose lines are
                // checked, one per command just run, and each reports one item.
                Assert.Equal(new[] { "Diagnose: 1 item(s)", "Diagnose: 1 item(s)" }, diagnoses.Skip(diagnoses.Count - 2));
                var items = m_role.Printed.Where(l => l.StartsWith("Diagnostic: ")).ToList();
                // The role's item is second to last and the unit's item is last, in the order of
                // the two commands.
                Assert.Equal("Diagnostic: Error: The activity logging database AccessManager on 127.0.0.1,1433 is Disconnected", items[items.Count - 2]);
                Assert.Contains("The unit's extension is set", items.Last());
            }
            Assert.Equal(Lantedor.Synergis.Common.Enumerations.RunningState.RunningWithIssues, m_role.Host.Directory.Find(m_role.Role.RoleEntityGuid).RunningState);
        }

        [Fact]
        public void ASyslogLineOfAControllerIsLoggedWithItsSender()
        {
            using (var udp = new UdpClient())
            {
                // Sends a syslog line by UDP to port 514 on loopback. The trace is expected to put
                // the sender's address in front of it.
                var line = Encoding.UTF8.GetBytes("<134>vertx: door 1 forced");
                udp.Send(line, line.Length, new IPEndPoint(IPAddress.Loopback, 514));
            }
            Assert.Contains("127.0.0.1: <134>vertx: door 1 forced", m_role.Traces.WaitFor("vertx: door 1 forced"));
        }

        [Fact]
        public void AUnitThatDoesNotAnswerStaysUnconnectedAndADoorNoUnitHoldsIsRefused()
        {
            Assert.Contains("did not connect", m_role.Traces.WaitFor("Unit " + AccessManagerRoleFixture.Garage));
            // Asking for an unconnected unit throws rather than returning null.
            Assert.Throws<InvalidOperationException>(() => m_role.Units.Connected(AccessManagerRoleFixture.Garage));
            var storage = new Guid("2c6f7a10-1b2c-4d3e-9f40-5a6b7c8d9e39");
            Assert.Throws<ArgumentException>(() => m_role.Commands.Send(storage, new DoorCommand.Buzzer(true)));
        }

        private string File(string path)
        {
            byte[] content;
            return m_role.Controller.Files.TryGetValue(path, out content) ? Encoding.ASCII.GetString(content) : null;
        }
    }
}
