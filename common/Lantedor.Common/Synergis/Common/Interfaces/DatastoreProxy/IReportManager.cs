using System;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.AsyncResults;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    /// <summary>Sends report queries through the Directory to the roles that answer them.</summary>
    public interface IReportManager
    {
        /// <summary>The answers received within the timeout.</summary>
        Task<ReportQueryAsyncResult> QueryAsync(IReportQuery query, TimeSpan timeout, CancellationToken token);

        /// <summary>
        /// Starts a query and returns its cookie at once; each role's answer comes as ReportQueryResultReceived and the
        /// end as ReportQueryCompleted, both carrying the cookie (040's reports).
        /// </summary>
        int BeginReportQuery(IQuery query, TimeSpan timeout);

        /// <summary>Starts a query whose answers are gathered in the returned ReportQueryAsyncResult.</summary>
        IAsyncResult BeginReportQuery(IQuery query);

        event EventHandler<EventArgs.ReportQueryResultReceivedEventArgs> ReportQueryResultReceived;

        event EventHandler<EventArgs.ReportQueryCompletedEventArgs> ReportQueryCompleted;

        /// <summary>A role tells the query's source it has sent all it will for the query (its result count; -1 when it failed).</summary>
        void SendQueryCompleted(int uniqueId, Guid querySource, Guid role, bool success, Lantedor.Sentinel.Common.Config.Enumerations.ReportError error, string message, int resultCount);

        // The names and forms 054's archive transfer service calls.

        /// <summary>BeginReportQuery with its timeout in milliseconds.</summary>
        int BeginReportQuery(IQuery query, int timeoutMilliseconds);

        /// <summary>Starts a query whose answers are gathered in the returned ReportQueryAsyncResult (its Cookie set); the callback gets it at the end.</summary>
        IAsyncResult BeginReportQuery(IQuery query, AsyncCallback callback, object state);

        /// <summary>Waits for the query's end and returns its answers.</summary>
        ReportQueryAsyncResult EndReportQuery(IAsyncResult asyncResult);

        /// <summary>Stops raising the answers and end of the query of that cookie.</summary>
        void CancelQuery(int cookie);

        /// <summary>ReportQueryResultReceived under the name 054 subscribes by.</summary>
        event EventHandler<EventArgs.ReportQueryResultReceivedEventArgs> QueryResultReceived;

        /// <summary>ReportQueryCompleted under the name 054 subscribes by.</summary>
        event EventHandler<EventArgs.ReportQueryCompletedEventArgs> QueryCompleted;
    }
}
