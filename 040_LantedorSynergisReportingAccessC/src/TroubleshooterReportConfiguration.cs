/*
 * Configures the troubleshooter report as one not driven by a report query.
 */
using Lantedor.Synergis.Reporting;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    public class TroubleshooterReportConfiguration : ProxyReportConfiguration
    {
        public override bool IsReportQueryBased => false;
    }
}
