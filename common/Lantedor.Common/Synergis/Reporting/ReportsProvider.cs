// Written from 039's callers (the unit status page's history, the cardholder creator's activity reports): the task id
// of a report, read from its [Report] attribute.
using System;

namespace Lantedor.Synergis.Reporting
{
    public static class ReportsProvider
    {
        /// <summary>The task id of the report of that type; Guid.Empty when the type is not marked [Report].</summary>
        public static Guid GetReportGuid(Type reportType)
        {
            var report = reportType == null ? null : (ReportAttribute)Attribute.GetCustomAttribute(reportType, typeof(ReportAttribute), true);
            return report == null ? Guid.Empty : report.TaskGuid;
        }
    }
}
