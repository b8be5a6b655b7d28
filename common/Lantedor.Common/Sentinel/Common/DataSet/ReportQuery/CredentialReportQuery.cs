using Lantedor.Synergis.Common.Enumerations;

// Written from its callers (040's report tasks): the events of credentials over a time range.
namespace Lantedor.Sentinel.Common.DataSet.ReportQuery
{
    public class CredentialReportQuery : ReportQueryBase
    {
        public CredentialReportQuery(bool convertUsingDeviceTimeZone)
            : base(ReportQueryType.CredentialActivity, convertUsingDeviceTimeZone)
        {
        }
    }
}
