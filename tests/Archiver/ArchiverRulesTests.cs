/*
 * Unit tests that pin archiver rules through public and non-public entry points. The agent map
 * decides which archiver may record a camera. The SQL text is built for file and event queries,
 * sequences are built from recording events, and cancels are routed to the right backend. Transfer
 * group results are folded into one, database identity is compared, archive generation is aborted,
 * and the time zone is stamped into a written archive. Several tests reach private fields and
 * methods by reflection, so renaming those members breaks the tests when they run, not when they
 * compile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Archiver;
using Lantedor.Archiver.ArchiveTransfer.TransferController;
using Lantedor.Archiver.ArchivingAuthorizationAgent;
using Lantedor.Archiver.Common;
using Lantedor.Archiver.Entities;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Xunit;

namespace Tests.Archiver
{
    /// <summary>051's rules the jobs rest on: which archiver records a camera, the SQL of the archive queries, a transfer group's result.</summary>
    public class ArchiverRulesTests
    {
        /// <summary>
        /// Each is created fresh per process: Primary and Standby are the two agent ids, and Camera
        /// is the one entity both of them archive.
        /// </summary>
        private static readonly Guid Primary = Guid.NewGuid();
        private static readonly Guid Standby = Guid.NewGuid();
        private static readonly Guid Camera = Guid.NewGuid();

        /// <summary>
        /// Standby's priority is set to 2 before any encoders are added, and Primary keeps the
        /// priority AddAgent gave it, which the first test relies on to make Primary the recorder.
        /// The out list joins the change requests returned by both AddEncoders calls, so Allowed
        /// can find each agent's verdict in one list.
        /// </summary>
        private static AgentMap TwoArchiversOfOneCamera(out List<ArchivingChangeRequest> first)
        {
            var map = new AgentMap();
            map.AddAgent(Primary);
            map.AddAgent(Standby);
            map.SetPriority(Standby, 2);
            first = map.AddEncoders(Primary, new List<Guid> { Camera }).Concat(map.AddEncoders(Standby, new List<Guid> { Camera })).ToList();
            return map;
        }

        /// <summary>
        /// Single throws when there is no request, or more than one, for the agent and Camera. Each
        /// call therefore also checks that exactly one verdict was sent for that pair.
        /// </summary>
        private static bool Allowed(IEnumerable<ArchivingChangeRequest> changes, Guid agent)
        {
            return changes.Single(c => c.AgentId == agent && c.EntityId == Camera).CanArchive;
        }

        [Fact]
        public void The_strongest_priority_records_and_the_standby_takes_over_when_the_primary_is_no_master_or_gone()
        {
            List<ArchivingChangeRequest> changes;
            var map = TwoArchiversOfOneCamera(out changes);
            Assert.True(Allowed(changes, Primary));
            Assert.False(Allowed(changes, Standby));

            // The primary is told it is not the camera's master: the standby records it.
            changes = map.SetMastershipness(Primary, new[] { new MastershipChangeRequest(Camera, false) }).ToList();
            // Losing mastership moves recording to the next archiver by priority, and both agents
            // get a request in the same batch.
            Assert.False(Allowed(changes, Primary));
            Assert.True(Allowed(changes, Standby));

            // Master again: the primary takes it back.
            changes = map.SetMastershipness(Primary, new[] { new MastershipChangeRequest(Camera, true) }).ToList();
            Assert.True(Allowed(changes, Primary));
            Assert.False(Allowed(changes, Standby));

            // The primary's agent is lost: only the standby's change is sent.
            changes = map.RemoveAgent(Primary).ToList();
            Assert.True(Allowed(changes, Standby));
            // The removed agent gets no request at all, not even one with CanArchive false.
            Assert.DoesNotContain(changes, c => c.AgentId == Primary);
        }

        [Fact]
        public void An_archiver_whose_engine_stopped_hands_the_camera_to_the_standby()
        {
            List<ArchivingChangeRequest> changes;
            var map = TwoArchiversOfOneCamera(out changes);
            // A stopped engine on Primary for Camera hands recording to Standby, just as lost
            // mastership does.
            changes = map.SetRunningState(Primary, new[] { new RunningStateChangeRequest(Camera, false) }).ToList();
            Assert.False(Allowed(changes, Primary));
            Assert.True(Allowed(changes, Standby));
            // A second, unchanged validation sends nothing.
            Assert.Empty(map.SetPriority(Standby, 2));
        }

        [Fact]
        public void A_file_query_selects_the_files_that_overlap_its_range_from_the_sources_partition()
        {
            var start = new DateTime(2026, 3, 1, 8, 0, 0, DateTimeKind.Utc);
            var query = new ArchiverFileQuery { StartTime = start, EndTime = start.AddHours(1), MaxResults = 5 };
            // The list { 35 } becomes the IN (35) clause on SourceNo, and the criteria target the
            // VideoFile3 table.
            var sql = ArchiverSqlManager.ToCriteria(query).ToSelectCommand(null, new List<int> { 35 }).CommandText;

            // MaxResults 5 becomes TOP 5. The double space before FROM is part of the expected
            // text, so any whitespace change in the builder fails this assertion.
            Assert.StartsWith("SELECT TOP 5 *  FROM VideoFile3 WHERE [SourceNo] IN (35) AND ", sql);
            // A file that starts before the end and ends after the start.
            Assert.Contains("[StartDateTime] <='2026-03-01T09:00:00.000' AND ", sql);
            // Overlap example: a file from 07:30 to 08:10 matches because it starts before 09:00
            // and ends after 08:00, while one ending at 07:59 does not. Times are written without
            // a zone suffix, to the millisecond.
            Assert.Contains("[EndDateTime] >='2026-03-01T08:00:00.000'", sql);
        }

        [Fact]
        public void An_event_query_keeps_its_types_and_range_and_no_type_means_every_type()
        {
            var start = new DateTime(2026, 3, 1, 8, 0, 0, DateTimeKind.Utc);
            var query = new ArchiverEventQuery { StartTime = start, EndTime = start.AddMinutes(30) };
            query.EventTypes.AddRange(new[] { 7, 9 });
            var sql = ArchiverSqlManager.ToCriteria(query).ToSelectCommand(null, new List<int> { 4 }).CommandText;
            // Event types are joined with commas and no spaces.
            Assert.Contains("[Type] IN (7,9)", sql);
            Assert.Contains("[DateTime] >='2026-03-01T08:00:00.000'", sql);
            Assert.Contains("[DateTime] <='2026-03-01T08:30:00.000'", sql);
            // MaxResults is left unset here, so no TOP clause is emitted.
            Assert.DoesNotContain("TOP", sql);

            // Clearing the list removes the [Type] filter entirely, so an empty list selects every
            // type rather than none.
            query.EventTypes.Clear();
            Assert.DoesNotContain("[Type]", ArchiverSqlManager.ToCriteria(query).ToSelectCommand(null, new List<int> { 4 }).CommandText);
        }

        [Fact]
        public void Sequences_are_built_from_recording_events_joining_near_gaps_dropping_short_runs_and_ending_an_open_one_at_the_query_end()
        {
            var source = new Lantedor.Archiver.Database.Data.UniqueSource(Camera, Camera, Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), 1);
            var t = new DateTime(2026, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            // For RecordingOnOff, value 1 marks a start and 0 a stop, as the notes in the list
            // below show.
            Func<int, TimeSpan, int, Lantedor.Archiver.Database.Data.Event> at = (type, offset, value) => new Lantedor.Archiver.Database.Data.Event(source, type, t + offset, value, "", "");
            var on = (int)Lantedor.Video.IO.ArchiverEventType.RecordingOnOff;
            var events = new List<Lantedor.Archiver.Database.Data.Event>
            {
                at(on, TimeSpan.Zero, 1), at(on, TimeSpan.FromMinutes(1), 0),
                // 4 s after the stop: within the query's precision, so the first sequence goes on.
                at(on, TimeSpan.FromSeconds(64), 1), at(on, TimeSpan.FromMinutes(2), 0),
                // Another event type and a repeated start are passed over.
                at((int)Lantedor.Video.IO.ArchiverEventType.Bookmark, TimeSpan.FromMinutes(3), 1),
                at(on, TimeSpan.FromMinutes(5), 1), at(on, TimeSpan.FromMinutes(5) + TimeSpan.FromSeconds(30), 1), at(on, TimeSpan.FromMinutes(5) + TimeSpan.FromSeconds(31), 0),
                // A run of a second is left out.
                at(on, TimeSpan.FromMinutes(7), 1), at(on, TimeSpan.FromMinutes(7) + TimeSpan.FromSeconds(1), 0),
                // Recording still on: ends at the query's end, which lies in the past.
                at(on, TimeSpan.FromMinutes(10), 1),
            };
            // Precision 5 is compared against gaps in seconds: the restart at 64 s comes 4 s after
            // the stop at 60 s, which is under 5, so 10:00–10:01 and 10:01:04–10:02 merge into one
            // run from 10:00 to 10:02.
            var query = new ArchiverSequenceQuery { EndTime = t.AddHours(1), Precision = 5 };
            // The manager's constructor takes a CCR dispatcher queue, and both objects are
            // disposed when the using blocks end.
            using (var queue = new Microsoft.Ccr.Core.DispatcherQueue("rules"))
            using (var manager = new ArchiverSqlManager(Guid.NewGuid(), "Archiver", null, queue))
            {
                // BuildSequences is private, so it is invoked by reflection with the query,
                // source, events and a false flag, in that order.
                var build = typeof(ArchiverSqlManager).GetMethod("BuildSequences", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                // Each sequence is projected to a start/end tuple so that Assert.Equal compares
                // the expected and actual sequences by value.
                var sequences = ((System.Collections.IEnumerable)build.Invoke(manager, new object[] { query, source, events, false }))
                    .Cast<Lantedor.StreamManagement.Playback.Data.Sequence>().Select(x => Tuple.Create(x.StartTime, x.EndTime)).ToList();

                // The repeated start at 10:05:30 is ignored, so the second run spans 10:05 to
                // 10:05:31. The run from 10:07 to 10:07:01 is dropped. The open run from 10:10 is
                // closed at EndTime, 11:00.
                Assert.Equal(new[]
                {
                    Tuple.Create(t, t.AddMinutes(2)),
                    Tuple.Create(t.AddMinutes(5), t.AddMinutes(5).AddSeconds(31)),
                    Tuple.Create(t.AddMinutes(10), t.AddHours(1)),
                }, sequences);
            }
        }

        /// <summary>A query backend that records the cancels it is given, and a worker thread that runs its work at once.</summary>
        private sealed class Backend : Lantedor.Archiver.Entities.Interfaces.IQueryable, IArchiverSqlManager, IArchiverAgentWorkerThread
        {
            /// <summary>
            /// This is the only record the fake keeps: every query handed to CancelQuery is
            /// appended here.
            /// </summary>
            public readonly List<IArchiverQuery> Cancelled = new List<IArchiverQuery>();
            /// <summary>
            /// The event's accessors drop subscribers, so no completion is ever raised.
            /// </summary>
            public event EventHandler<ArchiverQueryCompletedEventArgs> QueryCompleted { add { } remove { } }
            public void LaunchQuery(IArchiverQuery query) { }
            public void CancelQuery(IArchiverQuery query) { Cancelled.Add(query); }
            /// <summary>
            /// Push and PushAndBlock run the work inline, so anything the manager queues has
            /// finished before its call returns.
            /// </summary>
            public void Push(Action functor) { functor(); }
            public void PushAndBlock(Action functor) { functor(); }
            public void SendHealthMonitorMessage(Lantedor.Archiver.Common.HeathMonitoring.HealthMessage message) { }
            public void RemoveHealthMonitorMessageContaining(string contextPattern) { }
        }

        [Fact]
        public void A_sequence_query_is_cancelled_on_the_database_that_runs_it()
        {
            var engine = new Backend();
            var database = new Backend();
            // Two separate Backend instances let the test tell whether a cancel went to the engine
            // side or the database side.
            var manager = new QueryManager { WorkerThread = engine };
            const System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            // The backends SetOmnicastArchiver sets, without its transfer manager.
            typeof(QueryManager).GetField("m_transferState", hidden).SetValue(manager, engine);
            typeof(QueryManager).GetField("m_sqlManager", hidden).SetValue(manager, database);

            var query = new ArchiverSequenceQuery();
            // A sequence query is routed to m_sqlManager. The engine's list staying empty shows it
            // was not also sent there.
            manager.CancelQuery(query);
            Assert.Same(query, database.Cancelled.Single());
            Assert.Empty(engine.Cancelled);
        }

        [Fact]
        public void A_transfer_group_succeeds_only_when_every_stream_did_else_it_takes_the_worst_state()
        {
            // An empty group counts as Success.
            Assert.Equal(TransferStateStatus.Success, ArchiveTransferGroupController.GroupResult(new TransferStateStatus[0]));
            Assert.Equal(TransferStateStatus.Success, ArchiveTransferGroupController.GroupResult(new[] { TransferStateStatus.Success, TransferStateStatus.Success }));
            // Failed outranks Aborting, so the worst state wins whatever its position in the
            // array.
            Assert.Equal(TransferStateStatus.Failed, ArchiveTransferGroupController.GroupResult(new[] { TransferStateStatus.Success, TransferStateStatus.Failed, TransferStateStatus.Aborting }));
            // Aborting outranks Success.
            Assert.Equal(TransferStateStatus.Aborting, ArchiveTransferGroupController.GroupResult(new[] { TransferStateStatus.Aborting, TransferStateStatus.Success }));
        }

        [Fact]
        public void A_database_without_a_sql_user_is_the_same_database_again()
        {
            // Integrated security: the user and password are not set.
            Func<OmnicastArchiverConfig> config = () => new OmnicastArchiverConfig
            {
                DatabaseConfiguration = new Lantedor.Archiver.Common.DatabaseConfigurationXml { DatabaseInstance = @"(local)\sqlexpress", DatabaseName = "Archiver" }
            };
            // Two separately built configs with the same instance and name compare as the same
            // database, so the comparison is by value, not by reference.
            Assert.True(config().IsDbInstanceSame(config()));
        }

        /// <summary>
        /// A fake generation task that counts Generate and reverting Abort calls, so the test can
        /// check which of them the manager made.
        /// </summary>
        private sealed class GenerationTask : Lantedor.Archiver.ArchiveGeneration.IArchiveGenerationTask
        {
            public int Generated, Reverted;
            public int StepCount => 2;
            /// <summary>
            /// This reaches StepCount, 2, after one Generate call.
            /// </summary>
            public int CurrentStepIndex => Generated * 2;
            public void Abort(bool revert) { if (revert) Reverted++; }
            public void Generate() { Generated++; }
            public bool IsArchiveExistent() { return false; }
        }

        [Fact]
        public void An_abort_after_a_finished_archive_generation_reverts_nothing()
        {
            // The last constructor argument is passed as null, as the test needs nothing from it.
            var manager = new Lantedor.Archiver.ArchiveGeneration.ArchiveGenerationManager(Lantedor.Diagnostics.Logging.GlobalLogManager.CreateInstanceLogger(this), Guid.NewGuid(), null);
            var task = new GenerationTask();
            const System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            // The run BeginGeneration starts on the thread pool, here with one camera's task, run to its end.
            typeof(Lantedor.Archiver.ArchiveGeneration.ArchiveGenerationManager).GetField("m_archiveGenerationTasks", hidden)
                .SetValue(manager, new List<Lantedor.Archiver.ArchiveGeneration.IArchiveGenerationTask> { task });
            // Invoking the private run directly makes the generation synchronous, so the task has
            // finished before Abort is called.
            typeof(Lantedor.Archiver.ArchiveGeneration.ArchiveGenerationManager).GetMethod("InternalBeginGeneration", hidden).Invoke(manager, null);
            Assert.Equal(1, task.Generated);

            // No run is active any more: the archive just written stays indexed.
            manager.Abort(revert: true);
            // Abort with revert true reaches no task, because no run is active any more.
            Assert.Equal(0, task.Reverted);
        }

        [Fact]
        public void A_generated_archive_file_names_the_local_time_zone_it_is_dated_in()
        {
            // A unique folder under the temp path serves as the writer's only drive.
            var drive = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ArchiverRulesTests_" + Guid.NewGuid().ToString("N"));
            var block = new Lantedor.Archiver.ArchiveGeneration.ArchiveBlock(TimeSpan.FromMinutes(1));
            var start = new DateTime(2026, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            // A one-second sequence gives the block something to write.
            block.AddSequence(new Lantedor.DateTimeRange(start, start.AddSeconds(1)));
            var writer = new Lantedor.Archiver.ArchiveGeneration.VideoFileArchiveWriter(new List<string> { drive }, Camera, Guid.NewGuid(), "Lobby", 2, 8000);
            try
            {
                writer.Write(block);
                ulong local;
                // The return value is ignored. If no hash is produced, local stays 0 and the
                // assertion compares against that.
                Lantedor.Video.IO.Helpers.OmnicastTimezoneHashGenerator.TryGenerateOmnicastTimezoneHash(TimeZoneInfo.Local.Id, out local);
                // Reopens the archive the writer just persisted and reads the time zone index from
                // its header.
                using (var reader = Lantedor.Video.IO.ArchiveFile.OpenG64Archive(writer.GetPersistedArchive(block).FilePath))
                    Assert.Equal(local, reader.Header.TheOcTimeZoneInfo.TimezoneIndex);
            }
            finally
            {
                // The folder is deleted recursively even when an assertion fails.
                System.IO.Directory.Delete(drive, true);
            }
        }
    }
}
