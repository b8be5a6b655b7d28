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
    }
}
