// Rules of 046, the parking database layer: sessions rebuilt from their events, the SQL built
// from report filters, and occupancy samples reduced to buckets.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor;
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Database.Domain.Repository;
using Lantedor.ParkingManagement.Database.Repository;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Xunit;

namespace Tests.Parking
{
    public class DatabaseRulesTests
    {
        /// <summary>
        /// A fixed UTC instant that every event time and every expected SQL timestamp is derived
        /// from.
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2026, 3, 2, 10, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// These are random for each run and shared by all events, so tests put Zone into expected
        /// SQL by interpolation.
        /// </summary>
        private static readonly Guid SessionId = Guid.NewGuid();
        private static readonly Guid Zone = Guid.NewGuid();

        /// <summary>
        /// All three timestamps are set to the same moment, so a phase duration is the same
        /// whichever column it is measured from. The subtype and read id are optional.
        /// </summary>
        private static Event E(EventType type, double minutes, int subType = 0, long? read = null) => new Event
        {
            SessionId = SessionId, ZoneId = Zone, EventType = (int)type, EventSubType = subType, InternalReadId = read,
            TimestampUtc = T0.AddMinutes(minutes), Timestamp = T0.AddMinutes(minutes), ReadTimestampUtc = T0.AddMinutes(minutes),
        };

        [Fact]
        public void SessionIsRebuiltFromItsEventsWithTheDurationOfEachPhase()
        {
            // Given out of order, with a paid time interrupted by a validation (ParkingEnd), and an
            // event after the completion that does not count.
            var session = new Session(new[]
            {
                E(EventType.ParkingUnpaid, 150, (int)ReadSubType.EXIT, 8),
                E(EventType.ParkingStart, 0, (int)ReadSubType.ENTRY, 7),
                E(EventType.ParkingConvenience, 0),
                E(EventType.ParkingPaid, 10),
                E(EventType.ParkingEnd, 70),
                E(EventType.ParkingPaid, 71),
                E(EventType.ParkingGrace, 100),
                E(EventType.ParkingViolation, 110),
                E(EventType.ParkingEnforced, 120),
                E(EventType.ParkingViolation, 200),
            });

            // Sorted by time, the events are Start 0, Convenience 0, Paid 10, End 70, Paid 71,
            // Grace 100, Violation 110, Enforced 120 and Unpaid 150. The Violation at 200 comes
            // after the exit and is dropped, leaving 9.
            Assert.Equal(SessionId, session.Id);
            Assert.Equal(EventType.ParkingUnpaid, session.State);
            Assert.Equal(9, session.Events.Count());
            // The read ids come from the events with subtype ENTRY and EXIT.
            Assert.Equal(7, session.EntryReadInternalId);
            Assert.Equal(8, session.ExitReadInternalId);
            Assert.Equal(TimeSpan.FromMinutes(10), session.ConvenienceDuration);
            // The paid time is 10→70 (60 minutes), plus the minute from End at 70 to Paid at 71,
            // plus 71→100 (29 minutes), for 90 minutes. Each phase runs until the next event.
            Assert.Equal(TimeSpan.FromMinutes(60 + 1 + 29), session.PaidDuration);
            Assert.Equal(TimeSpan.FromMinutes(10), session.GraceDuration);
            Assert.Equal(TimeSpan.FromMinutes(10), session.ViolationDuration);
            Assert.Equal(TimeSpan.FromMinutes(30), session.EnforcedDuration);
            // Total time runs from Start at 0 to the Unpaid exit at 150, ignoring the dropped
            // event at 200.
            Assert.Equal(TimeSpan.FromMinutes(150), session.TotalDuration);
            // The final Unpaid event maps to the Complete session state.
            Assert.Equal(SessionState.Complete, StateEventTypeMapper.GetStateOfEvent(session.State));
        }

        [Fact]
        public void OpenSessionIsInTheStateOfItsLastEvent()
        {
            var session = new Session(new[] { E(EventType.ParkingStart, 0), E(EventType.ParkingViolation, 5) });
            Assert.Equal(EventType.ParkingViolation, session.State);
            Assert.Equal(SessionState.Violation, StateEventTypeMapper.GetStateOfEvent(session.State));
            // A session whose last event is not a completion has no completed time. An empty
            // session reports Unpaid.
            Assert.Null(session.CompletedTime);
            Assert.Equal(EventType.ParkingUnpaid, new Session().State);
        }

