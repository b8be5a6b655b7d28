// Written from its callers in 045/046 (the parking occupancy report).
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.LicensePlateManagement.DataSet.ReportQuery
{
    public interface IParkingZoneOccupancyQuery : IReportQuery
    {
        /// <summary>The zones, by their guid.</summary>
        IDictionary<Guid, QueryEntity> QueryEntities { get; }

        ParkingOccupancyGranularity Granularity { get; }

        DataRange<DateTime> TimeRange { get; }
    }
}
