/*
 * Runs the archiver role inside the server host, next to a streaming device object on a free
 * loopback port, and drives it through host commands, service proxies and the host's printed
 * output. The constructor starts the device, puts its address in an environment variable, loads
 * the role and publishes the unit-control service. Dispose stops the host before the device. Each
 * test first polls, through WaitFor, for a state the agent reaches on its own, because the agent
 * starts asynchronously. Printed output flows from the host's Received event into a queue that
 * Next drains by name, and the recording tests watch files grow in each camera's archive folder.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Lantedor.Archiver;
using Lantedor.Archiver.Entities;
using Lantedor.Archiver.Entities.Entities;
using Lantedor.ServiceModel.GSpot;
using Lantedor.VideoSurveillance.UnitControl.StandIn;
using Xunit;
using Host = global::ServerHost.ServerHost;

namespace Tests.Archiver
{
    /// <summary>
    /// 051's jobs from its own start: the server host loads the role of 051.xml, which starts an
    /// agent on each of the two servers; the unit-control stand-in of the first server hands them
    /// the StreamEncoder device stand-in's frames. SQL Server is not here: the database parts
    /// run to the connection.
    /// </summary>
    public sealed class ArchiverAgentTests : IDisposable
    {
        /// <summary>
        /// The two servers' agent ids. AgentService builds each agent's service URIs from them.
        /// </summary>
        private static readonly Guid Primary = new Guid("6c2a1f0e-3d45-4b6a-9e01-0a1b2c3d4e51");
        private static readonly Guid Failover = new Guid("6c2a1f0e-3d45-4b6a-9e01-0a1b2c3d4e52");
        /// <summary>
        /// Camera ids. The primary archives the first, and the refusal test shows the second
        /// belongs to the failover server only.
        /// </summary>
        private static readonly Guid Lobby = new Guid("af6e5d4c-7b89-4fae-9d45-4e5f6a7b8c51");
        private static readonly Guid Dock = new Guid("af6e5d4c-7b89-4fae-9d45-4e5f6a7b8c52");

        private readonly Devices.StreamEncoder m_device = new Devices.StreamEncoder();
        /// <summary>
        /// Wrapped with TextWriter.Synchronized so that writes from the device's threads are
        /// serialized. The PTZ test reads it to see which commands reached the device.
        /// </summary>
        private readonly StringWriter m_deviceLog = new StringWriter();
        private readonly Host m_host;
        /// <summary>
        /// Every line the host prints, in order, as a name and its values. Next consumes these.
        /// </summary>
        private readonly BlockingCollection<Tuple<string, object[]>> m_printed = new BlockingCollection<Tuple<string, object[]>>();

        public ArchiverAgentTests()
        {
            // The port is picked before the device starts, so the device listens on one that
            // nothing held a moment earlier.
            var port = FreePort();
            m_device.Log = TextWriter.Synchronized(m_deviceLog);
            m_device.Start(IPAddress.Loopback, new[] { port });
            // Set before the role and the unit-control service are loaded, so both start with the
            // device's address already in the environment.
            Environment.SetEnvironmentVariable("UNITCONTROL_DEVICE", "127.0.0.1:" + port);
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // TextWriter.Null drops the host's own text output. Printed results still arrive
            // through Received.
            m_host = new Host(Path.Combine(baseDirectory, "LantedorArchiver.dll"), Path.Combine(baseDirectory, "directories", "051.xml"), TextWriter.Null);
            // Raised on host threads. BlockingCollection makes the hand-off to Next thread-safe.
            m_host.Received += (name, values) => m_printed.Add(Tuple.Create(name, values));
            // The driver host's service, as the README publishes it, before the agent's first try (5 s).
            m_host.Execute("assembly " + Path.Combine(baseDirectory, "UnitControl.StandIn.dll"));
            m_host.Execute("service UnitControlService UnitControl UnitControl \"Archiver server\"");
            // A proxy to the primary server's unit-control service. Tests use it to see which
            // agents are associated and what state a stream is in.
            UnitControl = m_host.Portal.CreateServiceProxy<UnitControlService>(GSpotProtocol.CreateUri(Primary, "UnitControl", "UnitControl"));
        }

        private UnitControlService UnitControl { get; }

        public void Dispose()
        {
            // The host goes first, so the agents stop before the device they stream from goes
            // away.
            m_host.Dispose();
            m_device.Dispose();
        }

        private static int FreePort()
        {
            // Port 0 lets the operating system choose a free port, which is read back before the
            // listener is released.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string AgentService(Guid server, string serviceId)
        {
            return GSpotProtocol.CreateUri(server, "ArchiverAgent_" + server, serviceId);
        }

        private static void WaitFor(Func<bool> condition, string what, int seconds = 30)
        {
            var watch = Stopwatch.StartNew();
            // Polls every 100 ms. A condition that blocks (Grows sleeps a second) can overrun the
            // deadline by its own length before the timeout fires.
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(seconds))
                    throw new TimeoutException(what);
                Thread.Sleep(100);
            }
        }

        /// <summary>What the host printed next under that name (other lines skipped).</summary>
        private object[] Next(string name, int seconds = 20)
        {
            // One deadline covers every skipped item, so a flood of other output cannot stretch
            // the wait.
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            Tuple<string, object[]> item;
            // Once the deadline passes, the remaining time is clamped to 0, because TryTake
            // rejects negative timeouts other than -1. With 0 it only takes an item that is
            // already queued.
            while (m_printed.TryTake(out item, Math.Max(0, (int)(deadline - DateTime.UtcNow).TotalMilliseconds)))
            {
                // Items under other names are thrown away for good, so callers must ask for
                // outputs in the order the host prints them.
                if (item.Item1 == name)
                    return item.Item2;
            }
            throw new TimeoutException("The host printed no " + name);
        }

        [Fact]
        public void A_camera_is_recorded_on_the_engine_from_the_unit_control_stream_and_stopped_and_an_unknown_camera_is_refused()
        {
            // The primary agent appearing among the service's associated agents marks that the
            // agent has started.
            WaitFor(() => UnitControl.AssociatedAgents.Contains(Primary), "the agent's link to the unit-control service");
            var archiver = m_host.Portal.CreateServiceProxy<IArchiver>(AgentService(Primary, "Archiver"));
            // Recording files for a camera appear in a subfolder of the temp directory named after
            // the camera id.
            var folder = Path.Combine(Path.GetTempPath(), "LantedorArchives", "Archiver", Lobby.ToString());
            // Master of the camera, the primary records it already; the manual start finds it recording.
            WaitFor(() => m_host.Portal.CreateServiceProxy<ArchiverAgent>(AgentService(Primary, "ArchiverAgent")).OmnicastArchiver.IsMasterOfRecord(Lobby), "the primary's mastership of the camera");

            archiver.StartRecording(Lobby, RecordingInitiator.Manual, TimeSpan.Zero);
            WaitFor(() => UnitControl.QueryStreamingState(Lobby, Guid.Empty) == "Streaming", "the camera's stream");
            // null means no earlier file is excluded.
            var file = GrowingFile(folder, null);
            // The device's frames carry a marker with the camera id, which shows that the file
            // holds the stream and not just a header.
            Assert.Contains("FRAME " + Lobby, Encoding.ASCII.GetString(File.ReadAllBytes(file)));
            archiver.StopRecording(Lobby, RecordingInitiator.Manual, TimeSpan.Zero);
            // Stopping the recording stops the stream at the unit-control service. The state is
            // read right away, without waiting.
            Assert.Equal("Stopped", UnitControl.QueryStreamingState(Lobby, Guid.Empty));
            Assert.StartsWith("G64S", Encoding.ASCII.GetString(File.ReadAllBytes(file), 0, 4));

            // Dock is a camera of the failover server only.
            var refused = Assert.Throws<ArgumentException>(() => archiver.StartRecording(Dock, RecordingInitiator.Manual, TimeSpan.Zero));
            Assert.Contains("not archived by this archiver", refused.Message);
        }

        [Fact]
        public void A_ptz_command_passes_the_arbitration_to_the_unit_control_service_and_one_under_another_users_lock_does_not()
        {
            WaitFor(() => UnitControl.AssociatedAgents.Contains(Primary), "the agent's link to the unit-control service");
            // Loads the PTZ assembly into the host and publishes its data proxy. The PTZ agent
            // service is then given that proxy's URI.
            m_host.Execute("assembly " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LantedorVideoSurveillancePtzMana.dll"));
            m_host.Execute("service RemotePtzDataProxy PtzDataProxy");
            var ptz = AgentService(Primary, "PTZ");
            m_host.Execute("call " + ptz + " SetPtzDataProxy " + GSpotProtocol.CreateUri(Primary, "ServerHost", "PtzDataProxy"));
            // Counts coordinate events from the unit-control service, one for each command that
            // reaches the device. They are raised on other threads, hence Interlocked.
            var moves = 0;
            UnitControl.PtzCoordinates += (sender, e) => Interlocked.Increment(ref moves);

            // The arbitration answers once its bridge reached the data proxy: the lock is sent until
            // then, each time waiting for the device's move (the first round trip takes a while).
            WaitFor(() =>
            {
                // The same lock is resent on every poll. Each attempt waits up to 5 s for a move,
                // so the default 30 s lets about six attempts run.
                m_host.Execute("call " + ptz + " ControlPtz alice - LobbyPtz \"Lobby encoder\" SetExplicitLock 0 0 -");
                var sent = Stopwatch.StartNew();
                while (moves == 0 && sent.Elapsed < TimeSpan.FromSeconds(5))
                    Thread.Sleep(50);
                return moves > 0;
            }, "alice's lock at the device");
            // The resent locks together produce exactly one device move.
            Assert.Equal(1, moves);
            m_host.Execute("call " + ptz + " ControlPtz alice - LobbyPtz \"Lobby encoder\" GotoPreset 1 0 -");
            // The lock holder's preset command passes the arbitration and moves the device a
            // second time.
            WaitFor(() => moves == 2, "alice's two commands at the device");
            // A second user's command while the first user holds the lock. The one-second sleep
            // gives it time to reach the device, so an unchanged count shows it was stopped.
            m_host.Execute("call " + ptz + " ControlPtz bob - LobbyPtz \"Lobby encoder\" GotoPreset 2 0 -");
            Thread.Sleep(1000);

            Assert.Equal(2, moves);
            // The device log is checked for the entries the passed commands leave and for the
            // absence of the refused command's entry.
            var log = m_deviceLog.ToString();
            Assert.Contains("command 16", log);
            Assert.Contains("command 6 -> 1 0 0", log);
            Assert.DoesNotContain("-> 3 0 0", log);
        }

        /// <summary>The camera's newest recording file but one, once it grows (frames come 5 a second).</summary>
        private static string GrowingFile(string folder, string other)
        {
            // Assigned inside the condition, so the last file found is the one returned once it
            // grows.
            string file = null;
            // Files are ordered by name and the greatest name counts as newest. Excluding other
            // lets a caller wait for a file different from one it already holds. Each probe costs
            // at least a second, because Grows sleeps.
            WaitFor(() => Directory.Exists(folder)
                          && (file = Directory.GetFiles(folder).Where(f => f != other).OrderBy(f => f).LastOrDefault()) != null
                          && Grows(file), "a growing recording file");
            return file;
        }

        private static bool Grows(string file)
        {
            // Compares lengths taken one second apart, so a file that is no longer being written
            // returns false.
            var length = new FileInfo(file).Length;
            Thread.Sleep(1000);
            return new FileInfo(file).Length > length;
        }

        [Fact]
        public void The_failover_archiver_takes_the_shared_camera_when_the_primary_loses_its_priority()
        {
            // The failover server's unit-control service hands it the same device's frames.
            m_host.Execute("service UnitControlService UnitControl UnitControl \"Failover server\"");
            var folder = Path.Combine(Path.GetTempPath(), "LantedorArchives", "Archiver", Lobby.ToString());
            // The authorization agent runs on the primary server. Its Configuration command prints
            // each agent's priority and whether it may archive.
            var authorization = GSpotProtocol.CreateUri(Primary, "ArchivingAuthorizationDomain", "ArchivingAuthorizationAgent");
            WaitFor(() => m_host.Portal.IsPublished(authorization), "the authorization agent");
            // Asks for a fresh configuration on each call and matches both agents' lines with
            // regular expressions. The arguments are regex fragments for each priority and what
            // follows it.
            Func<string, string, bool> settled = (primary, failover) =>
            {
                m_host.Execute("call " + authorization + " Configuration");
                var map = (string)Next("Configuration")[0];
                return System.Text.RegularExpressions.Regex.IsMatch(map, "AgentId:" + Primary + "\\s+Priority:" + primary)
                       && System.Text.RegularExpressions.Regex.IsMatch(map, "AgentId:" + Failover + "\\s+Priority:" + failover);
            };
            // The lower number archives: 1 is allowed and 2 stands by. The role gets up to 40 s to
            // settle on this.
            WaitFor(() => settled("1\\s+IsArchivingAllowed:True", "2\\s+IsArchivingAllowed:False"), "the primary archiving, the failover standing by", 40);
            var primaryFile = GrowingFile(folder, null);

            // Moving the primary to 3 leaves the failover's 2 as the lowest number.
            m_host.Execute("call " + authorization + " SetPriority \"Archiver server\" 3");
            // Consumes the command's own output, so polling starts only after the command was
            // handled.
            Next("SetPriority");
            WaitFor(() => settled("3\\s+IsArchivingAllowed:False", "2\\s+IsArchivingAllowed:True"), "the failover archiving, the primary standing by");
            // A file other than the primary's must grow, and the primary's last file must stop
            // growing.
            GrowingFile(folder, primaryFile);
            Assert.False(Grows(primaryFile));
        }

        /// <summary>The state of the transfer groups, as the agent's Queryable service answers a details query.</summary>
        private Lantedor.VideoSurveillance.DataModel.DataSet.VideoTransferStateDataSet QueryTransferState()
        {
            var queryable = m_host.Portal.CreateServiceProxy<QueryManager>(AgentService(Primary, "Queryable"));
            var answers = new BlockingCollection<TransferStateUpdatedEventArgs>();
            // Only transfer-state answers are kept. Other completions raised on the same service
            // are ignored.
            EventHandler<ArchiverQueryCompletedEventArgs> handler = (sender, e) => { if (e is TransferStateUpdatedEventArgs) answers.Add((TransferStateUpdatedEventArgs)e); };
            queryable.QueryCompleted += handler;
            try
            {
                // Results come back through QueryCompleted, not from the call itself. Each query
                // gets a new SourceApplication.
                queryable.LaunchQuery(new ArchiverTransferStateQuery(true, TimeSpan.FromSeconds(5), false, null) { SourceApplication = Guid.NewGuid() });
                TransferStateUpdatedEventArgs answer;
                Assert.True(answers.TryTake(out answer, 20000), "no transfer state answer");
                return answer.Results;
            }
            finally
            {
                // Unsubscribed on every path, because WaitFor calls this method repeatedly and the
                // handlers would otherwise pile up on the proxy.
                queryable.QueryCompleted -= handler;
            }
        }

        [Fact]
        public void A_media_file_import_becomes_a_transfer_group_whose_state_is_queried_and_that_waits_for_the_database()
        {
            WaitFor(() => UnitControl.AssociatedAgents.Contains(Primary), "the agent's start");
            // A unique name, so leftover or concurrent files never collide.
            var file = Path.Combine(Path.GetTempPath(), "ArchiverAgentTests_" + Guid.NewGuid().ToString("N") + ".g64");
            // The file holds only the four header bytes that recordings start with.
            File.WriteAllBytes(file, Encoding.ASCII.GetBytes("G64S"));
            try
            {
                // Imports the file for the camera. The command's printed answer is consumed before
                // polling starts.
                m_host.Execute("call " + AgentService(Primary, "VideoFileImporter") + " ImportVideoFile LobbyPtz " + file + " false LobbyPtz UTC false");
                Next("ImportVideoFile");
                System.Data.DataRow group = null;
                // The group appears asynchronously. Each poll runs a whole query with its own 20 s
                // answer timeout.
                WaitFor(() => (group = QueryTransferState().TransferGroupState.Rows.Cast<System.Data.DataRow>().FirstOrDefault(r => (string)r["Name"] == "Import_LobbyPtz")) != null, "the import group");

                // The group is the camera's; no SQL Server answers, so its transfer never started.
                Assert.Equal(Lobby, group["TransferGroupId"]);
                // The group waits idle, and no transfer has ever finished.
                Assert.Equal((int)Lantedor.VideoSurveillance.Common.Enumerations.TransferStateStatus.Idle, group["Status"]);
                Assert.Equal((int)Lantedor.VideoSurveillance.Common.Enumerations.TransferStateStatus.None, group["LastTransferStatus"]);
                // Nothing moved or removed the source file.
                Assert.True(File.Exists(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void A_test_archive_generation_is_set_up_on_the_roles_disks_and_runs_to_the_database()
        {
            WaitFor(() => UnitControl.AssociatedAgents.Contains(Primary), "the agent's start");
            var archiver = m_host.Portal.CreateServiceProxy<IArchiver>(AgentService(Primary, "Archiver"));
            // A fixed UTC start. The configuration spans two minutes from it.
            var start = new DateTime(2026, 1, 5, 10, 0, 0, DateTimeKind.Utc);
            var cameras = new System.Collections.Generic.List<Lantedor.Archiver.ArchiveGeneration.ArchiveGenerationCamera>
            {
                new Lantedor.Archiver.ArchiveGeneration.ArchiveGenerationCamera(Lobby, "LobbyPtz", Lobby, false, new System.Collections.Generic.List<string>(), 0)
            };
            var configuration = new Lantedor.Archiver.ArchiveGeneration.ArchiveGenerationConfiguration(start, start.AddMinutes(2),
                TimeSpan.FromMinutes(1), TimeSpan.FromSeconds(10), TimeSpan.FromMinutes(1), DateTime.MinValue, false, 0);

            // The disks are the role's (else DriveGroupNotFound); the archive already there is
            // looked up in the database before anything is written, and no SQL Server answers.
            var refused = Assert.Throws<InvalidOperationException>(() => archiver.GenerateArchive(cameras, configuration, 2, 8000));
            Assert.Equal("The archiver database is not connected.", refused.Message);
            // Read after the failure: the current step equals the total, so the run reports itself
            // as ended, not stuck midway.
            var progress = archiver.GetArchiveGenerationProgress();
            Assert.Equal(progress.TotalStepCount, progress.CurrentStepIndex);
        }

        [Fact]
        public void The_transfers_start_when_the_archiver_database_connects_and_stop_when_it_disconnects()
        {
            WaitFor(() => UnitControl.AssociatedAgents.Contains(Primary), "the agent's start");
            var agent = m_host.Portal.CreateServiceProxy<ArchiverAgent>(AgentService(Primary, "ArchiverAgent"));
            // The agent's database layer, moved as a SQL Server would move it once its first try failed.
            const System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            var sqlManager = typeof(ArchiverAgent).GetField("m_sqlManager", hidden).GetValue(agent);
            var database = (Lantedor.RoleManagement.Utilities.DatabaseManagement.DatabaseStateMachine)typeof(Lantedor.Archiver.Database.DataLayer.SqlManager).GetProperty("StateMachine", hidden).GetValue(sqlManager);
            WaitFor(() => database.CurrentState == Lantedor.Synergis.Routables.Notifications.DatabaseState.Disconnected, "the first connection's failure");
            // Transfers stay stopped while the database is disconnected.
            Assert.False(agent.ArchiveTransferManager.Running);

            // Forcing Connected makes the agent react as it would to a real connection.
            database.SetState(Lantedor.Synergis.Routables.Notifications.DatabaseState.Connected, Lantedor.Synergis.Routables.Notifications.TransitionReason.Startup);
            // Going online first opens the absent server three times (transfer persistence, its invalid files, the
            // archiver database), each up to the SQL client's 15 s connect timeout, later on a busy machine.
            WaitFor(() => agent.ArchiveTransferManager.Running, "the transfers' start", 120);
            Assert.True(agent.ArchiveTransferManager.IsDatabaseOnline);

            database.SetState(Lantedor.Synergis.Routables.Notifications.DatabaseState.Disconnected, Lantedor.Synergis.Routables.Notifications.TransitionReason.ConnectionFailed);
            // The stop is polled for separately, since it completes asynchronously.
            WaitFor(() => !agent.ArchiveTransferManager.Running, "the transfers' stop");
            // The stop clears Running before it marks the database offline.
            WaitFor(() => !agent.ArchiveTransferManager.IsDatabaseOnline, "the database marked offline");
        }

        [Fact]
        public void The_agents_user_commands_answer_from_the_host()
        {
            WaitFor(() => UnitControl.AssociatedAgents.Contains(Primary), "the agent's start");
            // The role's own Configuration command prints the agent's settings as text.
            m_host.Execute("Configuration");
            var configuration = (string)Next("Configuration")[0];
            Assert.Contains("- Agent id: " + Primary, configuration);
            Assert.Contains(@"DatabaseInstance: (local)\sqlexpress", configuration);
            m_host.Execute("IsRunningCheck");
            Assert.Equal(true, Next("IsRunningCheck")[0]);
            // A camera name and an unparsable second argument. The command prints an error message
            // as its result.
            m_host.Execute("QueryStreamState LobbyPtz x");
            Assert.Equal("Error parsing supplied guids.", Next("QueryStreamState")[0]);
        }
    }
}
