/*
 * Reports the access report as not query-based, so no report query feeds it and AccessReport
 * builds its rows itself.
 */
namespace Lantedor.Synergis.Reporting.AccessControl;

public class AccessReportConfiguration : ProxyReportConfiguration
{
    public override bool IsReportQueryBased
    {
        get
        {
            return false;
        }
    }

    public AccessReportConfiguration()
    {
    }
}
