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
    /// This class defines a specialized drill-down for Sequences.
    /// </summary>
    [EntityDrillDown(EntityType.Sequence)]
    public sealed class DrillDownSequence : DrillDownBase
    {
        /// <summary>
        /// Registering custom nodes.
        /// </summary>
        protected override void RegisterCustomCategoryNodes()
        {
            // Cameras are listed first, then parents, so the categories appear in the order they
            // are registered.
            RegisterCategory(TLanguage.GetString(1491), EntityType.AreaView, PopulateCameras);
            RegisterCategory(TLanguage.GetString(656), SmallImage.Image_BlackHierarchy, PopulateParents);
        }

        /// <summary>
        /// Populate the cameras.
        /// </summary>
        /// <param name="o">Category type id in a list.</param>
        private void PopulateCameras(object o)
        {
            // For any entity that is not a sequence, the camera category stays unpopulated and
            // nothing is inserted.
            IBOSequence seq = CurrentEntity as IBOSequence;

            if (seq != null)
            {
                List<Guid> children = new List<Guid>();
                // Each child contributes its entity id in sequence order; duplicate children stay
                // duplicated in the list.
                foreach (ISequenceChild ZoneChild in seq.SequenceChildList)
                {
                    children.Add(ZoneChild.Entity);
                }
                // The category id arrives boxed and must be a Guid, otherwise the cast throws.
                InsertInTree(children, (Guid)o);
            }
        }

        /// <summary>
        /// Populate the parent areas.
        /// </summary>
        /// <param name="o">Category type id in a list.</param>
        private void PopulateParents(object o)
        {
            // The parent list is handed on as the entity returns it, without copying or filtering
            // it.
            List<Guid> children = CurrentEntity.HierarchicalParents;
            InsertInTree(children, (Guid)o);
        }
    }
}
