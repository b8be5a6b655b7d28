// Written from its callers in 045/046 (parking reports filtered by plate).
using System;
using System.Collections.Generic;

namespace Lantedor.LicensePlateManagement.DataSet.ReportQuery
{
    /// <summary>A parking report that may be narrowed to the reads of some plates.</summary>
    public interface IParkingReportPlateFilterQuery : Lantedor.Sentinel.Common.Interfaces.ReportQuery.IReportQuery
    {
        IEnumerable<Guid> ParkingZones { get; }

        /// <summary>Zero or less: no limit.</summary>
        int MaxResultsCount { get; set; }

        bool UseDeviceTimeZone { get; }

        bool IsPlateFilterSet { get; }

        IEnumerable<string> Plates { get; }

        bool PartialMatchPlates { get; }

        /// <summary>The internal ids of the reads of the filtered plates, once looked up.</summary>
        List<long> ReadIds { get; set; }

        DataRange<DateTime> GetAdjustedQueryRange();
    }
}
