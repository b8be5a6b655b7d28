// The parking module's jobs from its start (examples/ParkingHost) on the Directory stand-in of
// parking.xml: sessions from entry to exit, the fuzzy exit match, pay-by-plate paid time from
// the permit stand-in (stubs/PbpSyncServer) or its fallback,
// operator actions, occupancy notified and exported, the hotlist file, report queries, and the
// mistakes the code checks for. SQL Server is not here: the events the module stores first are
// not raised, as the module does when its database refuses them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Lantedor.Directory.StandIn;
using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
using Lantedor.ParkingManagement.Configuration;
using Lantedor.ParkingManagement.Database.Domain.Repository;
using Lantedor.ParkingManagement.Exports;
using Lantedor.ParkingManagement.Models;
using Lantedor.ParkingManagement.ParkingSessions;
using Lantedor.ParkingManagement.ParkingSessions.Rule;
using Lantedor.ParkingManagement.Proxy;
using Lantedor.ParkingManagement.Query;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Synergis.Common.Enumerations;
using ParkingHost;
using Xunit;
using DbEvent = Lantedor.ParkingManagement.Database.Domain.Model.Event;

namespace Tests.Parking
{
    /// <summary>
    /// Each test starts its own Host on parking.xml, feeds it command lines and then polls the
    /// captured output, so assertions are about text the module writes. The constants are used as
    /// the role, zone and camera ids in those commands.
    /// </summary>
    public class ParkingJobsTests
    {
        const string Role = "0fc53fee-2a98-4bb2-ae1e-444752bfdbe3";
        const string North = "b979f0d4-bf65-4ca6-9c0f-b14c1f7ba3e4", South = "ee8db00c-177e-44ba-83a8-955d89169c13";
        const string NorthEntry = "92a12178-996b-4609-9a62-9b2d63824771", NorthExit = "93955b0a-6ee5-446c-b7a7-d28537eb2255";
        const string SouthCamera = "3c0ca97f-a67d-4e5b-825c-0451a07029f7";
        /// <summary>
        /// parking.xml is read from the test output folder, so it has to be there when the tests
        /// run.
        /// </summary>
        static readonly string Xml = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "parking.xml");

        /// <summary>Output lines, each also watched for by <see cref="WaitFor"/>.</summary>
        class Lines : StringWriter
        {
            /// <summary>
            /// Only WriteLine adds lines and Write is dropped. All is locked here and in WaitFor
            /// because the host writes from threads other than the test's.
            /// </summary>
            public readonly List<string> All = new List<string>();
            public override void WriteLine(string value) { lock (All) All.Add(value); }
            public override void Write(string value) { }
        }

        /// <summary>
        /// The base config line runs first, so a test's extra config lines, such as a new Port, are
        /// executed after it. Then tracing is turned on, the role is started, and "wait 3" gives
        /// the role time before the test's own commands. By default Port=1 points pay-by-plate at a
        /// port with no server.
        /// </summary>
        static (Host Host, Lines Output) Start(string folder, params string[] config)
        {
            var output = new Lines();
            var host = new Host(Xml, output);
            foreach (var line in new[] { "config Host=127.0.0.1 Port=1 MatchToleranceThreshold=1 CapacityThreshold=50 ExportOccupancy=true ExportFolder=" + folder }
                                 .Concat(config).Concat(new[] { "traces Lantedor.ParkingManagement", "start " + Role, "wait 3" }))
                host.Execute(line);
            return (host, output);
        }

