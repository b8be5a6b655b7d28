// Written from its callers (043's, 039's and 054's drill-downs): the node of one entity under a category of an
// entity's drill-down tree. Here, in 049, beside the category nodes it hangs under.
using System;
using Lantedor.Platform.Windows.Controls.DrillDown;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.DrillsDown
{
    public class EntityDrillDownTreeNode : DrillDownTreeNode
    {
        public EntityDrillDownTreeNode(Guid entityGuid, EntityType entityType, string name)
            : base(true)
        {
            EntityGuid = entityGuid;
            EntityType = entityType;
            Text = name;
        }

        public Guid EntityGuid { get; private set; }

        public EntityType EntityType { get; private set; }

        /// <summary>The node of an entity as 054's drill-downs build it (text first); the proxy is the one the drill-down reads the entity from.</summary>
        public EntityDrillDownTreeNode(string text, EntityType entityType, Guid entityGuid, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy)
            : this(entityGuid, entityType, text)
        {
        }
    }
}
