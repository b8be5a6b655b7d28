/*
 * Builds and maintains the list of peripheral devices shown on a video unit's configuration sub
 * page, and opens the matching edit dialog for one or several selected devices. RefreshData fills
 * two structures that are kept in step: an observable list for the view and a Guid map for
 * lookups. The list starts with real device entities fetched through the proxy, and ghost items
 * from the unit's device infos are merged in afterwards. Proxy notifications then update or remove
 * items in place: invalidations refresh them, and removals are posted to the dispatcher.
 * SubscribeProxy and UnsubscribeProxy attach and detach the removal handler as a pair.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantedor.Common.Controls.Converters;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Platform.Windows.Controls.Dialogs;
using Lantedor.Sentinel;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.VideoSurveillance.Module.Dialogs;
using Lantedor.Workspace;
using DeviceType = Lantedor.Synergis.Common.Enumerations.DeviceType;
using EncoderDevice = Lantedor.Epsilon.ModuleConfigTool.Dialogs.VideoEncoderDeviceDlg;
using SerialDevice = Lantedor.Epsilon.ModuleConfigTool.Dialogs.SerialDeviceDlg;
using InputState = Lantedor.IntrusionDetection.Ddk.InputState;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    /// <summary>
    /// This class is the presenter of a sub page to configure the peripheral devices of a feature.
    /// </summary>
    [EntityConfigurationSubPage(EntityType.VideoUnit)]
    public sealed class PeripheralsPagePresenter : ConfigurationSubPagePresenter
    {
        #region Private Members

        /// <summary>
        /// Backing list that the view binds to through Devices; every add or remove here is
        /// mirrored in m_devicesMap.
        /// </summary>
        private readonly ObservableCollection<DeviceItem> m_devices = new ObservableCollection<DeviceItem>();
        /// <summary>
        /// Lookup from Guid to the same item objects held in m_devices. Keys are device entity ids
        /// for real items and GhostDeviceGuid for ghost items. RefreshData,
        /// OnOtherEntityInvalidated and OnProxyEntityRemoved use it for membership tests before
        /// touching the list.
        /// </summary>
        private readonly Dictionary<Guid, DeviceItem> m_devicesMap = new Dictionary<Guid, DeviceItem>();

        #endregion Private Members

        #region Public Properties

        /// <summary>
        /// Gets the devices.
        /// </summary>
        public ReadOnlyObservableCollection<DeviceItem> Devices => new ReadOnlyObservableCollection<DeviceItem>(m_devices);

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public PeripheralsPagePresenter()
        {
            Name = TLanguage.GetString(5086);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.PopupDevice);
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets the priority of this configuration sub page among other sub pages.
        /// </summary>
        public override int Priority => 1400;

        /// <summary>
        /// Gets the Tab Image.
        /// </summary>
        public override ImageSource TabImage => ImageProvider.GetImageSource(Images.SmallImage.PopupDevice);

        /// <summary>
        /// Gets the flags is used to represent the combination of actions that will trigger OnDataChanged.
        /// </summary>
        protected override ValidFlags MonitoredValidFlags => ValidFlags.InvalidatedByEdit | ValidFlags.InvalidatedByNone;

        #endregion Public Properties

        #region Public methods

        /// <summary>
        /// Creates the instance of the view to display in the UI that would be linked to this presenter.
        /// </summary>
        /// <returns>The view that will be linked with this presenter.</returns>
        public override IConfigurationSubPageView CreateView()
        {
            return new PeripheralsPage();
        }

        /// <summary>
        /// Edits the device.
        /// </summary>
        /// <param name="item">The item.</param>
        public void EditDevice(DeviceItem item)
        {
            // The edit dialog is chosen and filled from item.Device, so a ghost item, whose Device
            // stays null, cannot be edited through this path.
            Guard.ArgumentNotNull(item, "item");

            // The window is disposed when the block ends, whether the dialog was accepted or
            // cancelled.
            using (var deviceWindow = CreateDeviceWindow(item.Device))
            {
                deviceWindow.Initialize(Workspace);

                // Parents the modal dialog to the workspace's active monitor window.
                deviceWindow.Owner = ((IWorkspace)Workspace).ActiveMonitor.Window;

                var result = deviceWindow.ShowDialog();

                // ShowDialog returns a nullable bool; only an explicit true saves, while false or
                // null discards the edits.
                if (result.HasValue && result.Value)
                {
                    deviceWindow.SaveData();
                    // Raised after SaveData so listeners see the saved device values.
                    FireConfigurationChanged();

                    // Re-reads Description and State from the device so the row reflects the saved
                    // edits.
                    item.UpdateStatus();
                }
            }
        }

        /// <summary>
        /// Edits the devices.
        /// </summary>
        /// <param name="items">The items.</param>
        public void EditDevices(IEnumerable<DeviceItem> items)
        {
            Guard.ArgumentNotNull(items, "items");
            // Materializes the input once so that the dialog and the later status refresh work on
            // the same items. An existing array is reused instead of being copied.
            var itemArray = items as DeviceItem[] ?? items.ToArray();

            // Needs at least one item: CreateDeviceWindow indexes the first device, so an empty
            // selection throws before any dialog opens.
            using (var deviceWindow = CreateDeviceWindow(itemArray.Select(item => item.Device)))
            {
                deviceWindow.Initialize(Workspace);

                deviceWindow.Owner = ((IWorkspace)Workspace).ActiveMonitor.Window;

                var result = deviceWindow.ShowDialog();

                if (result.HasValue && result.Value)
                {
                    deviceWindow.SaveData();
                    FireConfigurationChanged();

                    // Every edited row refreshes its status, but only after the whole batch has
                    // been saved.
                    Array.ForEach(itemArray, item => item.UpdateStatus());
                }
            }
        }

        /// <summary>
        /// Update <see cref="EntityItem"/> from proxy.
        /// </summary>
        public override void RefreshData()
        {
            // Rebuilds from scratch: both collections are emptied together so list and map stay in
            // step.
            m_devices.Clear();
            m_devicesMap.Clear();
            // Resets the private physical-name visibility flag on every refresh.
            IsPhysicalNameVisible = false;

            // Entities that do not expose a device id list skip the real-device pass, and the
            // ghost pass below can still add items.
            var deviceEntity = Entity as IBOSupportDevices;

            // Update the devices list
            if (deviceEntity != null)
            {
                var lst = deviceEntity.Devices;

                if (lst != null)
                {
                    // Sends one query for all listed ids, with full validity flags, before the
                    // loop below fetches each entity by id.
                    PrefetchDevices(lst);

                    foreach (var deviceId in lst)
                    {
                        // Ids that GetEntity cannot resolve return null and get no row.
                        var device = Proxy.EntityManager.GetEntity<IBODevice>(deviceId);

                        if (device != null)
                        {
                            var item = new DeviceItem(Proxy, device);
                            m_devices.Add(item);
                            // Dictionary.Add throws on a repeated key, so the device id list is
                            // expected to hold each id once.
                            m_devicesMap.Add(deviceId, item);
                        }
                    }
                }
            }

            // Only video units carry device infos, which are merged over the real devices just
            // loaded.
            if (Entity is IBOVideoUnit videoUnit)
            {
                var ghostDevices = videoUnit.UnitDeviceInfos;
                    foreach (var ghostDevice in ghostDevices)
                    {
                        var ghostDeviceItem = new GhostDeviceItem(ghostDevice.Id, ghostDevice.Name, ghostDevice.Type, ghostDevice.IsEnabled, ghostDevice.IsEnableable);
                        // A device that is present but disabled in the unit's infos loses its real
                        // row here and is replaced by a ghost row below.
                        if (m_devicesMap.ContainsKey(ghostDeviceItem.GhostDeviceGuid) && !ghostDevice.IsEnabled)
                        {
                            var deviceItem = m_devicesMap[ghostDeviceItem.GhostDeviceGuid];
                            m_devices.Remove(deviceItem);
                            m_devicesMap.Remove(ghostDeviceItem.GhostDeviceGuid);
                        }
                        // With && binding tighter than ||, this reads (not yet mapped and enabled)
                        // or disabled. For example, real A disabled gives one ghost row. Real B
                        // enabled keeps its real row with no ghost. Unmapped C enabled gets a
                        // ghost row. Since disabled entries were just removed from the map, the
                        // Add below cannot collide.
                        if (!m_devicesMap.ContainsKey(ghostDeviceItem.GhostDeviceGuid) && ghostDevice.IsEnabled || !ghostDevice.IsEnabled)
                        {
                            m_devices.Add(ghostDeviceItem);
                            m_devicesMap.Add(ghostDeviceItem.GhostDeviceGuid, ghostDeviceItem);
                        }
                    }
            }
        }

        /// <summary>
        /// Removes the devices.
        /// </summary>
        /// <param name="devices">The devices.</param>
        public void RemoveDevices(List<Guid> devices)
        {
            // A null list does nothing; an empty list still raises the configuration change.
            if (devices != null)
            {
                foreach (var device in devices)
                {
                    // Only the proxy entity is removed here. The rows leave m_devices through
                    // OnProxyEntityRemoved if the proxy raises EntityRemoved, or on the next
                    // RefreshData.
                    Proxy.EntityManager.RemoveEntity(device);
                }

                // Raised once after all removals, not once per device.
                FireConfigurationChanged();
            }
        }

        #endregion Public methods

        #region Event Handling

        /// <summary>
        /// Called when a datastore entity that is not this configuration page entity gets invalidated.
        /// </summary>
        /// <param name="update">Determines what was changed on the entity.</param>
        /// <param name="isLocalUpdate">Determines if the update occured through the proxy that we're subscribed on.</param>
        /// <param name="isLast">Determines if there's other invalidations for the current entity.</param>
        protected override void OnOtherEntityInvalidated(EventUpdateData update, bool isLocalUpdate, bool isLast)
        {
            // The base handling runs first; this override only adds per-row refreshes.
            base.OnOtherEntityInvalidated(update, isLocalUpdate, isLast);

            // Only device invalidations for ids already listed are handled; anything else is
            // ignored.
            if (update.EntityType == EntityType.Device &&
                m_devicesMap.ContainsKey(update.EntityGuid))
            {
                var deviceItem = m_devicesMap[update.EntityGuid];
                // Ghost rows have no IBODevice behind them, so only real device rows are
                // refreshed.
                if (deviceItem != null && !(deviceItem is GhostDeviceItem))
                {
                    deviceItem.Update();
                }
            }
        }

        /// <summary>
        /// Called when a datastore entity is removed.
        /// </summary>
        private void OnProxyEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            // The removal is deferred through the presenter's dispatcher, so the bound collection
            // changes on the thread that owns it, after this handler returns. Ghost rows are never
            // dropped here; they change only on the next RefreshData.
            var action = new Action(
                () =>
                {
                    foreach (var entityUpdate in e.Updates)
                    {
                        if (entityUpdate.EntityType == EntityType.Device &&
                            m_devicesMap.ContainsKey(entityUpdate.EntityGuid) &&
                            !(m_devicesMap[entityUpdate.EntityGuid] is GhostDeviceItem))
                        {
                            var item = m_devicesMap[entityUpdate.EntityGuid];
                            m_devices.Remove(item);
                            m_devicesMap.Remove(entityUpdate.EntityGuid);
                        }
                    }
                });

            // BeginInvoke queues the action without waiting, so e is read later when the action
            // runs.
            Dispatcher.BeginInvoke(action);
        }

        #endregion Event Handling

        #region Internal Methods

        /// <summary>
        /// Resets the state.
        /// </summary>
        /// <param name="removeFromCache">if set to <c>true</c> will remove entity from cache.</param>
        /// <returns>
        /// The result of the base reset.
        /// </returns>
        protected override bool ResetState(bool removeFromCache)
        {
            // The base reset runs first so RefreshData rebuilds the rows from the reset entity
            // state; the base result is passed through unchanged.
            var result = base.ResetState(removeFromCache);
            RefreshData();

            return result;
        }

        /// <summary>
        /// Subscribes proxy events.
        /// </summary>
        protected override void SubscribeProxy()
        {
            base.SubscribeProxy();

            // With no proxy there is nothing to attach to; UnsubscribeProxy keeps the same guard
            // so the two stay symmetric.
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityRemoved += OnProxyEntityRemoved;
            }
        }

        /// <summary>
        /// Unsubscribes proxy events.
        /// </summary>
        protected override void UnsubscribeProxy()
        {
            base.UnsubscribeProxy();

            if (Proxy != null)
            {
                Proxy.EntityManager.EntityRemoved -= OnProxyEntityRemoved;
            }
        }

        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// Maps the device type to its dedicated dialog. Types not listed, such as cameras, loops
        /// or input units, get the generic DeviceSettingsDlg. The caller owns and disposes the
        /// returned window.
        /// </summary>
        private DeviceWorkspaceWindow CreateDeviceWindow(IBODevice device)
        {
            DeviceWorkspaceWindow window;
            switch (device.DeviceType)
            {
                case DeviceType.AudioEncoder:
                    window = new AudioEncoderDeviceDlg(Workspace);
                    break;

                case DeviceType.AudioDecoder:
                    window = new AudioDecoderDeviceDlg(Workspace);
                    break;

                case DeviceType.Serial:
                    window = new SerialDevice(Workspace);
                    break;

                case DeviceType.VideoOutput:
                    window = new VideoOutputDeviceDlg(Workspace);
                    break;

                case DeviceType.VideoInput:
                    window = new VideoInputDeviceDlg(Workspace);
                    break;
                case DeviceType.VideoEncoder:
                    window = new EncoderDevice(Workspace);
                    break;
                default:
                    window = new DeviceSettingsDlg(Workspace);
                    break;
            }

            // Single-device dialogs receive Device; the batch overload below sets Devices instead.
            window.Device = device;

            return window;
        }

        private DeviceWorkspaceWindow CreateDeviceWindow(IEnumerable<IBODevice> devices)
        {
            DeviceWorkspaceWindow window;

            // Reuses an existing array or copies the sequence once so it can be indexed and handed
            // to the dialog.
            var deviceList = devices as IBODevice[] ?? devices.ToArray();

            // The dialog type is taken from the first device alone; the remaining devices are
            // passed along whatever their type.
            switch (deviceList[0].DeviceType)
            {
                case DeviceType.AudioEncoder:
                    window = new AudioEncoderDeviceDlg(Workspace);
                    break;

                case DeviceType.AudioDecoder:
                    window = new AudioDecoderDeviceDlg(Workspace);
                    break;

                case DeviceType.Serial:
                    window = new SerialDevice(Workspace);
                    break;

                case DeviceType.VideoOutput:
                    window = new VideoOutputDeviceDlg(Workspace);
                    break;

                case DeviceType.VideoInput:
                    window = new VideoInputDeviceDlg(Workspace);
                    break;

                case DeviceType.VideoEncoder:
                    window = new EncoderDevice(Workspace);
                    break;

                default:
                    window = new DeviceSettingsDlg(Workspace);
                    break;
            }

            // Every selected device, the first included, goes to the dialog for a batch edit.
            window.Devices = deviceList;

            return window;
        }

        /// <summary>
        /// Prefetchs the devices.
        /// </summary>
        /// <param name="lst">The LST.</param>
        private void PrefetchDevices(IEnumerable<Guid> lst)
        {
            // RefreshData checks for null before calling, so this guard applies only to other
            // callers.
            if (lst == null)
            {
                throw new ArgumentNullException();
            }

            var query = new EntityGuidQuery();

            foreach (var guid in lst)
            {
                // Each id becomes one entry of the same query, all asking for full device data.
                query.AddQuery(guid, EntityType.Device, ValidFlags.Full);
            }
            // The whole batch is submitted in one call.
            Proxy.EntityManager.EntityQuery(query);
        }

        #endregion Private Methods

        /// <summary>
        /// Dependancy property that stores if the physical name of a device is visible
        /// </summary>
        public static readonly DependencyProperty IsPhysicalNameVisibleProperty =
            DependencyProperty.Register("IsPhysicalNameVisible", typeof(bool), typeof(PeripheralsPagePresenter), new PropertyMetadata(false));

        /// <summary>
        /// Private CLR wrapper over IsPhysicalNameVisibleProperty; RefreshData sets it to false.
        /// </summary>
        private bool IsPhysicalNameVisible
        {
            get { return (bool)GetValue(IsPhysicalNameVisibleProperty); }
            set { SetValue(IsPhysicalNameVisibleProperty, value); }
        }

        /// <summary>
        /// Row for a device known only from the video unit's device infos. It is built through the
        /// protected parameterless DeviceItem constructor, so Device stays null. It is identified
        /// by GhostDeviceGuid and keeps its own type, because no device entity supplies one.
        /// </summary>
        public sealed class GhostDeviceItem : DeviceItem
        {
            private readonly DeviceType m_deviceType;

            /// <summary>
            /// Constant marker that is true for every ghost row; real DeviceItem rows lack this
            /// member.
            /// </summary>
            public bool IsGhostDeviceItem => true;
            public Guid GhostDeviceGuid { get; set; }

            public static readonly DependencyProperty IsGhostItemProperty =
            DependencyProperty.Register("IsGhostDeviceItem", typeof(bool), typeof(GhostDeviceItem), new PropertyMetadata(true));

            public GhostDeviceItem(Guid deviceGuid, string deviceName, DeviceType type, bool isEnabled, bool isEnableable)
            {
                // Assigned first because GetDeviceTypeIcon, on the next line, and the overridden
                // UpdateSortedName both read it.
                m_deviceType = type;
                Icon = GetDeviceTypeIcon();
                GhostDeviceGuid = deviceGuid;
                Name = deviceName;
                IsEnabled = isEnabled;
                // The enabled flags come straight from the device info, because there is no entity
                // to read them from.
                IsEnableable = isEnableable;
            }


            protected override void UpdateSortedName()
            {
                // Int plus string concatenates, so a type value of 3 and the name "Door" give
                // "3Door"; a null Name leaves just "3". The result matches the base format, so
                // ghost and real rows sort together by type.
                SortedName = (int)m_deviceType + Name;
            }

            /// <summary>
            /// Picks a small icon from the stored type; any type without its own case falls back to
            /// the generic device image.
            /// </summary>
            private ImageSource GetDeviceTypeIcon()
            {
                BitmapImage deviceTypeImage;
                switch (m_deviceType)
                {
                    case DeviceType.VideoEncoder:
                        deviceTypeImage = ImageProvider.GetImageSource(Images.SmallImage.Encoder);
                        break;
                    case DeviceType.Serial:
                        deviceTypeImage = ImageProvider.GetImageSource(Images.SmallImage.SerialDevice);
                        break;
                    case DeviceType.AudioDecoder:
                        deviceTypeImage = ImageProvider.GetImageSource(Images.SmallImage.PlaySound);
                        break;
                    case DeviceType.AudioEncoder:
                        deviceTypeImage = ImageProvider.GetImageSource(Images.SmallImage.Microphone);
                        break;
                    case DeviceType.Loop:
                        deviceTypeImage = ImageProvider.GetImageSource(Images.SmallImage.Loop);
                        break;
                    case DeviceType.InputUnit:
                        deviceTypeImage = ImageProvider.GetImageSource(Images.SmallImage.InputUnit);
                        break;
                    case DeviceType.Camera:
                        deviceTypeImage = ImageProvider.GetImageSource(Images.SmallImage.Camera);
                        break;
                    default:
                        deviceTypeImage = ImageProvider.GetImageSource(Images.SmallImage.GenericDevice);
                        break;
                }
                return deviceTypeImage;
            }
        }
        /// <summary>
        /// Bindable row wrapping one IBODevice. Dependency properties carry the columns:
        /// description, logical id, physical name, editability, enabled state, sort key and state
        /// text. Those values are copied from the device when it is assigned and refreshed by
        /// UpdateStatus.
        /// </summary>
        public class DeviceItem : EntityItem
        {
            /// <summary>
            /// Dependency property to edit item.
            /// </summary>
            public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(DeviceItem), new PropertyMetadata(false));

            /// <summary>
            /// Dependency property for the enabled column.
            /// </summary>
            public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(DeviceItem), new PropertyMetadata(true));

            /// <summary>
            /// Dependency property to display Device description.
            /// </summary>
            private static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(DeviceItem), new PropertyMetadata(string.Empty));

            /// <summary>
            /// Dependency property to display Logical ID.
            /// </summary>
            private static readonly DependencyProperty LogicalIdProperty = DependencyProperty.Register("LogicalId", typeof(int?), typeof(DeviceItem), new PropertyMetadata(null));

            /// <summary>
            /// Dependency property to display Device physical name.
            /// </summary>
            private static readonly DependencyProperty PhysicalNameProperty = DependencyProperty.Register("PhysicalName", typeof(string), typeof(DeviceItem), new PropertyMetadata(string.Empty));

            /// <summary>
            /// Dependency property to sort by device type.
            /// </summary>
            private static readonly DependencyPropertyKey SortedNamePropertyKey = DependencyProperty.RegisterReadOnly("SortedName", typeof(string), typeof(DeviceItem), new PropertyMetadata(string.Empty));

            /// <summary>
            /// Dependency property to display the device's state icon.
            /// </summary>
            public static readonly DependencyPropertyKey StatePropertyKey = DependencyProperty.RegisterReadOnly("State", typeof(string), typeof(DeviceItem), new PropertyMetadata(string.Empty));

            /// <summary>
            /// Dependency property for the enableable column.
            /// </summary>
            public static readonly DependencyProperty IsEnableableProperty = DependencyProperty.Register("IsEnableable", typeof(bool), typeof(DeviceItem), new PropertyMetadata(true));

            /// <summary>
            /// Null for ghost rows; UpdateStatus, UpdateSortedName and UpdateIcon read it to decide
            /// what to show.
            /// </summary>
            private IBODevice m_device;

            /// <summary>
            /// Gets or sets the description.
            /// </summary>
            public string Description
            {
                get
                {
                    return (string)GetValue(DescriptionProperty);
                }
                set
                {
                    SetValue(DescriptionProperty, value);
                }
            }

            /// <summary>
            /// Gets or sets the device.
            /// </summary>
            public IBODevice Device
            {
                get
                {
                    return m_device;
                }
                set
                {
                    // Assigning null clears the reference but leaves the previously copied column
                    // values in place.
                    m_device = value;

                    if (value != null)
                    {
                        PhysicalName = m_device.PhysicalName;
                        Description = m_device.Description;
                        LogicalId = m_device.LogicalID;
                        // Read-only devices produce rows that are not editable.
                        IsEditable = !m_device.IsReadOnly;
                    }
                }
            }

            /// <summary>
            /// Gets or sets a value indicating whether a device item is editable.
            /// </summary>
            public bool IsEditable
            {
                get
                {
                    return (bool)GetValue(IsEditableProperty);
                }
                set
                {
                    SetValue(IsEditableProperty, value);
                }
            }

            /// <summary>
            /// Gets or sets a value indicating if a device plugin is enabled or not.
            /// </summary>
            public bool IsEnabled
            {
                get
                {
                    return (bool)GetValue(IsEnabledProperty);
                }
                set
                {
                    SetValue(IsEnabledProperty, value);
                }
            }

            /// <summary>
            /// Gets or sets the device logical ID.
            /// </summary>
            public override int? LogicalId
            {
                get
                {
                    return (int?)GetValue(LogicalIdProperty);
                }
                set
                {
                    SetValue(LogicalIdProperty, value);
                }
            }

            /// <summary>
            /// Gets or sets device physical name.
            /// </summary>
            public string PhysicalName
            {
                get { return (string)GetValue(PhysicalNameProperty); }
                set { SetValue(PhysicalNameProperty, value); }
            }

            /// <summary>
            /// Gets the sorted name of the <see cref="DeviceItem"/>.
            /// </summary>
            public string SortedName
            {
                get { return (string)GetValue(SortedNamePropertyKey.DependencyProperty); }
                protected set { SetValue(SortedNamePropertyKey, value); }
            }

            /// <summary>
            /// Gets the device's state icon.
            /// </summary>
            public string State
            {
                get { return (string)GetValue(StatePropertyKey.DependencyProperty); }
                private set { SetValue(StatePropertyKey, value); }
            }

            /// <summary>
            /// Get or sets if the device is enableable.
            /// </summary>
            public bool IsEnableable
            {
                get { return (bool)GetValue(IsEnableableProperty); }
                set { SetValue(IsEnableableProperty, value); }
            }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="proxy">The proxy that is used to get the device.</param>
            /// <param name="device">The device the item uses.</param>
            public DeviceItem(Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy, IBODevice device) : base(proxy, device)
            {
                // Device is assigned before UpdateSortedName so the sort key gets its type prefix;
                // UpdateStatus then fills Description and State.
                Device = device;
                UpdateSortedName();
                UpdateStatus();
            }

            /// <summary>
            /// Constructor
            /// </summary>
            protected DeviceItem()
            {
            }

            /// <summary>
            /// Called when the property <see cref="EntityItem.Name" /> changed.
            /// </summary>
            protected override void OnNameChanged()
            {
                // Keeps the sort key in line with renames, since the key embeds the name.
                UpdateSortedName();
            }

            /// <summary>
            /// <see cref="EntityItem.UpdateStatus" />
            /// </summary>
            public override void UpdateStatus()
            {
                // The base status update runs first, then both columns are blanked. A null device,
                // or one that is neither input nor output, therefore ends with an empty State and
                // an empty Description.
                base.UpdateStatus();
                Description = string.Empty;
                State = string.Empty;

                if (m_device != null)
                {
                    Description = m_device.Description;
                    // Inputs are checked before outputs, so a device flagged as both shows its
                    // input state.
                    if (Device.IsInput)
                    {
                        // A stopped input reports Unknown instead of its last InputState.
                        State = EnumToTextConverter.ConvertEnumToText(Device.Running ? Device.InputState : InputState.Unknown);
                    }
                    else if (m_device.IsOutput)
                    {
                        // A stopped output reports Unlocked instead of its last OutputState.
                        State = EnumToTextConverter.ConvertEnumToText(Device.Running ? Device.OutputState : OutputState.Unlocked);
                    }
                }
            }

            /// <summary>
            /// Updates the item icon.
            /// </summary>
            public override void UpdateIcon()
            {
                // Encoder devices borrow the image of their associated camera through CameraId,
                // honoring ShowStatus; every other device uses the base icon.
                if (Device is IBOVideoEncoderDevice)
                {
                    var device = Device as IBOVideoEncoderDevice;
                    Icon = EntityImage.GetSmallImage(m_proxy, device.CameraId, ShowStatus);
                }
                else
                {
                    base.UpdateIcon();
                }
            }

            /// <summary>
            /// Updates the name of the sorted.
            /// </summary>
            protected virtual void UpdateSortedName()
            {
                // The key is the numeric device type followed by the name, so rows sort by type
                // first. For example, type value 2 and the name "Lobby" give "2Lobby". With no
                // device, the key is just the name.
                var typeName = string.Empty;
                if (m_device != null)
                {
                    typeName = ((int)m_device.DeviceType).ToString();
                }

                typeName += Name;
                SortedName = typeName;
            }
        }
    }
}
