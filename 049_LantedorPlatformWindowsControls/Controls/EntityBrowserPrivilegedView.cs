// Written from its callers in 049 (EntityBrowserAccessiblePartitionsView).
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Hierarchical view limited to the entities the logged-on user may see.
    /// </summary>
    public class EntityBrowserPrivilegedView : EntityBrowserHierarchicalView
    {
        /// <summary>
        /// Access is not changed by moving items around, so this view does not drag and drop.
        /// </summary>
        public override bool SupportsDragDrop => false;

        /// <inheritdoc />
        public override bool CanInsertEntity(IBOEntity entity)
        {
            return base.CanInsertEntity(entity)
                   && Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.View, entity.EntityGuid);
        }
    }
}
