using Lantedor.Synergis.Common.Enumerations;

// Written from its callers (040's report tasks): the first entries and last exits of cardholders in areas, day by day.
namespace Lantedor.Sentinel.Common.DataSet.ReportQuery
{
    public class TimeAttendanceReportQuery : ReportQueryBase
    {
        public TimeAttendanceReportQuery(bool convertUsingDeviceTimeZone)
            : base(ReportQueryType.TimeAttendance, convertUsingDeviceTimeZone)
        {
        }
    }
}
