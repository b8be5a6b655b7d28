using System;
using System.Collections.Generic;
using System.Threading;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.AsyncResults
{
    /// <summary>
    /// The answers a report query got, one per role that answered. Made complete (the answers given), or pending
    /// (BeginReportQuery without a cookie: waited on through AsyncWaitHandle until Complete is called).
    /// </summary>
    public class ReportQueryAsyncResult : IAsyncResult
    {
        private readonly ManualResetEvent m_done;

        public ReportQueryAsyncResult(IEnumerable<ReportQueryResultReceivedEventArgs> results)
        {
            Results = new List<ReportQueryResultReceivedEventArgs>(results);
            CompletionResult = new ReportQueryCompletedEventArgs { Successful = true };
            m_done = new ManualResetEvent(true);
        }

        /// <summary>A query still running.</summary>
        public ReportQueryAsyncResult()
        {
            Results = new List<ReportQueryResultReceivedEventArgs>();
            m_done = new ManualResetEvent(false);
        }

        public IList<ReportQueryResultReceivedEventArgs> Results { get; private set; }

        /// <summary>How the query ended; null while it runs.</summary>
        public ReportQueryCompletedEventArgs CompletionResult { get; private set; }

        public WaitHandle AsyncWaitHandle { get { return m_done; } }

        public bool IsCompleted { get { return CompletionResult != null; } }

        public object AsyncState { get { return null; } }

        public bool CompletedSynchronously { get { return false; } }

        /// <summary>Ends a running query with its answers and how it ended.</summary>
        public void Complete(IEnumerable<ReportQueryResultReceivedEventArgs> results, ReportQueryCompletedEventArgs completion)
        {
            foreach (var result in results)
                Results.Add(result);
            CompletionResult = completion;
            m_done.Set();
        }

        /// <summary>The query's cookie (BeginReportQuery with a callback sets it); 0 when none.</summary>
        public int Cookie { get; set; }
    }
}
