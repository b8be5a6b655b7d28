/*
 * Drives the drill-down tree for an access point rule. It registers a schedule category, a
 * cardholder members category and a doors category, and fills each one from the rule. It then
 * turns tree inserts and removals into changes on the rule or on its access points. Members are
 * stored on the rule through AddCardholder and RemoveCardholder, while door entries are stored on
 * each access point through AddRule and RemoveRule. The two category Guid fields are set during
 * category registration, and every override that acts on doors or members compares against them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Sentinel;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.DrillsDown;
using Lantedor.Platform.Interfaces.DrillDown;
using Lantedor.Platform.Windows.Controls.DrillDown;

namespace Lantedor.Epsilon.ModuleAccessControl.DrillsDown
{
    /// <summary>
    /// Drill down implementation for the Access Point Rule
    /// </summary>
    [EntityDrillDown(EntityType.AccessPointRule)]
    public sealed class DrillDownAccessPointRule : DrillDownBase
    {
        #region Fields

        /// <summary>
        /// Guid returned by RegisterCategory for the doors category. It stays Guid.Empty until
        /// RegisterCustomCategoryNodes assigns it, and the exclusion, insert, remove and query
        /// hooks compare category nodes against it.
        /// </summary>
        private Guid m_guidDoors = Guid.Empty;
        /// <summary>
        /// Guid returned by RegisterCategory for the cardholder members category. InsertSpecific
        /// and RemoveSpecific compare category nodes against it to decide when to call
        /// AddCardholder or RemoveCardholder on the rule.
        /// </summary>
        private Guid m_guidMembers = Guid.Empty;

        #endregion fields

        #region Overriden Methodes

        /// <summary>
        /// This method add specific item to exclude list.
        /// </summary>
        /// <param name="oCatNode">The current category node</param>
        /// <param name="excludedItems">The list to add</param>
        public override void AddExcludedItem(CategoryDrillDownTreeNode oCatNode, List<Guid> excludedItems)
        {
            // The base exclusions are added first, so the door checks below add to whatever the
            // base already put in the list.
            base.AddExcludedItem(oCatNode, excludedItems);

            // Only the doors category gets the extra filtering; every other category keeps just
            // the base exclusions.
            if (oCatNode.Category == m_guidDoors)
            {
                #region Get the list of doors

                // GuidsOnly asks for the Guids of every door with standard flags, not full
                // entities; each door is then looked up one at a time below.
                var query = new EntityPageQuery { GuidsOnly = true, ValidFlag = ValidFlags.Standard };
                query.EntityTypes.Add(EntityType.Door);
                var lstDoorGuids = Proxy.EntityManager.ExecuteEntityQuery(query).Results;

                var lstAPGuids = new List<Guid>();

                // collect the access points of the doors
                foreach (var doorId in lstDoorGuids)
                {
                    // This first pass over the doors does two things: it excludes synchronised
                    // doors, and it collects the access point children of the other doors for a
                    // batch prefetch.
                    var doorEntity = Proxy.EntityManager.GetEntity<IBODoor>(doorId);

                    // if the door is synchronized we must not add it
                    if (doorEntity != null)
                    {
                        // A synchronised door is excluded at once, and its children are not
                        // collected, so its access points are never prefetched.
                        if (doorEntity.Synchronised)
                        {
                            excludedItems.Add(doorId);
                            continue;
                        }

                        // Only children that resolve as access points are kept; other child
                        // entities are skipped.
                        foreach (var child in doorEntity.Children)
                        {
                            var apEntity = Proxy.EntityManager.GetEntity<IBOAccessPoint>(child);
                            if (apEntity != null) lstAPGuids.Add(child);
                        }
                    }
                }
                // Removes from the door list every Guid already excluded, whether by the base
                // class or by the synchronised check above. The second pass therefore never looks
                // at them again, and it cannot add them to excludedItems a second time.
                lstDoorGuids.RemoveAll(excludedItems.Contains);
                // The access points are loaded in one batch, so their Device values can be read in
                // the loop that follows.
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, lstAPGuids);

                var lstDeviceGuids = new List<Guid>();
                foreach (var apId in lstAPGuids)
                {
                    var apEntity = Proxy.EntityManager.GetEntity<IBOAccessPoint>(apId);
                    // The Device Guid is collected even when it is Guid.Empty, so the device
                    // prefetch may include empty Guids.
                    if (apEntity != null) lstDeviceGuids.Add(apEntity.Device);
                }
                // The devices are prefetched with the Related flag before the second pass reads
                // the access points' Device values.
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, lstDeviceGuids, ValidFlags.Related);

                //if none of the children are access points, then the door shouldnt be added
                foreach (var doorId in lstDoorGuids)
                {
                    // Second pass: a door stays selectable only if at least one child is a
                    // DoorRelease access point on the Enter or Exit side with a non-empty Device.
                    // For example, a door whose only children are a card reader and a DoorRelease
                    // on side None is excluded.
                    var doorEntity = Proxy.EntityManager.GetEntity<IBODoor>(doorId);
                    if (doorEntity != null)
                    {
                        bool hasController = false;
                        foreach (var child in doorEntity.Children)
                        {
                            var apEntity = Proxy.EntityManager.GetEntity<IBOAccessPoint>(child);
                            if (apEntity != null && apEntity.AccessPointType == AccessPointType.DoorRelease)
                            {
                                if (apEntity.AccessPointSide == AccessPointSide.Enter || apEntity.AccessPointSide == AccessPointSide.Exit)
                                {
                                    if (apEntity.Device != Guid.Empty)
                                    {
                                        // One qualifying door release is enough, so the scan stops
                                        // at the first match.
                                        hasController = true;
                                        break;
                                    }
                                }
                            }
                        }

                        // A door with no qualifying controller is hidden from selection. It cannot
                        // already be in the list, because excluded Guids were removed from
                        // lstDoorGuids earlier.
                        if (!hasController) excludedItems.Add(doorId);
                    }
                }

                #endregion
            }
        }

        /// <summary>
        /// This methode determine if the node can be inserted.
        /// </summary>
        /// <param name="node">The node to be inserted</param>
        /// <returns>True if node can be inserted</returns>
        public override bool CanInsert(IDrillDownTreeNode node)
        {
            // A doors category node is always accepted, whatever the base class would decide. Any
            // other node, and a null node, falls through to the base check.
            if (node != null)
            {
                CategoryDrillDownTreeNode oCat = node as CategoryDrillDownTreeNode;
                if (oCat != null && oCat.Category == m_guidDoors) return true;
            }

            return base.CanInsert(node);
        }

        /// <summary>
        /// Determines if the specified node can be inserted and kept in the drill down
        /// </summary>
        /// <param name="node">The node to analyse</param>
        /// <returns>true if the node can be inserted and kept</returns>
        public override bool CanRemove(IDrillDownTreeNode node)
        {
            if (node != null)
            {
                // The parent is read from the node's tree view item. Under the doors category only
                // entity nodes may be removed, and the answer there is final without asking the
                // base class.
                CategoryDrillDownTreeNode oCat = node.ToTreeViewItem().Parent as CategoryDrillDownTreeNode;

                if (oCat != null && oCat.Category == m_guidDoors)
                {
                    return node is EntityDrillDownTreeNode;
                }
            }

            return base.CanRemove(node);
        }

        /// <summary>
        /// Exclude present item from Drill down
        /// </summary>
        /// <param name="nodes">List of item node in the tree</param>
        /// <param name="excludedGuids">List of guid to exclude</param>
        public override void ExcludePresentItems(ItemCollection nodes, List<Guid> excludedGuids)
        {
            // Only the items in the given collection are visited; their nested children are not
            // walked here.
            foreach (object currentItem in nodes)
            {
                EntityDrillDownTreeNode oCurrentNode = currentItem as EntityDrillDownTreeNode;

                if (oCurrentNode != null)
                {
                    // The Contains check keeps each Guid in the list only once, even when it was
                    // already excluded by another node.
                    if (!excludedGuids.Contains(oCurrentNode.EntityGuid))
                    {
                        excludedGuids.Add(oCurrentNode.EntityGuid);
                    }

                    // When the node is an access point group, the matching children are excluded
                    // along with it. Because && binds tighter than ||, the test reads (DoorRelease
                    // under a Door) or (Input under a DoorInput), so card readers of a plain
                    // AccessPointGroup are not excluded.
                    var oAccessPointGroup = Proxy.EntityManager.GetEntity<IBOAccessPointGroup>(oCurrentNode.EntityGuid);
                    if (oAccessPointGroup != null)
                    {
                        foreach (var oCurrentGuid in oAccessPointGroup.Children)
                        {
                            var oCurrentAccessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(oCurrentGuid);

                            if (oCurrentAccessPoint != null && (oCurrentAccessPoint.AccessPointType == AccessPointType.DoorRelease &&
                                    oAccessPointGroup.Type == EntityType.Door || oCurrentAccessPoint.AccessPointType == AccessPointType.Input &&
                                    oAccessPointGroup.Type == EntityType.DoorInput))
                            {
                                if (!excludedGuids.Contains(oCurrentGuid))
                                {
                                    excludedGuids.Add(oCurrentGuid);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion Overriden Methodes

        #region Protected Methodes

        /// <summary>
        /// Invoked before the query is launched.  This function allows you to change the specific options for the query.
        /// </summary>
        /// <param name="query">The query about to be launched</param>
        /// <param name="oCatNode">The selected category</param>
        protected override void BeforeInsertQueryLaunched(IEntityQuery query, CategoryDrillDownTreeNode oCatNode)
        {
            // For the doors category, the insert query only returns entities whose DoorBypassed
            // state is off. The filter is applied only when the query is an EntityPageQuery; any
            // other query type is left unchanged.
            if (oCatNode.Category.Equals(m_guidDoors))
            {
                EntityPageQuery epgQuery = query as EntityPageQuery;
                if (epgQuery != null)
                {
                    epgQuery.State.StateMustBeOff(States.DoorBypassed);
                }
            }
        }

        /// <summary>
        /// Insert specific item
        /// </summary>
        /// <param name="oCatNode">Category node</param>
        /// <param name="lstSelectedValues">list of guid to look after</param>
        /// <returns>TRUE if we correctly insert item</returns>
        protected override bool InsertSpecific(
            CategoryDrillDownTreeNode oCatNode, List<Guid> lstSelectedValues)
        {
            // The base result is kept, and the member and door branches below can only raise it to
            // true, never clear it.
            bool bReturn = base.InsertSpecific(oCatNode, lstSelectedValues);

            if (oCatNode.Category.Equals(m_guidMembers))
            {
                IBOAccessPointRule oAccessPointRule = CurrentEntity as IBOAccessPointRule;

                if (oAccessPointRule != null)
                {
                    foreach (Guid currentItem in lstSelectedValues)
                    {
                        // The result becomes true if at least one selected cardholder was added;
                        // the other selected Guids are still processed either way.
                        if (oAccessPointRule.AddCardholder(currentItem))
                        {
                            bReturn = true;
                        }
                    }
                }
            }

            if (oCatNode.Category.Equals(m_guidDoors))
            {
                IBOAccessPointRule oRule = CurrentEntity as IBOAccessPointRule;

                if (oRule != null)
                {
                    // Execute a query to get the entity
                    var guidQuery = new EntityGuidQuery();
                    // Each selected entity that resolves is queued with its own type, so a single
                    // batched query loads them all; Guids that do not resolve are skipped.
                    foreach (var oGuid in lstSelectedValues)
                    {
                        var entity = Proxy.EntityManager.GetEntity<IBOEntity>(oGuid);
                        if (entity != null)
                        {
                            guidQuery.AddQuery(entity.EntityGuid, entity.Type, ValidFlags.Standard);
                        }
                    }
                    // The query is only run when at least one entity was queued.
                    if (guidQuery.QueryData.Count > 0)
                    {
                        Proxy.EntityManager.ExecuteEntityQuery(guidQuery);
                    }
                    // Filter authorized and retreive actual entity
                    var accessPointToUpdate = new List<IBOAccessPoint>();
                    foreach (var oGuid in lstSelectedValues)
                    {
                        var currentEntity = Proxy.EntityManager.GetEntity<IBOEntity>(oGuid);
                        if (currentEntity != null)
                        {
                            // Which children of a group receive the rule depends on the group
                            // type. An AccessPointGroup keeps card readers that have a side. A
                            // Door keeps door releases that have a side and a non-empty Device. A
                            // DoorInput keeps every Input child. For example, a DoorRelease on
                            // side None under a Door is skipped.
                            if (currentEntity.Type == EntityType.AccessPointGroup|| currentEntity.Type == EntityType.Door ||
                              currentEntity.Type == EntityType.DoorInput)
                            {
                                var auxAccessPointgroup = currentEntity as IBOAccessPointGroup;
                                foreach (var oCurrentEGuid in auxAccessPointgroup.Children)
                                {
                                    var accessPointEntity = Proxy.EntityManager.GetEntity<IBOAccessPoint>(oCurrentEGuid);
                                    if (accessPointEntity != null)
                                    {
                                        if (
                                            (accessPointEntity.AccessPointType == AccessPointType.CardReader &&
                                                currentEntity.Type == EntityType.AccessPointGroup &&
                                                accessPointEntity.AccessPointSide != AccessPointSide.None)
                                            ||
                                            (accessPointEntity.AccessPointType == AccessPointType.DoorRelease &&
                                                currentEntity.Type == EntityType.Door &&
                                                accessPointEntity.AccessPointSide != AccessPointSide.None && accessPointEntity.Device != Guid.Empty)
                                            ||
                                            (accessPointEntity.AccessPointType == AccessPointType.Input &&
                                                currentEntity.Type == EntityType.DoorInput))
                                                {
                                            accessPointToUpdate.Add(accessPointEntity);
                                        }
                                    }
                                }
                            }
                            else if (currentEntity.Type == EntityType.AccessPoint)
                            {
                                // An access point selected directly is accepted when its type is
                                // CardReader, DoorRelease or Input; there is no side or device
                                // check on this path.
                                IBOAccessPoint accessPointEntity = currentEntity as IBOAccessPoint;
                                if (accessPointEntity.AccessPointType == AccessPointType.CardReader ||
                                    accessPointEntity.AccessPointType == AccessPointType.DoorRelease ||
                                    accessPointEntity.AccessPointType == AccessPointType.Input)
                                {
                                    accessPointToUpdate.Add(accessPointEntity);
                                }
                            }
                        }
                    }

                    // When nothing qualifies, the return value stays as it was set by the base
                    // call and the members branch.
                    if (accessPointToUpdate.Count > 0)
                    {
                        // Execute a query
                        guidQuery = new EntityGuidQuery();
                        foreach (IBOAccessPoint currentEntity in accessPointToUpdate)
                        {
                            // Each access point is reloaded with the AccessPointRules flag before
                            // AddRule is called on it.
                            guidQuery.AddQuery(
                                currentEntity.EntityGuid, EntityType.AccessPoint,
                                    ValidFlags.Standard |
                                    ValidFlags.AccessPointRules);
                        }
                        Proxy.EntityManager.ExecuteEntityQuery(guidQuery);

                        foreach (IBOAccessPoint currentEntity in accessPointToUpdate)
                        {
                            // The rule's Guid is recorded on each access point itself; the rule
                            // entity is not changed here.
                            currentEntity.AddRule(oRule.EntityGuid);
                        }
                        // True is returned once at least one access point was given the rule, even
                        // if the base call returned false.
                        bReturn = true;
                    }
                }
            }

            return bReturn;
        }

        /// <summary>
        /// Create all custom category for this drill down. DO NOT CALL into this function. All category must be created in this function.
        /// </summary>
        protected override void RegisterCustomCategoryNodes()
        {
            // The schedule category's Guid is not stored, because no insert or remove hook treats
            // it specially. Its label comes from the localized string table.
            RegisterCategory(TLanguage.GetString(644), EntityType.Schedule, PopulateSchedule);
            EntityType[] excludedTypes = null;
            // includeTypes limits the doors category to Door, AccessPointGroup and DoorInput
            // entities.
            EntityType[] includeTypes ={ EntityType.Door, EntityType.AccessPointGroup, EntityType.DoorInput };

            // Exclude direct assignments to Cardholders unless on Default System Guid
            if (!Guids.IsDefaultSystemGuid(CurrentEntity.EntityGuid))
            {
                // For any rule other than the default system one, cardholders and cardholder
                // groups are excluded from the members category. For the default system rule,
                // excludedTypes stays null and nothing is excluded.
                excludedTypes = new EntityType[2] { EntityType.CardholderGroup, EntityType.Cardholder };
            }

            // The Guids returned by RegisterCategory are kept, so the other overrides can
            // recognise these two categories later.
            m_guidMembers = RegisterCategory(TLanguage.GetString(643), EntityType.Cardholder, PopulateMembers, excludedTypes);
            m_guidDoors = RegisterCategory(TLanguage.GetString(972), EntityType.Door, PopulateAPG, includeTypes);
        }

        /// <summary>
        /// Remove specific node
        /// </summary>
        /// <param name="oNode">The drill down node to remove</param>
        /// <returns>TRUE if correctly remove</returns>
        protected override bool RemoveSpecific(EntityDrillDownTreeNode oNode)
        {
            // The base removal runs first; its result can only be raised to true by the branches
            // below.
            bool bRet = base.RemoveSpecific(oNode);
            CategoryDrillDownTreeNode oCategory = oNode.Parent as CategoryDrillDownTreeNode;

            if (oCategory != null || oNode == null)
            {
                // Removing a node from the members category removes that cardholder from the rule.
                if (oCategory.Category.Equals(m_guidMembers))
                {
                    IBOAccessPointRule oAccessPointRule = CurrentEntity as IBOAccessPointRule;

                    if (oAccessPointRule != null)
                    {
                        oAccessPointRule.RemoveCardholder(oNode.EntityGuid);
                        bRet = true;
                    }
                }

                if (oCategory.Category.Equals(m_guidDoors))
                {
                    // Get the entity to remove
                    IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(oNode.EntityGuid);
                    if (entity != null)
                    {
                        // The rule is removed from children of the matching type under a group.
                        // Unlike the insert path, this removal has no side or device check, so a
                        // DoorRelease on side None under a Door also has the rule removed.
                        if (entity.Type == EntityType.AccessPointGroup || entity.Type == EntityType.Door || entity.Type == EntityType.DoorInput)
                        {
                            var auxAPG = entity as IBOAccessPointGroup;

                            foreach (var oCurrentGuid in auxAPG.Children)
                            {
                                var oCurrentAccessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(oCurrentGuid);

                                if ((oCurrentAccessPoint != null) &&
                                    ((oCurrentAccessPoint.AccessPointType == AccessPointType.CardReader &&
                                        entity.Type == EntityType.AccessPointGroup)
                                    || (oCurrentAccessPoint.AccessPointType == AccessPointType.DoorRelease &&
                                        entity.Type == EntityType.Door)
                                    || (oCurrentAccessPoint.AccessPointType == AccessPointType.Input &&
                                        entity.Type == EntityType.DoorInput)))
                                {
                                    oCurrentAccessPoint.RemoveRule(CurrentEntity.EntityGuid);

                                    bRet = true;
                                }
                            }
                        }
                        else if (entity.Type == EntityType.AccessPoint)
                        {
                            // A directly listed access point of type CardReader, DoorRelease or
                            // Input has the rule removed from it.
                            var currentAccessPoint = entity as IBOAccessPoint;
                            if (currentAccessPoint.AccessPointType == AccessPointType.CardReader ||
                                currentAccessPoint.AccessPointType == AccessPointType.DoorRelease ||
                                currentAccessPoint.AccessPointType == AccessPointType.Input)
                            {
                                currentAccessPoint.RemoveRule(CurrentEntity.EntityGuid);
                                bRet = true;
                            }
                        }
                    }
                }
            }

            return bRet;
        }

        /// <summary>
        /// Builds the list shown under the doors category from the rule's access points. Access
        /// points under a Door or DoorInput are listed one by one, but if all of that parent's
        /// matching children are listed, they collapse into the parent. For any other parent, the
        /// parent returned by GetParentAPG is listed instead. For example, with a Door D whose
        /// DoorRelease children are A and B, having both A and B on the rule shows D, while having
        /// only A shows A.
        /// </summary>
        private void PopulateAPG(Object o)
        {
            var lstAPG = new List<Guid>();
            var entitiesToRemoveFromList = new Dictionary<IBOEntity, List<Guid>>();

            // The direct cast throws if the current entity is not an access point rule.
            IBOAccessPointRule rule = (IBOAccessPointRule)CurrentEntity;

            // Get all IBOAccessPoint
            List<Guid> lstAP = rule.AccessPoint;
            var guidQuery = new EntityGuidQuery();
            foreach (var oGuid in lstAP)
            {
                // The first batch loads the rule's access points together with their rule data.
                guidQuery.AddQuery(oGuid, EntityType.AccessPoint, ValidFlags.Standard | ValidFlags.AccessPointRules);
            }
            if (guidQuery.QueryData.Count > 0)
            {
                Proxy.EntityManager.ExecuteEntityQuery(guidQuery);
            }

            // Get the parents of the access points
            guidQuery = new EntityGuidQuery();
            // The second batch loads each Door or DoorInput parent with its state, parent and
            // child flags, so the next pass can read that parent's Children.
            foreach (var oGuid in lstAP)
            {
                var oCurrentAP = Proxy.EntityManager.GetEntity<IBOAccessPoint>(oGuid);
                if (oCurrentAP != null)
                {
                    // GetParentAPG gives the parent that should represent this access point in the
                    // tree.
                    Guid guidFinalParentToShow = oCurrentAP.GetParentAPG();
                    // if is a AP we need to add parent
                    var oCurrentParent = Proxy.EntityManager.GetEntity<IBOEntity>(guidFinalParentToShow);
                    if (oCurrentParent != null)
                    {
                        if (oCurrentParent.Type == EntityType.Door || oCurrentParent.Type == EntityType.DoorInput)
                        {
                            guidQuery.AddQuery(oCurrentParent.EntityGuid, oCurrentParent.Type,
                                ValidFlags.StatesAndParentFlag | ValidFlags.Standard | ValidFlags.ChildFlag);
                        }
                    }
                }
            }
            if (guidQuery.QueryData.Count > 0)
            {
                Proxy.EntityManager.ExecuteEntityQuery(guidQuery);
            }

            foreach (Guid oGuid in lstAP)
            {
                var oCurrentAP = Proxy.EntityManager.GetEntity<IBOAccessPoint>(oGuid);
                if (oCurrentAP != null)
                {
                    Guid guidFinalParentToShow = oCurrentAP.GetParentAPG();
                    var oCurrentParent = Proxy.EntityManager.GetEntity<IBOEntity>(guidFinalParentToShow);
                    // As in the first pass, a parent that cannot be loaded is skipped.
                    if (oCurrentParent == null) continue;
                    // Under a Door or DoorInput, the access point itself is listed; whether it
                    // collapses into the parent is decided after all access points have been seen.
                    if (oCurrentParent.Type == EntityType.Door || oCurrentParent.Type == EntityType.DoorInput)
                    {
                        if (!lstAPG.Contains(oCurrentAP.EntityGuid))
                        {
                            lstAPG.Add(oCurrentAP.EntityGuid);
                        }
                        // The parent's children that must all be present for a collapse are Input
                        // children of a DoorInput and DoorRelease children of a Door.
                        var lstAccessPoints = new List<Guid>();
                        foreach (Guid currentEntityGuid in oCurrentParent.Children)
                        {
                            IBOAccessPoint oCurrentChild = Proxy.EntityManager.GetEntity<IBOAccessPoint>(currentEntityGuid);
                            if (oCurrentChild != null && ((oCurrentChild.AccessPointType == AccessPointType.Input &&
                                oCurrentParent.Type == EntityType.DoorInput) || (oCurrentChild.AccessPointType == AccessPointType.DoorRelease &&
                                oCurrentParent.Type == EntityType.Door)))
                            {
                                lstAccessPoints.Add(currentEntityGuid);
                            }
                        }
                        // The ContainsKey check stops Add from throwing when the same parent is
                        // reached from another of its access points.
                        if (!entitiesToRemoveFromList.ContainsKey(oCurrentParent))
                        {
                            entitiesToRemoveFromList.Add(oCurrentParent, lstAccessPoints);
                        }
                    }
                    else
                    {
                        // Parents of other types are shown in place of their access points, and
                        // each one is listed only once.
                        if (!lstAPG.Contains(guidFinalParentToShow))
                        {
                            lstAPG.Add(guidFinalParentToShow);
                        }
                    }
                }
            }

            // Removing all dows that it contains
            foreach (var entity in entitiesToRemoveFromList.Keys)
            {
                // bAP stays true only if every recorded child is in the list. If the recorded list
                // is empty, bAP stays true and the parent is added without anything being removed.
                bool bAP = true;
                foreach (var guidToRemove in entitiesToRemoveFromList[entity])
                {
                    if (!lstAPG.Contains(guidToRemove))
                    {
                        bAP = false;
                        break;
                    }
                }

                if (bAP == true)
                {
                    // remove all AP
                    foreach (var guid in entitiesToRemoveFromList[entity])
                    {
                        // Each listed child is removed, so that in the collapsed case only the
                        // parent is shown.
                        lstAPG.Remove(guid);
                    }

                    // add the parent
                    lstAPG.Add(entity.EntityGuid);
                }
            }
            // The Guid of the category being populated arrives through the object argument.
            InsertInTree(lstAPG, (Guid)o);
        }

        /// <summary>
        /// Populate members
        /// </summary>
        /// <param name="o">The Guid of the category</param>
        private void PopulateMembers(Object o)
        {
            // The rule's cardholder Guids are inserted directly under the members category.
            InsertInTree(((IBOAccessPointRule)CurrentEntity).Cardholders, (Guid)o);
        }

        /// <summary>
        /// Populate schedule
        /// </summary>
        /// <param name="o">The Guid of the category</param>
        private void PopulateSchedule(Object o)
        {
            // The rule's single schedule Guid is wrapped in a list, because InsertInTree takes a
            // list.
            var guids = new List<Guid> { ((IBOAccessPointRule)CurrentEntity).Schedule };
            InsertInTree(guids, (Guid)o);
        }

        #endregion Protected Methodes
    }
}
