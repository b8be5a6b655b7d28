// Written from its callers in 045/046 (the parking sessions report).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.LicensePlateManagement.DataSet.ReportQuery
{
    public interface IParkingZoneSessionsQuery : IParkingReportPlateFilterQuery
    {
        IEnumerable<SessionState> SessionStates { get; }

        /// <summary>Sessions as they stood at one moment instead of over a time range.</summary>
        bool IsSpecificTime { get; }

        DateTime GetAdjustedSpecificTime();

        /// <summary>Sessions parked longer than this; zero: no filter.</summary>
        TimeSpan Duration { get; }
    }
}
