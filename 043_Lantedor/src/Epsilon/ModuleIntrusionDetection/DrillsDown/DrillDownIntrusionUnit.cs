using Lantedor.Platform.Windows.Controls.DrillDown;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.DrillsDown;

using System;

namespace Lantedor.Epsilon.ModuleIntrusionDetection.DrillsDown
{
    [EntityDrillDown(EntityType.IntrusionUnit)]
    public sealed class DrillDownIntrusionUnit : DrillDownBase
    {
        private Guid m_areaCategoryGuid;

        /// <summary>
        /// Determines whether [is valid insert] [the specified drill down tree node].
        /// </summary>
        /// <param name="node">The drill down tree node.</param>
        /// <returns>
        /// Whether the drill down tree node is valid or not
        /// </returns>
        public override bool CanInsert(Lantedor.Platform.Interfaces.DrillDown.IDrillDownTreeNode node)
        {
            var categoryDrillDownTreeNode = node as CategoryDrillDownTreeNode;
            if (categoryDrillDownTreeNode != null)
            {
                var ct = categoryDrillDownTreeNode.CategoryType;
                switch (ct)
                {
                    case EntityType.IntrusionArea:
                        // Areas can be inserted only into this entity's own area category.
                        return categoryDrillDownTreeNode.Category == m_areaCategoryGuid;
                }
            }

            return base.CanInsert(node);
        }

        /// <summary>
        /// Determines whether this instance [can remove] the specified drill down tree node.
        /// </summary>
        /// <param name="drillDownTreeNode">The drill down tree node.</param>
        /// <returns>
        /// Whether the drill down tree node can be removed or not.
        /// </returns>
        public override bool CanRemove(Lantedor.Platform.Interfaces.DrillDown.IDrillDownTreeNode drillDownTreeNode)
        {
            var entityDrillDown = drillDownTreeNode as EntityDrillDownTreeNode;

            if (entityDrillDown != null)
            {
                var categoryDrillDown = entityDrillDown.Parent as CategoryDrillDownTreeNode;
                // Area links cannot be removed from the unit side.
                if (categoryDrillDown != null && categoryDrillDown.CategoryType == EntityType.IntrusionArea)
                {
                    return false;
                }
            }

            return base.CanRemove(drillDownTreeNode);
        }

        /// <summary>
        /// Registers the custom category nodes.
        /// </summary>
        protected override void RegisterCustomCategoryNodes()
        {
            // The devices category keeps no guid because it takes no inserts or removals here.
            RegisterCategory(TLanguage.GetString(663),
                Sentinel.Common.Enumerations.Images.SmallImage.NodesDevice,
                PopulateDevices);

            m_areaCategoryGuid =  RegisterCategory(TLanguage.GetString(664),
                EntityType.IntrusionArea,
                PopulateIntrusionAreas,
                EntityType.IntrusionArea);
           
        }

        /// <summary>
        /// Populates the devices.
        /// </summary>
        /// <param name="o">The o.</param>
        private void PopulateDevices(object o)
        {
            // The category guid arrives as the populate argument. The cast assumes the current
            // entity is an intrusion unit.
            InsertInTree(((IBOIntrusionUnit)CurrentEntity).Devices, (Guid)o);
        }

        /// <summary>
        /// Populates the IntrusionAreas.
        /// </summary>
        /// <param name="o">The o.</param>
        private void PopulateIntrusionAreas(object o)
        {
            InsertInTree(((IBOIntrusionUnit)CurrentEntity).IntrusionAreas, (Guid)o);
        }
    }
}
