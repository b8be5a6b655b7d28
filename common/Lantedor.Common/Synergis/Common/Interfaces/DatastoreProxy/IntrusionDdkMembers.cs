// The directory proxy members the intrusion driver kit's entity manager (042) calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public partial interface IDatastoreProxy
    {
        event EventHandler<LogonFailedEventArgs> LogonFailed;

        /// <summary>The id of this application's connection to the directory.</summary>
        Guid ApplicationGuid { get; }

        IFileCacheManager FileCacheManager { get; }
    }

    public partial interface IEntityManager
    {
        event EventHandler<EntityAddedEventArgs> EntityAdded;

        /// <summary>The lock the proxy holds while it changes its entities.</summary>
        object SyncRoot { get; }

        /// <summary>True on the proxy's own update thread.</summary>
        bool IsProxyThread();

        IAsyncResult BeginUpdateDS(AsyncCallback callback, object state);
        /// <summary>The result of the update begun by BeginUpdateDS (039's management pages, 044 and 054 read its Success).</summary>
        EntityUpdateResult EndUpdateDS(IAsyncResult asyncResult);

        /// <summary>Runs the edits on the update queue, then writes them; the error is null on success.</summary>
        Task<SystemError> DoUpdateAsync(Action updateAction);
        Task DoWorkItemAsync(Action workItem);

        /// <summary>Loads the entities' data groups into the proxy's cache.</summary>
        Task PrefetchAsync(IEnumerable<Guid> entities, ValidFlags flags);
        Task<WFEntityQueryResult> QueryAsync(EntityQuery query);
    }
}
