/*
 * Drives the drill-down tree of an intrusion area: it registers category nodes for the area's
 * hierarchical parents, its intrusion unit and its cameras, fills each one from the current
 * entity, and turns tree inserts and removals into changes on the entities. The category GUIDs
 * returned at registration are kept in two fields, and CanInsert, InsertSpecific and
 * RemoveSpecific compare a node's category against them to choose a branch. Camera edits replace
 * the area's whole Cameras list, while unit edits call AddIntrusionArea or RemoveIntrusionArea on
 * the unit entity. An SDK-data update for the current entity reloads the cameras category.
 */
namespace Lantedor.Epsilon.ModuleIntrusionDetection.DrillsDown
{
    using Lantedor.Platform.Windows.Controls.DrillDown;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Windows.Data.DrillsDown;
    using System;
    using System.Collections.Generic;
    using System.Windows;

    [EntityDrillDown(EntityType.IntrusionArea)]
    public sealed class DrillDownIntrusionArea : DrillDownBase
    {
        /// <summary>
        /// Stays Guid.Empty when RegisterCustomCategoryNodes skips the cameras category, which
        /// happens for a federated area whose master role is not Synergis.
        /// </summary>
        private Guid m_camerasCategoryGuid = Guid.Empty;
        /// <summary>
        /// Assigned only for non-federated areas; otherwise it keeps default(Guid), which equals
        /// Guid.Empty.
        /// </summary>
        private Guid m_unitsCategoryGuid;

        /// <summary>
        /// Called when an entity has been invalidated
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        protected override void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // The base handling runs first, and only then is the current entity checked for camera
            // changes.
            base.OnEntityInvalidated(sender, e);

            // The method returns at the first matching update, so cameras are reloaded at most
            // once per event, even when several updates name this entity.
            foreach (Synergis.Routables.Events.EventUpdateData data in e.Updates)
            {
                if ((CurrentEntity != null) && (data.EntityGuid == CurrentEntity.EntityGuid))
                {
                    // Only the SdkData flag triggers a reload here; updates with other flags for
                    // this entity are ignored.
                    if (data.ValidFlag.HasFlag(ValidFlags.SdkData))
                    {
                        // PopulateCameras ignores its argument and always fills
                        // m_camerasCategoryGuid, so the GUID passed here only matches the
                        // callback's signature.
                        PopulateCameras(m_camerasCategoryGuid);
                        return;
                    }
                }
            }
        }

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
                var federated = false;
                // If the current entity is not an intrusion area, federated stays false and the
                // camera case reduces to a category GUID match.
                var oZone = CurrentEntity as IBOIntrusionArea;
                if (oZone != null)
                {
                    federated = oZone.IsFederated;
                }

                // Category types other than Camera and IntrusionUnit, and nodes that are not
                // category nodes, fall through to the base rule.
                switch (categoryDrillDownTreeNode.CategoryType)
                {
                    case EntityType.Camera:
                        // This uses the same federation condition that decides whether the cameras
                        // category is registered at all.
                        return (categoryDrillDownTreeNode.Category == m_camerasCategoryGuid) &&
                               (!federated || (oZone != null && oZone.Owners.MasterRoleType == ExternalSystemType.Synergis));

                    case EntityType.IntrusionUnit:
                        // Units can be linked only to non-federated areas, matching the fact that
                        // the units category is registered only for them.
                        return !federated && categoryDrillDownTreeNode.Category == m_unitsCategoryGuid;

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
                // An entity node whose parent is the intrusion unit category cannot be removed
                // from this tree; every other node defers to the base rule.
                var categoryDrillDown = entityDrillDown.Parent as CategoryDrillDownTreeNode;
                if (categoryDrillDown != null && categoryDrillDown.CategoryType == EntityType.IntrusionUnit)
                {
                    return false;
                }
            }

