/*
 * Supplies the drill-down tree behaviour for an access control unit entity. It registers an
 * interfaces category and a doors category, and fills them from the unit's interface modules and
 * linked entities. It also decides which nodes may be inserted or removed.
 * RegisterCustomCategoryNodes must run before CanRemove and RemoveSpecific can tell the interfaces
 * category apart, because it is what sets m_guidInterfaces. CanRemove screens interface modules by
 * running state, bus type, ownership and device use. After a confirmation prompt for some unit
 * types, RemoveSpecific deletes the interface's devices and then the interface through the entity
 * manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Interfaces.DrillDown;
using Lantedor.Platform.Windows.Controls.DrillDown;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.Unit;
using Lantedor.Windows.Controls;
using Lantedor.Synergis.Windows.Data.DrillsDown;
using ExtensionType = Lantedor.Sentinel.Common.Enumerations.ExtensionType;
#pragma warning disable 1591

namespace Lantedor.Epsilon.ModuleAccessControl.DrillsDown
{
    /// <summary>
    /// Bound to EntityType.AccessControlUnit by the attribute. Proxy, CurrentEntity, category
    /// registration and InsertInTree come from DrillDownBase.
    /// </summary>
    [EntityDrillDown(EntityType.AccessControlUnit)]
    public sealed class DrillDownAccessControlUnit : DrillDownBase
    {
        #region Members

        /// <summary>
        /// Category id returned by RegisterCategory for the interfaces category. It stays
        /// Guid.Empty when the unit is synchronised and not mastered by HIDVertX, because then that
        /// category is never registered.
        /// </summary>
        private Guid m_guidInterfaces = Guid.Empty;

        #endregion

        #region Overrides

        /// <summary>
        /// Only a category node qualifies. Its type must be Action, or it must be the inherited
        /// actions category, and even then the base class has the final say. Entity nodes and other
        /// categories always get false.
        /// </summary>
        public override bool CanInsert(IDrillDownTreeNode drillDownTreeNode)
        {
            var canInsert = false;
            CategoryDrillDownTreeNode category = (drillDownTreeNode as CategoryDrillDownTreeNode);

            if (category != null)
            {
                if ((category.CategoryType == EntityType.Action) || category.Category == m_guidActionsCategory)
                    canInsert = base.CanInsert(drillDownTreeNode);
            }

            return canInsert;
        }

        /// <summary>
        /// Returns whether or not the node can be removed.
        /// </summary>
        /// <param name="drillDownTreeNode">The drilldown node to remove.</param>
        /// <returns>True if the node can be removed, false otherwise.</returns>
        public override bool CanRemove(IDrillDownTreeNode drillDownTreeNode)
        {
            EntityDrillDownTreeNode entityNode = drillDownTreeNode as EntityDrillDownTreeNode;
            if (entityNode != null)
            {
                // An entity whose tree parent is not a category node is never removable.
                if (!(drillDownTreeNode.ToTreeViewItem().Parent is CategoryDrillDownTreeNode category))
                    return false;

                // The interface checks apply only under the partition category or the interfaces
                // category. Nodes under any other category go straight to the base decision.
                if (category.Category.Equals(m_guidPartitionCategory) ||
                    category.Category.Equals(m_guidInterfaces))
                {
                    var interfaceTreeNode = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(entityNode.EntityGuid);
                    if (interfaceTreeNode != null)
                    {
                        // SubType is read as an AccessControlInterfaceType. Interfaces of any
                        // Mercury bus type are refused outright.
                        var type = (AccessControlInterfaceType)interfaceTreeNode.SubType;
                        if (AccessControlInterfaceTypeHelper.MercuryBusInterfaceTypes.Contains(type))
                            return false;

                        var auBo = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(interfaceTreeNode.Unit);
                        if (auBo != null)
                        {
                            // A running interface, or an interface on a unit that is not running,
                            // cannot be removed. If the unit cannot be resolved, this and the
                            // ownership check are skipped.
                            if (interfaceTreeNode.Running || !auBo.Running)
                                return false;

                            // Only allow removal of interfaces that SecurityCenter owns.
                            if (auBo.ExtensionType != (int)IntegrationType.OSDP)
                            {
                                // Ownership is read from the interface's XML info. If
                                // deserialisation yields null, the interface counts as not owned
                                // and removal is refused.
                                var info = InterfaceModuleXml.Deserialize(interfaceTreeNode.XmlInfo);
                                var isSecurityCenterOwned = false;
                                if (info != null)
                                    isSecurityCenterOwned = info.SecurityCenterHasOwnership;
                                if (!isSecurityCenterOwned)
                                    return false;
                            }
                        }

                        // An interface whose devices are used by an access point cannot be removed.
                        var empty = interfaceTreeNode.Devices
                                                     .Select(device => Proxy.EntityManager.GetEntity<IBODevice>(device))
                                                     .Where(boDevice => boDevice != null)
                                                     .Any(boDevice => boDevice.AccessPoint.Any());
                        // The flag is true when at least one device that resolves to an IBODevice
                        // has any access point. Device ids that do not resolve are ignored.
                        if (empty)
                            return false;
                    }
                }
            }

            // Nodes that pass every check, or that are not interface modules, are decided by the
            // base implementation.
            return base.CanRemove(drillDownTreeNode);
        }

        #endregion

        #region protected override

        protected override void RegisterCustomCategoryNodes()
        {
            // The interfaces category is offered only for units that are not synchronised, or
            // whose master role type is HIDVertX.
            if ((!CurrentEntity.Synchronised) || (CurrentEntity.Owners.MasterRoleType == ExternalSystemType.HIDVertX))
            {
                m_guidInterfaces = RegisterCategory(TLanguage.GetString(9891), EntityType.InterfaceModule, PopulateInterface, EntityType.InterfaceModule);
            }

            // The doors category accepts both single access points and access point groups.
            EntityType[] doorTypes = { EntityType.AccessPoint, EntityType.AccessPointGroup };
            RegisterCategory(TLanguage.GetString(664), EntityType.AccessPoint, PopulateDoor, doorTypes);
        }

        protected override bool RemoveSpecific(EntityDrillDownTreeNode oNode)
        {
            // The base removal runs first. Its result is returned unless the interface branch
            // below overrides it.
            bool bOk = base.RemoveSpecific(oNode);

            CategoryDrillDownTreeNode category = (oNode.Parent as CategoryDrillDownTreeNode);
            if (category != null)
            {
                if (category.Category.Equals(m_guidInterfaces))
                {
                    var interfaceTreeNode = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(oNode.EntityGuid);

                    // A running interface, or one that cannot be resolved, is left alone, and the
                    // base result stands.
                    if (interfaceTreeNode != null && !interfaceTreeNode.Running)
                    {
                        var auBo = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(interfaceTreeNode.Unit);
                        if (auBo != null)
                        {
                            var extensionType = (ExtensionType)auBo.ExtensionType;
                            if ((extensionType == ExtensionType.Mercury) || (extensionType == ExtensionType.OSDP))
                            {
                                // Only Mercury and OSDP units ask for confirmation. Choosing the
                                // second button returns false before any device is removed,
                                // although the base removal above has already run.
                                if (EmoMessageBox.Show(string.Format(TLanguage.GetString(3476), interfaceTreeNode.Name), TLanguage.GetString(11866), TLanguage.GetString(2322), TLanguage.GetString(1967), EmoMessageBoxImage.Question, EmoMessageBoxInput.Button1, null).Input == EmoMessageBoxInput.Button2)
                                    return false;
                            }
                        }

                        // Each device of the interface is removed before the interface entity
                        // itself.
                        foreach (var guid in interfaceTreeNode.Devices)
                        {
                            Proxy.EntityManager.RemoveEntity(guid);
                        }

                        Proxy.EntityManager.RemoveEntity(oNode.EntityGuid);
                        bOk = true;
                    }
                }
            }

            return bOk;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Populates the Doors category.
        /// </summary>
        /// <param name="o">The object representing the state of the operation.</param>
        private void PopulateDoor(object o)
        {
            // Nothing is inserted unless the current entity is a TBOAccessControlUnit. Only linked
            // ids that resolve as IBOAccessPointGroup are collected. The argument o must be a
            // boxed Guid, or the cast throws.
            var acBo = CurrentEntity as TBOAccessControlUnit;
            if (acBo != null)
            {
                var doorsId = new List<Guid>();
                foreach (var linkedObject in acBo.LinkedEntities)
                {
                    if (Proxy.EntityManager.GetEntity<IBOAccessPointGroup>(linkedObject) != null)
                    {
                        doorsId.Add(linkedObject);
                    }
                }
                InsertInTree(doorsId, (Guid)o);
            }
        }

        private void PopulateInterface(object o)
        {
            if (CurrentEntity is IBOAccessControlUnit acBo) // Null safe in case the unit is deleted while navigating
            {
                // Keeps only interface modules that resolve and have no parent interface module,
                // so nested modules do not appear at the top of the category. The unit's order is
                // preserved.
                var interfaces = acBo.InterfaceModules.Select(interfaceModule =>
                                                              new
                                                              {
                                                                  interfaceModule,
                                                                  boInterfaceModule = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(interfaceModule)
                                                              }).Where(c => c.boInterfaceModule != null && c.boInterfaceModule.ParentInterfaceModule == Guid.Empty)
                                                                .Select(c => c.interfaceModule)
                                                                .ToList();
                InsertInTree(interfaces, (Guid)o);
            }
        }

        #endregion
    }
}
