using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.AccessControl.Domain.Entities;
using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.Diagnostics.Logging;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.DirectoryProxyBridge.Tools
{
    /// <summary>Loads the Directory entities a role works with before it starts (the loading itself is Lantedor.Directory.Proxy.Helpers.PrefetchHelper's).</summary>
    public static class PrefetchHelper
    {
        /// <summary>
        /// Loads the entities of every type the data strategy fetches and returns the ids of those
        /// the role manages, in the order of the types.
        /// </summary>
        public static List<Guid> PrefetchAll(IDatastoreProxy proxy, IEntityRequiredDataStrategy dataStrategy, IEntityOwnershipStrategy ownership, ILogger logger, Guid role)
        {
            var managed = new List<Guid>();
            foreach (EntityType type in Enum.GetValues(typeof(EntityType)).Cast<EntityType>().Distinct())
            {
                if (!dataStrategy.FetchNewEntitiesOfType(type))
                    continue;
                var ids = proxy.EntityManager.GetEntityList(type);
                Lantedor.Directory.Proxy.Helpers.PrefetchHelper.PrefetchEntitiesStandard(proxy, ids, type, dataStrategy.GetFlagsOfInterestBasedOnType(type, false), SortingOption.Unsorted);
                managed.AddRange(ids.Where(ownership.IsManagedEntity));
            }
            logger?.Debug?.Trace("Role {0}: {1} managed entities prefetched", role, managed.Count);
            return managed;
        }
    }
}
