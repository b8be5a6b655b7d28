// Written from its callers (043's, 039's and 054's drill-downs): the node of one entity under a category of an
// entity's drill-down tree. Here, in 049, beside the category nodes it hangs under. 039's drill-downs read an
// entity node as a category node (its CategoryType the entity's type), so it is one, and selectable.
using System;
using Lantedor.Platform.Windows.Controls.DrillDown;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.DrillsDown
{
    public class EntityDrillDownTreeNode : CategoryDrillDownTreeNode
    {
        public EntityDrillDownTreeNode(Guid entityGuid, EntityType entityType, string name)
            : base(name, entityType, false)
        {
            EntityGuid = entityGuid;
            EntityType = entityType;
            Focusable = true;
        }

        public Guid EntityGuid { get; private set; }

        public EntityType EntityType { get; private set; }

        /// <summary>An entity's node can be selected, unlike a category's.</summary>
        public override bool IsSelectable => true;

        /// <summary>The node of an entity as 054's drill-downs build it (text first); the proxy is the one the drill-down reads the entity from.</summary>
        public EntityDrillDownTreeNode(string text, EntityType entityType, Guid entityGuid, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy)
            : this(entityGuid, entityType, text)
        {
        }
    }
}
