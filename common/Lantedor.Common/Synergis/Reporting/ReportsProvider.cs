using System;

// Written from its callers (039's cardholder creator and unit status provider): finds a report task's id from its
// class, as its [Report] attribute gives it.
namespace Lantedor.Synergis.Reporting
{
    public static class ReportsProvider
    {
        /// <summary>The task guid of the report class; empty when the class carries no [Report].</summary>
        public static Guid GetReportGuid(Type reportType)
        {
            var report = (ReportAttribute)Attribute.GetCustomAttribute(reportType, typeof(ReportAttribute), false);
            return report == null ? Guid.Empty : report.TaskGuid;
        }
    }
}
