// Written from its callers in 054 and 040 (the reports check the cookie, the success and the error of a query's end).
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DataSet.ReportQuery;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class ReportQueryCompletedEventArgs : System.EventArgs
    {
        /// <summary>The cookie of the query (what BeginReportQuery returned).</summary>
        public int MessageId { get; set; }

        public bool Successful { get; set; }

        public ReportError Error { get; set; }

        public Severity ErrorSeverity { get; set; }

        /// <summary>How each role answered.</summary>
        public List<SubReportQueryResult> SubResults { get; set; }
    }
}
