/*
 * Exercises the archiver's data layer with no database behind it. A SqlManager subclass is started
 * on a CCR DispatcherQueue against a configuration whose server does not answer; the test waits
 * for a ConnectionFailed state change and then posts a read that must still come back empty. The
 * search criteria and data rows are checked for the SQL text and parameters they build.
 * SourceNumbers supplies a fixed source number for that. Further tests check equality of rounded
 * timestamps, merging in PendingQueries, and the SQL scripts embedded as resources together with
 * their split into batches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading;
using Lantedor.Archiver.Database;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.DataLayer;
using Lantedor.Archiver.Database.DataLayer.Queries;
using Lantedor.Archiver.Database.Query;
using Lantedor.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.States;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Notifications;
using Microsoft.Ccr.Core;
using Xunit;

namespace Tests.Archiver
{
    /// <summary>
    /// 052, the archiver's data layer: its SqlManager started on a database server that does not
    /// answer (no SQL Server here), the SQL its search criteria and data rows build, and the
    /// scripts it ships.
    /// </summary>
    public class ArchiverDatabaseTests
    {
        /// <summary>
        /// Used as the source collection in the source, file and event tests, and for every GUID of
        /// the transfer markers.
        /// </summary>
        private static readonly Guid Camera = new Guid("11111111-0000-0000-0000-000000000001");

        /// <summary>The SqlManager as 051's ArchiverSqlManager makes it: a subclass on the agent's queue.</summary>
        private sealed class Manager : SqlManager
        {
            public Manager(DispatcherQueue queue) : base(Guid.NewGuid(), "Archiver", null, queue, false)
            {
            }
        }

        /// <summary>
        /// Backups and usage notifications are turned off and sizes are zero, so only the
        /// connection settings matter.
        /// </summary>
        private sealed class Configuration : IDatabaseConfiguration
        {
            /// <summary>
            /// A host,port instance where the test expects no server to answer, so the start fails.
            /// </summary>
            public string DatabaseInstance => "127.0.0.1,1";
            public string DatabaseName => "Archiver";
            public string DatabaseUser => "archiver";
            public string DatabasePassword => "secret";
            public string DatabaseFolder => null;
            public int DatabaseUsageAsPercentage => 0;
            public bool EnableAutomaticBackup => false;
            public int AutomaticBackupFileCount => 0;
            public int AutomaticBackupFrequency => 0;
            public DateTime AutomaticBackupTime => DateTime.MinValue;
            public string BackupFolder => null;
            public bool NotifyDatabaseUsage => false;
            public bool NotifyDiskSpace => false;
            public int RemainingGb => 0;
        }

        [Fact]
        public void Started_on_an_absent_server_it_reports_the_failed_connection_and_answers_reads_empty()
        {
            using (var queue = new DispatcherQueue("archiver test"))
            using (var manager = new Manager(queue))
            {
                var states = new List<DatabaseStateEventArgs>();
                var failed = new ManualResetEventSlim();
                // Subscribed before Start so that a failure reported early is still seen; the list
                // is locked because the handler may run on the queue's threads.
                manager.DatabaseStateChanged += (s, e) =>
                {
                    lock (states) states.Add(e);
                    if (e.TransitionReason == TransitionReason.ConnectionFailed) failed.Set();
                };

                manager.Start(new Configuration());
                // The wait allows up to 60 seconds for the connection attempt to give up.
                Assert.True(failed.Wait(TimeSpan.FromSeconds(60)), "no connection failure reported");
                Assert.Equal(DatabaseState.Disconnected, states.Last().State);

                // The reply comes back on this query's own result port.
                var query = new GetSourcesQuery(new SourceFilter()) { ResultPort = new Port<SqlQueryResult>() };
                manager.QueryReadPort.Post(query);
                var answered = new ManualResetEventSlim();
                SqlQueryResult result = null;
                // A one-shot receiver (persist false) on the same queue catches the single result.
                Arbiter.Activate(queue, Arbiter.Receive(false, query.ResultPort, r => { result = r; answered.Set(); }));
                Assert.True(answered.Wait(TimeSpan.FromSeconds(10)), "the read was not answered");
                // With no connection, the read is still answered, but with no sources.
                Assert.Empty(((GetSourcesQueryResult)result).Sources);
                manager.Stop();
            }
        }

        [Fact]
        public void Video_file_search_picks_the_partition_of_one_source_and_passes_path_and_disks_as_parameters()
        {
            var criteria = new VideoFileSearchCriteria
            {
                MaximumResultsCount = 5,
                Path = "D:\\video\\it's.g64",
                Disks = new List<string> { "D:", "E:" },
                Lost = false,
            };

            // With a single source number the query names one partition table and puts TOP 5 from
            // MaximumResultsCount.
            var single = criteria.ToSelectCommand(null, new[] { 33 });
            Assert.StartsWith("SELECT TOP 5 *  FROM VideoFile1 WHERE [SourceNo] IN (33) AND [Path]=@Path AND ", single.CommandText);
            Assert.Contains("[Drive] IN (@Disk0,@Disk1) AND [LostDateTime] IS NULL ORDER BY [StartDateTime] ASC", single.CommandText);
            // The path contains an apostrophe and never appears in the SQL text; it travels only
            // as @Path.
            Assert.DoesNotContain("it's", single.CommandText);
            Assert.Equal("D:\\video\\it's.g64", single.Parameters["@Path"].Value);
            // Each disk gets its own indexed parameter, @Disk0 and @Disk1, in list order.
            Assert.Equal("E:", single.Parameters["@Disk1"].Value);

            // With two source numbers the query reads View_VideoFile instead of a partition table.
            Assert.Contains(" FROM View_VideoFile WHERE [SourceNo] IN (1,2) ", criteria.ToSelectCommand(null, new[] { 1, 2 }).CommandText);
            // With no criteria and no source numbers it joins Source to the view and has no TOP or
            // WHERE.
            Assert.Equal("SELECT * FROM [Source] S INNER JOIN [View_VideoFile] ON [SourceNo]=S.[No] ORDER BY [StartDateTime] ASC",
                new VideoFileSearchCriteria().ToSelectCommand(null, new int[0]).CommandText);
        }

        [Fact]
        public void Event_search_needs_sources_filters_types_and_passes_notes_as_a_parameter()
        {
            var criteria = new EventSearchCriteria(new DateTime(2024, 1, 2, 3, 4, 5), DateTime.MaxValue, new[] { 7, 9 }) { Notes = "door' OR 1=1" };
            // An event search without any source number is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => criteria.ToSelectCommand(null, new int[0]));

            var command = criteria.ToSelectCommand(null, new[] { 64, 96 });
            Assert.StartsWith("SELECT * FROM Event0 WHERE [SourceNo] IN (64,96) AND [Type] IN (7,9) AND [Notes] LIKE @Notes AND [DateTime] >=", command.CommandText);
            Assert.EndsWith(" ORDER BY [DateTime] ASC", command.CommandText);
            // Notes is wrapped in % for LIKE and bound unchanged, quote and OR included.
            Assert.Equal("%door' OR 1=1%", command.Parameters["@Notes"].Value);
        }

        [Fact]
        public void Source_search_joins_the_files_and_events_only_for_an_emptiness_filter()
        {
            // With the All state there is no join; the collection GUID is written as an N''
            // literal.
            var all = new SourceSearchCriteria(Camera) { MaximumResultsCount = 1, SourceEmptinessState = SourceEmptiness.All }.ToSelectCommand(null, new int[0]).CommandText;
            Assert.Equal("SELECT TOP 1 * FROM [Source] WHERE [Source].[Collection] IN (N'" + Camera + "')", all);

            // A LEFT JOIN on the union of event and video-file source numbers keeps only the
            // sources that have no match.
            var unused = new SourceSearchCriteria { SourceEmptinessState = SourceEmptiness.OnlyUnusedSources }.ToSelectCommand(null, new int[0]).CommandText;
            Assert.Equal("SELECT Source.*,E.SourceNo FROM [Source] LEFT JOIN (SELECT SourceNo FROM View_Event UNION SELECT SourceNo FROM View_VideoFile) E ON Source.No=E.SourceNo WHERE E.[SourceNo] IS NULL", unused);

            var src = new UniqueSource(Camera, Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), 1);
            // IsValid accepts a source only when its collection is the one the criteria were built
            // with.
            Assert.True(new SourceSearchCriteria(Camera).IsValid(src));
            Assert.False(new SourceSearchCriteria(Guid.NewGuid()).IsValid(src));
        }

        [Fact]
        public void Rows_build_parameterised_commands_on_their_source_partition()
        {
            var sources = new SourceNumbers();
            var source = new UniqueSource(Camera, Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), 2);
            var ev = new Event(source, 1073741834, new DateTime(2024, 5, 6), 0, "a 'note'", "");
            IWritableArchiverData row = ev;

            // Index 3 is appended to every parameter name, so commands built with different
            // indexes use distinct names.
            var insert = row.BuildInsertCommandSQL(sources, 3);
            Assert.Equal("exec [InsertEvent] @SourceNo3, @DateTime3, @Type3, @Value3, @Notes3, @Description3", insert.CommandText);
            // 37 is the number SourceNumbers returns for any source.
            Assert.Equal(37, insert.Parameters["@SourceNo3"].Value);
            Assert.Equal("a 'note'", insert.Parameters["@Notes3"].Value);

            var insertSource = ((IWritableArchiverData)source).BuildInsertCommandSQL(sources, 0);
            // 2 is the last argument the source was constructed with.
            Assert.Equal(2, insertSource.Parameters["@OriginType0"].Value);
            Assert.Equal(Camera, insertSource.Parameters["@Collection0"].Value);
        }

        [Fact]
        public void A_file_grown_then_protected_sends_its_new_end_and_size_with_the_protection()
        {
            var source = new UniqueSource(Camera, Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), 2);
            var start = new DateTime(2024, 5, 6);
            var file = new VideoFile(source, start, start.AddMinutes(1), "D:\\a.g64", "D:");
            file.UpdateEndTimeAndSize(start.AddMinutes(5), 5000);
            // The protection update must not lose the end time and size set by the growth before
            // it.
            file.UpdateProtection(null, 2, true);

            var update = ((IWritableArchiverData)file).BuildUpdateCommandSQL(new SourceNumbers(), 0);
            Assert.Equal(start.AddMinutes(5), update.Parameters["@EndDateTime0"].Value);
            // Size is sent as a long.
            Assert.Equal(5000L, update.Parameters["@Size0"].Value);
            Assert.Equal(2, update.Parameters["@ProtectionStatus0"].Value);
        }

        [Fact]
        public void Segments_a_few_milliseconds_apart_are_one_key_in_a_hash_set()
        {
            var source = new UniqueSource(Camera, Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), 1);
            // Starting at .997, adding 3 ms crosses into the next second, yet the two segments
            // still hash and compare as equal.
            var start = new DateTime(2024, 5, 6, 10, 0, 0, 997);
            var saved = new ArchiveDays(source, start, start.AddHours(1), "D:\\a.g64");
            var read = new ArchiveDays(source, start.AddMilliseconds(3), start.AddHours(1).AddMilliseconds(3), "D:\\a.g64");

            Assert.Contains(read, new HashSet<ArchiveDays> { saved });
        }

        [Fact]
        public void A_marker_read_back_rounded_finds_the_one_written_in_a_dictionary()
        {
            var written = new DateTime(2024, 5, 6, 10, 0, 0, 998);
            Func<DateTime, TransferMarker> marker = at => new TransferMarker(Camera, Camera, Camera, Camera, Camera, Camera, Camera, at);
            var markers = new Dictionary<TransferMarker, int> { { marker(written), 1 } };

            // 998 ms minus 1 ms gives 997 ms, and the marker is still the same dictionary key.
            Assert.True(markers.ContainsKey(marker(written.AddMilliseconds(-1))));
        }

        [Fact]
        public void Pending_queries_merge_repeats_and_hand_back_the_oldest_matches_first()
        {
            var pending = new PendingQueries();
            var first = new DeleteEmptyCollectionQuery(Camera) { ResultPort = new Port<SqlQueryResult>() };
            var repeat = new DeleteEmptyCollectionQuery(Camera);
            pending.Add(first);
            pending.Add(new DeleteEmptySourceQuery(UniqueSource.InvalidInstance));
            // The repeat has the same collection as first, so adding it merges with first instead
            // of making a third entry.
            pending.Add(repeat);

            Assert.Equal(2, pending.Count);
            // The merged entry is the repeat, which carries first's result port so both callers
            // get the answer.
            Assert.Contains(first.ResultPort, repeat.ExtraResultPorts);
            // The merged entry takes the repeat's later place, so the source query added before it
            // pops first.
            Assert.IsType<DeleteEmptySourceQuery>(pending.Pop());
            // The source query has already been taken, so a filtered pop with a limit of 5 finds
            // nothing.
            Assert.Empty(pending.Pop(q => q.QueryType == SqlQueryType.DeleteEmptySource, 5));
            Assert.Same(repeat, pending.Pop(q => q.QueryType == SqlQueryType.DeleteEmptyCollection));
            Assert.Null(pending.Pop());
        }

        [Fact]
        public void The_scripts_the_designer_names_ship_and_split_into_batches()
        {
            // The scripts are read as string resources from the archiver database assembly.
            var resources = new ResourceManager("Lantedor.Archiver.Database.Management.Scripts.Resources", typeof(ArchiverDatabase).Assembly);
            var names = new[] { "VideoArchiveSQL_530", "Upgrade_500000_to_530000", "Upgrade_530007_to_530039", "Upgrade_560002_to_560003", "UpgradeAux_510000_to_530004" };
            foreach (var name in names)
                Assert.False(string.IsNullOrWhiteSpace(resources.GetString(name)), name);

            var create = resources.GetString("VideoArchiveSQL_530");
            // The create script separates its batches with GO lines ending in CRLF.
            Assert.Contains("GO\r\n", create);
            // SplitBatches can leave blank pieces, so those are dropped before the checks.
            var batches = CreatingState.SplitBatches(create).Where(b => b.Trim().Length > 0).ToList();
            Assert.Contains(batches, b => b.Contains("CREATE PROCEDURE [dbo].[InsertVideoFile]"));
            Assert.DoesNotContain(batches, b => b.Contains("\nGO"));
            Assert.Contains("[EventTableNumber]", resources.GetString("Upgrade_530007_to_530039"));
        }

        /// <summary>Source numbers as the database would give them: 37 for any source.</summary>
        private sealed class SourceNumbers : ICachedUniqueSourceProvider
        {
            public int GetUniqueSourceId(UniqueSource src) => 37;
            public int? GetUniqueSourceId(UniqueSource src, bool createIfMissing) => 37;

            /// <summary>
            /// No test here looks a source up by number, so null and a no-op cache are enough.
            /// </summary>
            public UniqueSource GetUniqueSource(int nSourceNo) => null;
            public void CacheSource(UniqueSource uniqueSource, int p) { }
        }
    }
}
