using System;
using System.Collections.Generic;
using System.Threading;
using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.AccessControl.DirectoryProxyBridge
{
    /// <summary>The Directory's event transactions and entity listings as the role's services use them.</summary>
    public static class Events
    {
        private static int s_lastTransaction;

        /// <summary>
        /// Runs the works on the entity updater's queue in one event transaction: each gets the
        /// transaction's id, under which the routables it adds are sent.
        /// </summary>
        public static void DoEventTransaction(IProxyEntityUpdaterService updater, params Action<int>[] works)
        {
            var transaction = Interlocked.Increment(ref s_lastTransaction);
            updater.QueueWorkItem("Event transaction " + transaction, cancellation =>
            {
                foreach (var work in works)
                {
                    if (cancellation.IsCancellationRequested)
                        return;
                    work(transaction);
                }
            });
        }

        /// <summary>The ids of the Directory's entities of the type.</summary>
        public static IEnumerable<Guid> AllEntitiesOfType(this IDatastoreProxy proxy, EntityType type)
        {
            return proxy.EntityManager.GetEntityList(type);
        }
    }
}
