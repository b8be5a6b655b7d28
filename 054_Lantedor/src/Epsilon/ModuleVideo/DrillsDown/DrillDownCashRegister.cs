/*
 * Drill-down for cash register door entities that registers one category with the black hierarchy
 * icon. Populating it inserts the current entity's hierarchical parents under the given category
 * node.
 */
using Lantedor.Sentinel.Common.Enumerations;
using static Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Platform.Windows.Controls.DrillDown;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.DrillsDown;
using System.Collections.Generic;

namespace Lantedor.Epsilon.ModuleVideo.DrillsDown
{
    /// <summary>
    /// Drill-down for entity.
    /// </summary>
    [EntityDrillDown(EntityType.CashRegisterDoor)]
    public sealed class DrillDownCashRegister : DrillDownBase
    {
        /// <summary>
        /// Registering nodes
        /// </summary>
        protected override void RegisterCustomCategoryNodes()
        {
            RegisterCategory(TLanguage.GetString(656), SmallImage.Image_BlackHierarchy, PopulateParents); 
        }

        /// <summary>
        /// The argument must be a boxed Guid identifying the category node; any other value fails
        /// the cast. The list named children holds the parent ids.
        /// </summary>
        private void PopulateParents(object o)
        {
            List<System.Guid> children = CurrentEntity.HierarchicalParents;
            InsertInTree(children, (System.Guid)o);
        }
    }
}
