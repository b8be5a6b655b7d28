// Written from its callers in 049 (EntityBrowserLoggedOnUsersView, EntityBrowserPrivilegedView).
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Tree of the entities under the system configuration: hierarchical entities (areas, doors,
    /// zones, ...) under their hierarchical parents, the others under their parents.
    /// </summary>
    public class EntityBrowserHierarchicalView : EntityBrowserView
    {
        /// <summary>
        /// Items can be moved and copied between parents in the tree.
        /// </summary>
        public override bool SupportsDragDrop => true;

        /// <inheritdoc />
        protected override List<Guid> GetParents(IBOEntity entity)
        {
            return GlobalTypes.HierarchichalEntityTypes.Contains(entity.Type)
                ? new List<Guid>(entity.HierarchicalParents)
                : new List<Guid>(entity.Parents);
        }
    }
}
