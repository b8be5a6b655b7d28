/*
 * Configures the access rule report as one not driven by a report query.
 */
using Lantedor.Synergis.Reporting;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    public class AccessRuleReportConfiguration : ProxyReportConfiguration
    {
        public override bool IsReportQueryBased => false;
    }
}
