// Written from its callers in 049 (EntityBrowserDragDropManager falls back to the default network in it).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Tree of the networks: the system configuration's networks, each holding its child
    /// networks and the entities (servers, units) attached to it.
    /// </summary>
    public class EntityBrowserNetworkView : EntityBrowserHierarchicalView
    {
        /// <summary>
        /// Networks and the browsed types are shown.
        /// </summary>
        public override bool CanInsertEntity(IBOEntity entity)
        {
            if (entity == null)
            {
                return false;
            }

            return entity.Type == EntityType.Network
                   || entity.Type == EntityType.SystemConfiguration
                   || (EntityTypes.Contains(entity.Type) && (Filter == null || Filter.Matches(entity)));
        }

        /// <summary>
        /// Entities with no network parent are shown under the default network.
        /// </summary>
        protected override List<Guid> GetParents(IBOEntity entity)
        {
            List<Guid> parents = base.GetParents(entity);
            if (parents.Count == 0 && entity.Type != EntityType.Network && Proxy.EntityManager.SystemConfiguration != null)
            {
                parents.Add(Proxy.EntityManager.SystemConfiguration.DefaultNetwork);
            }

            return parents;
        }
    }
}