            return base.CanRemove(drillDownTreeNode);
        }

        /// <summary>
        /// Inserts a set of specific values taken from this drilling node into it's parent category.
        /// </summary>
        /// <param name="oCatNode">The category node.</param>
        /// <param name="lstSelectedValues">The entities to add to the drilling management list.</param>
        /// <returns>
        /// Whether the category node has been modified or not.
        /// </returns>
        protected override bool InsertSpecific(CategoryDrillDownTreeNode oCatNode, List<Guid> lstSelectedValues)
        {
            // The base result is kept, so the method reports a change if either the base or the
            // code below changed something.
            var modified = base.InsertSpecific(oCatNode, lstSelectedValues);

            var oIntrusionArea = CurrentEntity as IBOIntrusionArea;
            if (oIntrusionArea == null)
            {
                return modified;
            }

            if (oCatNode.Category == m_camerasCategoryGuid)
            {
                // Works on a copy and assigns the whole list back, even when nothing was added.
                // Example: Cameras {A,B} with selection {B,C} gives {A,B,C} and modified = true,
                // while selection {A} leaves the list equal and modified as the base returned it.
                var lstFinal = new List<Guid>(oIntrusionArea.Cameras);
                foreach (var cameraGuid in lstSelectedValues)
                {
                    if (!lstFinal.Contains(cameraGuid))
                    {
                        lstFinal.Add(cameraGuid);
                        modified = true;
                    }
                }
                oIntrusionArea.Cameras = lstFinal;
            }
            else if (oCatNode.Category == m_unitsCategoryGuid)
            {
                // Each selected GUID that resolves to a unit gets this area added, and modified
                // becomes true for each one found; GUIDs that don't resolve are skipped.
                foreach(var unitGuid in lstSelectedValues)
                {
                    var oIntrusionUnit = Proxy.EntityManager.GetEntity<IBOIntrusionUnit>(unitGuid);
                    if (oIntrusionUnit != null)
                    {
                        oIntrusionUnit.AddIntrusionArea(oIntrusionArea.EntityGuid);
                        modified = true;
                    }
                }
            }

            return modified;
        }

        /// <summary>
        /// Registers the custom category nodes.
        /// </summary>
        protected override void RegisterCustomCategoryNodes()
        {
            // The parents and unit categories exist only for non-federated areas. The parents
            // category GUID is discarded because no edit logic refers to it.
            if (!CurrentEntity.IsFederated)
            {
                RegisterCategory(TLanguage.GetString(656),
                    Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.BuildingOrange,
                    PopulateParents);

                m_unitsCategoryGuid = RegisterCategory(TLanguage.GetString(657),
                    EntityType.IntrusionUnit,
                    PopulateIntrusionUnits,
                    EntityType.IntrusionUnit);
            }

            //camera
            if (!CurrentEntity.IsFederated || CurrentEntity.Owners.MasterRoleType == ExternalSystemType.Synergis)
            {
                // The cameras category is registered for non-federated areas and for federated
                // ones whose master role is Synergis.
                m_camerasCategoryGuid = RegisterCategory(TLanguage.GetString(1491),
                    EntityType.Camera,
                    PopulateCameras,
                    EntityType.Camera);
            }
        }

        /// <summary>
        /// Removes the specific.
        /// </summary>
        /// <param name="nodeEntity">The node entity.</param>
        /// <returns>true, if the node has been removed.</returns>
        protected override bool RemoveSpecific(EntityDrillDownTreeNode nodeEntity)
        {
            var modified = base.RemoveSpecific(nodeEntity);

            // If the node has no category parent, or the current entity is not an intrusion area,
            // only the base result is returned.
            var parentCategoryNode = nodeEntity.Parent as CategoryDrillDownTreeNode;
            var oIntrusionArea = CurrentEntity as IBOIntrusionArea;
            if (oIntrusionArea == null || parentCategoryNode == null)
            {
                return modified;
            }

            if (parentCategoryNode.Category == m_camerasCategoryGuid)
            {
                var lstFinal = new List<Guid>(oIntrusionArea.Cameras);
                // Cameras is reassigned and modified is set only when the GUID was in the list, so
                // removing an absent camera changes nothing.
                if (lstFinal.Contains(nodeEntity.EntityGuid))
                {
                    lstFinal.Remove(nodeEntity.EntityGuid);
                    oIntrusionArea.Cameras = lstFinal;
                    modified = true;
                }
            }
            else if (parentCategoryNode.Category == m_unitsCategoryGuid)
            {
                // Looks up the unit by the node's GUID and detaches this area from it; a GUID that
                // doesn't resolve leaves modified as it was.
                var oIntrusionUnit = Proxy.EntityManager.GetEntity<IBOIntrusionUnit>(nodeEntity.EntityGuid);
                if (oIntrusionUnit != null)
                {
                    oIntrusionUnit.RemoveIntrusionArea(oIntrusionArea.EntityGuid);
                    modified = true;
                }
            }

            return modified;
        }

        /// <summary>
        /// Populates the cameras.
        /// </summary>
        /// <param name="o">The o.</param>
        private void PopulateCameras(object o)
        {
            var oIntrusionArea = CurrentEntity as IBOIntrusionArea;

            if (oIntrusionArea != null)
            {
                InsertInTree(oIntrusionArea.Cameras, m_camerasCategoryGuid);
            }
        }

        /// <summary>
        /// Populates the IntrusionUnits.
        /// </summary>
        /// <param name="o">The o.</param>
        private void PopulateIntrusionUnits(object o)
        {
            // An area has a single IntrusionUnit GUID, which is wrapped in a one-item list. The
            // cast throws if the current entity is not an intrusion area.
            var lstEntities = new List<Guid> { ((IBOIntrusionArea)CurrentEntity).IntrusionUnit };
            InsertInTree(lstEntities, (Guid)o);
        }

        /// <summary>
        /// Populates the parents.
        /// </summary>
        /// <param name="o">The o.</param>
        private void PopulateParents(object o)
        {
            var lstEntities = CurrentEntity.HierarchicalParents;
            // The system configuration root is taken out of the returned parents list, so it is
            // not shown as a parent node.
            if (lstEntities.Contains(Synergis.Common.Guids.SystemConfiguration))
            {
                lstEntities.Remove(Synergis.Common.Guids.SystemConfiguration);
            }
            InsertInTree(lstEntities, (Guid)o);
        }
    }
}
