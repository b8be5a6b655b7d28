/*
 * Lets the user pick an access manager role and then a unit type that this manager supports,
 * showing the manual enrollment control of the chosen type. Initialize fills the access manager
 * list from an entity query and sets up the two entity browsers. Proxy add and remove events keep
 * that list current afterwards. Setting SelectedAccessManager, through its property-changed
 * callback, rebuilds the unit type list. That rebuild picks a unit type, and the unit type's
 * callback swaps ManualAddUnitControl. That swap moves the StateChanged subscription so
 * IsManualAddUnitControlStateValid follows the control in view. ProcessInputState can preset the
 * manager, the unit type and the unit's IP address.
 */
using Lantedor.AccessControl.Interfaces.Wizards;
using Lantedor.AccessControl.Module.Dialogs;
using Lantedor.AccessControl.Module.UnitEnrollment;
using Lantedor.AccessControl.Resources.Names;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Routables.Notifications;
using Lantedor.Synergis.Routables.Notifications.AccessExtensionNotification;
using Lantedor.Synergis.Windows.Data;
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using EventArgs = System.EventArgs;

namespace Lantedor.AccessControl.Module.Dialogs
{
    /// <summary>
    /// Interaction logic for AddAccessControlUnitDlg.xaml
    /// </summary>
    public partial class AddAccessControlUnitDlg : WorkspaceWindow
    {
        #region Classes
        /// <summary>
        /// Combo box entry for one device extension: its display name, an image converted for WPF,
        /// the descriptor, and the manual enrollment control obtained from the extension manager,
        /// which may be null.
        /// </summary>
        public sealed class UnitTypeComboItem : DependencyObject
        {
            #region Fields

            /// <summary>
            /// Dependency properties, so that bindings in the item template update when the image
            /// or name is set.
            /// </summary>
            public static readonly DependencyProperty ExtensionImageProperty = DependencyProperty.Register("ExtensionImage", typeof(ImageSource), typeof(UnitTypeComboItem), new PropertyMetadata());
            public static readonly DependencyProperty ExtensionNameProperty = DependencyProperty.Register("ExtensionName", typeof(string), typeof(UnitTypeComboItem), new PropertyMetadata(string.Empty));
            private readonly IDeviceExtensionDescriptor m_deviceDeviceExtensionDeviceExtensionDescriptor;
            private readonly IManualEnrollmentControl m_manualManualEnrollmentControl;

            #endregion

            #region Properties

            public IDeviceExtensionDescriptor DeviceExtensionDescriptor
            {
                get
                {
                    return m_deviceDeviceExtensionDeviceExtensionDescriptor;
                }
            }

            public ImageSource ExtensionImage
            {
                get
                {
                    return (ImageSource)GetValue(ExtensionImageProperty);
                }

                set
                {
                    SetValue(ExtensionImageProperty, value);
                }
            }

            public string ExtensionName
            {
                get
                {
                    return (string)GetValue(ExtensionNameProperty);
                }

                set
                {
                    SetValue(ExtensionNameProperty, value);
                }
            }

            public byte ExtensionType { get; private set; }

            public IManualEnrollmentControl ManualEnrollmentControl
            {
                get
                {
                    return m_manualManualEnrollmentControl;
                }
            }
            #endregion

            #region Constructors

            /// <summary>
            /// The name and image are copied from the descriptor at construction. When the
            /// descriptor has no image, ExtensionImage stays null.
            /// </summary>
            public UnitTypeComboItem(IDeviceExtensionDescriptor deviceExtensionDescriptor, IDeviceExtensionManager deviceExtensionManager)
            {
                ExtensionName = deviceExtensionDescriptor.ExtensionName;
                if (deviceExtensionDescriptor.Image != null)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        BitmapImage bimage = new BitmapImage();
                        bimage.BeginInit();
                        bimage.CacheOption = BitmapCacheOption.OnLoad;
                        // The System.Drawing image is written as BMP into memory because
                        // BitmapImage reads only encoded streams. Save leaves the position at the
                        // end, so the seek back to 0 is needed or the decoder would read nothing.
                        deviceExtensionDescriptor.Image.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                        ms.Seek(0, SeekOrigin.Begin);
                        bimage.StreamSource = ms;
                        // The stream is disposed as soon as the using block ends, so the bitmap
                        // must be decoded from it here. CacheOption is OnLoad, so EndInit reads
                        // the whole stream before it is disposed.
                        bimage.EndInit();
                        ExtensionImage = bimage;
                    }
                }

