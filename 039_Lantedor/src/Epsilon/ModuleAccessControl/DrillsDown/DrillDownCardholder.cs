/*
 * Provides the drill-down editor for a cardholder entity. It registers three categories
 * (credentials, cardholder groups, and access rules together with doors and access point groups)
 * and fills each one from the current entity. It gates insert and remove by privilege, and applies
 * each edit by changing the related entity. RegisterCustomCategoryNodes must run before any
 * category-based branch, because the three category id fields stay empty until it assigns them.
 * Every overridden hook first calls DrillDownBase and then adds category-specific rules, so the
 * base behaviour is always kept.
 */
#region Using declarations

using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.Reporting.Framework;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Interfaces.DrillDown;
using Lantedor.Platform.Windows.Controls.DrillDown;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.DataSet.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.SynergisProxy;
using Lantedor.Synergis.Reporting.Framework;
using Lantedor.Synergis.Windows.Data.DrillsDown;
using Lantedor.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using L = Lantedor.Sentinel.Resources.TLanguage;

#endregion

namespace Lantedor.Epsilon.ModuleAccessControl.DrillsDown
{
    /// <summary>
    /// This class handles the drill down for the cardholder
    /// </summary>
    [EntityDrillDown(EntityType.Cardholder)]
    public sealed class DrillDownCardholder : DrillDownBase
    {
        #region private variables

        /// <summary>
        /// Category id returned by RegisterCustomCategoryNodes for the access rule category;
        /// AddExcludedItem, InsertSpecific and RemoveSpecific compare a node's Category against it
        /// to choose their branch.
        /// </summary>
        private Guid m_guidAPR = Guid.Empty;
        /// <summary>
        /// Category id for the credential category, assigned in RegisterCustomCategoryNodes and
        /// compared in InsertSpecific and RemoveSpecific.
        /// </summary>
        private Guid m_guidCredential = Guid.Empty;
        /// <summary>
        /// Category id for the cardholder group category, assigned in RegisterCustomCategoryNodes
        /// and compared in AddExcludedItem, InsertSpecific and RemoveSpecific.
        /// </summary>
        private Guid m_guidPG = Guid.Empty;

        #endregion

        #region Public virtual methods

        /// <summary>
        /// Add the excluded item to the list for the category
        /// </summary>
        /// <param name="oCatNode"></param>
        /// <param name="excludedItems"></param>
        public override void AddExcludedItem(CategoryDrillDownTreeNode oCatNode,
            List<Guid> excludedItems)
        {
            // Base exclusions are applied first; this method only appends to the same list and
            // never removes from it.
            base.AddExcludedItem(oCatNode, excludedItems);

            // The access rule category hides the two built-in rules and every door that has no
            // usable reader access point.
            if (oCatNode.Category.Equals(m_guidAPR))
            {
                // The Contains checks keep these two ids from being added twice when the list
                // already holds them.
                if(!excludedItems.Contains(Guids.LockdownRule)) excludedItems.Add(Guids.LockdownRule);
                if(!excludedItems.Contains(Guids.AllOpenRule)) excludedItems.Add(Guids.AllOpenRule);

                // Query doors
                var doorQuery = new EntityPageQuery { GuidsOnly = true, ValidFlag = ValidFlags.MinimumFields };
                doorQuery.EntityTypes.Add(EntityType.Door, new byte[] { });
                // GuidsOnly means only door ids come back here; the door entities themselves are
                // read one by one below.
                var doorGuids = Proxy.EntityManager.ExecuteEntityQuery(doorQuery).Results;

                // Get AP's
                var accessPoints = new List<Guid>();
                // The first pass collects every child of every door that resolves as an access
                // point, so that they can be prefetched together.
                foreach (var door in doorGuids)
                {
                    var doorEntity = Proxy.EntityManager.GetEntity<IBODoor>(door);

                    if (doorEntity == null) continue;

                    foreach (var accessPointGuid in doorEntity.Children)
                    {
                        var accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);

                        if (accessPoint == null) continue;

                        accessPoints.Add(accessPointGuid);
                    }
                }

                // Prefetch AP's
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, accessPoints, ValidFlags.Fields);

