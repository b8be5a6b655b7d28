// Written from its callers in 045 (the query for one parking session).
using System;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.LicensePlateManagement.DataSet.ReportQuery
{
    public class ParkingSessionByIdQuery : IReportQuery
    {
        public Guid SessionId { get; set; }
        public ReportQueryType ReportQueryType => ReportQueryType.ParkingSessionById;
        public Guid UniqueId { get; set; } = Guid.NewGuid();
    }
}
