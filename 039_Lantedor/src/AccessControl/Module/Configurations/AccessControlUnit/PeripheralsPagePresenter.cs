/*
 * Presents the peripherals of an access control unit as a tree and keeps that tree in step with
 * the entity cache. The tree holds top-level interface modules, their nested modules and devices,
 * and the devices attached directly to the unit. RefreshData builds the tree from the unit's
 * Devices and InterfaceModules lists, prefetching entities before reading them, and the proxy's
 * added, removed and invalidated events patch or refresh single items afterwards. Two dictionaries
 * index the items shown in m_devices, and the add and remove paths keep the collection and the
 * dictionaries together. ApplyConfiguration goes the other way: it walks an edited configuration
 * tree, creates or edits interface module entities, sets their XML and names, then ends every edit
 * and reports a configuration change. DataRefreshed is raised after each RefreshData and on every
 * view mode change.
 */
using Lantedor.AccessControl.Common.Enumerations;
using Lantedor.AccessControl.Common.Interfaces.Events;
using Lantedor.AccessControl.Common.Interfaces.Permissions;
using Lantedor.AccessControl.DataModel.EventArgs;
using Lantedor.AccessControl.DataModel.PermissionsCollection;
using Lantedor.AccessControl.Epsilon.ViewModels;
using Lantedor.AccessControl.Extensions;
using Lantedor.AccessControl.Interfaces.UnitDiscovery;
using Lantedor.AccessControl.Module.Dialogs;
using Lantedor.AccessControl.Module.Resources;
using Lantedor.Common.Controls.Converters;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.ModuleAccessControl.Dialogs;
using Lantedor.Platform.Maps;
using Lantedor.Platform.Reporting;
using Lantedor.Platform.Tiles;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Enumerations.DataModel;
using Lantedor.Sentinel.Common.Enumerations.EntityForm;
using static Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Common.Interfaces.Client;
using Lantedor.Sentinel.Common.Interfaces.DataModel;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.Common.Interfaces.PerformanceMonitoring;
using Lantedor.Sentinel.DataModel.Cache.Queries;
using Lantedor.Sentinel.DataModel.XmlBusinessObjects;
using Lantedor.Sentinel.DataModel.XmlBusinessObjects.EventData;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Sentinel.DeviceExtension.Communication.Messages.DeviceConfiguration;
using Lantedor.Sentinel.DeviceExtension.PerformanceMonitoring;
using Lantedor.Sentinel.EntityForm.Dialogs;
using Lantedor.Sentinel.FortSentinel;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Resources.SDKHelper;
using Lantedor.Serialization;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Config.Exceptions;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Exceptions;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.XmlBusinessObjects;
using Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule;
using Lantedor.Synergis.Common.XmlBusinessObjects.Unit;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.Configurations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Lantedor.AccessControl.Module.Configurations.AccessControlUnit
{
    /// <summary>
    /// <see cref="IConfigurationSubPage" /> for managing access control unit's peripherals.
    /// </summary>
    [EntityConfigurationSubPage(EntityType.AccessControlUnit)]
    public sealed class PeripheralsPagePresenter : ConfigurationSubPagePresenter
    {
        #region Fields

        /// <summary>
        /// Root-level items only: interface modules with no parent and devices not held by any
        /// module. InterfaceModuleItem objects are added here too, so an InterfaceModuleItem is
        /// also a DeviceItem.
        /// </summary>
        private readonly ObservableCollection<DeviceItem> m_devices;
        /// <summary>
        /// Wraps m_devices rather than copying it, so items added to or removed from m_devices show
        /// up at once through Devices without a second list to sync.
        /// </summary>
        private readonly ReadOnlyObservableCollection<DeviceItem> m_devicesReadOnly;
        /// <summary>
        /// The unit the tree was last built for. RefreshData compares it with the current entity: a
        /// match refreshes items in place, a mismatch clears and rebuilds. OnEntityGuidChanged
        /// resets it to Guid.Empty to force a rebuild.
        /// </summary>
        private Guid m_currentAccessControlUnit;
        /// <summary>
        /// Indexes every interface module item in the tree, top-level and nested.
        /// AddInterfaceModuleItem adds top-level ones, and CreateInterfaceModuleItem and
        /// OnProxyEntityAdded add nested ones. A module found here is never built a second time.
        /// </summary>
        private readonly Dictionary<Guid, InterfaceModuleItem> m_dictInterfaceModules = new Dictionary<Guid, InterfaceModuleItem>();
        /// <summary>
        /// Indexes only devices attached directly to the unit. Devices inside a module are reached
        /// through that module's Children, never through this dictionary.
        /// </summary>
        private readonly Dictionary<Guid, DeviceItem> m_dictRootDevices = new Dictionary<Guid, DeviceItem>();
        /// <summary>
        /// Lowest firmware version that allows interface module configuration. A firmware string
        /// "10.0" or "10.3" passes the check in OnEntityGuidChanged, and "9.8" fails it.
        /// </summary>
        private readonly Version m_supportedVersion = new Version(10, 0);

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PeripheralsPagePresenter" /> class.
        /// </summary>
        public PeripheralsPagePresenter()
        {
            // Page icon and localized title shown by the configuration host.
            Icon = ImageProvider.GetImageSource(SmallImage.SmallPeripheral);
            Name = TLanguage.GetString(5086);

            // The read-only wrapper below has to be built over this instance, so the observable
            // collection is created first and never replaced afterwards.
            m_devices = new ObservableCollection<DeviceItem>();
            m_devicesReadOnly = new ReadOnlyObservableCollection<DeviceItem>(m_devices);
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when this model is refreshed.
        /// </summary>
        public event EventHandler<EventArgs> DataRefreshed;

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Dependency Property for the <see cref="SelectedViewMode" /> property.
        /// </summary>
        public static readonly DependencyProperty SelectedViewModeProperty = DependencyProperty.Register(nameof(SelectedViewMode), typeof(ViewMode),
                    typeof(PeripheralsPagePresenter), new PropertyMetadata(ViewMode.Hierarchical, OnPropertySelectedViewModeChanged), null);

        /// <summary>
        /// Dependency Property for the <see cref="SupportsInterfaceModuleConfiguration" /> property.
        /// </summary>
        public static readonly DependencyProperty SupportsInterfaceModuleConfigurationProperty = DependencyProperty.Register(nameof(SupportsInterfaceModuleConfiguration), typeof(bool), typeof(PeripheralsPagePresenter), new PropertyMetadata(false), null);

        /// <summary>
        /// Dependency Property for the <see cref="PageIsReadOnly" /> property.
        /// </summary>
        public static readonly DependencyProperty PageIsReadOnlyProperty = DependencyProperty.Register(nameof(PageIsReadOnly), typeof(bool), typeof(PeripheralsPagePresenter), new PropertyMetadata(false), null);

        #endregion Dependency Properties

        #region Public methods

        /// <summary>
        /// Sets up the data to be displayed by this view.
        /// </summary>
        protected override void OnEntityGuidChanged()
        {
            // The base class runs first so Entity reflects the new Guid before it is inspected
            // below.
            base.OnEntityGuidChanged();

            // Reset before any checks, so an entity that fails a check below never keeps the flag
            // left by the previous entity.
            SupportsInterfaceModuleConfiguration = false;

            // Forgetting the last built unit makes the next RefreshData clear and rebuild the tree
            // instead of refreshing stale items.
            m_currentAccessControlUnit = Guid.Empty;

            // Only cardholder-type access control units can qualify. Every other entity leaves the
            // flag false.
            if (Entity is IBOAccessControlUnit accessControlUnit)
            {
                if (accessControlUnit.AccessControlUnitType == AccessControlUnitType.Cardholder)
                {
                    // The descriptor comes from the unit's extension type and its specific XML. A
                    // null descriptor or a firmware string that Version.TryParse rejects leaves
                    // the flag false.
                    IDeviceExtensionDescriptor descriptor = DeviceExtensionManager.Instance.GetDescriptor(accessControlUnit.ExtensionType, accessControlUnit.SpecificExtensionXml);
                    if (descriptor != null && Version.TryParse(descriptor.FirmwareVersion, out Version version))
                    {
                        // Asks whether the server currently hosting the unit's master role runs in
                        // backward compatibility mode. That mode turns the feature off whatever
                        // the firmware.
                        var isRoleBackwardCompatibilityMode = InBackwardCompatibilityMode(accessControlUnit.Owners.MasterRole);

                        // Both conditions must hold. For example, firmware "10.1" with a role not
                        // in compatibility mode gives true, and firmware "10.1" in compatibility
                        // mode gives false.
                        SupportsInterfaceModuleConfiguration = version >= m_supportedVersion && !isRoleBackwardCompatibilityMode;
                    }
                }
            }
        }

        /// <summary>
        /// Is called when the current entity is invalidated, and has been updated.
        /// </summary>
        /// <param name="update">The updated entity.</param>
        /// <param name="isLocalUpdate">True if the update was made locally.</param>
        protected override void OnCurrentEntityInvalidated(EventUpdateData update, bool isLocalUpdate)
        {

        }

        /// <summary>
        /// Is called when an entity is invalidated.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="e">The event data.</param>
        protected override void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // Lets the base class handle the invalidation before this page collects its own
            // refresh work.
            base.OnProxyEntityInvalidated(sender, e);

            // Work is gathered into three buckets first and acted on after the loop. Each bucket
            // is prefetched in one batch instead of one entity at a time.
            var interfaceModulesToRefresh = new List<Guid>();
            // Guids of root devices, looked up later in m_dictRootDevices.
            var deviceListToRefresh = new List<Guid>();
            // Pairs of (interface module Guid, device Guid) for devices that live inside a module
            // and are not in m_dictRootDevices.
            var lstDeviceInsideInterfaceModuleToRefresh = new List<KeyValuePair<Guid, Guid>>();

            // Each update is sorted by the type of entity it describes. Updates about entities
            // that are not in the tree are ignored.
            foreach (EventUpdateData update in e.Updates)
            {
                // Logical changes may happen if the interface module is assigned/deassigned to an area.
                if (update.EntityType == EntityType.InterfaceModule)
                {
                    // Only modules already in the tree are refreshed. The Contains check keeps a
                    // module from being queued twice when several updates name it.
                    if (m_dictInterfaceModules.ContainsKey(update.EntityGuid) && !interfaceModulesToRefresh.Contains(update.EntityGuid))
                    {
                        interfaceModulesToRefresh.Add(update.EntityGuid);
                    }
                }
                else if (update.EntityType == EntityType.AccessControlUnit)
                {
                    // An activation or status change on the unit queues every tracked module. Each
                    // module's refresh also cascades to its child modules and devices.
                    if (update.IsFlagSet(ValidFlags.Activation) || update.IsFlagSet(ValidFlags.Status))
                    {
                        // Walks the whole module index, nested modules included, adding each one
                        // not yet queued.
                        foreach (var pair in m_dictInterfaceModules)
                        {
                            if (!interfaceModulesToRefresh.Contains(pair.Key))
                            {
                                interfaceModulesToRefresh.Add(pair.Key);
                            }
                        }
                    }
                }
                else if (update.EntityType == EntityType.Device)
                {
                    // A device attached directly to the unit is queued for a root-level refresh.
                    if (m_dictRootDevices.ContainsKey(update.EntityGuid))
                    {
                        deviceListToRefresh.Add(update.EntityGuid);
                    }

                    // The same device Guid is also searched among each module's direct children.
                    // Nested module items are in Children too, but their Guids will not match a
                    // device update.
                    foreach (KeyValuePair<Guid, InterfaceModuleItem> pair in m_dictInterfaceModules)
                    {
                        foreach (DeviceItem deviceInInterface in pair.Value.Children)
                        {
                            if (deviceInInterface.Guid == update.EntityGuid)
                            {
                                // The device is always queued for refresh through its module,
                                // whatever flags the update carries.
                                lstDeviceInsideInterfaceModuleToRefresh.Add(new KeyValuePair<Guid, Guid>(pair.Key, update.EntityGuid));

                                // Without an activation or status flag, only the device needs
                                // refreshing. The scan of this module stops here and the module
                                // itself is not queued.
                                if (!update.IsFlagSet(ValidFlags.Activation) && !update.IsFlagSet(ValidFlags.Status))
                                {
                                    break;
                                }

                                // With an activation or status flag, the owning module is also
                                // queued, once, so its displayed state is recomputed too.
                                if (!interfaceModulesToRefresh.Contains(pair.Key))
                                {
                                    interfaceModulesToRefresh.Add(pair.Key);
                                }

                                // A device is expected once per module, so scanning the rest of
                                // this module's children is skipped. Other modules are still
                                // checked.
                                break;
                            }
                        }
                    }
                }
                else if (update.EntityType == EntityType.Door || update.EntityType == EntityType.Elevator || update.EntityType == EntityType.Zone)
                {
                    // This would come from core locking scenario.
                    deviceListToRefresh.AddRange(
                        m_dictRootDevices.Where(
                            dictRootDevice => dictRootDevice.Value.AssociatedTo?.Count == 1 && dictRootDevice.Value.AssociatedTo[0].Entity.EntityGuid == update.EntityGuid
                        ).Where(
                            dictRootDevice => update.IsFlagSet(ValidFlags.Activation) || update.IsFlagSet(ValidFlags.AssociatedEntitiesMask)
                        ).Select(
                            dictRootDevice => dictRootDevice.Key
                        )
                    );

                    // Module children get the same rule as root devices: exactly one association,
                    // pointing to the updated door, elevator or zone, and an activation or
                    // associated-entities flag on the update.
                    foreach (KeyValuePair<Guid, InterfaceModuleItem> pair in m_dictInterfaceModules)
                    {
                        foreach (DeviceItem deviceInInterface in pair.Value.Children)
                        {
                            if (deviceInInterface.AssociatedTo != null && deviceInInterface.AssociatedTo.Count == 1 && deviceInInterface.AssociatedTo[0].Guid == update.EntityGuid && (update.IsFlagSet(ValidFlags.Activation) || update.IsFlagSet(ValidFlags.AssociatedEntitiesMask)))
                            {
                                // This would come from core locking scenario.
                                lstDeviceInsideInterfaceModuleToRefresh.Add(new KeyValuePair<Guid, Guid>(pair.Key, deviceInInterface.Guid));
                            }
                        }
                    }
                }
            }

            // Modules are prefetched as a batch so that RefreshInterfaceModule's GetEntity calls
            // find loaded data.
            if (interfaceModulesToRefresh.Count > 0)
            {
                // The prefetch covers entity, child-entity and child-module data, which
                // RefreshInterfaceModule and its recursive refresh of children read.
                PrefetchInterfaceModules(interfaceModulesToRefresh);
                foreach (Guid interfaceModuleGuid in interfaceModulesToRefresh)
                {
                    RefreshInterfaceModule(interfaceModuleGuid);
                }
            }

            // Root devices are refreshed with no module Guid, so RefreshDevice looks in
            // m_dictRootDevices first.
            if (deviceListToRefresh.Count > 0)
            {
                // Device prefetch also loads the door, zone, area or elevator each device is tied
                // to, which the association refresh reads.
                PrefetchDevices(deviceListToRefresh);
                foreach (Guid deviceGuid in deviceListToRefresh)
                {
                    RefreshDevice(deviceGuid);
                }
            }

            // Devices inside modules are prefetched by their device Guids, taken from the pair
            // values.
            if (lstDeviceInsideInterfaceModuleToRefresh.Count > 0)
            {
                PrefetchDevices(
                    lstDeviceInsideInterfaceModuleToRefresh.Select(c => c.Value).ToList()
                );

                foreach (KeyValuePair<Guid, Guid> deviceInsideInterfaceModule in lstDeviceInsideInterfaceModuleToRefresh)
                {
                    // Passing the module Guid makes RefreshDevice skip the root dictionary and
                    // search the module children directly.
                    RefreshDevice(deviceInsideInterfaceModule.Key, deviceInsideInterfaceModule.Value);
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Checks if the role is in backward compatibility mode.
        /// </summary>
        /// <param name="roleGuid">Role Guid.</param>
        /// <returns>Indicates whether the role is in backward compatibility mode.</returns>
        public bool InBackwardCompatibilityMode(Guid roleGuid)
        {
            // Reads the role from the entity cache, then the server the role currently runs on.
            var role = Proxy.EntityManager.GetEntity<IBORole>(roleGuid);

            if (role != null)
            {
                var server = Proxy.EntityManager.GetEntity<IBOServer>(role.CurrentServer);

                if (server != null)
                {
                    return server.IsInBackwardCompatibilityMode;
                }
            }

            // A missing role or a missing server counts as not being in backward compatibility
            // mode.
            return false;
        }

        /// <summary>
        /// Callback called when a new entity is added.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnProxyEntityAdded(object sender, EntityAddedEventArgs e)
        {
            // Additions are ignored without a proxy or when the page is not showing an access
            // control unit.
            if (Proxy != null && Entity is IBOAccessControlUnit unitEntity)
            {
                // New items are split into four groups by where they attach: top-level modules,
                // root devices, nested modules with their parent, and devices with their module.
                List<Guid> newInterfaceModuleToAdd = new List<Guid>();
                List<Guid> newDeviceListToAdd = new List<Guid>();

                // Pairs are (module Guid, device Guid), read from each new device's
                // InterfaceModule property.
                List<KeyValuePair<Guid, Guid>> lstDeviceInsideInterfaceModule = new List<KeyValuePair<Guid, Guid>>();
                // Pairs are (parent module Guid, child module Guid), read from each new module's
                // ParentInterfaceModule property.
                List<KeyValuePair<Guid, Guid>> interfaceModuleRelation = new List<KeyValuePair<Guid, Guid>>();

                // Added devices are prefetched with entity data only, which is enough to read the
                // InterfaceModule property used below to place them.
                var deviceIds = e.Updates.Where(update => update.EntityType == EntityType.Device).Select(update => update.EntityGuid).ToList();
                if (deviceIds.Any())
                {
                    PrefetchHelper.PrefetchEntitiesStandard(Proxy, deviceIds, EntityType.Device, ValidFlags.Entity);
                }

                // Added modules are prefetched with entity and status data so their
                // ParentInterfaceModule can be read below.
                var interfaceModuleIds = e.Updates.Where(update => update.EntityType == EntityType.InterfaceModule).Select(update => update.EntityGuid).ToList();
                if (interfaceModuleIds.Any())
                {
                    PrefetchHelper.PrefetchEntitiesStandard(Proxy, interfaceModuleIds, EntityType.InterfaceModule, ValidFlags.Status | ValidFlags.Entity);
                }

				// Find the new interface module.
				foreach (EventInsertData update in e.Updates)
                {
                    // An added module or device is only placed when it is in this unit's own
                    // membership list, so additions on other units pass through unchanged.
                    if (update.EntityType == EntityType.InterfaceModule && unitEntity.InterfaceModules.Contains(update.EntityGuid))
                    {
                        IBOInterfaceModule interfaceInfo = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(update.EntityGuid);
                        if (interfaceInfo != null)
                        {
                            // A module with a parent is held back and attached under that parent
                            // later, once every new top-level module exists.
                            if (interfaceInfo.ParentInterfaceModule != Guid.Empty)
                            {
                                interfaceModuleRelation.Add(new KeyValuePair<Guid, Guid>(interfaceInfo.ParentInterfaceModule, interfaceInfo.EntityGuid));
                            }
                            else
                            {
                                newInterfaceModuleToAdd.Add(interfaceInfo.EntityGuid);
                            }
                        }
                    }
                    else if (update.EntityType == EntityType.Device && unitEntity.Devices.Contains(update.EntityGuid))
                    {
                        // Find the new device.
                        IBODevice deviceEntity = Proxy.EntityManager.GetEntity<IBODevice>(update.EntityGuid);
                        if (deviceEntity != null)
                        {
                            // A device inside a module is held back the same way, and is attached
                            // only after modules, nested ones included, are in the tree.
                            if (deviceEntity.InterfaceModule != Guid.Empty)
                            {
                                lstDeviceInsideInterfaceModule.Add(new KeyValuePair<Guid, Guid>(deviceEntity.InterfaceModule, deviceEntity.EntityGuid));
                            }
                            else
                            {
                                newDeviceListToAdd.Add(deviceEntity.EntityGuid);
                            }
                        }
                    }
                }

                // Processing order matters. Top-level modules are added first, then root devices,
                // then nested modules under parents that now exist, then devices inside modules.
                if (newInterfaceModuleToAdd.Count > 0)
                {
                    PrefetchInterfaceModules(newInterfaceModuleToAdd);
                    foreach (Guid interfaceModule in newInterfaceModuleToAdd)
                    {
                        IBOInterfaceModule extraInterface = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(interfaceModule);
                        if (extraInterface != null)
                        {
                            // AddInterfaceModuleItem builds the module's whole subtree from its
                            // ChildInterfaceModules and Devices lists, registers it and refreshes
                            // it.
                            AddInterfaceModuleItem(interfaceModule, extraInterface.ChildInterfaceModules, extraInterface.Devices);
                        }
                    }
                }

                if (newDeviceListToAdd.Count > 0)
                {
                    // Root devices are prefetched as a batch. AddDeviceItem skips any already in
                    // m_dictRootDevices and refreshes each new one.
                    PrefetchDevices(newDeviceListToAdd);
                    foreach (Guid deviceGuid in newDeviceListToAdd)
                    {
                        AddDeviceItem(deviceGuid);
                    }
                }

                // Child modules are prefetched as a batch before they are read and attached.
                if (interfaceModuleRelation.Count > 0)
                {
                    PrefetchInterfaceModules(
                        interfaceModuleRelation.Select(c => c.Value).ToList()
                    );

                    foreach (KeyValuePair<Guid, Guid> relation in interfaceModuleRelation)
                    {
                        // A child whose parent module is not in the tree is skipped.
                        if (m_dictInterfaceModules.TryGetValue(relation.Key, out InterfaceModuleItem parentInterface))
                        {
                            IBOInterfaceModule extraInterface = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(relation.Value);
                            if (extraInterface != null)
                            {
                                // Returns null when the child is already tracked. This happens,
                                // for example, when its parent was added in this same pass and
                                // already built the child from its ChildInterfaceModules list.
                                InterfaceModuleItem childInterface = CreateInterfaceModuleItem(extraInterface.EntityGuid, extraInterface.ChildInterfaceModules, extraInterface.Devices);
                                if (childInterface != null)
                                {
                                    // The child's own nested modules were registered inside
                                    // CreateInterfaceModuleItem. The child itself is registered on
                                    // the next line.
                                    parentInterface.AddChild(childInterface);
                                    m_dictInterfaceModules.Add(childInterface.Guid, childInterface);
                                }
                            }
                        }
                    }
                }

                // Devices inside modules are attached last, after every module from this batch is
                // in m_dictInterfaceModules.
                if (lstDeviceInsideInterfaceModule.Count > 0)
                {
                    PrefetchDevices(
                        lstDeviceInsideInterfaceModule.Select(c => c.Value).ToList()
                    );

                    foreach (KeyValuePair<Guid, Guid> deviceInsideInterfaceModule in lstDeviceInsideInterfaceModule)
                    {
                        // Skips the device when its module is not tracked, or when the module
                        // already lists it, for example because the module was built in this pass
                        // from its Devices list.
                        if (m_dictInterfaceModules.TryGetValue(deviceInsideInterfaceModule.Key, out InterfaceModuleItem parentInterface) && !parentInterface.Children.Any(child => child.Guid == deviceInsideInterfaceModule.Value))
                        {
                            // A null result means the device entity was not found in the cache,
                            // and nothing is added.
                            DeviceItem childDevice = CreateDeviceItem(deviceInsideInterfaceModule.Value);
                            if (childDevice != null)
                            {
                                parentInterface.AddChild(childDevice);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Callback called when an entity is removed.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnProxyEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            // Without a proxy there is nothing to reconcile.
            if (Proxy == null)
            {
                return;
            }


            // Each removed Guid is matched first against module children and then against root
            // items.
            foreach (EventInsertData update in e.Updates)
            {
                // Checks in the device children of each interface module to see if it matches.
                var isHandled = false;
                // Every module is searched, because the break below only leaves the inner loop
                // over one module's children.
                foreach (KeyValuePair<Guid, InterfaceModuleItem> pair in m_dictInterfaceModules)
                {
                    foreach (DeviceItem deviceInsideInterfaceModule in pair.Value.Children)
                    {
                        if (deviceInsideInterfaceModule.Guid == update.EntityGuid)
                        {
                            // The break that follows right after removal ends the enumeration of
                            // the Children collection that was just changed.
                            pair.Value.RemoveChild(deviceInsideInterfaceModule.Guid);
                            isHandled = true;
                            break;
                        }
                    }
                }

                // Only Guids that no module held are removed from the root list. Every root item
                // with a matching Guid is dropped, whether a device or a top-level module.
                if (!isHandled)
                {
                    // If not handled, checks the root device list to see if it matches.
                    m_devices.RemoveAll(c => c.Guid == update.EntityGuid);
                }
            }
        }

        /// <summary>
        /// Called when the "Selectedviewmode" dependency property changes.
        /// </summary>
        private void OnSelectedViewModeChanged()
        {
            // Only raises DataRefreshed for listeners. No items are rebuilt here, so TrimName
            // stays as it was set when each item was created.
            TriggerDataRefreshed();
        }

        /// <summary>
        /// Creates the physical view associated with this logical view.
        /// </summary>
        /// <returns>
        /// The view.
        /// </returns>
        public override IConfigurationSubPageView CreateView()
        {
            // A new view is created on each call and bound to the workspace and to this presenter.
            var view = new PeripheralsPageView();
            view.Initialize(Workspace, this);

            return view;
        }

        /// <summary>
        /// Refreshes the data.
        /// </summary>
        public override void RefreshData()
        {
            // Same unit as the tree was built for: existing items are refreshed in place and
            // nothing is added or removed.
            if (Entity != null && Entity.EntityGuid == m_currentAccessControlUnit)
            {
                // RefreshInterfaceModule cascades into child modules and devices, and nested
                // modules also appear in the index themselves.
                if (m_dictInterfaceModules.Any())
                {
                    foreach (KeyValuePair<Guid, InterfaceModuleItem> pair in m_dictInterfaceModules)
                    {
                        RefreshInterfaceModule(pair.Key);
                    }
                }

                // Root devices are refreshed one by one through m_dictRootDevices.
                if (m_dictRootDevices.Any())
                {
                    foreach (KeyValuePair<Guid, DeviceItem> pair in m_dictRootDevices)
                    {
                        RefreshDevice(pair.Key);
                    }
                }
            }
            else
            {
                // Different or new unit: the tree is rebuilt from scratch, with the state showing
                // loading meanwhile.
                State = ModelState.Loading;
                try
                {
                    // The collection and both indexes are cleared together, so no index keeps
                    // items that are no longer shown.
                    m_devices.Clear();
                    m_dictRootDevices.Clear();
                    m_dictInterfaceModules.Clear();

                    // With no unit or no proxy, the tree stays empty and
                    // m_currentAccessControlUnit is not set, so the next call tries a rebuild
                    // again.
                    if (Entity is IBOAccessControlUnit unit && Proxy != null)
                    {
                        // Recorded before building, so later calls refresh in place for this unit.
                        this.m_currentAccessControlUnit = unit.EntityGuid;
                        List<Guid> deviceList = unit.Devices;
                        // All of the unit's devices are prefetched up front, whether they end up
                        // at the root or inside a module.
                        PrefetchDevices(deviceList);
                        // Without modules, every device is a root device and the split below is
                        // not needed.
                        if (unit.InterfaceModules.Count > 0)
                        {
                            List<Guid> interfaceModuleList = unit.InterfaceModules;
                            // Modules are prefetched with child-module data, which
                            // CreateInterfaceModuleItem reads when building nested subtrees.
                            PrefetchInterfaceModules(interfaceModuleList);

                            // rootDeviceList is a copy of unit.Devices, so the Remove calls below
                            // leave the unit's own Devices list whole. Removing a Guid that is not
                            // present is a no-op.
                            List<Guid> rootDeviceList = new List<Guid>(deviceList);
                            // Every listed module removes its own devices from rootDeviceList. For
                            // example, devices {A, B, C} with module M1 holding {B} and a listed
                            // nested M2 holding {C} leave {A} at the root.
                            foreach (Guid identifier in interfaceModuleList)
                            {
                                IBOInterfaceModule extraInterface = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(identifier);
                                if (extraInterface != null)
                                {
                                    // Removes devices that exist in interface module. Ultimately, the root device list will only contain devices that are directly linked to the access control unit.
                                    PrefetchDevices(extraInterface.Devices);
                                    foreach (Guid deviceGuidInsideInterfaceModule in extraInterface.Devices)
                                    {
                                        rootDeviceList.Remove(deviceGuidInsideInterfaceModule);
                                    }

                                    // Only parentless modules are added at the root. Nested ones
                                    // are built under their parent by AddInterfaceModuleItem's
                                    // recursion.
                                    if (extraInterface.ParentInterfaceModule == Guid.Empty)
                                    {
                                        AddInterfaceModuleItem(identifier, extraInterface.ChildInterfaceModules, extraInterface.Devices);
                                    }
                                }
                            }

                            // What remains after removal are devices attached directly to the
                            // unit.
                            foreach (Guid deviceGuid in rootDeviceList)
                            {
                                AddDeviceItem(deviceGuid);
                            }
                        }
                        else
                        {
                            // If there are no interface modules.
                            foreach (Guid deviceGuid in deviceList)
                            {
                                AddDeviceItem(deviceGuid);
                            }
                        }
                    }

                    // Loaded is reached only when the whole build finished without throwing.
                    State = ModelState.Loaded;
                }
                catch (Exception)
                {
                    // Any exception leaves whatever part of the tree was already built and marks
                    // the page as in error.
                    State = ModelState.Error;
                }
            }

            // Raised on every path, refresh, rebuild or error, so listeners redraw each time.
            TriggerDataRefreshed();
        }

        /// <summary>
        /// Apply the changes
        /// </summary>
        public void ApplyConfiguration(IInterfaceModuleDescriptor selectedInterface, InterfaceModuleConfiguration configuration)
        {
            // Collects each entity created or put into edit mode, so all edits are ended together
            // after the whole tree is processed.
            List<IBOEntity> entitiesModified = new List<IBOEntity>();

            // Configure the new interface modules if any.
            Stack<InterfaceModuleConfiguration> stackChildrenInterfaceModule = new Stack<InterfaceModuleConfiguration>();
            // The configuration tree is walked depth-first with a stack. Children are pushed only
            // after their parent is processed, so a new parent already has its Guid when a child
            // reads it.
            stackChildrenInterfaceModule.Push(configuration);

            while (stackChildrenInterfaceModule.Count > 0)
            {
                InterfaceModuleConfiguration interfaceModuleItem = stackChildrenInterfaceModule.Pop();
                // Null entries also come from the as-cast when a child is pushed, and they are
                // skipped.
                if (interfaceModuleItem == null)
                {
                    continue;
                }

                // A module that was never created and is marked for deletion needs no entity. Its
                // children are not pushed either, since the loop continues before that step.
                if (interfaceModuleItem.EntityGuid == Guid.Empty && interfaceModuleItem.ToBeDeleted)
                {
                    // Skip entity id was not created in the first place.
                    continue;
                }

                bool isNewEntity = false;
                IBOInterfaceModule interfaceInfo;
                // An empty Guid means the module is new. The entity is created and its Guid is
                // written back into the configuration so children can reference it.
                if (interfaceModuleItem.EntityGuid == Guid.Empty)
                {
                    isNewEntity = true;

                    interfaceInfo = Proxy.EntityManager.CreateEntity<IBOInterfaceModule>(EntityType.InterfaceModule, true);
                    interfaceModuleItem.EntityGuid = interfaceInfo.EntityGuid;
                }
                else
                {
                    // An existing module is put into edit mode. If it is missing from the cache,
                    // it and its subtree are skipped.
                    interfaceInfo = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(interfaceModuleItem.EntityGuid);
                    if (interfaceInfo == null)
                    {
                        continue;
                    }

                    interfaceInfo.BeginEdit();
                }

                // New entities are not put into edit mode, yet they are still listed here and get
                // EndEdit with the rest.
                entitiesModified.Add(interfaceInfo);

                // Sets basic information
                interfaceInfo.Unit = EntityGuid;
                // The module is tied to the page's unit and takes the configured interface type.
                interfaceInfo.InterfaceType = interfaceModuleItem.InterfaceType;

                // Set Datastore ownership on Interface
                IBOAccessControlUnit unitEntity = Entity as IBOAccessControlUnit;
                if (unitEntity != null)
                {
                    // The unit's master owner, if it has one, is added as an owner of the module.
                    var f_owner = unitEntity.Owners.ToList().FirstOrDefault(item => item.Master);
                 
                    if (f_owner != null)
                        interfaceInfo.AddOwner(f_owner);
                }

                // Sets parent information
                if (interfaceModuleItem.ParentInterfaceModule != null)
                {
                    // Uses the parent configuration's Guid, which is already set for new parents
                    // because parents are processed before children.
                    interfaceInfo.ParentInterfaceModule = interfaceModuleItem.ParentInterfaceModule.EntityGuid;
                }

                // Sets base xml informaiton
                InterfaceModuleXml baseXml = InterfaceModuleXml.Deserialize(interfaceInfo.XmlInfo);
                if (baseXml != null)
                {
                    // Deletion overrides creation: a module marked for deletion gets ToBeCreated
                    // false and ToBeDeleted true. A new module gets ToBeCreated true, and an
                    // edited existing one keeps its flags.
                    baseXml.SecurityCenterHasOwnership = true;
                    if (interfaceModuleItem.ToBeDeleted)
                    {
                        baseXml.ToBeCreated = false;
                        baseXml.ToBeDeleted = true;
                    }
                    else if (isNewEntity)
                    {
                        baseXml.ToBeCreated = true;
                    }
                    interfaceInfo.XmlInfo = baseXml.Serialize();
                }

                // Sets specific xml informaiton
                if (interfaceModuleItem.SpecificXml != null && !interfaceModuleItem.ToBeDeleted)
                {
                    // Specific XML is not written for a module that is being deleted.
                    interfaceInfo.SpecificXmlObject = interfaceModuleItem.SpecificXml;
                }

                // Sets name
                if (AccessControlInterfaceTypeHelper.MercuryBusInterfaceTypes.Contains(interfaceModuleItem.InterfaceType))
                {
                    // Bus modules get the physical name "Mercury <type description>
                    // (<ChannelIpPort>)". Nothing is renamed when the specific XML is not bus XML.
                    MercuryBusBaseXml busXml = interfaceModuleItem.SpecificXml as MercuryBusBaseXml;
                    if (busXml != null)
                    {
                        var newPhysicalName = string.Format("{0} {1} ({2})", "Mercury", interfaceModuleItem.InterfaceType.GetDescription(), busXml.ChannelIpPort);
                        if (interfaceInfo.PhysicalName != newPhysicalName)
                        {
                            // When the physical name changes, Name follows it only if the current
                            // physical name equals the configured interface name, or both are
                            // blank. For example, a name that still equals the old physical name
                            // becomes the new one, and a custom name is kept.
                            if (interfaceInfo.PhysicalName == interfaceModuleItem.InterfaceName || (string.IsNullOrWhiteSpace(interfaceInfo.PhysicalName) && string.IsNullOrWhiteSpace(interfaceModuleItem.InterfaceName)))
                            {
                                interfaceInfo.Name = newPhysicalName;
                            }
                            else
                            {
                                interfaceInfo.Name = interfaceModuleItem.InterfaceName;
                            }

                            interfaceInfo.PhysicalName = newPhysicalName;
                        }
                        else
                        {
                            // Physical name unchanged: Name is set straight from the configured
                            // interface name.
                            interfaceInfo.Name = interfaceModuleItem.InterfaceName;
                        }
                    }
                }
                else if (AccessControlInterfaceTypeHelper.MercurySerialInterfaceTypes.Contains(interfaceModuleItem.InterfaceType) &&
                        interfaceModuleItem.ParentInterfaceModule != null &&
                        AccessControlInterfaceTypeHelper.MercuryBusInterfaceTypes.Contains(interfaceModuleItem.ParentInterfaceModule.InterfaceType))
                {
                    // Serial modules directly under a bus module get "<type> (<port text> - <IP or
                    // address>)". The port value is cast to MercuryPort and turned into text.
                    MercuryInterfaceXml mercuryInterfaceXml = interfaceModuleItem.SpecificXml as MercuryInterfaceXml;
                    if (mercuryInterfaceXml != null)
                    {
                        string newPhysicalName;
                        MercuryIPInterfaceXml mercuryIPInterfaceXml = mercuryInterfaceXml as MercuryIPInterfaceXml;
                        // IP XML is a subtype of MercuryInterfaceXml here. Its IPAddress is used
                        // instead of the plain Address.
                        if (mercuryIPInterfaceXml != null)
                        {
                            newPhysicalName = string.Format("{0} ({1} - {2})",
                                interfaceModuleItem.InterfaceType.GetDescription(), EnumToTextConverter.ConvertEnumToText((MercuryPort)mercuryInterfaceXml.Port), mercuryIPInterfaceXml.IPAddress);
                        }
                        else
                        {
                            newPhysicalName = string.Format("{0} ({1} - {2})",
                                interfaceModuleItem.InterfaceType.GetDescription(), EnumToTextConverter.ConvertEnumToText((MercuryPort)mercuryInterfaceXml.Port), mercuryInterfaceXml.Address);
                        }

                        if (interfaceInfo.PhysicalName != newPhysicalName)
                        {
                            // Same renaming rule as for bus modules: a name that still tracks the
                            // physical name follows it, and a custom name is kept.
                            if (interfaceInfo.PhysicalName == interfaceModuleItem.InterfaceName || (string.IsNullOrWhiteSpace(interfaceInfo.PhysicalName) && string.IsNullOrWhiteSpace(interfaceModuleItem.InterfaceName)))
                            {
                                interfaceInfo.Name = newPhysicalName;
                            }
                            else
                            {
                                interfaceInfo.Name = interfaceModuleItem.InterfaceName;
                            }
                            interfaceInfo.PhysicalName = newPhysicalName;
                        }
                        else
                        {
                            interfaceInfo.Name = interfaceModuleItem.InterfaceName;
                        }
                    }
                }
                else if (interfaceModuleItem.ParentInterfaceModule != null &&
                    AccessControlInterfaceTypeHelper.MercurySerialInterfaceTypes.Contains(interfaceModuleItem.ParentInterfaceModule.InterfaceType))
                {
                    // Modules under a serial module get "<type> - <address>". Modules that match
                    // none of the three branches keep their Name and PhysicalName.
                    MercuryInterfaceXml mercuryInterfaceXml = interfaceModuleItem.SpecificXml as MercuryInterfaceXml;
                    if (mercuryInterfaceXml != null)
                    {
                        var newPhysicalName = string.Format("{0} - {1}",
                                interfaceModuleItem.InterfaceType.GetDescription(), mercuryInterfaceXml.Address);
                        if (interfaceInfo.PhysicalName != newPhysicalName)
                        {
                            // Same renaming rule again for this branch.
                            if (interfaceInfo.PhysicalName == interfaceModuleItem.InterfaceName || (string.IsNullOrWhiteSpace(interfaceInfo.PhysicalName) && string.IsNullOrWhiteSpace(interfaceModuleItem.InterfaceName)))
                            {
                                interfaceInfo.Name = newPhysicalName;
                            }
                            else
                            {
                                interfaceInfo.Name = interfaceModuleItem.InterfaceName;
                            }

                            interfaceInfo.PhysicalName = newPhysicalName;
                        }
                        else
                        {
                            interfaceInfo.Name = interfaceModuleItem.InterfaceName;
                        }
                    }
                }

                // Each child gets a link to this configuration as its parent before it is pushed,
                // which the parent-Guid step and the naming branches read when the child is
                // popped.
                foreach (var child in interfaceModuleItem.ChildInterfaceModules)
                {
                    child.ParentInterfaceModule = interfaceModuleItem;
                    stackChildrenInterfaceModule.Push(child as InterfaceModuleConfiguration);
                }
            }

            // Edits are ended in processing order, parents before their children, and the change
            // is announced once. Nothing is announced when no entity was touched.
            if (entitiesModified.Count > 0)
            {
                foreach (var entity in entitiesModified)
                {
                    entity.EndEdit();
                }

                FireConfigurationChanged();
            }
        }


        /// <summary>
        /// Called when this model is in read only mode.
        /// </summary>
        /// <param name="isReadOnly">Describes whether or not the page should be updated to read only mode.</param>
        protected override void SetReadOnly(bool isReadOnly)
        {
            // Stored in a dependency property, so the view can bind its editing state to it.
            PageIsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Subscribe to the Proxy events.
        /// </summary>
        protected override void SubscribeProxy()
        {
            // The base subscriptions come first. The add and remove handlers are attached only
            // when a proxy exists.
            base.SubscribeProxy();
            if (Proxy != null)
            {
                // These two handlers keep the tree patched between full refreshes.
                Proxy.EntityManager.EntityAdded += OnProxyEntityAdded;
                Proxy.EntityManager.EntityRemoved += OnProxyEntityRemoved;
            }
        }
        /// <summary>
        /// Unsubscribes from the Proxy events.
        /// </summary>
        protected override void UnsubscribeProxy()
        {
            // Mirrors SubscribeProxy, so each handler added there is removed here when the proxy
            // is still set.
            base.UnsubscribeProxy();
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityAdded -= OnProxyEntityAdded;
                Proxy.EntityManager.EntityRemoved -= OnProxyEntityRemoved;
            }
        }

        /// <summary>
        /// Adds a device item to the ObservableCollection if it does not exist.
        /// </summary>
        /// <param name="deviceGuid">Guid of the device entity.</param>
        private void AddDeviceItem(Guid deviceGuid)
        {
            // A device already in the root index is ignored, so repeated additions do not
            // duplicate rows.
            if (!m_dictRootDevices.ContainsKey(deviceGuid))
            {
                DeviceItem deviceItem = CreateDeviceItem(deviceGuid);
                if (null != deviceItem)
                {
                    // The collection and the index are updated together, then the item is
                    // refreshed to replace its initial state text.
                    m_devices.Add(deviceItem);
                    m_dictRootDevices.Add(deviceGuid, deviceItem);
                    RefreshDevice(deviceGuid);
                }
            }
        }

        /// <summary>
        /// Adds an interface module item to the ObservableCollection if it does not exist.
        /// </summary>
        /// <param name="interfaceModuleGuid">Guid of the interface module.</param>
        /// <param name="childInterfaceModules">List of child interface modules.</param>
        /// <param name="deviceGuids">List of device guids within the interface module.</param>
        private void AddInterfaceModuleItem(Guid interfaceModuleGuid, IList<Guid> childInterfaceModules, IList<Guid> deviceGuids)
        {
            // A null result means the module is already tracked or could not be built, and nothing
            // is added.
            InterfaceModuleItem interfaceModuleItem = CreateInterfaceModuleItem(interfaceModuleGuid, childInterfaceModules, deviceGuids);
            if (null != interfaceModuleItem)
            {
                // Only the top-level module is added here. Its nested modules were registered
                // while its subtree was built.
                m_devices.Add(interfaceModuleItem);
                m_dictInterfaceModules.Add(interfaceModuleItem.Guid, interfaceModuleItem);
                // The refresh cascades to every child module and device in the new subtree.
                RefreshInterfaceModule(interfaceModuleItem.Guid);
            }
        }

        /// <summary>
        /// Creates a device item by reading the device entity from the proxy.
        /// </summary>
        /// <param name="deviceGuid">Device guid.</param>
        /// <returns>DeviceItem.</returns>
        private DeviceItem CreateDeviceItem(Guid deviceGuid)
        {
            // Returns null when the device is not in the entity cache, and callers then skip it.
            IBODevice deviceEntity = Proxy.EntityManager.GetEntity<IBODevice>(deviceGuid);
            if (deviceEntity != null)
            {
                var deviceItem = new DeviceItem(Proxy, deviceGuid);
                deviceItem.PhysicalName = deviceEntity.PhysicalName;
                deviceItem.DeviceType = deviceEntity.DeviceType;
                // A placeholder state until RefreshDevice computes the real one.
                deviceItem.DeviceState = TLanguage.GetString(8156);
                // TrimName is fixed when the item is created, from the view mode at that moment.
                deviceItem.TrimName = SelectedViewMode == ViewMode.Hierarchical;
                return deviceItem;
            }

            return null;
        }

        /// <summary>
        /// Creates an interface module item by reading the device entity from the proxy.
        /// </summary>
        /// <param name="interfaceModuleGuid">Guid of the interface module.</param>
        /// <param name="childInterfaceModules">List of child interface module guids within this interface module.</param>
        /// <param name="deviceGuids">List of device guids within the interface module.</param>
        /// <returns>InterfaceModuleItem.</returns>
        private InterfaceModuleItem CreateInterfaceModuleItem(Guid interfaceModuleGuid, IEnumerable<Guid> childInterfaceModules, IEnumerable<Guid> deviceGuids)
        {
            // The index check is the only guard against duplicates. A tracked module returns null,
            // and so does its whole subtree.
            if (!m_dictInterfaceModules.ContainsKey(interfaceModuleGuid))
            {
                // Devices are added as children first, then child modules, recursing through
                // ChildInterfaceModules to any depth.
                var interfaceModuleItem = new InterfaceModuleItem(Proxy, interfaceModuleGuid);

                foreach (Guid deviceGuidInsideInterfaceModule in deviceGuids)
                {
                    // Devices missing from the cache are skipped silently.
                    DeviceItem deviceInInterfaceItem = CreateDeviceItem(deviceGuidInsideInterfaceModule);
                    if (deviceInInterfaceItem != null)
                    {
                        interfaceModuleItem.AddChild(deviceInInterfaceItem);
                    }
                }

                foreach (Guid extraInterfaceModuleGuid in childInterfaceModules)
                {
                    // A child module missing from the cache is skipped along with its subtree.
                    IBOInterfaceModule childInterfaceEntity = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(extraInterfaceModuleGuid);
                    if (childInterfaceEntity != null)
                    {
                        InterfaceModuleItem childInterface = CreateInterfaceModuleItem(extraInterfaceModuleGuid, childInterfaceEntity.ChildInterfaceModules, childInterfaceEntity.Devices);
                        if (childInterface != null)
                        {
                            interfaceModuleItem.AddChild(childInterface);
                            // Nested modules are registered here. The module built at the top of
                            // the call is registered by its caller instead.
                            m_dictInterfaceModules.Add(childInterface.Guid, childInterface);
                        }
                    }
                }

                return interfaceModuleItem;
            }

            // Null is returned only when the module was already tracked.
            return null;
        }

        /// <summary>
        /// Gets the Guid of the associated entity of the device through the access point.
        /// </summary>
        /// <param name="deviceGuid">The device Guid.</param>
        /// <returns>Associated entity guids. If the device is not linked to an associated entity, returns an empty list.</returns>
        private IList<Guid> GetAssociatedToDeviceGuid(Guid deviceGuid)
        {
            // Each access point contributes at most one entity: its Door if set, else its Zone,
            // else its Area, else its Elevator, in that order.
            var associatedEntities = new List<Guid>();

            // A device missing from the cache gives an empty list.
            IBODevice deviceEntity = Proxy.EntityManager.GetEntity<IBODevice>(deviceGuid);
            if (deviceEntity != null)
            {
                foreach (Guid accessPointGuid in deviceEntity.AccessPoint)
                {
                    IBOAccessPoint accessPointEntity = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);
                    if (accessPointEntity != null)
                    {
                        if (accessPointEntity.Door != Guid.Empty)
                        {
                            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(accessPointEntity.Door);
                            // The referenced entity must exist and have the expected type. The
                            // Contains check drops duplicates, so two access points on the same
                            // door give one entry.
                            if (entity != null && entity.Type == EntityType.Door && !associatedEntities.Contains(entity.EntityGuid))
                            {
                                associatedEntities.Add(entity.EntityGuid);
                            }
                        }
                        else if (accessPointEntity.Zone != Guid.Empty)
                        {
                            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(accessPointEntity.Zone);
                            if (entity != null && entity.Type == EntityType.Zone && !associatedEntities.Contains(entity.EntityGuid))
                            {
                                associatedEntities.Add(entity.EntityGuid);
                            }
                        }
                        else if (accessPointEntity.Area != Guid.Empty)
                        {
                            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(accessPointEntity.Area);
                            if (entity != null && entity.Type == EntityType.Area && !associatedEntities.Contains(entity.EntityGuid))
                            {
                                associatedEntities.Add(entity.EntityGuid);
                            }
                        }
                        else if (accessPointEntity.Elevator != Guid.Empty)
                        {
                            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(accessPointEntity.Elevator);
                            if (entity != null && entity.Type == EntityType.Elevator && !associatedEntities.Contains(entity.EntityGuid))
                            {
                                associatedEntities.Add(entity.EntityGuid);
                            }
                        }
                    }
                }
            }

            // The list may be empty but is never null, so callers can call Any() on it directly.
            return associatedEntities;
        }

        /// <summary>
        /// Prefetches a list of devices.
        /// </summary>
        /// <param name="deviceGuids">List of device guids to prefetch.</param>
        private void PrefetchDevices(IList<Guid> deviceGuids)
        {
            // Loads status, entity, child-entity and associated-entity data for each device, which
            // RefreshDevice and CreateDeviceItem read.
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, deviceGuids, EntityType.Device, ValidFlags.Status | ValidFlags.Entity | ValidFlags.ChildEntity | ValidFlags.AssociatedEntitiesMask);
            var accessPoints = new List<Guid>();

            foreach (Guid deviceGuid in deviceGuids)
            {
                // The doors, zones, areas or elevators the device is tied to are gathered here,
                // despite the variable name.
                IList<Guid> associatedDevicesGuid = GetAssociatedToDeviceGuid(deviceGuid);
                if (associatedDevicesGuid.Any())
                {
                    accessPoints.AddRange(associatedDevicesGuid);
                }
            }

            if (accessPoints.Count > 0)
            {
                // Those associated entities are prefetched in one batch, without an entity type
                // filter.
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, accessPoints, ValidFlags.ChildEntity | ValidFlags.AssociatedEntitiesMask);
            }
        }

        /// <summary>
        /// Prefetches a list of interface modules.
        /// </summary>
        /// <param name="interfaceModuleGuids">List of interface modules guids to prefetch.</param>
        private void PrefetchInterfaceModules(IList<Guid> interfaceModuleGuids)
        {
            // Loads entity, child-entity and child-module data, which the recursive tree build and
            // refresh read.
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, interfaceModuleGuids, EntityType.InterfaceModule, ValidFlags.Entity | ValidFlags.ChildEntity | ValidFlags.ChildInterfaceModule);
        }

        /// <summary>
        /// Refreshes (reprocess) a device item and updates it's state.
        /// </summary>
        /// <param name="deviceGuid">The device Guid.</param>
        private void RefreshDevice(Guid deviceGuid)
        {
            // An empty module Guid means the root device index is tried first.
            RefreshDevice(Guid.Empty, deviceGuid);
        }

        /// <summary>
        /// Refreshes (reprocess) a device item and updates it's state.
        /// </summary>
        /// <param name="interfaceModuleGuid">The interface module Guid.</param>
        /// <param name="deviceGuid">The device Guid.</param>
        private void RefreshDevice(Guid interfaceModuleGuid, Guid deviceGuid)
        {
            // Nothing is refreshed unless the page shows a unit and a proxy is available.
            IBOAccessControlUnit rootEntity = Entity as IBOAccessControlUnit;
            if (rootEntity != null && Proxy != null)
            {
                DeviceItem deviceItemToRefresh = null;
                // The root index is consulted only when no module was given.
                if (interfaceModuleGuid == Guid.Empty)
                {
                    m_dictRootDevices.TryGetValue(deviceGuid, out deviceItemToRefresh);
                }

                // If the device is not root device, it might be part of an interface module.
                if (deviceItemToRefresh == null)
                {
                    // Every module's children are searched with no early exit, so when a Guid is
                    // found more than once the last match is used.
                    foreach (KeyValuePair<Guid, InterfaceModuleItem> pair in m_dictInterfaceModules)
                        foreach (DeviceItem deviceInInterfaceItem in pair.Value.Children)
                            if (deviceInInterfaceItem.Guid == deviceGuid)
                                deviceItemToRefresh = deviceInInterfaceItem;
                }

                if (deviceItemToRefresh != null)
                {
                    // Old associations are cleared first so a device that lost its door or zone
                    // shows none.
                    deviceItemToRefresh.ClearAssociatedTo();
                    deviceItemToRefresh.Update();

                    IBODevice deviceEntity = Proxy.EntityManager.GetEntity<IBODevice>(deviceItemToRefresh.Guid);
                    if (deviceEntity != null)
                    {
                        // Get the associated entity.
                        IList<Guid> associatedToDevices = GetAssociatedToDeviceGuid(deviceEntity.EntityGuid);
                        // Only a non-empty list is added. The association stays cleared otherwise.
                        if (associatedToDevices.Any())
                        {
                            deviceItemToRefresh.AddAssociatedTo(associatedToDevices);
                        }

                        deviceItemToRefresh.PhysicalName = deviceEntity.PhysicalName;
                        // Stays Unspecified when the device has no module or the module is not in
                        // the cache.
                        var parentInterfaceType = AccessControlInterfaceType.Unspecified;

                        // The parent module's type is read here because it decides below whether a
                        // reader gets a description.
                        var parentInterface = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(deviceEntity.InterfaceModule);
                        if (parentInterface != null)
                        {
                            parentInterfaceType = parentInterface.InterfaceType;
                        }

                        // The displayed state and description depend on the device type. Other
                        // types keep the state and description they had.
                        switch (deviceEntity.DeviceType)
                        {
                            case DeviceType.Input:
                            case DeviceType.Supervised:
                                // For inputs and supervised inputs, the IsDisabled flag wins over
                                // running state, and running state wins over the input state text.
                                if (deviceEntity.IsDisabled)
                                {
                                    deviceItemToRefresh.DeviceState = TLanguage.GetString(10821);
                                }
                                else if (deviceEntity.RunningState == RunningState.Disabled || deviceEntity.InputState == InputState.NotAvailable)
                                {
                                    deviceItemToRefresh.DeviceState = TLanguage.GetString(708);
                                }
                                else
                                {
                                    deviceItemToRefresh.DeviceState = EnumToTextConverter.ConvertEnumToText(deviceEntity.InputState);
                                }
                                deviceItemToRefresh.Description = AccessControlDeviceHelper.GetInputContactType(Proxy, deviceEntity);
                                break;
                            case DeviceType.Reader:
                                // IsDisabled gives string 10821. Otherwise a disabled running
                                // state gives 708, and anything else gives 1579.
                                deviceItemToRefresh.DeviceState = deviceEntity.IsDisabled ? TLanguage.GetString(10821) : TLanguage.GetString(deviceEntity.RunningState == RunningState.Disabled ? 708 : 1579);
                                // Readers under a Wiegand or Vertx network device module keep
                                // their existing description. All other readers show their reader
                                // type.
                                if (parentInterfaceType != AccessControlInterfaceType.Wiegand_Network_Device && parentInterfaceType != AccessControlInterfaceType.Vertx_Network_Device)
                                {
                                    var readerType = AccessControlDeviceHelper.GetReaderType(Proxy, deviceEntity);
                                    deviceItemToRefresh.Description = string.Format("{0}: {1}", TLanguage.GetString(3360), readerType);
                                }
                                break;
                            case DeviceType.Output:
                                if (deviceEntity.RunningState == RunningState.Disabled)
                                {
                                    deviceItemToRefresh.DeviceState = TLanguage.GetString(708);
                                }
                                else
                                {
                                    // The live output state is shown only for the listed extension
                                    // types. The others show the same placeholder text set at
                                    // creation.
                                    switch (rootEntity.ExtensionType)
                                    {
                                        case (byte)AccessControlExtensionsType.Vertx:
                                        case (byte)AccessControlExtensionsType.VertxV1000:
                                        case (byte)AccessControlExtensionsType.VertxV2000:
                                        case (byte)AccessControlExtensionsType.NetworkDevice:
                                            deviceItemToRefresh.DeviceState = EnumToTextConverter.ConvertEnumToText(deviceEntity.OutputState);
                                            break;
                                        default:
                                            deviceItemToRefresh.DeviceState = TLanguage.GetString(8156);
                                            break;
                                    }
                                }
                                deviceItemToRefresh.Description = TLanguage.GetString(832);

                                break;
                            default:
                                // Not supported.
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes (reprocess) the interface module item.
        /// </summary>
        /// <param name="interfaceModuleGuid">The interface module Guid.</param>
        private void RefreshInterfaceModule(Guid interfaceModuleGuid)
        {
            // Only modules in the index are refreshed. An untracked Guid does nothing.
            if (this.Entity is IBOAccessControlUnit && Proxy != null && m_dictInterfaceModules.TryGetValue(interfaceModuleGuid, out InterfaceModuleItem interfaceModuleItemToRefresh))
            {
                interfaceModuleItemToRefresh.Update();

                // The state text defaults to string 4543 and switches to 4540 only when the module
                // entity reports Running.
                string onlineString = TLanguage.GetString(4543);
                string moduleState = string.Empty;

                if (Proxy != null)
                {
                    var interfaceModuleEntity = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(interfaceModuleGuid);
                    if (interfaceModuleEntity != null)
                    {
                        interfaceModuleItemToRefresh.PhysicalName = interfaceModuleEntity.PhysicalName;

                        // The description is replaced only when the status XML parses and has a
                        // non-empty synced count. Otherwise the previous description stays.
                        var childInterfaceModuleInfo = MercuryEPStatusXml.Deserialize(interfaceModuleEntity.Status);
                        if (childInterfaceModuleInfo != null && !string.IsNullOrEmpty(childInterfaceModuleInfo.TotalCredentialsSynced))
                        {
                            interfaceModuleItemToRefresh.Description = string.Format(TLanguage.GetString(12371), childInterfaceModuleInfo.TotalCredentialsSynced);
                        }

                        var baseXml = InterfaceModuleXml.Deserialize(interfaceModuleEntity.XmlInfo);
                        if (baseXml != null)
                        {
                            // A pending deletion takes precedence over a pending creation as the
                            // state suffix.
                            if (baseXml.ToBeDeleted)
                            {
                                moduleState = TLanguage.GetString(11918);
                            }
                            else if (baseXml.ToBeCreated)
                            {
                                moduleState = TLanguage.GetString(11919);
                            }
                        }

                        if (interfaceModuleEntity.Running)
                        {
                            onlineString = TLanguage.GetString(4540);
                        }
                    }
                }

                // For example, a running module pending creation shows "<text 4540> (<text
                // 11919>)", and one with no pending flag shows just "<text 4540>".
                interfaceModuleItemToRefresh.DeviceState = string.IsNullOrEmpty(moduleState) ? onlineString : $"{onlineString} ({moduleState})";

                // Children are refreshed recursively: module items recurse here, and device items
                // go through RefreshDevice with this module's Guid.
                foreach (DeviceItem deviceItem in interfaceModuleItemToRefresh.Children)
                {
                    if (deviceItem.Type == EntityType.InterfaceModule)
                    {
                        RefreshInterfaceModule(deviceItem.Guid);
                    }
                    else
                    {
                        RefreshDevice(interfaceModuleGuid, deviceItem.Guid);
                    }
                }
            }
        }

        /// <summary>
        /// Called when the DependencyProperty changed.
        /// </summary>
        /// <param name="d">The sender of the event.</param>
        /// <param name="e">The event of the dependency property changed.</param>
        private static void OnPropertySelectedViewModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Static callback from the dependency property metadata, forwarded to the instance
            // whose value changed.
            if (d is PeripheralsPagePresenter instance)
            {
                instance.OnSelectedViewModeChanged();
            }
        }

        /// <summary>
        /// Triggers the data refreshed event to indicate that this model has been updated.
        /// </summary>
        private void TriggerDataRefreshed()
        {
            // The null-conditional call makes raising the event a no-op when nobody is subscribed.
            DataRefreshed?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The list of root devices. This list does not contains devices that are under interface modules.
        /// </summary>
        public ReadOnlyObservableCollection<DeviceItem> Devices
        {
            // Besides root devices, the collection also holds the top-level interface module
            // items.
            get
            {
                return m_devicesReadOnly;
            }
        }


        /// <summary>Gets the priority.</summary>
        public override int Priority
        {
            get
            {
                return 1400;
            }
        }

        /// <summary>
        /// The flags this page declares it monitors: display name, activation and status combined.
        /// </summary>
        protected override Lantedor.Synergis.Common.Enumerations.ValidFlags MonitoredValidFlags => Lantedor.Synergis.Common.Enumerations.ValidFlags.DisplayName|Lantedor.Synergis.Common.Enumerations.ValidFlags.Activation|Lantedor.Synergis.Common.Enumerations.ValidFlags.Status;

        /// <summary>
        /// Gets or sets the DependencyProperty for ViewMode.
        /// </summary>
        public ViewMode SelectedViewMode
        {
            // Defaults to Hierarchical. Setting it triggers OnPropertySelectedViewModeChanged
            // through the property metadata.
            get { return (ViewMode)GetValue(SelectedViewModeProperty); }
            set { SetValue(SelectedViewModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets if the access control unit supports Interface Module configuration.
        /// </summary>
        public bool SupportsInterfaceModuleConfiguration
        {
            // Written by OnEntityGuidChanged from the unit type, its firmware version and the
            // role's compatibility mode.
            get { return (bool)GetValue(SupportsInterfaceModuleConfigurationProperty); }
            set { SetValue(SupportsInterfaceModuleConfigurationProperty, value); }
        }

        /// <summary>
        /// Indicate if this dialog is read only or not (if the entity has been archived)
        /// </summary>
        public bool PageIsReadOnly
        {
            // Written only by SetReadOnly.
            get { return (bool)GetValue(PageIsReadOnlyProperty); }
            set { SetValue(PageIsReadOnlyProperty, value); }
        }


        #endregion

    }
}
