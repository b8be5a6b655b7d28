/*
 * Declares an abstract base for access control report results, derived from ProxyReportResult.
 */
namespace Lantedor.Synergis.Reporting.AccessControl
{
    public abstract class AccessControlReportResult : ProxyReportResult
    {
        protected AccessControlReportResult()
        {
        }
    }
}
