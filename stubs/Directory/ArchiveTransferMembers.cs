// The Directory stand-in's members 054's archive transfer service calls: report queries ended through a
// callback, their cancel, the report events under the names it subscribes by and the logoff's warning.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.AsyncResults;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Directory.StandIn
{
    public partial class DirectoryProxy
    {
        private readonly HashSet<int> m_cancelledQueries = new HashSet<int>();

        /// <summary>Raised before the proxy logs off; a handler may cancel the logoff.</summary>
        public event EventHandler<LoggingOffEventArgs> LoggingOff;

        public int BeginReportQuery(IQuery query, int timeoutMilliseconds)
        {
            return BeginReportQuery(query, TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }

        public IAsyncResult BeginReportQuery(IQuery query, AsyncCallback callback, object state)
        {
            var pending = new ReportQueryAsyncResult { Cookie = Interlocked.Increment(ref m_lastCookie) };
            RunReportQuery(query, TimeSpan.FromMinutes(2)).ContinueWith(task =>
            {
                pending.Complete(task.Status == TaskStatus.RanToCompletion ? task.Result.Results : new List<ReportQueryResultReceivedEventArgs>(), Completion(task, pending.Cookie));
                if (!IsCancelled(pending.Cookie))
                    callback?.Invoke(pending);
            });
            return pending;
        }

        public ReportQueryAsyncResult EndReportQuery(IAsyncResult asyncResult)
        {
            asyncResult.AsyncWaitHandle.WaitOne();
            return (ReportQueryAsyncResult)asyncResult;
        }

        public void CancelQuery(int cookie)
        {
            lock (m_cancelledQueries)
                m_cancelledQueries.Add(cookie);
        }

        private bool IsCancelled(int cookie)
        {
            lock (m_cancelledQueries)
                return m_cancelledQueries.Contains(cookie);
        }

        public event EventHandler<ReportQueryResultReceivedEventArgs> QueryResultReceived
        {
            add { ReportQueryResultReceived += value; }
            remove { ReportQueryResultReceived -= value; }
        }

        public event EventHandler<ReportQueryCompletedEventArgs> QueryCompleted
        {
            add { ReportQueryCompleted += value; }
            remove { ReportQueryCompleted -= value; }
        }

        /// <summary>Whether the handlers of LoggingOff let the proxy log off.</summary>
        private bool MayLogOff()
        {
            var args = new LoggingOffEventArgs();
            LoggingOff?.Invoke(this, args);
            return !args.Cancel;
        }
    }
}