                m_deviceDeviceExtensionDeviceExtensionDescriptor = deviceExtensionDescriptor;
                // The manager may return null here; every caller checks ManualEnrollmentControl
                // before using it.
                m_manualManualEnrollmentControl = deviceExtensionManager.GetManualEnrollmentControl(deviceExtensionDescriptor);
            }
            #endregion

            #region Methods

            public override string ToString()
            {
                return m_deviceDeviceExtensionDeviceExtensionDescriptor.ToString();
            }

            #endregion
        }

        #endregion

        #region Fields

        public static readonly DependencyProperty HasMultiplePartitionsProperty = DependencyProperty.Register("HasMultiplePartitions", typeof(bool), typeof(AddAccessControlUnitDlg), new PropertyMetadata(false));
        /// <summary>
        /// Each change runs the instance handler through the static callback below.
        /// </summary>
        public static readonly DependencyProperty IsManualAddUnitControlStateValidProperty = DependencyProperty.Register("IsManualAddUnitControlStateValid", typeof(bool), typeof(AddAccessControlUnitDlg), new PropertyMetadata(false, OnPropertyIsManualAddUnitControlStateValidChanged));
        /// <summary>
        /// The callback is given the old value so the previous control's StateChanged handler can
        /// be removed.
        /// </summary>
        public static readonly DependencyProperty ManualAddUnitControlProperty = DependencyProperty.Register("ManualAddUnitControl", typeof(IManualEnrollmentControl), typeof(AddAccessControlUnitDlg), new PropertyMetadata(null, OnPropertyManualAddUnitUserControlChanged));
        /// <summary>
        /// WPF calls this callback only when the value actually differs, so setting the same Guid
        /// again does not rebuild the unit type list.
        /// </summary>
        public static readonly DependencyProperty SelectedAccessManagerProperty = DependencyProperty.Register("SelectedAccessManager", typeof(Guid), typeof(AddAccessControlUnitDlg), new PropertyMetadata(Guid.Empty, OnPropertySelectedAccessManagerChanged));
        /// <summary>
        /// Starts at the root partition until the user or a binding picks another.
        /// </summary>
        public static readonly DependencyProperty SelectedPartitionProperty = DependencyProperty.Register("SelectedPartition", typeof(Guid), typeof(AddAccessControlUnitDlg), new PropertyMetadata(Guids.RootPartition));
        /// <summary>
        /// Selecting an item swaps the manual enrollment control shown; a null selection is ignored
        /// by the handler.
        /// </summary>
        public static readonly DependencyProperty SelectedUnitTypeProperty = DependencyProperty.Register("SelectedUnitType", typeof(UnitTypeComboItem), typeof(AddAccessControlUnitDlg), new PropertyMetadata(null, OnPropertySelectedUnitTypeChanged));

        /// <summary>
        /// Guids of access manager roles: filled by QueryAccessManagers and then kept in step with
        /// proxy add and remove events.
        /// </summary>
        private readonly ObservableCollection<Guid> m_accessManagers = new ObservableCollection<Guid>();
        private readonly IDeviceExtensionManager m_deviceExtensionManager;
        private readonly ObservableCollection<UnitTypeComboItem> m_unitTypes = new ObservableCollection<UnitTypeComboItem>();
        private AccessControlUnitEnroller m_enroller;
        /// <summary>
        /// Set by ProcessInputState and read by UpdateUnitTypes to preselect a unit type and IP
        /// address.
        /// </summary>
        private InputStateBlob m_inputStateBlob;
        #endregion

        #region Properties

        public ReadOnlyObservableCollection<Guid> AccessManagers
        {
            get
            {
                // A new read-only wrapper is made on each call, but it is a live view: additions
                // and removals in the backing list show through it, and callers cannot change it.
                return new ReadOnlyObservableCollection<Guid>(m_accessManagers);
            }
        }

        public bool HasMultiplePartitions
        {
            get
            {
                return (bool)GetValue(HasMultiplePartitionsProperty);
            }

            set
            {
                SetValue(HasMultiplePartitionsProperty, value);
            }
        }

        public bool IsManualAddUnitControlStateValid
        {
            get
            {
                return (bool)GetValue(IsManualAddUnitControlStateValidProperty);
            }

            set
            {
                SetValue(IsManualAddUnitControlStateValidProperty, value);
            }
        }

        public IManualEnrollmentControl ManualAddUnitControl
        {
            get
            {
                return (IManualEnrollmentControl)GetValue(ManualAddUnitControlProperty);
            }

            set
            {
                SetValue(ManualAddUnitControlProperty, value);
            }
        }

        public Guid SelectedAccessManager
        {
            get
            {
                return (Guid)GetValue(SelectedAccessManagerProperty);
            }

            set
            {
                SetValue(SelectedAccessManagerProperty, value);
            }
        }

        public Guid SelectedPartition
        {
            get
            {
                return (Guid)GetValue(SelectedPartitionProperty);
            }

            set
            {
                SetValue(SelectedPartitionProperty, value);
            }
        }

        public UnitTypeComboItem SelectedUnitType
        {
            get
            {
                return (UnitTypeComboItem)GetValue(SelectedUnitTypeProperty);
            }

            set
            {
                SetValue(SelectedUnitTypeProperty, value);
            }
        }

        public ReadOnlyObservableCollection<UnitTypeComboItem> UnitTypes
        {
            get
            {
                return new ReadOnlyObservableCollection<UnitTypeComboItem>(m_unitTypes);
            }
        }

        #endregion

        #region Constructors

        public AddAccessControlUnitDlg()
        {
            // The extension manager is taken before InitializeComponent so it is already set if
            // XAML bindings or handlers reach it during loading.
            m_deviceExtensionManager = DeviceExtensionManager.Instance;

            InitializeComponent();
        }
        #endregion

        #region Methods

        private static void OnPropertyIsManualAddUnitControlStateValidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var source = d as AddAccessControlUnitDlg;
            source?.OnIsManualAddUnitControlStateValidChanged();
        }

        /// <summary>
        /// The `as` cast with `?.` makes the callback do nothing if it is raised on some other
        /// object type.
        /// </summary>
        private static void OnPropertyManualAddUnitUserControlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var source = d as AddAccessControlUnitDlg;
            source?.OnManualAddUnitUserControlChanged(e.OldValue as IManualEnrollmentControl);
        }

        private static void OnPropertySelectedAccessManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var source = d as AddAccessControlUnitDlg;
            source?.OnSelectedAccessManagerChanged();
        }

        private static void OnPropertySelectedUnitTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var source = d as AddAccessControlUnitDlg;
            source?.OnSelectedUnitTypeChanged();
        }

        /// <summary>
        /// On each activation a lone access manager is selected. After the first time the value is
        /// unchanged, so no further rebuild of the unit types happens.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (AccessManagers.Count == 1)
            {
                SelectedAccessManager = AccessManagers[0];
            }
        }

        private void OnButtonAddAndCloseClick(object sender, RoutedEventArgs e)
        {
            AddUnits();
            Close();
        }

        private void OnButtonAddClick(object sender, RoutedEventArgs e)
        {
            AddUnits();
        }

        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnIsManualAddUnitControlStateValidChanged()
        {
        }

        /// <summary>
        /// Reads the current ManualAddUnitControl rather than the sender. Only the control hooked
        /// by OnManualAddUnitUserControlChanged raises this event, so the two are the same.
        /// </summary>
        private void OnManualAddUniControlStateChanged(object sender, EventArgs e)
        {
            IsManualAddUnitControlStateValid = ManualAddUnitControl.IsStateValid;
        }

        /// <summary>
        /// Unhooks the old control first, so a control that is no longer shown can't change the
        /// validity flag. The new one is then hooked and its state copied at once. When the new
        /// value is null the flag is left as it was.
        /// </summary>
        private void OnManualAddUnitUserControlChanged(IManualEnrollmentControl oldControl)
        {
            if (oldControl != null)
            {
                oldControl.StateChanged -= OnManualAddUniControlStateChanged;
            }

            if (ManualAddUnitControl != null)
            {
                ManualAddUnitControl.StateChanged += OnManualAddUniControlStateChanged;
                IsManualAddUnitControlStateValid = ManualAddUnitControl.IsStateValid;
            }
        }

        private void OnManualEnrollmentControlStateChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// For each inserted Role, the entity is loaded to check its role type. A null entity fails
        /// the `?.` test and is skipped, and the Contains check stops a Guid from being listed
        /// twice.
        /// </summary>
        private void OnProxyEntityAdded(object sender, EntityAddedEventArgs e)
        {
            foreach (EventInsertData entityData in e.Updates)
            {
                if (entityData.EntityType == EntityType.Role)
                {
                    IBORole entity = Proxy.EntityManager.GetEntity<IBORole>(entityData.EntityGuid, EntityType.Role, ValidFlags.Validity);
                    if (entity?.RoleType == RoleGuids.AccessManager && !AccessManagers.Contains(entityData.EntityGuid))
                    {
                        m_accessManagers.Add(entityData.EntityGuid);
                    }
                }
            }
        }

        /// <summary>
        /// Any removed entity whose Guid is in the list is dropped, whatever its type.
        /// SelectedAccessManager is not cleared here.
        /// </summary>
        private void OnProxyEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            foreach (EventInsertData entityData in e.Updates)
            {
                if (AccessManagers.Contains(entityData.EntityGuid))
                {
                    m_accessManagers.Remove(entityData.EntityGuid);
                }
            }
        }

        private void OnSelectedAccessManagerChanged()
        {
            UpdateUnitTypes();
        }

        /// <summary>
        /// A null selection returns early, so clearing the list in UpdateUnitTypes leaves the last
        /// control in place until a new type is chosen.
        /// </summary>
        private void OnSelectedUnitTypeChanged()
        {
            if (SelectedUnitType == null)
            {
                return;
            }

            // Setting null first makes the change callback run even when the same control is set
            // again. That unhooks it, hooks it again and refreshes the validity flag.
            ManualAddUnitControl = null;

            if (SelectedUnitType.ManualEnrollmentControl != null)
            {
                SelectedUnitType.ManualEnrollmentControl.SetInitialFocus();
                ManualAddUnitControl = SelectedUnitType.ManualEnrollmentControl;
            }
        }

        /// <summary>
        /// The order matters. QueryAccessManagers must fill the list before
        /// InitializeEntityBrowsers, which checks whether exactly one manager exists to refresh the
        /// browser on it.
        /// </summary>
        public void Initialize(IWorkspace workspace, AccessControlUnitEnroller enroller)
        {
            base.Initialize(workspace);
            // Multiple partitions are offered only when root partitions exist and the given
            // feature is available; either condition false gives false.
            HasMultiplePartitions = Proxy.EntityManager.SystemConfiguration.RootPartitions.Count > 0 && FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable("9260e773-4d06-4778-99e6-a638b2e4e6e1");
            m_enroller = enroller;
            QueryAccessManagers();
            InitializeEntityBrowsers();
        }

        /// <summary>
        /// The blob is stored before the manager is set so that the rebuild triggered by the setter
        /// can read it. A null blob clears the stored one but keeps the current manager. If the
        /// blob names the manager already selected, no rebuild occurs.
        /// </summary>
        public void ProcessInputState(InputStateBlob inputStateBlob)
        {
            m_inputStateBlob = inputStateBlob;
            if (inputStateBlob != null)
            {
                SelectedAccessManager = inputStateBlob.AccessManager;
            }
        }

        /// <summary>
        /// Paired with UnsubscribeProxy; both test Proxy so a window without a proxy subscribes to
        /// nothing.
        /// </summary>
        protected override void SubscribeProxy()
        {
            base.SubscribeProxy();
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityAdded += OnProxyEntityAdded;
                Proxy.EntityManager.EntityRemoved += OnProxyEntityRemoved;
            }
        }

        protected override void UnsubscribeProxy()
        {
            base.UnsubscribeProxy();
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityAdded -= OnProxyEntityAdded;
                Proxy.EntityManager.EntityRemoved -= OnProxyEntityRemoved;
            }
        }

        private void AddUnits()
        {
        }

        /// <summary>
        /// The filters are cleared before being set so the access manager browser offers only Role
        /// entities of the access manager role type. The partition browser lets only partitions be
        /// selected.
        /// </summary>
        private void InitializeEntityBrowsers()
        {
            m_accessManagerBrowser.Initialize(Workspace);
            m_accessManagerBrowser.ViewType = typeof(EntityBrowserFlatView);
            ((IEntityBrowser)m_accessManagerBrowser).EntityTypes.Clear();
            m_accessManagerBrowser.SelectableEntityTypes.Clear();
            m_accessManagerBrowser.RoleTypes.Clear();
            ((IEntityBrowser)m_accessManagerBrowser).EntityTypes.Add(EntityType.Role, Array.Empty<byte>());
            m_accessManagerBrowser.SelectableEntityTypes.Add(EntityType.Role);
            m_accessManagerBrowser.RoleTypes.Add(RoleGuids.AccessManager);
            // With exactly one manager the browser refreshes on that Guid; with zero or several it
            // refreshes with no argument.
            if (m_accessManagers.Count == 1)
            {
                m_accessManagerBrowser.Refresh(m_accessManagers[0]);
            }
            else
            {
                m_accessManagerBrowser.Refresh();
            }

            m_partitionBrowser.Initialize(Workspace);
            m_partitionBrowser.ViewType = typeof(EntityBrowserPartitionView);
            m_partitionBrowser.SelectableEntityTypes.Clear();
            m_partitionBrowser.SelectableEntityTypes.Add(EntityType.Partition);
            m_partitionBrowser.Refresh();
        }

        /// <summary>
        /// Asks for external systems of the access manager type. A null or unsuccessful result
        /// leaves the list as it was. Results are appended without a duplicate check, so this is
        /// meant to run once, from Initialize.
        /// </summary>
        private void QueryAccessManagers()
        {
            ExternalSystemPageQuery query = new ExternalSystemPageQuery
            {
                ExternalSystemTypes = { ExternalSystemType.AccessManager }, ValidFlag = ValidFlags.Validity | ValidFlags.FilterOnObjectTypes
            };

            var result = Proxy.EntityManager.ExecuteEntityQuery(query);
            if (result != null && result.Successful)
            {
                foreach (var entityId in result.Results)
                {
                    m_accessManagers.Add(entityId);
                }
            }
        }

        /// <summary>
        /// Rebuilds the unit types from the selected manager's configuration. Each supported
        /// extension Guid is mapped to a byte type, and types with no descriptor are skipped. If no
        /// role or no configuration is found the list stays empty and nothing is selected.
        /// </summary>
        private void UpdateUnitTypes()
        {
            m_unitTypes.Clear();
            SelectedUnitType = null;

            IBORole accessManager = Proxy.EntityManager.GetEntity<IBORole>(SelectedAccessManager);
            if (accessManager != null)
            {
                var accessManagerConfig = XmlAccessManager.Deserialize(accessManager.SpecificXml);
                if (accessManagerConfig != null)
                {
                    foreach (SupportedExtensionInfo si in accessManagerConfig.SupportedExtensions)
                    {
                        byte type = AccessControlExtensionGuids.GetType(si.ExtensionType);
                        IDeviceExtensionDescriptor extDesc = m_deviceExtensionManager.GetUnitDescriptor(type);
                        if (extDesc != null)
                        {
                            UnitTypeComboItem item = new UnitTypeComboItem(extDesc, m_deviceExtensionManager);
                            if (item.ManualEnrollmentControl != null)
                            {
                                // Every item with a control is hooked here, not just the selected
                                // one; swapping the shown control is left to
                                // OnManualAddUnitUserControlChanged.
                                item.ManualEnrollmentControl.StateChanged += OnManualEnrollmentControlStateChanged;
                            }

                            m_unitTypes.Add(item);
                        }
                    }
                }

                // A blob ExtensionType of 0 means no preset, so the fallback below applies.
                if (m_unitTypes.Count > 0 && m_inputStateBlob != null && m_inputStateBlob.ExtensionType != 0)
                {
                    foreach (UnitTypeComboItem item in m_unitTypes)
                    {
                        if (item.DeviceExtensionDescriptor.ExtensionType == m_inputStateBlob.ExtensionType)
                        {
                            // This assignment runs OnSelectedUnitTypeChanged, which sets
                            // ManualAddUnitControl before the IP address is pushed into that
                            // control.
                            SelectedUnitType = item;
                            if (SelectedUnitType.ManualEnrollmentControl != null)
                            {
                                SelectedUnitType.ManualEnrollmentControl.SetIPAddress(m_inputStateBlob.UnitIPAddress);
                            }

                            break;
                        }
                    }
                }
            }

            // Fallback: with supported extensions A and B and no match in the blob, A is selected.
            // With an empty list the selection stays null.
            if (SelectedUnitType == null && m_unitTypes.Count > 0)
            {
                SelectedUnitType = m_unitTypes[0];
            }
        }

        #endregion
    }
}
