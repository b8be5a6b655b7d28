using Lantedor.Synergis.Common.Enumerations;

// Written from its callers (040's report tasks): the events of doors over a time range.
namespace Lantedor.Sentinel.Common.DataSet.ReportQuery
{
    public class DoorReportQuery : ReportQueryBase
    {
        public DoorReportQuery(bool convertUsingDeviceTimeZone)
            : base(ReportQueryType.DoorActivity, convertUsingDeviceTimeZone)
        {
        }
    }
}
