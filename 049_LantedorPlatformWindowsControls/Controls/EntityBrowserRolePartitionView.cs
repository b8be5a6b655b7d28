// Written from its callers in 049 (ConfigurationPage's role navigation items).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Partition tree of the roles: a partition holds its child partitions and the roles that
    /// are its members.
    /// </summary>
    public class EntityBrowserRolePartitionView : EntityBrowserPartitionView
    {
        /// <summary>
        /// Roles are shown whatever the browsed types.
        /// </summary>
        public override bool CanInsertEntity(IBOEntity entity)
        {
            return entity != null && (entity.Type == EntityType.Role ? IsAllowedRole(entity) : base.CanInsertEntity(entity));
        }
    }
}
