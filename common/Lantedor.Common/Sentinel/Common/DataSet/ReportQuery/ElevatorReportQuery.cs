using Lantedor.Synergis.Common.Enumerations;

// Written from its callers (040's report tasks): the events of elevators over a time range.
namespace Lantedor.Sentinel.Common.DataSet.ReportQuery
{
    public class ElevatorReportQuery : ReportQueryBase
    {
        public ElevatorReportQuery(bool convertUsingDeviceTimeZone)
            : base(ReportQueryType.ElevatorActivity, convertUsingDeviceTimeZone)
        {
        }
    }
}
