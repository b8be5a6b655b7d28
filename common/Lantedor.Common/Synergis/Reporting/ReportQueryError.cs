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

        public ReportError Error { get; private set; }

        public string Message { get; private set; }
    }
}
