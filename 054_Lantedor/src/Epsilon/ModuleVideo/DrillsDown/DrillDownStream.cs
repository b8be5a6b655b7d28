using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Enumerations;
using static Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Platform.Windows.Controls.DrillDown;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.DrillsDown;

using Lantedor.Epsilon.ModuleVideo.Resources.Resources;




namespace Lantedor.Epsilon.ModuleVideo.DrillsDown
{
    /// <summary>
    /// This class defines a specialized drill-down for Streams.
    /// </summary>
    [EntityDrillDown(EntityType.Stream)]
    public sealed class DrillDownStream : DrillDownBase
    {
        /// <summary>
        /// Registering custom nodes.
        /// </summary>
        protected override void RegisterCustomCategoryNodes()
        {
            // Streams get only the parent category, built from the entity's hierarchical parents.
            RegisterCategory(TLanguage.GetString(656), SmallImage.Image_BlackHierarchy, PopulateParents);
        }

        /// <summary>
        /// Populate the parent areas.
        /// </summary>
        /// <param name="o">Category type id in a list.</param>
        private void PopulateParents(object o)
        {
            List<Guid> children = CurrentEntity.HierarchicalParents;
            // The category id arrives boxed and must be a Guid, otherwise the cast throws.
            InsertInTree(children, (Guid)o);
        }
    }
}
