using Lantedor.Synergis.Common.Enumerations;

// Written from its callers (040's report tasks): the events of areas over a time range.
namespace Lantedor.Sentinel.Common.DataSet.ReportQuery
{
    public class AreaReportQuery : ReportQueryBase
    {
        public AreaReportQuery(bool convertUsingDeviceTimeZone)
            : base(ReportQueryType.AreaActivity, convertUsingDeviceTimeZone)
        {
        }
    }
}
