// Written from its callers: the reports of 040 that end a query with an error (ProxyReport.ThrowError).
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>Why a report query failed, and the text shown for it.</summary>
    public class ReportQueryError
    {
        public ReportQueryError(ReportError error, string message)
        {
            Error = error;
            Message = message;
        }

        /// <summary>An error of that severity, with how each role answered the query (null when none did).</summary>
        public ReportQueryError(Severity severity, ReportError error, string message, System.Collections.Generic.List<Lantedor.Sentinel.Common.DataSet.ReportQuery.SubReportQueryResult> subResults)
            : this(error, message)
        {
            Severity = severity;
            SubResults = subResults;
        }

        public ReportError Error { get; private set; }

        public Severity Severity { get; private set; }

        public System.Collections.Generic.List<Lantedor.Sentinel.Common.DataSet.ReportQuery.SubReportQueryResult> SubResults { get; private set; }

        public string Message { get; private set; }
    }
}
