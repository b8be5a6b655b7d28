using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lantedor.IntrusionDetection.Module.Dialogs;
using Lantedor.IntrusionDetection.Module.EntityItems;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Platform.Windows.Controls.Dialogs;
using Lantedor.Platform.Windows.Controls.Naming;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Extensions;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Security.Definitions;
using Lantedor.Sentinel.Windows.Controls;
using Lantedor.Synergis.Common.Config.Internal;
using Lantedor.Synergis.Common.DataSet.SpecializedField;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Field;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Devices.HardwareAgnostic.OutputDevice;
using Lantedor.Synergis.Routables.Entities.Events;
using Lantedor.Synergis.Windows.Controls;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.Windows.Data;
using Lantedor.Workspace;

namespace Lantedor.IntrusionDetection.Module.Configurations
{
    [EntityConfigurationSubPage(EntityType.IntrusionUnit)]
    internal sealed class PeripheralsPagePresenter : ConfigurationSubPagePresenter
    {
        #region Fields

        /// <summary>
        /// Rows shown on the page, in the order the unit lists its devices; m_devicesMap must
        /// always hold exactly the same items keyed by device id.
        /// </summary>
        private readonly ObservableCollection<IntrusionDeviceItem> m_devices = new ObservableCollection<IntrusionDeviceItem>();

        /// <summary>
        /// Lookup from device id to its row, so invalidation and removal events find a row without
        /// scanning the list; kept in step with m_devices by every add, remove and clear.
        /// </summary>
        private readonly Dictionary<Guid, IntrusionDeviceItem> m_devicesMap = new Dictionary<Guid, IntrusionDeviceItem>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets the Intrusion devices observable collection
        /// </summary>
        public ReadOnlyObservableCollection<IntrusionDeviceItem> Devices
        {
            get
            {
                // A new read-only wrapper is built on each get, but it still reflects later
                // changes to m_devices, so bindings see adds and removes.
                return new ReadOnlyObservableCollection<IntrusionDeviceItem>(m_devices);
            }
        }

        /// <summary>
        /// Gets the display order for when multiple presenters are shown
        /// </summary>
        public override int Priority
        {
            get
            {
                // Sort key among configuration sub-pages; changing it moves the tab relative to
                // the other pages.
                return 1400;
            }
        }

        /// <summary>
        /// Gets an image representing this configuration page
        /// </summary>
        public override System.Windows.Media.ImageSource TabImage
        {
            get
            {
                return Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.Hardware);
            }
        }

        /// <summary>
        /// Valid flags when loading config
        /// </summary>
        protected override Lantedor.Synergis.Common.Enumerations.ValidFlags MonitoredValidFlags
        {
            // The entity is loaded with both config and status, since the rows show device status
            // as well as settings.
            get { return ValidFlags.Config | ValidFlags.Status; }
        }

        private bool IsPhysicalNameVisible
        {
            get { return (bool)GetValue(IsPhysicalNameVisibleProperty); }
            set { SetValue(IsPhysicalNameVisibleProperty, value); }
        }

