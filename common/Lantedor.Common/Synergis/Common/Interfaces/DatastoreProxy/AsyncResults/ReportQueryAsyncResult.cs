using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.AsyncResults
{
    /// <summary>The answers a report query got, one per role that answered.</summary>
    public class ReportQueryAsyncResult
    {
        public ReportQueryAsyncResult(IEnumerable<ReportQueryResultReceivedEventArgs> results)
        {
            Results = new List<ReportQueryResultReceivedEventArgs>(results);
        }

        public IList<ReportQueryResultReceivedEventArgs> Results { get; private set; }
    }
}