        /// <summary>
        /// Polls every 100 ms for the first line that contains the text and returns it. Lines
        /// written earlier also count, so a sequence of WaitFor calls does not prove the order of
        /// the lines. On timeout it throws with every line seen so far.
        /// </summary>
        static string WaitFor(Lines output, string text, int seconds = 15)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
            {
                lock (output.All)
                {
                    var line = output.All.FirstOrDefault(l => l.Contains(text));
                    if (line != null) return line;
                }
                Thread.Sleep(100);
            }
            lock (output.All)
                throw new Xunit.Sdk.XunitException("no line with: " + text + "\n" + string.Join("\n", output.All));
        }

        /// <summary>
        /// Each call makes a new empty folder under the temp path, so one test's export files never
        /// reach another test's assertions.
        /// </summary>
        static string Folder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "parking-" + Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void VehicleGoesFromEntryThroughFreeTimeGraceAndViolationToAFuzzyMatchedExit()
        {
            var (host, output) = Start(Folder());
            using (host)
            {
                // A plate read at the north entry camera starts a session; the waits that follow
                // track it through free time, grace and violation.
                host.Execute($"read {NorthEntry} ABC123");
                WaitFor(output, "for vehicle ABC123 transition from Started to ConvenienceTime");
                WaitFor(output, "for vehicle ABC123 transition from ConvenienceTime to GracePeriod");
                WaitFor(output, "for vehicle ABC123 transition from GracePeriod to InViolation");
                WaitFor(output, "Occupancy: North vehicles=1/2 violations=1 enforced=0");
                // The exit plate differs from the entry plate by one character (8 for B). With
                // MatchToleranceThreshold=1 it still matches ABC123's session, and the completion
                // is logged under the entry plate.
                host.Execute($"read {NorthExit} A8C123");
                WaitFor(output, "for vehicle ABC123 transition from InViolation to Completed triggered by VehicleExited");
                WaitFor(output, "Occupancy: North vehicles=0/2 violations=0");
            }
        }

        [Fact]
        public void PayByPlatePermitGivesPaidTimeAndAPlateWithoutOneIsInViolation()
        {
            // Binding port 0 makes the OS pick a free port; the listener is then stopped so the
            // pay-by-plate server can use that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The server answers from the permits file next to the tests. It is disposed after the
            // host, because the host's using block is nested inside.
            using (PbpSyncServer.Program.Start(port, PbpSyncServer.Program.ReadPermits(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "parking.permits"))))
            {
                // This config line runs after the base line, so the module connects to the
                // server's port instead of Port=1.
                var (host, output) = Start(Folder(), "config Port=" + port);
                using (host)
                {
                    // Reads are sent only after the connection reports success, so validation
                    // reaches the server and not the unreachable path.
                    WaitFor(output, "Diagnostic: ConnectionStatus Success");
                    host.Execute($"read {SouthCamera} PAID42 Motion=Approaching");
                    host.Execute($"read {SouthCamera} NOPAY7 Motion=Approaching");
                    WaitFor(output, "for vehicle PAID42 transition from ValidatingPaidTime to PaidTime triggered by PaidTimeValid");
                    // WaitFor returns the line it matched, so this checks that PAID42's PaidTime
                    // session line contains 2099.
                    Assert.Contains("2099", WaitFor(output, "Plate:PAID42 - Rule:South pay by plate - State:PaidTime)"));
                    WaitFor(output, "for vehicle NOPAY7 transition from ValidatingPaidTime to InViolation triggered by PaidTimeInvalid");
                    // Both plates count toward South's vehicles, but only NOPAY7 counts as a
                    // violation.
                    WaitFor(output, "Occupancy: South vehicles=2/10 violations=1");
                }
            }
        }

        [Fact]
        public void PayByPlateSessionGetsPaidTimeWhenItsServerIsUnreachable()
        {
            // No pay-by-plate server on port 1: the module's "server unreachable" answer gives paid
            // time until the rule's default expiration.
            var (host, output) = Start(Folder());
            using (host)
            {
                // The expected text is built from the Result enum's Failure member, so it follows
                // that member's name.
                WaitFor(output, $"Diagnostic: ConnectionStatus {Lantedor.Synergis.Common.Enumerations.Result.Failure}");
                host.Execute($"read {SouthCamera} PAID42 Motion=Approaching");
                WaitFor(output, "for vehicle PAID42 transition from ConvenienceTime to ValidatingPaidTime");
                // The trigger is ValidationError, not PaidTimeValid: a check the server could not
                // answer still leads to PaidTime.
                WaitFor(output, "for vehicle PAID42 transition from ValidatingPaidTime to PaidTime triggered by ValidationError");
                WaitFor(output, $"Paid time to expire at");
            }
        }

        [Fact]
        public void OperatorEnforcesAViolationThenResetsTheInventory()
        {
            var (host, output) = Start(Folder());
            using (host)
            {
                host.Execute($"read {NorthEntry} XYZ789");
                WaitFor(output, "for vehicle XYZ789 transition from GracePeriod to InViolation");
                // enforce takes the zone id and the plate. It is logged as an activity trail event
                // before the session moves to Enforced.
                host.Execute($"enforce {North} XYZ789");
                WaitFor(output, "Event: ActivityTrail EnforceRequested on North");
                WaitFor(output, "for vehicle XYZ789 transition from InViolation to Enforced triggered by VehicleEnforced");
                // An enforced vehicle still counts among the zone's vehicles but no longer as a
                // violation.
                WaitFor(output, "Occupancy: North vehicles=1/2 violations=0 enforced=1");
                // Resetting the zone's inventory ends the remaining session as Completed with the
                // InventoryReset trigger.
                host.Execute($"reset {North}");
                WaitFor(output, "Event: ActivityTrail ResetRequested on North");
                WaitFor(output, "for vehicle XYZ789 transition from Enforced to Completed triggered by InventoryReset");
            }
        }

        [Fact]
        public void ReadsAndActionsForNoZoneOrWithNoPlateAreTurnedAway()
        {
            var (host, output) = Start(Folder());
            using (host)
            {
                // A random camera id belongs to no zone, so the read is ignored.
                host.Execute($"read {Guid.NewGuid()} NOZONE1");
                WaitFor(output, "Ignoring read NOZONE1");
                // A read with no plate throws inside the read handler, and the module logs the
                // exception.
                host.Execute($"read {NorthEntry}");
                WaitFor(output, "Exception occurred processing the new entry or exit read");
                host.Execute($"reset {Guid.NewGuid()}");
                WaitFor(output, "Action is ignored because the action recipient");
                // Queries need SQL Server, which is absent, so the command reports a SqlException.
                host.Execute($"query sessions {North}");
                Assert.Contains("Error: query SqlException", WaitFor(output, "Error: query"));
                // && binds tighter than ||, so this fails on any Parking event line, or on a
                // session-start line for NOZONE1.
                Assert.DoesNotContain(output.All, l => l.StartsWith("Event: Parking") || l.Contains("Session started : Id:") && l.Contains("NOZONE1"));
            }
        }

        [Fact]
        public void OccupancyIsExportedAndViolationsWrittenToTheHotlistWithinAMinute()
        {
            var folder = Folder();
            // This fixed path is shared across runs, so the old file is deleted first; the content
            // read later must then come from this run.
            var hotlist = "/tmp/parking/violations.txt";
            Directory.CreateDirectory(Path.GetDirectoryName(hotlist));
            File.Delete(hotlist);
            var (host, output) = Start(folder);
            using (host)
            {
                host.Execute($"read {NorthEntry} JKL456");
                WaitFor(output, "for vehicle JKL456 transition from GracePeriod to InViolation");
                // Allows 70 s so that one full minute's hotlist update can pass after the
                // violation.
                WaitFor(output, "Update in-lot violations in hotlist : In-lot violations", 70);
                // The hotlist holds one zone;state;plate line per in-lot violation, here only
                // JKL456.
                Assert.Equal("North;QC;JKL456", File.ReadAllText(hotlist).Trim());
                // Exported on each minute's turn, after the failed store: the first may come before
                // the violation, or after the hotlist.
                var end = DateTime.UtcNow.AddSeconds(65);
                string export;
                // Re-reads the single Occupancy_*.xml every 500 ms until it shows one violation or
                // 65 s pass. No file gives an empty string; more than one file makes
                // SingleOrDefault throw.
                while (!(export = Directory.GetFiles(folder, "Occupancy_*.xml").Select(File.ReadAllText).SingleOrDefault() ?? "").Contains("<Violations>1</Violations>") && DateTime.UtcNow < end)
                    Thread.Sleep(500);
                Assert.Contains("<ParkingZoneName>North</ParkingZoneName>", export);
                Assert.Contains("<Violations>1</Violations>", export);
            }
        }

        /// <summary>The module's own parts over the Directory stand-in, as its container joins them.</summary>
        static (ParkingManagementProxy Proxy, ConfigurationManager Configuration) Parts(string folder)
        {
            // Builds the proxy and configuration directly, without a Host, for tests that call
            // export and report classes themselves.
            var directory = DirectoryServer.Load(Xml);
            // Violation and completed-session exports are turned on, and a 7-day retention is set.
            // The report query test depends on that 7-day retention.
            var configuration = new ConfigurationManager(new XmlAutoVu
            {
                ModulesSettings = { ParkingManagement = { ExportFolder = folder, ExportViolations = true, ExportCompletedSessions = true } },
                ParkingZoneDataRetention = TimeSpan.FromDays(7),
            });
            return (new ParkingManagementProxy(directory.Connect(ApplicationType.Undefined), Guid.Parse(Role)), configuration);
        }

        [Fact]
        public void ViolationsAndCompletedSessionsAreExportedAsXml()
        {
            var folder = Folder();
            var (proxy, configuration) = Parts(folder);
            var exports = new ParkingExportManager(configuration, proxy, new ReadStore());
            exports.Start();
            // The entry is 20 minutes old and the violation event 5 minutes old, so the events are
            // in time order up to the exit now.
            var entry = new Vehicle { PlateNumber = "XYZ789", PlateState = "QC", InternalId = 7, TimestampUtc = DateTime.UtcNow.AddMinutes(-20) };
            var id = Guid.NewGuid();
            var session = new ParkingSession
            {
                Id = id, ParkingZoneId = Guid.Parse(North), EntryVehicle = entry,
                ExitVehicle = new Vehicle { PlateNumber = "XYZ789", InternalId = 8, TimestampUtc = DateTime.UtcNow },
                Rule = new SessionRule(proxy, Guid.Parse("353372e5-2539-46ea-8cf3-d8a15d0f5e5d")),
                Events = new List<DbEvent>
                {
                    new DbEvent { SessionId = id, EventType = (int)EventType.ParkingSessionStart, TimestampUtc = entry.TimestampUtc },
                    new DbEvent { SessionId = id, EventType = (int)EventType.ParkingSessionInViolation, EventSubType = (int)ParkingSessionEventSubType.GracePeriodExpired, TimestampUtc = DateTime.UtcNow.AddMinutes(-5) },
                    new DbEvent { SessionId = id, EventType = (int)EventType.ParkingSessionCompletion, EventSubType = (int)ParkingSessionEventSubType.VehicleExited, TimestampUtc = DateTime.UtcNow },
                },
            };
            // Violation exports are active because ExportViolations was set to true in Parts.
            Assert.True(exports.IsSessionExportActive(Lantedor.ParkingManagement.ParkingSessions.StateMachine.SessionState.InViolation));
            // Wait blocks until each export finishes, so the folder can be counted right after.
            exports.ExportSessionEventAsync(session, Lantedor.ParkingManagement.ParkingSessions.StateMachine.SessionState.InViolation).Wait();
            exports.ExportSessionEventAsync(session, Lantedor.ParkingManagement.ParkingSessions.StateMachine.SessionState.Completed).Wait();

            var files = Directory.GetFiles(folder).Select(File.ReadAllText).ToList();
            // One file for each exported event: the violation and the completion.
            Assert.Equal(2, files.Count);
            Assert.Contains(files, f => f.Contains("GracePeriodExpired") && f.Contains("XYZ789"));
            // The completed-session file carries the rule's name, which SessionRule reads through
            // the proxy from the directory.
            Assert.Contains(files, f => f.Contains("VehicleExited") && f.Contains("North 3 s free, 3 s grace"));
        }

        [Fact]
        public void ReportQueryBecomesSqlOfItsFiltersAfterThePreFilters()
        {
            var (proxy, configuration) = Parts(Folder());
            var factory = new ParkingReportQueryFactory(proxy, configuration);
            var deletedZone = Guid.NewGuid();
            var sessions = new SessionsQuery
            {
                ParkingZones = new List<Guid> { Guid.Parse(North), deletedZone },
                SessionStates = new[] { Lantedor.Synergis.Common.Enumerations.SessionState.Violation },
                TimeRange = new Lantedor.DataRange<DateTime>(DateTime.UtcNow.AddDays(-30), DateTime.UtcNow),
            };
            // The filter names a zone the directory does not know, so the query shows how unknown
            // zones are handled.
            var query = factory.CreateDatabaseQuery<ParkingReportQuery>(sessions);

            Assert.IsType<SessionQuery>(query);
            var sql = query.ToSql();
            // The unknown zone is dropped before SQL is built, leaving only North in the IN list.
            Assert.Contains($"[ZoneId] IN ('{North}')", sql);
            Assert.DoesNotContain(deletedZone.ToString(), sql);
            // The Violation session state becomes a filter on the InViolation event type.
            Assert.Contains($"pe.[EventType] IN ({(int)EventType.ParkingSessionInViolation})", sql);
            // The 30-day range is cut to the 7-day retention from Parts; 7.01 days allows for
            // clock drift while the test runs.
            Assert.True(query.LowerTimeRange > DateTime.UtcNow.AddDays(-7.01));
            Assert.IsType<EventQuery>(factory.CreateDatabaseQuery<ParkingReportQuery>(new EventsQuery()));
            // A query by session id does not become a database query here; it throws
            // ArgumentException instead.
            Assert.Throws<ArgumentException>(() => factory.CreateDatabaseQuery<ParkingReportQuery>(new ParkingSessionByIdQuery()));
        }

        [Fact]
        public void ReportWithoutALimitKeepsEveryRow()
        {
            var partial = new Lantedor.Sentinel.Common.DataSet.AutoVuDataSet();
            foreach (var id in new[] { Guid.NewGuid(), Guid.NewGuid() })
            {
                var row = (Lantedor.Sentinel.Common.DataSet.AutoVuDataSet.ParkingSessionsRow)partial.ParkingSessions.NewRow();
                row.SessionId = id;
                partial.ParkingSessions.AddParkingSessionsRow(row);
            }
            // A limit of -1 means no cap, so both merged rows stay in the result set.
            var batcher = new ParkingQueryBatcher(ReportQueryType.ParkingSessionsReportQuery, -1);
            batcher.MergePartialResult(partial);

            Assert.Equal(2, batcher.GetResultSet().ParkingSessions.Count);
        }
    }
}

