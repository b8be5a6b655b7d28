using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.DirectoryProxyBridge
{
    /// <summary>Reading the Directory's entities by id and by type.</summary>
    public static class Helpers
    {
        /// <summary>
        /// The entities of the ids that are of type T, in order. A missing entity is left out when
        /// <paramref name="skipMissing"/>, else given as null; a deleted one is left out unless
        /// <paramref name="includeDeleted"/>.
        /// </summary>
        public static IEnumerable<T> BOEntityOfType<T>(this IEnumerable<Guid> entityGuids, IDatastoreProxy proxy, bool skipMissing = true, bool includeDeleted = false)
            where T : class, IBOEntity
        {
            foreach (var guid in entityGuids)
            {
                var entity = proxy.EntityManager.GetEntity<T>(guid);
                if (entity == null)
                {
                    if (!skipMissing)
                        yield return null;
                    continue;
                }
                if (entity.Deleted && !includeDeleted)
                    continue;
                yield return entity;
            }
        }
    }
}
