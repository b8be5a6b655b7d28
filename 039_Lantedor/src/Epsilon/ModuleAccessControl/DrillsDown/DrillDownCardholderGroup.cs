/*
 * Drives the drill-down tree for a cardholder group, with three categories: its parent groups, its
 * child cardholders and groups, and the access rules and access point groups it belongs to.
 * RegisterCustomCategoryNodes stores each category's Guid in a field, and every other override
 * compares a node's category with those fields to pick its branch. Adding goes through
 * GetInsertedEntities, which opens a search dialog filtered by AddExcludedItem and
 * BeforeInsertQueryLaunched. The chosen Guids then go to InsertSpecific, which writes the
 * parent/child links or rule membership; RemoveSpecific undoes them. The Can* overrides gate each
 * tree action on privileges, default system Guids, visitor status and whether the group was
 * imported from an external system.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Windows.Controls.DrillDown;
using Lantedor.Platform.Windows.Controls.Search;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.DrillsDown;
using Lantedor.Windows.Controls;
using Lantedor.Platform.Interfaces.DrillDown;

namespace Lantedor.Epsilon.ModuleAccessControl.DrillsDown
{
    /// <summary>
    /// Declares CardholderGroup as the only entity type listed for this drill-down.
    /// </summary>
    [EntityDrillDown(new EntityType[] { EntityType.CardholderGroup })]
    public sealed class DrillDownCardholderGroup : DrillDownBase
    {
        #region added

        // Guid of the parents category; it stays Guid.Empty until RegisterCustomCategoryNodes
        // assigns it.
        Guid m_guidParents = Guid.Empty;
        // Guid of the children category; it stays Guid.Empty when the current group is
        // AllCardholders, because that category is never registered then.
        Guid m_guidChildren = Guid.Empty;
        // Guid of the access point rules category, which covers rules, doors and areas.
        Guid m_guidApr = Guid.Empty;

        #endregion added

        #region Overrides of DrillDownBase

        // For the access point rules category, adds each door that has no usable card reader to
        // the exclusion list. It works in passes: query every door Guid, collect the access point
        // children of each door, prefetch them, collect their devices, prefetch those, and finally
        // judge each door.
        public override void AddExcludedItem(CategoryDrillDownTreeNode oCatNode, List<Guid> excludedItems)
        {
            // Base exclusions are added first; the door Guids below are appended after them, so
            // the caller's list keeps everything already in it.
            base.AddExcludedItem(oCatNode, excludedItems);

            // Doors without a card reader bound to a device are excluded.
            if (oCatNode.Category.Equals(m_guidApr))
            {

                // Asks only for Guids of doors that pass the RecursiveValid check; the door
                // entities themselves are loaded one by one below.
                EntityPageQuery doorQuery = new EntityPageQuery
                {
                    GuidsOnly = true,
                    ValidFlag = ValidFlags.RecursiveValid
                };

                doorQuery.EntityTypes.Add(EntityType.Door, new Byte[] { });

                List<Guid> doorGuids = Proxy.EntityManager.ExecuteEntityQuery(doorQuery).Results;
                List<Guid> apsOnDoorGuids = new List<Guid>();
                // First pass: a door's child counts only if it resolves as an IBOAccessPoint.
                // Doors that fail to load are skipped here and again in the final pass.
                foreach (Guid doorGuid in doorGuids)
                {
                    IBODoor door = Proxy.EntityManager.GetEntity<IBODoor>(doorGuid);
                    if (door != null)
                    {
                        foreach (Guid child in door.Children)
                        {
                            if (Proxy.EntityManager.GetEntity<IBOAccessPoint>(child) != null)
                            {
                                apsOnDoorGuids.Add(child);
                            }
                        }
                    }
                }
                // Loads the collected access points in bulk before the per-child GetEntity calls
                // in the next two loops.
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, apsOnDoorGuids);

                List<Guid> deviceGuids = new List<Guid>();
                foreach (Guid apsOnDoorGuid in apsOnDoorGuids)
                {
                    IBOAccessPoint iboAccessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(apsOnDoorGuid);
                    if (iboAccessPoint != null)
                    {
                        // Device may be Guid.Empty here; it is still added to the prefetch list
                        // and only rejected in the final pass.
                        deviceGuids.Add(iboAccessPoint.Device);
                    }
                }
                // Prefetches the devices with the LastCommand flag before the final pass inspects
                // the access points bound to them.
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, deviceGuids, ValidFlags.LastCommand);

                // A door stays selectable only if some child is a card reader on the In or Out
                // side with a non-empty Device. For example, a door whose children are a card
                // reader on the In side bound to a device plus a non-reader is kept. A door whose
                // only reader has Device == Guid.Empty, or that has no children, is excluded. A
                // door that fails to resolve is not excluded.
                foreach (Guid doorGuid in doorGuids)
                {
                    IBODoor door = Proxy.EntityManager.GetEntity<IBODoor>(doorGuid);
                    if (door != null)
                    {
                        Boolean foundValidDevice = false;
                        foreach (Guid child in door.Children)
                        {
                            IBOAccessPoint accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(child);
                            if (accessPoint != null)
                            {
                                if (accessPoint.AccessPointType == AccessPointType.CardReader)
                                {
                                    if (accessPoint.AccessPointSide == AccessPointSide.In || accessPoint.AccessPointSide == AccessPointSide.Out)
                                    {
                                        if (accessPoint.Device != Guid.Empty)
                                        {
                                            foundValidDevice = true;
                                            // The first qualifying reader settles the door, so the
                                            // remaining children are not checked.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (!foundValidDevice)
                        {
                            excludedItems.Add(doorGuid);
                        }
                    }
                }
            }
        }

        // Blocks insertion for some category nodes and otherwise defers to the base rules.
        public override bool CanInsert(IDrillDownTreeNode drillDownTreeNode)
        {
            CategoryDrillDownTreeNode node = drillDownTreeNode as CategoryDrillDownTreeNode;
            if (node != null)
            {
                switch (node.CategoryType)
                {
                    case EntityType.CardholderGroup:
                        // Because && binds tighter than ||, this reads as (children category and
                        // imported group) or (current group is AllCardholders). So for
                        // AllCardholders every CardholderGroup-typed category, the parents one
                        // included, refuses inserts.
                        if (node.Category.Equals(m_guidChildren) && CurrentEntity.IsImportedFromExternalSystem || CurrentEntity.EntityGuid == Guids.AllCardholders)
                            return false;
                        break;
                    case EntityType.AccessRule:
                        // The access point rules category is registered with type AccessRule, so
                        // adding rules, doors or areas needs the ModifyAccessRules privilege.
                        if (!Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ModifyAccessRules, Proxy.CurrentUserGuid))
                            return false;
                        break;

                }
            }



            return base.CanInsert(drillDownTreeNode);
        }

        // Any node in the access rules category, or any node whose parent is that category, is
        // always modifiable and skips the base check. Other nodes fall back to the base rules.
        public override bool CanModifyEntity(IBOEntity entity, IDrillDownTreeNode dridllDownTreeNode)
        {
            if (dridllDownTreeNode != null)
            {
                // Uses the node itself if it is a category node; otherwise it takes the parent of
                // the node cast to DrillDownTreeNode.
                CategoryDrillDownTreeNode node = dridllDownTreeNode as CategoryDrillDownTreeNode ?? ((DrillDownTreeNode)dridllDownTreeNode).Parent as CategoryDrillDownTreeNode;

                if (node != null)
                {
                    if (node.CategoryType == EntityType.AccessRule)
                    {
                        return true;
                    }
                }
            }

            return base.CanModifyEntity(entity, dridllDownTreeNode);
        }

        // An entity node that resolves to a cardholder is navigable only if that cardholder is not
        // a visitor. Nodes that do not resolve to a cardholder use the base rule.
        public override bool CanNavigateTo(IDrillDownTreeNode drillDownTreeNode)
        {
            if (drillDownTreeNode is EntityDrillDownTreeNode)
            {
                Guid cardholderGuid = ((EntityDrillDownTreeNode)drillDownTreeNode).EntityGuid;
                IBOCardholder cardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(cardholderGuid);
                if (cardholder != null)
                {
                    return !cardholder.IsVisitor;
                }
            }

            return base.CanNavigateTo(drillDownTreeNode);
        }

        // Runs two rounds of checks. The first is keyed on the node's own category type. The
        // second is keyed on the category node that is its visual parent. Whatever neither round
        // decides goes to the base implementation.
        public override bool CanRemove(IDrillDownTreeNode drillDownTreeNode)
        {

            if (drillDownTreeNode != null)
            {



                if (drillDownTreeNode is CategoryDrillDownTreeNode)
                {
                    CategoryDrillDownTreeNode oSelectedCategory = drillDownTreeNode as CategoryDrillDownTreeNode;
                    switch (oSelectedCategory.CategoryType)
                    {
                        case EntityType.AccessRule:
                        case EntityType.Door:
                        case EntityType.Area:
                            {
                                // Rules, doors and areas all need ModifyAccessRules before
                                // anything else is checked.
                                if (!Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ModifyAccessRules, Proxy.CurrentUserGuid))
                                    return false;
                                // Only nodes that are also entity nodes get the checks on each
                                // entity; a plain category node leaves the switch here.
                                if (oSelectedCategory is EntityDrillDownTreeNode)
                                {
                                    // Default system entities can never be removed.
                                    if (Guids.IsDefaultSystemGuid(((EntityDrillDownTreeNode)oSelectedCategory).EntityGuid))
                                        return false;
                                    IBOCardholderGroup cardGroup = CurrentEntity as IBOCardholderGroup;
                                    // Without a cardholder group there is no inheritance to check,
                                    // so the decision passes to the later checks.
                                    if (cardGroup == null)
                                        break;
                                    var guidSelected = ((EntityDrillDownTreeNode)oSelectedCategory).EntityGuid;
                                    // Removal goes on when the group is AllCardholders or the
                                    // selected rule or group is not inherited. An inherited one
                                    // returns false, since it is not this group's own membership.
                                    if (CurrentEntity.EntityGuid.Equals(Guids.AllCardholders) || !cardGroup.IsAPRuleAPGroupInherited(guidSelected))
                                        break;
                                    return false;
                                }
                                break;
                            }
                        case EntityType.Cardholder:
                            // Cardholder-typed nodes are decided here alone: removable only when
                            // the current group was not imported from an external system. Base is
                            // skipped.
                            return !CurrentEntity.IsImportedFromExternalSystem;
                    }
                }



            }
            if (drillDownTreeNode != null)
            {
                // The second round looks at the category that is this node's visual parent in the
                // tree view.
                CategoryDrillDownTreeNode cat = drillDownTreeNode.ToTreeViewItem().Parent as CategoryDrillDownTreeNode;
                if (cat != null)
                {
                    // Not able to remove the default access rules from all cardholders
                    if (cat.Category.Equals(m_guidApr)
                        && CurrentEntity.EntityGuid.Equals(Guids.AllCardholders)
                        && Guids.IsDefaultSystemGuid(((EntityDrillDownTreeNode)drillDownTreeNode).EntityGuid))
                        return false;

                    // Children of an imported group cannot be removed.
                    if (cat.Category.Equals(m_guidChildren) && CurrentEntity.IsImportedFromExternalSystem)
                        return false;
                }
            }



            return base.CanRemove(drillDownTreeNode);
        }

        // For the parents category and the rules category, the search omits entities whose state
        // includes Invalid. Only EntityPageQuery queries get this filter; any other query type
        // passes through unchanged.
        protected override void BeforeInsertQueryLaunched(IEntityQuery query, CategoryDrillDownTreeNode oCatNode)
        {
            if (oCatNode.Category.Equals(m_guidParents) || oCatNode.CategoryType == EntityType.AccessRule)
            {
                if (query is EntityPageQuery pageQuery)
                {
                    pageQuery.State.StateMustBeOff(States.Invalid);
                }
            }
        }

        // Opens a search dialog limited to the category's entity types and returns the chosen
        // Guids, or null when the dialog is cancelled or nothing is selected.
        protected override List<Guid> GetInsertedEntities(CategoryDrillDownTreeNode oCatNode)
        {
            using (SearchDlg dlg = new SearchDlg(Workspace))
            {
                List<EntityType> types = new List<EntityType>(GetSelectedEntityTypeFilter(oCatNode));
                dlg.AddEntityTypeToFilters(types, true);
                // The local function captures oCatNode, so every query the dialog launches is
                // filtered for this category.
                void Dlg_BeforeQueryLaunched(Object sender, BeforeQueryLaunchedEventArgs e)
                {
                    BeforeInsertQueryLaunched(e.Query, oCatNode);
                }
                dlg.BeforeQueryLaunched += Dlg_BeforeQueryLaunched;

                // The current group and AllCardholders are always excluded. The category-specific
                // exclusions and the items already shown in the category are added to the same
                // list.
                List<Guid> excludedItems = new List<Guid> { CurrentEntity.EntityGuid, Guids.AllCardholders };
                AddExcludedItem(oCatNode, excludedItems);
                ExcludePresentItems(oCatNode.Items, excludedItems);
                dlg.SetExcludedItems(excludedItems);

                if (dlg.ShowDialog() == true && dlg.SelectedGuidItems.Count > 0)
                {
                    return dlg.SelectedGuidItems;
                }
                dlg.BeforeQueryLaunched -= Dlg_BeforeQueryLaunched;
            }
            return null;
        }

        // Keeps the base result and sets it to true if any link below succeeds. Selections that
        // would create a circular reference are skipped, but the rest are still applied.
        protected override bool InsertSpecific(CategoryDrillDownTreeNode oCatNode, List<Guid> lstSelectedValues)
        {
            var inserted = base.InsertSpecific(oCatNode, lstSelectedValues);

            var cardholderGroup = CurrentEntity as IBOCardholderGroup;
            if (cardholderGroup == null)
            {
                return inserted;
            }

            bool circularReferenceFound = false;
            // Parents category: each selected group becomes a parent of the current group, done by
            // adding the current group as that parent's child. First CanAddParent checks that this
            // would not create a cycle.
            if (oCatNode.Category.Equals(m_guidParents))
            {
                foreach (var selectedGuid in lstSelectedValues)
                {
                    var selectedItem = Proxy.EntityManager.GetEntity<IBOCardholderGroup>(selectedGuid);

                    if (selectedItem != null)
                    {
                        if (!CardholderGroupParentHelper.CanAddParent(cardholderGroup, selectedItem))
                        {
                            circularReferenceFound = true;
                        }
                        else
                        {


                            if (selectedItem.AddChild(CurrentEntity.EntityGuid))
                            {
                                inserted = true;
                            }
                        }
                    }
                }
            }
            else if (oCatNode.Category.Equals(m_guidChildren))
            {
                foreach (var selectedGuid in lstSelectedValues)
                {
                    var selectedItem = Proxy.EntityManager.GetEntity<IBOEntity>(selectedGuid);

                    if (selectedItem != null)
                    {
                        if (!CardholderGroupParentHelper.CanAddParent(selectedItem, cardholderGroup))
                        {
                            circularReferenceFound = true;
                        }
                        else
                        {

                            if (CurrentEntity.AddChild(selectedGuid))
                            {
                                inserted = true;
                            }
                        }
                    }
                }
            }
            else if (oCatNode.Category.Equals(m_guidApr))
            {
                foreach (var selectedGuid in lstSelectedValues)
                {
                    var selectedItem = Proxy.EntityManager.GetEntity<IBOEntity>(selectedGuid);

                    if (selectedItem != null)
                    {
                        if (selectedItem.Type == EntityType.AccessRule)
                        {
                            if (((IBOAccessPointRule)selectedItem).AddCardholder(CurrentEntity.EntityGuid))
                                inserted = true;
                        }
                        else
                        {
                            // It's an AccessPointGroup
                            if (((IBOAccessPointGroup)selectedItem).AddCardholder(CurrentEntity.EntityGuid))
                                inserted = true;
                        }
                    }
                }
            }

            // One message is shown after the loop, however many selections were rejected as
            // circular.
            if (circularReferenceFound)
            {
                EmoMessageBox.Show(TLanguage.GetString(67108977), string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Exclamation);
            }

            return inserted;
        }

        // Registers the three categories and stores their Guids. The trailing EntityType arguments
        // differ: parents take groups only, children take cardholders and groups, and the rules
        // category takes rules, doors and areas.
        protected override void RegisterCustomCategoryNodes()
        {
            m_guidParents = RegisterCategory(TLanguage.GetString(653), EntityType.CardholderGroup, PopulateParents, EntityType.CardholderGroup); //"Parents"
            // AllCardholders gets no children category, so m_guidChildren stays Guid.Empty for it.
            if (!CurrentEntity.EntityGuid.Equals(Lantedor.Synergis.Common.Guids.AllCardholders))
            {
                m_guidChildren = RegisterCategory(TLanguage.GetString(652), EntityType.CardholderGroup, PopulateChildren, EntityType.Cardholder, EntityType.CardholderGroup); //"Children"
            }

            m_guidApr = RegisterCategory(TLanguage.GetString(651), EntityType.AccessRule, PopulateAccessPointRules, EntityType.AccessRule, EntityType.Door, EntityType.Area); // "Access point rules"
        }

        // Undoes whatever InsertSpecific did for the category the removed node sits under, and ORs
        // that result with the base removal.
        protected override bool RemoveSpecific(EntityDrillDownTreeNode oNode)
        {
            var removed = base.RemoveSpecific(oNode);

            if (((FrameworkElement)oNode).Parent is CategoryDrillDownTreeNode category)
            {
                if (category.Category.Equals(m_guidParents))
                {
                    var folder = Proxy.EntityManager.GetEntity<IBOCardholderGroup>(oNode.EntityGuid);
                    // Removing a parent means taking the current group out of that parent's
                    // children.
                    if (folder != null && ((IBOEntity)folder).RemoveChild(CurrentEntity.EntityGuid))
                    {
                        removed = true;
                    }
                }
                else if (category.Category.Equals(m_guidChildren))
                {
                    if (CurrentEntity.RemoveChild(oNode.EntityGuid))
                        removed = true;
                }
                else if (category.Category.Equals(m_guidApr))
                {
                    var entity = Proxy.EntityManager.GetEntity<IBOEntity>(oNode.EntityGuid);
                    if (entity != null)
                    {
                        // As in InsertSpecific, any entity that is not an AccessRule is handled as
                        // an access point group.
                        if (entity.Type == EntityType.AccessRule)
                        {
                            if (((IBOAccessPointRule)entity).RemoveCardholder(CurrentEntity.EntityGuid))
                                removed = true;
                        }
                        else
                        {
                            //its an accesspoint group
                            if (((IBOAccessPointGroup)entity).RemoveCardholder(CurrentEntity.EntityGuid))
                                removed = true;
                        }
                    }
                }
            }

            return removed;
        }

        // The callback argument is unboxed as the Guid of the category the found entities are put
        // under. The list is filled through the group's call that walks rules and groups from the
        // default rule.
        void PopulateAccessPointRules(object o)
        {
            List<Guid> collGuids = new List<Guid>();
            ((IBOCardholderGroup)CurrentEntity).GetAllRelatedAPRulesAndAPGFromDefaultRule(ref collGuids);
            InsertInTree(collGuids, (Guid)o);
        }

        // Lists the group's direct children. Guids that fail to resolve and visitor cardholders
        // are dropped, so visitors never show up under children; the rest keep their order.
        void PopulateChildren(object o)
        {
            List<Guid> childrenGuids = CurrentEntity.Children;
            List<Guid> insertChildren = new List<Guid>();
            foreach (var insertChildGuid in childrenGuids)
            {
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(insertChildGuid);

                if (entity == null || entity.Type == EntityType.VisitorCardholder) { continue; }

                insertChildren.Add(insertChildGuid);
            }

            InsertInTree(insertChildren, (Guid)o);
        }

        // Fills the parents category with the Guids GetAllParents collects for the current entity.
        void PopulateParents(object o)
        {
            List<Guid> collGuids = new List<Guid>();
            CurrentEntity.GetAllParents(ref collGuids, false);
            InsertInTree(collGuids, (Guid)o);
        }

        #endregion Overrides of DrillDownBase
    }
}
