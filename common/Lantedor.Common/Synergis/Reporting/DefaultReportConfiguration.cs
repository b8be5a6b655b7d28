// Written from its callers: the report configurations of 040 (named by [ReportConfiguration] on a report).
namespace Lantedor.Synergis.Reporting
{
    /// <summary>How a report is offered: whether the clients list it, and whether it runs a report query.</summary>
    public class DefaultReportConfiguration
    {
        /// <summary>False for a report that only backs another task (a management page) and is not listed.</summary>
        public virtual bool ShowInClients => true;

        /// <summary>False for a report that builds its rows itself instead of sending a report query.</summary>
        public virtual bool IsReportQueryBased => true;
    }
}
