using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    // Written from its callers in 044, 054 and 040.
    /// <summary>One role's answer to a report query.</summary>
    public class ReportQueryResultReceivedEventArgs : System.EventArgs
    {
        public ReportQueryResultReceivedEventArgs(Guid source, System.Data.DataSet result)
        {
            Source = source;
            Result = result;
        }

        /// <summary>The role that answered.</summary>
        public Guid Source { get; private set; }

        public System.Data.DataSet Result { get; private set; }

        /// <summary>The cookie of the query (what BeginReportQuery returned).</summary>
        public int MessageId { get; set; }

        /// <summary>The share of the roles asked that have answered, 0 to 1.</summary>
        public double Progress { get; set; }

        /// <summary>The role the batch came from.</summary>
        public Guid QueryResultSource { get { return Source; } }

        /// <summary>What the query is doing, as the Directory says it.</summary>
        public string ProgressState { get; set; }
    }
}
