// Written from its callers in 054 (the camera, analog monitor, sequence, stream, unit and cash register drill-downs):
// the steps a drill-down's tree is built by, which each drill-down overrides.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Synergis.Windows.Data.DrillsDown
{
    public class DrillDownBase
    {
        /// <summary>The partitions the logged-on user can view; none by default.</summary>
        protected virtual IList<Guid> RetrieveAllowedPartitions() => new List<Guid>();

        /// <summary>Adds the drill-down's own category nodes.</summary>
        protected virtual void RegisterCustomCategoryNodes()
        {
        }

        /// <summary>The node of an entity under a category.</summary>
        protected virtual EntityDrillDownTreeNode BuidEntityTreeNode(Guid category, string entityName, EntityType entityType, Guid entityGuid, IDatastoreProxy proxy)
            => new EntityDrillDownTreeNode();

        /// <summary>Adds the external systems of the entity given.</summary>
        protected virtual void PopulateExternalSystem(object o)
        {
        }
    }
}
