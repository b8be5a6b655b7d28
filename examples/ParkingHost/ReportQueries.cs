// The parking report queries as the LPR role receives them from the Directory (the platform's
// query classes are not here): sessions, zone activities (events) and occupancy of some zones.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor;
using Lantedor.LicensePlateManagement.DataSet;
using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;

namespace ParkingHost
{
    /// <summary>
    /// Base of the three query kinds that the host's query command builds. Its collections and time
    /// range start empty rather than null.
    /// </summary>
    public abstract class ParkingQuery : IParkingZoneReportQuery, IParkingReportPlateFilterQuery
    {
        public ReportQueryType ReportQueryType { get; set; }
        public Guid UniqueId { get; set; } = Guid.NewGuid();
        public RetrieveImagesOptions RetrieveImagesOptions { get; set; }
        public IEnumerable<Guid> ParkingZones { get; set; } = new List<Guid>();
        public int MaxResultsCount { get; set; }
        public bool UseDeviceTimeZone { get; set; }
        /// <summary>
        /// Derived from Plates. The host sets Plates to an empty list unless Plate= is given, so
        /// the filter is on only in that case.
        /// </summary>
        public bool IsPlateFilterSet => Plates.Any();
        public IEnumerable<string> Plates { get; set; } = new List<string>();
        public bool PartialMatchPlates { get; set; }
        public List<long> ReadIds { get; set; }
        public DataRange<DateTime> TimeRange { get; set; } = new DataRange<DateTime>();
        /// <summary>
        /// No adjustment is made: the range the host set is returned as is.
        /// </summary>
        public DataRange<DateTime> GetAdjustedQueryRange() => TimeRange;
        /// <summary>
        /// MemberwiseClone is shallow, so a clone shares the ParkingZones, Plates and ReadIds lists
        /// with its original.
        /// </summary>
        public object Clone() => MemberwiseClone();
    }

    public class SessionsQuery : ParkingQuery, IParkingZoneSessionsQuery
    {
        /// <summary>
        /// Each subclass fixes its ReportQueryType in its constructor, and that value is what the
        /// host prints back.
        /// </summary>
        public SessionsQuery() { ReportQueryType = ReportQueryType.ParkingSessionsReportQuery; }
        public IEnumerable<SessionState> SessionStates { get; set; } = new List<SessionState>();
        /// <summary>
        /// This query is never a point-in-time query, and its specific time falls back to now.
        /// </summary>
        public bool IsSpecificTime => false;
        public DateTime GetAdjustedSpecificTime() => DateTime.UtcNow;
        public TimeSpan Duration { get; set; }
    }

    public class EventsQuery : ParkingQuery, IParkingZoneEventsQuery
    {
        public EventsQuery() { ReportQueryType = ReportQueryType.ParkingEventsReportQuery; }
        public IEnumerable<EventTypeData> EventsSelected { get; set; } = new List<EventTypeData>();
    }

    public class OccupancyQuery : ParkingQuery, IParkingZoneOccupancyQuery
    {
        public OccupancyQuery() { ReportQueryType = ReportQueryType.ParkingOccupancyReportQuery; }
        /// <summary>
        /// The dictionary is built anew on each access, with one entry per zone GUID. A zone named
        /// twice, as in "query occupancy Z Z", makes ToDictionary throw.
        /// </summary>
        public IDictionary<Guid, QueryEntity> QueryEntities => ParkingZones.ToDictionary(z => z, z => new QueryEntity { EntityIdentifier = z });
        public ParkingOccupancyGranularity Granularity { get; set; }
    }
}
