using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Sentinel.DSProxy.Helpers
{
    /// <summary>Keeps entities a role creates in the role's partitions.</summary>
    public static class PartitionHelper
    {
        /// <summary>
        /// Makes the entity a member of every partition the role is a member of; a role or an entity the
        /// proxy does not know changes nothing.
        /// </summary>
        public static void SyncPartition(IDatastoreProxy proxy, Guid roleGuid, Guid entityGuid)
        {
            var role = proxy.EntityManager.GetEntity<IBOEntity>(roleGuid);
            var entity = proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
            if (role == null || entity == null)
                return;
            foreach (var partitionGuid in role.Partitions)
            {
                var partition = proxy.EntityManager.GetEntity<IBOPartition>(partitionGuid);
                if (partition != null && !entity.Partitions.Contains(partitionGuid))
                    partition.AddChild(entityGuid);
            }
        }
    }
}