        /// <summary>
        /// Always reset to false by RefreshData.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsPhysicalNameVisibleProperty =
            System.Windows.DependencyProperty.Register("IsPhysicalNameVisible", typeof(bool), typeof(PeripheralsPagePresenter),
                new System.Windows.PropertyMetadata(false));
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PeripheralsPagePresenter"/> class.
        /// </summary>
        public PeripheralsPagePresenter()
        {
            Name = Lantedor.Sentinel.Resources.TLanguage.GetString(0x13DE);
            Icon = Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.Hardware);
        }

        /// <summary>
        /// Call back invalidation - this is called when other entities get invalidated
        /// </summary>
        /// <param name="update">EntityUpdateData</param>
        /// <param name="isLocalUpdate">If true, the update was issued locally</param>
        /// <param name="isLast">Whether this is the last update before the device is closed</param>
        protected override void OnOtherEntityInvalidated(Lantedor.Synergis.Routables.Events.EventUpdateData update, bool isLocalUpdate, bool isLast)
        {
            base.OnOtherEntityInvalidated(update, isLocalUpdate, isLast);

            // Only intrusion devices already listed are refreshed; invalidations for any other
            // entity are ignored here.
            if (update.EntityType == Lantedor.Synergis.Common.Enumerations.EntityType.IntrusionDevice && m_devicesMap.ContainsKey(update.EntityGuid))
            {
                var item = m_devicesMap[update.EntityGuid];
                if (item != null)
                {
                    item.UpdateStatus();
                }
            }
        }

        /// <summary>
        /// Called when an entity was removed from the proxy
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The arguments that contain the data we are interested in</param>
        private void OnProxyEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            // The removal handler may be raised off the UI thread, so the collection and map are
            // changed only inside this action on the dispatcher.
            Action action = () =>
            {
                foreach (var data in e.Updates)
                {
                    // Ids not in the map are skipped, so a removal already handled, or one for a
                    // device of another unit, does nothing.
                    if (data.EntityType == Lantedor.Synergis.Common.Enumerations.EntityType.IntrusionDevice && m_devicesMap.ContainsKey(data.EntityGuid))
                    {
                        var item = m_devicesMap[data.EntityGuid];
                        // The row leaves the bound list and the map together so the two never
                        // disagree.
                        m_devices.Remove(item);
                        m_devicesMap.Remove(data.EntityGuid);
                    }
                }
            };
            
            // The list is updated on the dispatcher thread
            Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Returns a new instance of the ConfigurationSubPageView subclass
        /// </summary>
        public override IConfigurationSubPageView CreateView()
        {
            // Follow the convention - create an instance of your view and return it
            return new PeripheralsPage();
        }

        /// <summary>
        /// Edit the given item
        /// </summary>
        /// <param name="item">The item</param>
        public void EditDevice(IntrusionDeviceItem item)
        {
            Guard.ArgumentNotNull(item, "item");
            // The dialog is disposed on every path, including cancel and exceptions thrown while
            // it is shown.
            using (var dlg = this.CreateDeviceWindow(item.Device))
            {
                dlg.Initialize(Workspace);
                dlg.Owner = Workspace.ActiveMonitor.Window;
                // ShowDialog blocks until the editor closes; a null or false result means cancel
                // and nothing is saved.
                bool? result = dlg.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    // Save first, then announce the change, then refresh the row's status from the
                    // saved device.
                    dlg.SaveData();
                    FireConfigurationChanged();
                    item.UpdateStatus();
                }
            }
        }

        /// <summary>
        /// Edit the given items
        /// </summary>
        /// <param name="items">List of items</param>
        public void EditDevices(IEnumerable<IntrusionDeviceItem> items)
        {
            Guard.ArgumentNotNull(items, "items");

            // Materialised once so the same items get both the editor and the status refresh; an
            // empty sequence reaches CreateDeviceWindow, which indexes the first element.
            var itemsArray = items as IntrusionDeviceItem[] ?? items.ToArray();
            using (var dlg = this.CreateDeviceWindow(itemsArray.Select(item => item.Device)))
            {
                dlg.Initialize(Workspace);
                dlg.Owner = Workspace.ActiveMonitor.Window;
                bool? result = dlg.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    dlg.SaveData();
                    FireConfigurationChanged();
                    Array.ForEach(itemsArray, item => item.UpdateStatus());
                }
            }
        }

        /// <summary>
        /// Refreshes the page after a save when entity is in the datastore.
        /// </summary>
        public override void RefreshData()
        {
            // Both collections are cleared together and rebuilt from the entity, so any row for a
            // device that no longer exists is dropped.
            m_devices.Clear();
            m_devicesMap.Clear();
            IsPhysicalNameVisible = false;
            var entity = (Entity as IBOSupportDevices);

            if (entity != null)
            {
                // An entity that does not support devices, or has no device list, leaves the page
                // empty.
                var devices = entity.Devices;
                if (devices != null)
                {
                    // Prefetch all devices
                    PrefetchDevices(devices);

                    // Fill the list
                    foreach (var doorGuid in devices)
                    {
                        // Devices that cannot be resolved are skipped rather than shown as blank
                        // rows.
                        var door = Proxy.EntityManager.GetEntity<IBODevice>(doorGuid);
                        if (door != null)
                        {
                            var item = new IntrusionDeviceItem(Proxy, door);
                            m_devices.Add(item);                            
                            // Dictionary.Add throws if the same id appears twice in the device
                            // list.
                            m_devicesMap.Add(doorGuid, item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the specified items from the list of controlled entities
        /// </summary>
        /// <param name="devices">List of ids to remove</param>
        public void RemoveDevices(List<Guid> devices)
        {
            // A null list does nothing and raises no change notification.
            if (devices != null)
            {
                foreach (var id in devices)
                {
                    // Remove from the datastore - don't care about caching the change until we do a save
                    Proxy.EntityManager.RemoveEntity(id);
                }

                // Signal a data change
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Called when the state of the presenter must be refreshed. This occurs when the partition of the entity
        /// was changed. If the state is being refreshed, it means the state needs to be updated based on the roles of the new
        /// partition.
        /// Overridable so that event sources or other devices with the ConflictResolution security settings can refresh their
        /// new state.
        /// </summary>
        /// <param name="removeFromCache">Indicates whether the IBOPresentable should be removed from the cache.</param>
        /// <returns>Whether the state of the presenter was successfully reset.</returns>
        protected override bool ResetState(bool removeFromCache)
        {
            // The base reset runs first so the list is rebuilt against the refreshed state.
            bool ret = base.ResetState(removeFromCache);
            this.RefreshData();
            return ret;
        }

        /// <summary>
        /// Subscribe to the datastore proxy events
        /// </summary>
        protected override void SubscribeProxy()
        {
            base.SubscribeProxy();
            if (Proxy != null)
            {
                // Paired with the unsubscribe below so the handler is not left attached after the
                // proxy changes.
                Proxy.EntityManager.EntityRemoved += OnProxyEntityRemoved;
            }
        }

        /// <summary>
        /// Unsubscribe from the datastore proxy events
        /// </summary>
        protected override void UnsubscribeProxy()
        {
            base.UnsubscribeProxy();
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityRemoved -= OnProxyEntityRemoved;
            }
        }

        /// <summary>
        /// Create a device workspacewindow based on the type of device
        /// </summary>
        /// <param name="device">The device</param>
        /// <returns>A specialized DeviceWorkspaceWindow for the device</returns>
        private DeviceWorkspaceWindow CreateDeviceWindow(IBODevice device)
        {
            DeviceWorkspaceWindow dlg;
            // Inputs and outputs get their own editor with the owning unit; any other type gets
            // the generic settings dialog.
            switch (device.DeviceType)
            {
                case DeviceType.IntrusionInput:
                    dlg = new IntrusionInputDeviceDlg(this.Workspace, this.Entity as IBOIntrusionUnit);
                    break;
                case DeviceType.IntrusionOutput:
                    dlg = new IntrusionOutputDeviceDlg(this.Workspace, this.Entity as IBOIntrusionUnit);
                    break;
                default:
                    dlg = new DeviceSettingsDlg(this.Workspace);
                    break;
            }
            dlg.Device = device;
            return dlg;
        }

        /// <summary>
        /// Create a device workspacewindow for the given list based on the type of device
        /// </summary>
        /// <param name="devices">The devices</param>
        /// <returns>A specialized DeviceWorkspaceWindow for the device</returns>
        private DeviceWorkspaceWindow CreateDeviceWindow(IEnumerable<IBODevice> devices)
        {
            DeviceWorkspaceWindow dlg;
            var devicesArray = devices as IBODevice[] ?? devices.ToArray();

            // The editor type is chosen from the first device only, so every device passed should
            // share its type; an empty list throws here.
            switch (devicesArray[0].DeviceType)
            {
                case DeviceType.IntrusionInput:
                    dlg = new IntrusionInputDeviceDlg(this.Workspace, this.Entity as IBOIntrusionUnit);
                    break;
                case DeviceType.IntrusionOutput:
                    dlg = new IntrusionOutputDeviceDlg(this.Workspace, this.Entity as IBOIntrusionUnit);
                    break;
                default:
                    dlg = new DeviceSettingsDlg(this.Workspace);
                    break;
            }
            dlg.Devices = devicesArray;
            return dlg;
        }

        /// <summary>
        /// Query the given list of GUID to pre-load entities in the sentinel cache
        /// </summary>        
        /// <param name="lst">The list of guid to prefetch</param>
        private void PrefetchDevices(IEnumerable<Guid> lst)
        {
            if (lst == null)
            {
                throw new ArgumentNullException();
            }
            // One batched query loads all devices with every flag before the loop fetches them one
            // at a time.
            var query = new EntityGuidQuery();
            foreach (var id in lst)
            {
                query.AddQuery(id, EntityType.IntrusionDevice, ValidFlags.All);
            }
            Proxy.EntityManager.EntityQuery(query);
        }
    }
}
