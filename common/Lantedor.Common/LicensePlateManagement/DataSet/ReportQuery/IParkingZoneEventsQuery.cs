// Written from its callers in 045/046 (the parking zone activities report).
using System.Collections.Generic;
using Lantedor.Synergis.Common.Config;

namespace Lantedor.LicensePlateManagement.DataSet.ReportQuery
{
    public interface IParkingZoneEventsQuery : IParkingReportPlateFilterQuery
    {
        /// <summary>The event types and subtypes asked for; none: all.</summary>
        IEnumerable<EventTypeData> EventsSelected { get; }
    }
}