        [Fact]
        public void FirstPaidTimeIsTheEarliestPaymentAndLastPaidTimeTheLatest()
        {
            var session = new Session(new[] { E(EventType.ParkingStart, 0), E(EventType.ParkingPaid, 10), E(EventType.ParkingEnd, 70), E(EventType.ParkingPaid, 71) });
            // Of two payments, the first paid time is the earlier one (10) and the last paid time
            // the later one (71).
            Assert.Equal(T0.AddMinutes(10), session.FirstPaidTime);
            Assert.Equal(T0.AddMinutes(71), session.LastPaidTime);
        }

        [Fact]
        public void SessionQuerySqlCarriesEachFilter()
        {
            var query = new SessionQuery
            {
                ZoneIds = new[] { Zone },
                ReadIds = new List<long> { 42 },
                SessionStates = new[] { SessionState.Violation, SessionState.Enforced },
                TimeRange = new DataRange<DateTime>(T0, T0.AddHours(1)),
                Duration = TimeSpan.FromMinutes(10),
                RowCount = 5,
            };
            // Each filter below is expected to appear in its own fragment of the generated SQL.
            var sql = query.ToSql();

            Assert.StartsWith("SELECT [ParkingEvents].[EventId] AS Id", sql);
            // RowCount limits the inner DISTINCT selection of sessions, not the outer event rows.
            Assert.Contains("SELECT DISTINCT TOP 5 [SessionId]", sql);
            Assert.Contains($"[innerEvents].[ZoneId] IN ('{Zone}')", sql);
            // The numeric read id 42 is written as the quoted value '42'.
            Assert.Contains("pe.[InternalReadId] IN ('42')", sql);
            // Session states are written as the integers of their matching event types.
            Assert.Contains($"pe.[EventType] IN ({(int)EventType.ParkingViolation}, {(int)EventType.ParkingEnforced})", sql);
            Assert.Contains("[pe].[TimestampUtc] BETWEEN CONVERT(DATETIME, '2026-03-02 10:00:00.000', 21)", sql);
            Assert.Contains("CONVERT(DATETIME, '2026-03-02 11:00:00.000', 21)", sql);
            // A Duration of 10 minutes becomes the final condition "> 600", in seconds.
            Assert.EndsWith("> 600);", sql);

            query.UseDeviceTimeZone = true;
            query.SpecificTime = T0.AddMinutes(30);
            // Switching to device time zone with a specific time makes the filter compare the
            // local Timestamp column against a Min subquery.
            Assert.Contains("pe.[Timestamp] <= (SELECT Min([Timestamp])", query.ToSql());
        }

        [Fact]
        public void EventAndOccupancyQueriesFilterAndRetentionClampsTheRange()
        {
            var events = new EventQuery
            {
                ZoneIds = new[] { Zone },
                EventTypes = new[] { new EventTypeData(EventType.ParkingSessionStart, (int)ParkingSessionEventSubType.VehicleEntered) },
                TimeRange = new DataRange<DateTime>(T0, T0.AddDays(1)),
                RetentionCutoff = T0.AddHours(2),
                RowCount = 3,
            };
            var sql = events.ToSql();
            Assert.StartsWith("SELECT TOP 3 ", sql);
            // Each type and subtype pair is written as the quoted text "type-subtype".
            // VehicleEntered appears as 1.
            Assert.Contains($"IN ('{(int)EventType.ParkingSessionStart}-1')", sql);
            // The cutoff is later than the range start, so the lower bound becomes T0 plus two
            // hours.
            Assert.Contains("BETWEEN CONVERT(DATETIME, '2026-03-02 12:00:00.000', 21)", sql);
            Assert.False(events.ReturnsEmptySet);

            events.RetentionCutoff = T0.AddDays(2);
            // A cutoff after the range end leaves nothing to fetch, so the query reports an empty
            // set.
            Assert.True(events.ReturnsEmptySet);
            events.RetentionCutoff = DateTime.MinValue;
            events.IsPlateFilterSet = true;
            // With the cutoff cleared by MinValue, setting the plate filter alone also yields an
            // empty set.
            Assert.True(events.ReturnsEmptySet);

            var occupancy = new OccupancyQuery { ZoneIds = new[] { Zone }, TimeRange = new DataRange<DateTime>(T0, T0.AddHours(1)) };
            // Occupancy SQL has no TOP, and it filters zones before the UTC time range.
            Assert.Equal($"SELECT {OccupancyQuery.SelectColumns} FROM [ParkingOccupancies] WHERE [ZoneId] IN ('{Zone}') AND " +
                         "[TimestampUtc] BETWEEN CONVERT(DATETIME, '2026-03-02 10:00:00.000', 21) AND CONVERT(DATETIME, '2026-03-02 11:00:00.000', 21);",
                         occupancy.ToSql());
        }

