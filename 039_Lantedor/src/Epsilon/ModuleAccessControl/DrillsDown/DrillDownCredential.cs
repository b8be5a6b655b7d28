/*
 * Drives the drill-down tree for a credential, which has one Cardholder category showing the
 * credential's single Cardholder Guid. Inserting sets that Guid to the first selected Guid that
 * resolves as a cardholder. Removing resets it to Guid.Empty. CanInsert refuses while a cardholder
 * is already set, so a credential links to at most one cardholder through this tree. Privilege
 * checks on ModifyCredentials and ModifyCredentialAssociationToCardholder gate both directions,
 * and m_guidCardholder ties the registered category to InsertSpecific and RemoveSpecific.
 */
using System;
using System.Collections.Generic;
using Lantedor.Platform.Windows.Controls.DrillDown;
using Lantedor.Platform.Windows.Controls.Search;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.DrillsDown;
using Lantedor.Platform.Interfaces.DrillDown;

namespace Lantedor.Epsilon.ModuleAccessControl.DrillsDown
{
    /// <summary>
    /// Declares Credential as the only entity type listed for this drill-down.
    /// </summary>
    [EntityDrillDown(new EntityType[] { EntityType.Credential })]
    public sealed class DrillDownCredential : DrillDownBase
    {
        #region added

        // Guid of the Cardholder category; it stays Guid.Empty until RegisterCustomCategoryNodes
        // assigns it.
        Guid m_guidCardholder = Guid.Empty;

        #endregion added

        #region Overrides of DrillDownBase

        // Every entity node is navigable except those whose category type is VisitorCardholder;
        // other nodes use the base rule.
        public override bool CanNavigateTo(IDrillDownTreeNode drillDownTreeNode)
        {
            var element = drillDownTreeNode as EntityDrillDownTreeNode;
            if (element != null)
            {
                return element.CategoryType != EntityType.VisitorCardholder;
            }

            return base.CanNavigateTo(drillDownTreeNode);
        }

        protected override void RegisterCustomCategoryNodes()
        {
            m_guidCardholder = RegisterCategory(TLanguage.GetString(654), EntityType.Cardholder, PopulateCardholder, EntityType.Cardholder); //"Cardholder"
        }

        public override bool CanInsert(IDrillDownTreeNode drillDownTreeNode)
        {
            CategoryDrillDownTreeNode node = drillDownTreeNode as CategoryDrillDownTreeNode;
            if (node != null)
            {
                switch (node.CategoryType)
                {
                    case EntityType.Cardholder:

                        // A credential already tied to a cardholder refuses further inserts until
                        // the link is removed.
                        var credential = CurrentEntity as IBOCredential;
                        if (credential != null)
                        {
                            if (credential.Cardholder != Guid.Empty)
                                return false;
                        }

                        // An entity node needs ModifyCredentials on its own Guid. A plain category
                        // node needs ModifyCredentialAssociationToCardholder on the current
                        // credential, and that check is skipped when CurrentEntity is null.
                        EntityDrillDownTreeNode entityNode = drillDownTreeNode as EntityDrillDownTreeNode;
                        if (entityNode != null)
                        {
                            if (!Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ModifyCredentials, Proxy.CurrentUserGuid, entityNode.EntityGuid))
                                return false;
                        }
                        else if (CurrentEntity != null && !Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ModifyCredentialAssociationToCardholder, Proxy.CurrentUserGuid, CurrentEntity.EntityGuid))
                            return false;

                        break;
                }
            }

            return base.CanInsert(drillDownTreeNode);
        }

        // Applies only to nodes whose visual parent is the Cardholder category; all others go to
        // the base rules.
        public override bool CanRemove(IDrillDownTreeNode drillDownTreeNode)
        {

            if (drillDownTreeNode != null)
            {
                CategoryDrillDownTreeNode cat = drillDownTreeNode.ToTreeViewItem().Parent as CategoryDrillDownTreeNode;
                if (cat != null && cat.CategoryType == EntityType.Cardholder)
                {
                    if (drillDownTreeNode is EntityDrillDownTreeNode)
                    {
                        // Entity nodes are checked against the privilege for that specific
                        // cardholder. Other nodes below use the overload without an entity Guid.
                        if (!Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ModifyCredentialAssociationToCardholder, Proxy.CurrentUserGuid, ((EntityDrillDownTreeNode)drillDownTreeNode).EntityGuid))
                            return false;

                        var entity = Proxy.EntityManager.GetEntity<IBOEntity>(((EntityDrillDownTreeNode)drillDownTreeNode).EntityGuid);
                        // cannot remove if synchronized
                        if (entity != null && entity.Synchronised)
                            return false;
                    }
                    else
                    {
                        if (!Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ModifyCredentialAssociationToCardholder))
                            return false;
                    }

                    // Once the privilege checks pass, a credential with a set cardholder is always
                    // removable, and the base check is skipped.
                    var credential = CurrentEntity as IBOCredential;
                    if (credential != null)
                    {
                        if (credential.Cardholder != Guid.Empty)
                            return true;
                    }
                }
            }

            return base.CanRemove(drillDownTreeNode);

        }

        // Only one cardholder can be linked: the loop stops at the first Guid that resolves as a
        // cardholder. For a selection [X, B, C] where X does not resolve as a cardholder,
        // Cardholder becomes B and C is ignored.
        protected override bool InsertSpecific(CategoryDrillDownTreeNode oCatNode, List<Guid> lstSelectedValues)
        {
            var inserted = base.InsertSpecific(oCatNode, lstSelectedValues);

            if (oCatNode.Category.Equals(m_guidCardholder))
            {
                foreach (var selectedGuid in lstSelectedValues)
                {
                    var selectedItem = Proxy.EntityManager.GetEntity<IBOCardholder>(selectedGuid);
                    if (selectedItem != null)
                    {
                        var credential = CurrentEntity as IBOCredential;
                        if (credential != null)
                        {
                            credential.Cardholder = selectedGuid;
                            inserted = true;
                            break;
                        }
                    }
                }
            }

            return inserted;
        }

        // Clearing the link resets Cardholder to Guid.Empty no matter which node under the
        // category was removed.
        protected override bool RemoveSpecific(EntityDrillDownTreeNode oNode)
        {
            var removed = base.RemoveSpecific(oNode);

            var category = ((System.Windows.FrameworkElement)oNode).Parent as CategoryDrillDownTreeNode;
            if (category != null)
            {
                if (category.Category.Equals(m_guidCardholder))
                {
                    var credential = CurrentEntity as IBOCredential;
                    if (credential != null)
                    {
                        credential.Cardholder = Guid.Empty;
                        removed = true;
                    }
                }
            }

            return removed;
        }

        // Inserts the credential's single Cardholder Guid under the category, even when it is
        // Guid.Empty.
        void PopulateCardholder(object category)
        {
            List<Guid> collGuids = new List<Guid>();
            collGuids.Add(((IBOCredential)CurrentEntity).Cardholder);
            InsertInTree(collGuids, (Guid)category);
        }

        #endregion Overrides of DrillDownBase
    }
}