                // Get readers
                var readers = new List<Guid>();
                foreach (var accessPointGuid in accessPoints)
                {
                    var accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);
                    if (accessPoint == null) continue;

                    // Device is added even when it is Guid.Empty; the readers list is only used
                    // for the association prefetch below.
                    readers.Add(accessPoint.Device);
                }

                // Prefetch readers
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, readers, ValidFlags.Associations);

                // Calculate excluded doors
                foreach (var door in doorGuids)
                {
                    var doorEntity = Proxy.EntityManager.GetEntity<IBODoor>(door);

                    if (doorEntity == null) continue;

                    var valid = false;
                    foreach (var accessPointGuid in doorEntity.Children)
                    {
                        var accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);

                        if (accessPoint == null) continue;

                        if (accessPoint.AccessPointType != AccessPointType.Reader)
                        {
                            continue;
                        }

                        if(accessPoint.AccessPointSide != AccessPointSide.Exit && accessPoint.AccessPointSide != AccessPointSide.Entry) continue;

                        if (accessPoint.Device == Guid.Empty)
                        {
                            continue;
                        }

                        // One qualifying access point is enough, so the inner loop stops at the
                        // first match.
                        valid = true;
                        break;
                    }

                    if (!valid)
                    {
                        excludedItems.Add(door);
                    }
                }
            }
            else if (oCatNode.Category.Equals(m_guidPG))
            {
                // In the cardholder group category, the AllCardholders group is hidden from the
                // candidates, and it is added only if it is not already in the list.
                if(!excludedItems.Contains(Guids.AllCardholders)) excludedItems.Add(Guids.AllCardholders);
            }
        }

        /// <summary>
        /// This method determine if we can modify the entity by its radio button
        /// </summary>
        /// <param name="entity">Check if this entity can be modified</param>
        /// <param name="dridllDownTreeNode">Drilldown tree node</param>
        /// <returns>Return True if the privilege can modify the entity</returns>
        public override bool CanModifyEntity(IBOEntity entity, IDrillDownTreeNode dridllDownTreeNode)
        {
            // A null node skips the category checks and goes straight to the base decision.
            if (dridllDownTreeNode != null)
            {
                // The node may be the category node itself. For a child entity node, the category
                // is reached through its WPF Parent instead.
                var oParent = dridllDownTreeNode as CategoryDrillDownTreeNode;
                if (oParent == null)// The child object doesn't return the parent properly
                    oParent = ((System.Windows.FrameworkElement)dridllDownTreeNode).Parent as CategoryDrillDownTreeNode;

                if (oParent != null)
                {
                    switch (oParent.CategoryType)
                    {
                        case EntityType.CardholderGroup:
                        case EntityType.Credential:
                        case EntityType.AccessRule:
                            // Entries under the group, credential and access rule categories are
                            // always modifiable, whatever the base would decide.
                            return true;
                    }
                }
            }

            return base.CanModifyEntity(entity, dridllDownTreeNode);
        }

        /// <summary>
        /// Determine if we can insert more than 1 item
        /// </summary>
        /// <param name="drillDownTreeNode"></param>
        /// <returns></returns>
        public override bool CanInsert(IDrillDownTreeNode drillDownTreeNode)
        {
            // Only category nodes get extra privilege checks here. Any other node type falls
            // through to the base decision.
            var oParent = drillDownTreeNode as CategoryDrillDownTreeNode;
            if (oParent != null)
            {
                switch (oParent.CategoryType)
                {
                    // Cardholder group
                    case EntityType.CardholderGroup:
                        // The group privilege is checked against the node's entity if it is an
                        // entity node, otherwise against the current cardholder, and otherwise
                        // without a target entity.
                        var groupNode = drillDownTreeNode as EntityDrillDownTreeNode;
                        if (groupNode != null)
                        {
                            if (!Proxy.SecurityManager.IsPrivilegeGranted(
                                (Guid)Privilege.ModifyCardholderGroups,
                                Proxy.CurrentUserGuid, groupNode.EntityGuid))
                            {
                                return false;
                            }
                        }
                        else if (CurrentEntity != null)
                        {
                            if (!Proxy.SecurityManager.IsPrivilegeGranted(
                                (Guid)Privilege.ModifyCardholderGroups,
                                Proxy.CurrentUserGuid, CurrentEntity.EntityGuid))
                            {
                                return false;
                            }
                        }
                        else if (!Proxy.SecurityManager.IsPrivilegeGranted(
                            (Guid)Privilege.ModifyCardholderGroups))
                        {
                            return false;
                        }

                        break;

                    // Credential
                    case EntityType.Credential:
                        // The credential association privilege is checked against the node's
                        // entity if it is an entity node, and otherwise without a target entity.
                        var credNode = drillDownTreeNode as EntityDrillDownTreeNode;
                        if (credNode != null)
                        {
                            if (!Proxy.SecurityManager.IsPrivilegeGranted(
                                (Guid)Privilege.ModifyCredentialAssociationToCardholder,
                                Proxy.CurrentUserGuid, credNode.EntityGuid))
                            {
                                return false;
                            }
                        }
                        else if (!Proxy.SecurityManager.IsPrivilegeGranted(
                            (Guid)Privilege.ModifyCredentialAssociationToCardholder))
                        {
                            return false;
                        }

                        break;

                    // Access rule
                    case EntityType.AccessRule:

                        // Access rule edits require ModifyAccessRules for the current user, with
                        // no target entity.
                        if (!Proxy.SecurityManager.IsPrivilegeGranted(
                            (Guid)Privilege.ModifyAccessRules, Proxy.CurrentUserGuid))
                        {
                            return false;
                        }
                        break;
                }
            }

            // Passing every check here still defers to the base, so an insert is allowed only when
            // both agree.
            return base.CanInsert(drillDownTreeNode);
        }

        /// <summary>
        /// Can the drilldown node be deleted
        /// </summary>
        /// <param name="drillDownTreeNode"></param>
        /// <returns></returns>
        public override bool CanRemove(IDrillDownTreeNode drillDownTreeNode)
        {
            if (drillDownTreeNode != null)
            {
                // Removal rules depend on the category that holds the node, found through its tree
                // view item parent.
                var oParent = drillDownTreeNode.ToTreeViewItem().Parent as CategoryDrillDownTreeNode;
                if (oParent != null)
                {
                    switch (oParent.CategoryType)
                    {
                        // Macro rules get no extra check here and go to the base decision.
                        case EntityType.MacroRule:
                            break;
                        case EntityType.CardholderGroup:
                            var childNode = drillDownTreeNode as EntityDrillDownTreeNode;
                            if (childNode != null)
                            {
                                var tBoEntity = Proxy.EntityManager.GetEntity<IBOEntity>(childNode.EntityGuid);

                                // A synchronised group cannot be removed. The null-conditional
                                // treats an entity that cannot be loaded as not synchronised.
                                if (tBoEntity?.Synchronised == true) return false;

                                // The group privilege is checked against the current cardholder,
                                // not against the group being removed.
                                if (!Proxy.SecurityManager.IsPrivilegeGranted(
                                    (Guid) Privilege.ModifyCardholderGroups,
                                    Proxy.CurrentUserGuid, CurrentEntity.EntityGuid))
                                {
                                    return false;
                                }
                            }
                            break;
                        case EntityType.Credential:
                            var node = drillDownTreeNode as EntityDrillDownTreeNode;
                            if (node != null)
                            {
                                // For credentials, the privilege is checked on the credential
                                // itself before the synchronised test.
                                if (!Proxy.SecurityManager.IsPrivilegeGranted(
                                        (Guid) Privilege.ModifyCredentialAssociationToCardholder,
                                        Proxy.CurrentUserGuid,
                                        node.EntityGuid))
                                {
                                    return false;
                                }

                                var tBo = Proxy.EntityManager.GetEntity<IBOEntity>(node.EntityGuid);

                                if (tBo != null && tBo.Synchronised)
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                if (!Proxy.SecurityManager.IsPrivilegeGranted(
                                    (Guid) Privilege.ModifyCredentialAssociationToCardholder))
                                {
                                    return false;
                                }
                            }
                            break;
                        case EntityType.AccessRule:
                        case EntityType.Door:
                        case EntityType.AccessPointGroup:
                            var ruleNode = drillDownTreeNode as EntityDrillDownTreeNode;
                            if (ruleNode != null)
                            {
                                // Default system rules, such as the built-in ones hidden in
                                // AddExcludedItem, can never be removed.
                                if (Guids.IsDefaultSystemGuid(ruleNode.EntityGuid)) return false;

                                if (!Proxy.SecurityManager.IsPrivilegeGranted(
                                    (Guid)Privilege.ModifyAccessRules,
                                    Proxy.CurrentUserGuid))
                                {
                                    return false;
                                }

                                // A rule that the cardholder inherits, rather than holding
                                // directly, cannot be removed from this view.
                                if (CurrentEntity is IBOCardholder cardholder)
                                {
                                    var ruleGuid = ruleNode.EntityGuid;

                                    if (cardholder.IsAPRuleAPGroupInherited(ruleGuid))
                                    {
                                        return false;
                                    }
                                }
                            }
                            break;
                    }
                }
            }

            // Passing every check here still defers to the base decision.
            return base.CanRemove(drillDownTreeNode);
        }

        #endregion

        #region Protected virtual methods

        /// <summary>
        /// An hook to add filter to the query before execution..
        /// </summary>
        /// <param name="query"></param>
        /// <param name="oCatNode"></param>
        protected override void BeforeInsertQueryLaunched(IEntityQuery query,
            CategoryDrillDownTreeNode oCatNode)
        {
            base.BeforeInsertQueryLaunched(query, oCatNode);

            // For the three custom categories, the candidate query is narrowed to entities whose
            // ReportError state is off.
            if (oCatNode.CategoryType == EntityType.CardholderGroup ||
                oCatNode.CategoryType == EntityType.Credential ||
                oCatNode.CategoryType == EntityType.AccessRule)
            {
                // Only an EntityPageQuery exposes State; any other query type is left unfiltered.
                if (query is EntityPageQuery q)
                {
                    q.State.StateMustBeOff(States.ReportError);
                }
            }
        }

        /// <summary>
        /// Insert in the drillDownProxyList
        /// </summary>
        /// <param name="oCatNode">parent node</param>
        /// <param name="lstSelectedValues">the list of selected values</param>
        /// <returns>True if the item were added</returns>
        protected override bool InsertSpecific(CategoryDrillDownTreeNode oCatNode,
            List<Guid> lstSelectedValues)
        {
            // The base result is the starting value. Each successful change below sets it to true,
            // and nothing here sets it back to false.
            var result = base.InsertSpecific(oCatNode, lstSelectedValues);

            // Without a cardholder as the current entity there is nothing to link, so only the
            // base result is returned.
            if (!(CurrentEntity is IBOCardholder cardholder))
            {
                return result;
            }

            if (oCatNode.Category.Equals(m_guidCredential))
            {
                var connectedCredentials = new List<IBOCredential>();
                // Unowned credentials are assigned at once. A credential with any non-empty owner,
                // including this cardholder, is held back for a single confirmation prompt.
                foreach (Guid subGuid in lstSelectedValues)
                {
                    var credential =
                        Proxy.EntityManager.GetEntity<IBOCredential>(
                            subGuid);
                    if (credential != null)
                    {
                        //check if parent cardholder is empty.
                        var parentCardholder = credential.Cardholder;
                        if (!parentCardholder.Equals(Guid.Empty))
                        {
                            connectedCredentials.Add(credential);
                            continue;
                        }

                        credential.Cardholder = CurrentEntity.EntityGuid;
                        result = true;
                    }
                }

                if (connectedCredentials.Count > 0)
                {
                    // Each held credential becomes one line, "   - " followed by its name and a
                    // CRLF, and the lines are inserted into the localised warning text.
                    var namesFormatting = new StringBuilder();
                    foreach (var otherCred in connectedCredentials)
                    {
                        namesFormatting.Append("   - ");
                        namesFormatting.Append(otherCred.Name);
                        namesFormatting.Append("\r\n");
                    }

                    var message = string.Format(L.GetString(1198),
                                    namesFormatting);
                    var answer = EmoMessageBox.Show(message, string.Empty,
                                L.GetString(3382),
                                L.GetString(3383),
                                EmoMessageBoxImage.Warning);

                    // Held credentials are reassigned only on Accept. For example, selecting
                    // unowned A and owned B assigns A at once, and B only after Accept; the result
                    // is true in both cases because of A.
                    if (answer.Input == EmoMessageBoxInput.Accept)
                    {
                        result = true;
                        foreach (var otherCred in connectedCredentials)
                        {
                            otherCred.Cardholder = CurrentEntity.EntityGuid;
                        }
                    }
                }
            }
            else if (oCatNode.Category.Equals(m_guidPG))
            {
                // The cardholder is added as a child of each selected group. Groups refused by
                // CanAddParent are skipped, and a single message is shown after the loop.
                var failWhenInsert = false;
                foreach (Guid subGuid in lstSelectedValues)
                {
                    var tBoEntity =
                        Proxy.EntityManager.GetEntity<IBOEntity>(subGuid);

                    if (tBoEntity == null) continue;

                    if (!CardholderGroupParentHelper.CanAddParent(cardholder, tBoEntity))
                    {
                        failWhenInsert = true;
                        continue;
                    }

                    // AddChild returning false leaves the result unchanged, without any message.
                    if (tBoEntity.AddChild(CurrentEntity.EntityGuid))
                    {
                        result = true;
                    }
                }

                if (failWhenInsert)
                {
                    EmoMessageBox.Show(
                        L.GetString(67108977), string.Empty,
                        L.GetString(25),
                        EmoMessageBoxImage.Exclamation);
                }
            }
            else if (oCatNode.Category.Equals(m_guidAPR))
            {
                // Entities of type AccessRule take the cardholder through the rule's
                // AddCardholder; any other type is cast to TBOAccessPointGroup.
                foreach (Guid subGuid in lstSelectedValues)
                {
                    var tBoEntity =
                        Proxy.EntityManager.GetEntity<IBOEntity>(subGuid);
                    if (tBoEntity != null)
                    {
                        var bRes = tBoEntity.Type == EntityType.AccessRule ?
                            ((IBOAccessPointRule) tBoEntity).AddCardholder(CurrentEntity.EntityGuid) :
                            ((TBOAccessPointGroup) tBoEntity).AddCardholder(CurrentEntity.EntityGuid);

                        if (bRes)
                            result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// This method will allow us to register a custom category
        /// </summary>
        protected override void RegisterCustomCategoryNodes()
        {
            // Each call takes a localised title, the category type, a populate callback and the
            // entity types the category accepts. It returns the category id stored in the matching
            // field.
            m_guidCredential = RegisterCategory(L.GetString(650),
                EntityType.Credential, PopulateCredential,
                new[] { EntityType.Credential });
            m_guidPG = RegisterCategory(L.GetString(649),
                EntityType.CardholderGroup,
                PopulateCardholderGroup, new[] { EntityType.CardholderGroup });
            // The access rule category accepts doors and access point groups as well as access
            // rules.
            m_guidAPR = RegisterCategory(L.GetString(648),
                EntityType.AccessRule, PopulateCardholderAPR,
                new[] { EntityType.AccessRule, EntityType.Door, EntityType.AccessPointGroup });
        }

        /// <summary>
        /// Remove from the drill down proxy
        /// </summary>
        /// <param name="oNode"></param>
        /// <returns></returns>
        protected override bool RemoveSpecific(EntityDrillDownTreeNode oNode)
        {
            // As in InsertSpecific, the base result is the starting value and only successful
            // changes set it to true.
            var result = base.RemoveSpecific(oNode);

            // The owning category is found through the WPF Parent of the removed node.
            var parent = ((System.Windows.FrameworkElement)oNode).Parent as CategoryDrillDownTreeNode;
            if (parent != null)
            {
                if (parent.Category.Equals(m_guidCredential))
                {
                    var credential =
                        Proxy.EntityManager.GetEntity<IBOCredential>(
                            oNode.EntityGuid);
                    if (credential != null)
                    {
                        // Removing a credential clears its owner and does not delete the
                        // credential.
                        credential.Cardholder = Guid.Empty;
                        result = true;
                    }
                }
                else if (parent.Category.Equals(m_guidPG))
                {
                    var parentGroup = Proxy.EntityManager.GetEntity<IBOCardholderGroup>(
                            oNode.EntityGuid);

                    // The cardholder is removed as a child of the group; the group itself is
                    // unchanged otherwise.
                    if (parentGroup != null && parentGroup.RemoveChild(CurrentEntity.EntityGuid))
                    {
                        result = true;
                    }
                }
                else if (parent.Category.Equals(m_guidAPR))
                {
                    var ruleBase = Proxy.EntityManager.GetEntity<IBOEntity>(oNode.EntityGuid);
                    if (ruleBase != null)
                    {
                        // This mirrors InsertSpecific: AccessRule entities use the rule's
                        // RemoveCardholder, and any other type is cast to TBOAccessPointGroup.
                        var bRes = ruleBase.Type == EntityType.AccessRule
                            ? ((IBOAccessPointRule) ruleBase).RemoveCardholder(CurrentEntity.EntityGuid)
                            : ((TBOAccessPointGroup) ruleBase).RemoveCardholder(CurrentEntity.EntityGuid);

                        if (bRes) result = true;
                    }
                }
            }

            return result;
        }

        #endregion

        #region Private methods


        /// <summary>
        /// This method will populate the access point rules and apg
        /// </summary>
        /// <param name="o">Category guid</param>
        void PopulateCardholderAPR(Object o)
        {
            // The argument is the boxed category id. The list is filled through the ref parameter
            // by the cardholder's related-rule lookup.
            var parentList = new List<Guid>();

            ((IBOCardholder)CurrentEntity).GetAllRelatedAPRulesAndAPGFromDefaultRule(ref parentList);

            InsertInTree(parentList, (Guid)o);
        }

        /// <summary>
        /// This method will populate the cardholder groups
        /// </summary>
        /// <param name="o">Category guid</param>
        void PopulateCardholderGroup(Object o)
        {
            var parentList = new List<Guid>();

            // Every parent group of the current entity is collected into the list and then
            // inserted under the category.
            CurrentEntity.GetAllParents(ref parentList, false);

            InsertInTree(parentList, (Guid)o);
        }

        /// <summary>
        /// This method will populate the credentials
        /// </summary>
        /// <param name="o">Category guid</param>
        void PopulateCredential(Object o)
        {
            // If the current entity is not a cardholder, the category is left empty.
            if (CurrentEntity is IBOCardholder cardholder)
            {
                var parentCredentialList = new List<Guid>();

                foreach (Guid guid in cardholder.Credentials)
                {
                    // Each credential is loaded with all flags so that CredentialType can be read.
                    // Ids that cannot be loaded are skipped along with card templates.
                    var credential =
                        Proxy.EntityManager.GetEntity<IBOCredential>(guid, EntityType.Credential, ValidFlags.AllFlags);

                    // Do not show card template credentials
                    if (credential == null || credential.CredentialType == CredentialType.CardTemplate)
                        continue;

                    parentCredentialList.Add(guid);
                }
                // Only the credentials that passed the filter are inserted under the category.
                InsertInTree(parentCredentialList, (Guid)o);
            }
        }

        #endregion
    }
}