namespace Tests.Parking
{
    /// <summary>
    /// Uses the directory loaded from parking.xml and then changes North's rule list in place, to
    /// check what a match returns when the first rule is unknown or no rule is left.
    /// </summary>
    public class ParkingRuleMatchTests
    {
        [Fact]
        public void ZoneRuleIsTheFirstOneOfAnOwnedZoneAndPermitsComeFromPayByPlateRules()
        {
            var directory = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "parking.xml"));
            var proxy = new ParkingManagementProxy(directory.Connect(ApplicationType.Undefined), Guid.Parse("0fc53fee-2a98-4bb2-ae1e-444752bfdbe3"));
            var matcher = new ParkingRuleMatcher(proxy);
            Guid north = Guid.Parse("b979f0d4-bf65-4ca6-9c0f-b14c1f7ba3e4"), south = Guid.Parse("ee8db00c-177e-44ba-83a8-955d89169c13");

            // A zone the role owns matches its first rule, whatever the plate.
            Assert.Equal("North 3 s free, 3 s grace", matcher.Match(north, "ABC123").Name);
            Assert.True(new SessionRule(matcher.Match(south, "PAID42")).UsePbp);
            // An unknown zone has no rule, so Match returns null.
            Assert.Null(matcher.Match(Guid.NewGuid(), "ABC123"));
            // Permits are collected only from pay-by-plate rules; parking.xml gives exactly this
            // one.
            Assert.Equal(new[] { Guid.Parse("0e35d58f-5238-4c19-b689-4bacaeb5cb8e") }, proxy.GetPbPPermits());

            // Find returns the directory's own object, so changes to its rule list are seen by the
            // matcher without a reload.
            var zone = (BOParkingZone)directory.Find(north);
            // An unknown id placed first makes Match return null even though North's real rule
            // still follows, because only the first rule is used.
            zone.ParkingZoneRules.Insert(0, Guid.NewGuid());
            Assert.Null(matcher.Match(north, "ABC123"));
            zone.ParkingZoneRules.Clear();
            Assert.Null(matcher.Match(north, "ABC123"));
            // A SessionRule built from a null match reports no rule assigned.
            Assert.False(new SessionRule(matcher.Match(north, "ABC123")).HasParkingZoneRuleAssigned);
        }
    }
}