        [Fact]
        public void OccupancyIsReducedToTheBusiestSampleOfEachBucket()
        {
            var zoneB = Guid.NewGuid();
            var rows = FakeDbConnection.Table(("ZoneId", typeof(Guid)), ("TimestampUtc", typeof(DateTime)), ("Timestamp", typeof(DateTime)),
                                              ("Vehicles", typeof(int)), ("Capacity", typeof(int)));
            // Samples: Zone has 5 at 30 minutes, 7 at 45 and 3 at 70, and zoneB has 1 at 110. The
            // local Timestamp column is T0 on every row, so bucketing can only come from
            // TimestampUtc.
            rows.Rows.Add(Zone, T0.AddMinutes(30), T0, 5, 10);
            rows.Rows.Add(Zone, T0.AddMinutes(45), T0, 7, 10);
            rows.Rows.Add(Zone, T0.AddMinutes(70), T0, 3, 10);
            rows.Rows.Add(zoneB, T0.AddMinutes(110), T0, 1, 4);
            var connection = new FakeDbConnection();
            // Each queued table answers one query, in order.
            connection.Results.Enqueue(rows);

            var repository = new OccupancyRepository(connection.BeginTransaction());
            var query = new OccupancyQuery
            {
                Granularity = ParkingOccupancyGranularity.OneHour,
                TimeRange = new DataRange<DateTime>(T0.AddMinutes(25), T0.AddMinutes(130)),
            };
            // Hourly buckets start on the hour, T0, even though the range starts at 25 minutes.
            // Zone's samples of 5 and 7 share that hour and keep the busiest, 7. The 70 and 110
            // minute samples fall into the next hour.
            var buckets = repository.GetAsync(query).Result.ToList();

            Assert.Equal(new[] { (Zone, T0, 7), (Zone, T0.AddHours(1), 3), (zoneB, T0.AddHours(1), 1) },
                         buckets.Select(b => (b.ZoneId, b.TimestampUtc, b.Vehicles)));
            // One statement is sent. With no zone filter, the WHERE clause starts at the time
            // range.
            Assert.Contains("FROM [ParkingOccupancies] WHERE [TimestampUtc] BETWEEN", connection.Sql.Single());

            // The first table was consumed by the earlier query, so it is queued again for the
            // second call.
            connection.Results.Enqueue(rows);
            query.Granularity = ParkingOccupancyGranularity.OneDay;
            // A day bucket holds all of Zone's samples, so its busiest value is 7. zoneB's single
            // sample gives 1.
            Assert.Equal(new[] { 7, 1 }, repository.GetAsync(query).Result.Select(b => b.Vehicles));
        }

        [Fact]
        public void OccupancyRangeStartingWithinASecondKeepsTheSampleTakenOnTheHour()
        {
            var rows = FakeDbConnection.Table(("ZoneId", typeof(Guid)), ("TimestampUtc", typeof(DateTime)), ("Timestamp", typeof(DateTime)),
                                              ("Vehicles", typeof(int)), ("Capacity", typeof(int)));
            rows.Rows.Add(Zone, T0.AddMinutes(30), T0, 5, 10);
            rows.Rows.Add(Zone, T0.AddHours(1), T0, 3, 10);
            var connection = new FakeDbConnection();
            connection.Results.Enqueue(rows);

            var query = new OccupancyQuery
            {
                Granularity = ParkingOccupancyGranularity.OneHour,
                TimeRange = new DataRange<DateTime>(T0.AddMilliseconds(500), T0.AddHours(2)),
            };
            // The range starts 500 ms after T0, and samples sit at 30 minutes and at exactly one
            // hour.
            var buckets = new OccupancyRepository(connection.BeginTransaction()).GetAsync(query).Result;

            // The first bucket is still T0, holding 5. The sample taken exactly on the hour opens
            // the next bucket with 3 rather than joining the first.
            Assert.Equal(new[] { (T0, 5), (T0.AddHours(1), 3) }, buckets.Select(b => (b.TimestampUtc, b.Vehicles)));
        }
    }
}
