using Lantedor.Synergis.Common.Enumerations;

// Written from its callers (040's report tasks): the events of access-control units over a time range.
namespace Lantedor.Sentinel.Common.DataSet.ReportQuery
{
    public class UnitReportQuery : ReportQueryBase
    {
        public UnitReportQuery(bool convertUsingDeviceTimeZone)
            : base(ReportQueryType.UnitActivity, convertUsingDeviceTimeZone)
        {
        }
    }
}
