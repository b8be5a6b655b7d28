/*
 * Drives a door-hardware configuration page: two pickers choose the door's preferred unit and
 * interface module, and device combos choose side A/B readers, REX and entry sensors plus any
 * added input or output connections. Combos are sorted into input, reader and output lists by
 * InitializeComboEntityBrowser and PlaceComboEntityBrowser, and AllDeviceEntityBrowsers joins
 * those lists for most operations. After a selection change, UpdateExclusions rebuilds each
 * combo's excluded entities, so devices used elsewhere and hardware outside the preferred unit,
 * interface module or access manager are hidden. Handlers check the presenter's state,
 * IsDoorEditable and IsActive, then refresh, update warnings and fire configuration changes.
 * Initialize must run before any handler, because it sets m_presenter and creates the lists.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Configurations {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using Lantedor.Concurrency;
    using Lantedor.Directory.Proxy.Helpers;
    using Lantedor.Epsilon.ModuleAccessControl.Properties;
    using Lantedor.Platform.Reporting.Commands;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Platform.Windows.Controls.Configurations;
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Action = System.Action;

    /// <summary>
    /// Interaction logic for DoorHardwarePage.xaml
    /// </summary>
    public partial class DoorHardwarePage {
        #region Private members

        /// <summary>
        /// Exposes the XAML-declared connection list control so callers outside the page can reach
        /// it.
        /// </summary>
        public DeviceConnectionItemsCtl DeviceConnectionItemsCtl {
            get { return m_deviceConnectionItemsCtl; }
        }

        /// <summary>
        /// Typed copy of Presenter, assigned in Initialize; every handler dereferences it, so none
        /// may run before Initialize.
        /// </summary>
        private DoorHardwarePagePresenter m_presenter;
        /// <summary>
        /// Counts InitializeComboEntityBrowser calls since the last reset; used to call
        /// UpdateWarnings once a batch of combos is configured.
        /// </summary>
        private int m_initializeCount;
        /// <summary>
        /// Input-type combos: the fixed REX and entry sensor combos plus any combo registered by
        /// PlaceComboEntityBrowser with an Input filter.
        /// </summary>
        private List<UnitInterfaceModuleDeviceCombo> m_inputComboEntityBrowsers;
        public List<UnitInterfaceModuleDeviceCombo> InputComboEntityBrowsers {
            get { return m_inputComboEntityBrowsers; }
        }
        /// <summary>
        /// Output-type combos; only PlaceComboEntityBrowser adds to it, so it holds only added
        /// connection combos.
        /// </summary>
        private List<UnitInterfaceModuleDeviceCombo> m_outputComboEntityBrowsers;
        public List<UnitInterfaceModuleDeviceCombo> OutputComboEntityBrowsers {
            get { return m_outputComboEntityBrowsers; }
        }
        /// <summary>
        /// Reader-type combos, normally the side A and side B reader combos.
        /// </summary>
        private List<UnitInterfaceModuleDeviceCombo> m_readerComboEntityBrowsers;
        public List<UnitInterfaceModuleDeviceCombo> ReaderComboEntityBrowsers {
            get { return m_readerComboEntityBrowsers; }
        }

        /// <summary>
        /// Builds a new list on every read, in input, reader, output order. Callers may therefore
        /// change the backing lists while iterating it. Each backing list must already exist, since
        /// AddRange rejects null.
        /// </summary>
        private List<UnitInterfaceModuleDeviceCombo> AllDeviceEntityBrowsers {
            get {
                var allEntityBrowser = new List<UnitInterfaceModuleDeviceCombo>();
                allEntityBrowser.AddRange(m_inputComboEntityBrowsers);
                allEntityBrowser.AddRange(m_readerComboEntityBrowsers);
                allEntityBrowser.AddRange(m_outputComboEntityBrowsers);
                return allEntityBrowser;
            }
        }

        #endregion

        /// <summary>
        /// Reader combos get side-specific handlers; the four REX and entry sensor combos share one
        /// handler that uses the sender to find the combo.
        /// </summary>
        public DoorHardwarePage() {
            InitializeComponent();
            m_hbAddDevices.DataContext = Presenter;

            m_sideAReaderEntityBrowser.SelectedDeviceChanged += OnReaderASelectionChanged;
            m_sideBReaderEntityBrowser.SelectedDeviceChanged += OnReaderBSelectionChanged;
            m_sideARexEntityBrowser.SelectedDeviceChanged += OnDeviceComboSelectionChanged;
            m_sideBRexEntityBrowser.SelectedDeviceChanged += OnDeviceComboSelectionChanged;
            m_sideAEntrySensorEntityBrowser.SelectedDeviceChanged += OnDeviceComboSelectionChanged;
            m_sideBEntrySensorEntityBrowser.SelectedDeviceChanged += OnDeviceComboSelectionChanged;
        }

        #region Dispose

        /// <summary>
        /// Base disposal runs first, then the child controls. The device combos are disposed
        /// through AllDeviceEntityBrowsers, so added connection combos still registered in the
        /// lists are disposed along with the fixed ones.
        /// </summary>
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);

            if (disposing) {
                m_deviceConnectionItemsCtl.Dispose();
                m_preferredUnitEntityBrowser.Dispose();
                m_preferredInterfaceModuleEntityBrowser.Dispose();
                m_sideACameraConnectionItemsCtl.Dispose();
                m_sideBCameraConnectionItemsCtl.Dispose();

                foreach (var entityBrowser in AllDeviceEntityBrowsers) {
                    entityBrowser?.Dispose();
                }
            }
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// The handler is detached while it runs so that refreshes triggered by PostRefresh cannot
        /// re-enter it through the same combo; finally reattaches it even if a step throws. Passing
        /// the combo to PostRefresh makes UpdateExclusions leave the just-changed combo untouched.
        /// A null e still refreshes and updates warnings but does not fire a configuration change.
        /// </summary>
        private void OnDeviceComboSelectionChanged(object sender, EventArgs e) {
            var combo = (UnitInterfaceModuleDeviceCombo)sender;
            try {
                combo.SelectedDeviceChanged -= OnDeviceComboSelectionChanged;
                if (m_presenter.State == ConfigurationSubPagePresenter.ModelState.READY
                    && m_presenter.IsDoorEditable
                    && m_presenter.IsActive) {
                    PostRefresh(combo);
                    m_presenter.UpdateWarnings();
                    if (e != null) {
                        m_presenter.FireConfigurationChanged();
                    }
                }
            } finally {
                combo.SelectedDeviceChanged += OnDeviceComboSelectionChanged;
            }
        }

        private void OnEditDoorSideAClicked(object sender, RoutedEventArgs e) {
            m_presenter.OnEditDoorSideAClicked();
        }

        private void OnEditDoorSideBClicked(object sender, RoutedEventArgs e) {
            m_presenter.OnEditDoorSideBClicked();
        }

        /// <summary>
        /// Same detach, refresh and reattach pattern as OnDeviceComboSelectionChanged, fixed to the
        /// side A reader combo.
        /// </summary>
        private void OnReaderASelectionChanged(object sender, EventArgs e) {
            try {
                m_sideAReaderEntityBrowser.SelectedDeviceChanged -= OnReaderASelectionChanged;
                if (m_presenter.State == ConfigurationSubPagePresenter.ModelState.READY
                    && m_presenter.IsDoorEditable
                    && m_presenter.IsActive) {
                    PostRefresh(m_sideAReaderEntityBrowser);
                    m_presenter.UpdateWarnings();
                    if (e != null) {
                        m_presenter.FireConfigurationChanged();
                    }
                }
            } finally {
                m_sideAReaderEntityBrowser.SelectedDeviceChanged += OnReaderASelectionChanged;
            }
        }

        /// <summary>
        /// Same pattern for the side B reader combo.
        /// </summary>
        private void OnReaderBSelectionChanged(object sender, EventArgs e) {
            try {
                m_sideBReaderEntityBrowser.SelectedDeviceChanged -= OnReaderBSelectionChanged;
                if (m_presenter.State == ConfigurationSubPagePresenter.ModelState.READY
                    && m_presenter.IsDoorEditable
                    && m_presenter.IsActive) {
                    PostRefresh(m_sideBReaderEntityBrowser);
                    m_presenter.UpdateWarnings();
                    if (e != null) {
                        Presenter.FireConfigurationChanged();
                    }
                }
            } finally {
                m_sideBReaderEntityBrowser.SelectedDeviceChanged += OnReaderBSelectionChanged;
            }
        }

        /// <summary>
        /// This handler and the six after it forward sender and arguments unchanged to the matching
        /// presenter method.
        /// </summary>
        private void OnAddBuzzerConnection(object sender, RoutedEventArgs e) {
            m_presenter.OnAddBuzzerConnection(sender, e);
        }

        private void OnAddLockConnection(object sender, RoutedEventArgs e) {
            m_presenter.OnAddLockConnection(sender, e);
        }

        private void OnAddPullStationConnection(object sender, RoutedEventArgs e) {
            m_presenter.OnAddPullStationConnection(sender, e);
        }

        private void OnAddRexConnection(object sender, RoutedEventArgs e) {
            m_presenter.OnAddRexConnection(sender, e);
        }

        private void OnAddSensorConnection(object sender, RoutedEventArgs e) {
            m_presenter.OnAddSensorConnection(sender, e);
        }

        private void OnButtonAddCameraSideAClicked(object sender, RoutedEventArgs e) {
            m_presenter.OnButtonAddCameraSideAClicked(sender, e);
        }

        private void OnButtonAddCameraSideBClicked(object sender, RoutedEventArgs e) {
            m_presenter.OnButtonAddCameraSideBClicked(sender, e);
        }

        /// <summary>
        /// Senders that are not CameraConnection instances are ignored.
        /// </summary>
        private void OnCameraPresetEdit(object sender, EventArgs e) {
            var cameraConnection = sender as CameraConnection;
            if (cameraConnection != null) {
                m_presenter.OnCameraPresetEdit(cameraConnection);
            }
        }

        /// <summary>
        /// Acts only in READY. The changed connection's preset is reset through the presenter, and
        /// a configuration change fires even when the event carries no connection.
        /// </summary>
        private void OnCameraSelectionChanged(object sender, CameraConnectionCtl.CameraConnectionSelectionChangedEventArgs e) {
            if (m_presenter.State != ConfigurationSubPagePresenter.ModelState.READY) {
                return;
            }

            if (e.CameraConnection != null) {
                m_presenter.ResetPreset(e.CameraConnection);
            }

            m_presenter.FireConfigurationChanged();
        }


        /// <summary>
        /// Each refresh of a combo tries to expand the access manager node again; the cast throws
        /// if the sender is not a ComboEntityBrowser.
        /// </summary>
        private void OnComboEntityBrowserRefreshed(object sender, EventArgs e) {
            ExpandSelectedEntity((ComboEntityBrowser)sender);
        }

        /// <summary>
        /// Recomputes which add items the menu offers. Both start visible, and any existing
        /// DoorLock or Buzzer connection hides its item. Scanning stops as soon as both are hidden.
        /// For connections [Buzzer, DoorLock, Sensor], the loop returns after the second item.
        /// </summary>
        private void OnContextMenuOpened(object sender, RoutedEventArgs e) {
            m_presenter.AddLockVisibility = true;
            m_presenter.AddBuzzerVisibility = true;
            foreach (DeviceConnection deviceConnection in m_presenter.DeviceConnections) {
                if (deviceConnection.AccessPoint.AccessPointType == AccessPointType.DoorLock) {
                    m_presenter.AddLockVisibility = false;
                }
                if (deviceConnection.AccessPoint.AccessPointType == AccessPointType.Buzzer) {
                    m_presenter.AddBuzzerVisibility = false;
                }

                if (!m_presenter.AddLockVisibility && !m_presenter.AddBuzzerVisibility) {
                    return;
                }
            }
        }

        /// <summary>
        /// Configures the new connection's combo for its SelectionType, which also registers it in
        /// the matching list. Exclusions are then rebuilt on every combo, so the new combo and the
        /// existing ones exclude each other's devices.
        /// </summary>
        private void OnDeviceConnectionAdded(object sender, EventArgs e) {
            var deviceConnection = sender as DeviceConnection;
            if (deviceConnection != null) {
                InitializeComboEntityBrowser(deviceConnection.SelectionType,
                    deviceConnection.Control.m_ceBrowser);

                UpdateExclusions(AllDeviceEntityBrowsers);
            }
        }

        /// <summary>
        /// After the guard, the connection is removed through the presenter, and only the combos of
        /// the same type get fresh exclusions, which frees the removed device for them. For a
        /// reader type, a null DeviceConnection or a non-DeviceConnectionCtl sender, the list is
        /// empty and no combo is updated.
        /// </summary>
        private void OnDeviceConnectionRemoved(object sender, EventArgs e) {
            if (m_presenter.State == ConfigurationSubPagePresenter.ModelState.LOADING
                || m_presenter.State == ConfigurationSubPagePresenter.ModelState.READ_ONLY
                || m_presenter.IsDoorEditable == false
                || m_presenter.IsActive == false) {
                return;
            }
            var comboToRemove = new List<UnitInterfaceModuleDeviceCombo>();
            var control = sender as DeviceConnectionCtl;
            if (control != null) {
                m_presenter.RemoveDeviceConnection(control);
                m_presenter.UpdateWarnings();

                if (control.DeviceConnection != null) {
                    if (control.DeviceConnection.SelectionType == DeviceType.Input) {
                        comboToRemove.AddRange(m_inputComboEntityBrowsers);
                    }
                    else if (control.DeviceConnection.SelectionType == DeviceType.Output) {
                        comboToRemove.AddRange(m_outputComboEntityBrowsers);
                    }
                }
            }

            UpdateExclusions(comboToRemove);
        }

        /// <summary>
        /// IsLoaded is now true, so this PostRefresh computes the exclusions that earlier calls
        /// skipped. Hit testing is turned on at Background priority, which runs after dispatcher
        /// work queued at higher priorities such as layout and rendering.
        /// </summary>
        private void OnPageLoaded(object sender, RoutedEventArgs e) {
            PostRefresh();

            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => {
                // Show panel on load
                IsHitTestVisible = true;
            }));
        }

        /// <summary>
        /// Nothing happens while loading, read-only, not editable or inactive. It also stops when
        /// the door already holds the presenter's preferred interface module, so repeated
        /// notifications do no work.
        /// </summary>
        private void OnPreferredInterfaceModuleChanged(object sender, EventArgs e) {
            if (m_presenter.State == ConfigurationSubPagePresenter.ModelState.LOADING
                || m_presenter.State == ConfigurationSubPagePresenter.ModelState.READ_ONLY
                || m_presenter.IsDoorEditable == false
                || m_presenter.IsActive == false) {
                return;
            }

            var boDoor = (IBOAccessPointGroup)m_presenter.Door;
            if (boDoor.InterfaceModule == m_presenter.PreferredInterfaceModule) {
                return;
            }

            boDoor.InterfaceModule = m_presenter.PreferredInterfaceModule;

            // The unit picker is aligned to the unit that owns the selected interface module, so
            // the two pickers stay consistent.
            var currentInterfaceModule = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(m_preferredInterfaceModuleEntityBrowser.SelectedEntity);
            if (currentInterfaceModule != null && m_preferredUnitEntityBrowser.SelectedEntity != currentInterfaceModule.Unit) {
                // Unit changed : because the unit selection also update the interface module selection
                m_preferredUnitEntityBrowser.SelectedEntity = currentInterfaceModule.Unit;
            }

            // Update other UnitInterfaceModuleDeviceCombo
            foreach (var entityBrowser in AllDeviceEntityBrowsers) {
                // Refreshing every device combo lets their trees reflect the new interface module
                // before PostRefresh rebuilds exclusions.
                entityBrowser.Refresh();
            }

            PostRefresh();

            m_presenter.UpdateWarnings();
            m_presenter.FireConfigurationChanged();
        }

        /// <summary>
        /// The same guard as the interface module handler applies, then the handler stops if the
        /// door's MainUnit already equals the presenter's PreferredUnit. The sender-specific block
        /// runs only when the sender is a ComboEntityBrowser. When UpdateAddedConnections calls
        /// this with a plain object, only the refresh, exclusion and warning steps run.
        /// </summary>
        private void OnPreferredUnitChanged(object sender, EventArgs e) {
            if (
                m_presenter.State == ConfigurationSubPagePresenter.ModelState.LOADING
                || m_presenter.State == ConfigurationSubPagePresenter.ModelState.READ_ONLY
                || m_presenter.IsDoorEditable == false
                || m_presenter.IsActive == false) {
                return;
            }

            var boDoor = (IBOAccessPointGroup)m_presenter.Door;
            if (boDoor.MainUnit == m_presenter.PreferredUnit) {
                return;
            }

            var currentEntityBrowser = sender as ComboEntityBrowser;
            if (currentEntityBrowser != null) {
                // An empty unit selection also clears the preferred interface module and its
                // picker.
                if (currentEntityBrowser.SelectedEntity == Guid.Empty) {
                    m_presenter.PreferredInterfaceModule = Guid.Empty;
                    m_preferredInterfaceModuleEntityBrowser.SelectEntity(Guid.Empty);
                    m_preferredInterfaceModuleEntityBrowser.Refresh();
                }

                var boAccessControlUnit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(currentEntityBrowser.SelectedEntity);
                if (boAccessControlUnit != null) {
                    // Clear the previous Interface module selected if he is not part on the new unit selected
                    if (boAccessControlUnit.InterfaceModules.Contains(m_presenter.PreferredInterfaceModule) == false) {
                        m_presenter.PreferredInterfaceModule = Guid.Empty;
                        m_preferredInterfaceModuleEntityBrowser.SelectEntity(Guid.Empty);
                        m_preferredInterfaceModuleEntityBrowser.Refresh();
                    }

                    // Prefetching the unit's interface modules and devices loads them before the
                    // refreshes and UpdateExclusions below look them up one by one.
                    var prefetchEntities = new List<Guid>();
                    prefetchEntities.AddRange(boAccessControlUnit.InterfaceModules);
                    prefetchEntities.AddRange(boAccessControlUnit.Devices);
                    PrefetchHelper.PrefetchEntitiesStandard(Workspace.Proxy, prefetchEntities);
                }
            }

            // Update other UnitInterfaceModuleDeviceCombo
            foreach (var entityBrowser in AllDeviceEntityBrowsers) {
                entityBrowser.Refresh();
            }
            PostRefresh();
            // The interface module picker's exclusions depend on the preferred unit, so they are
            // rebuilt after the unit changes.
            RefreshInterfaceModuleCb();

            m_presenter.UpdateWarnings();
            m_presenter.FireConfigurationChanged();
        }

        /// <summary>
        /// Unlike the device handlers, this only checks READ_ONLY and LOADING, not IsDoorEditable
        /// or IsActive.
        /// </summary>
        private void OnSideACameraRemoved(object sender, EventArgs e) {
            if (m_presenter.State == ConfigurationSubPagePresenter.ModelState.READ_ONLY
                || m_presenter.State == ConfigurationSubPagePresenter.ModelState.LOADING) {
                return;
            }
            var cameraConnectionCtl = sender as CameraConnectionCtl;
            if (cameraConnectionCtl != null) {
                m_presenter.RemoveSideACameraConnection(cameraConnectionCtl.CameraConnection);
            }
        }

        private void OnSideAReaderConfigureClicked(object sender, RoutedEventArgs e) {
            m_presenter.OnSideAReaderConfigureClicked();
        }

        /// <summary>
        /// Same rule as the side A camera removal, for side B.
        /// </summary>
        private void OnSideBCameraRemoved(object sender, EventArgs e) {
            if (m_presenter.State == ConfigurationSubPagePresenter.ModelState.READ_ONLY
                || m_presenter.State == ConfigurationSubPagePresenter.ModelState.LOADING) {
                return;
            }
            var cameraConnectionCtl = sender as CameraConnectionCtl;
            if (cameraConnectionCtl != null) {
                m_presenter.RemoveSideBCameraConnection(cameraConnectionCtl.CameraConnection);
            }
        }

        private void OnSideBReaderConfigureClicked(object sender, RoutedEventArgs e) {
            m_presenter.OnSideBReaderConfigureClicked();
        }

        /// <summary>
        /// Clears the combo's SelectedEntity and rebuilds exclusions for the reader group, so the
        /// freed reader becomes selectable again in the other reader combo.
        /// </summary>
        private void OnButtonReaderARemoveClicked(object sender, RoutedEventArgs e) {
            m_sideAReaderEntityBrowser.SelectedEntity = Guid.Empty;
            UpdateExclusions(m_readerComboEntityBrowsers);
        }

        /// <summary>
        /// The REX and entry sensor remove buttons below follow the same pattern, rebuilding
        /// exclusions for the input group.
        /// </summary>
        private void OnButtonRexARemoveClicked(object sender, RoutedEventArgs e) {
            m_sideARexEntityBrowser.SelectedEntity = Guid.Empty;
            UpdateExclusions(m_inputComboEntityBrowsers);
        }

        private void OnButtonEntrySensorARemoveClicked(object sender, RoutedEventArgs e) {
            m_sideAEntrySensorEntityBrowser.SelectedEntity = Guid.Empty;
            UpdateExclusions(m_inputComboEntityBrowsers);
        }

        private void OnButtonReaderBRemoveClicked(object sender, RoutedEventArgs e) {
            m_sideBReaderEntityBrowser.SelectedEntity = Guid.Empty;
            UpdateExclusions(m_readerComboEntityBrowsers);
        }

        private void OnButtonRexBRemoveClicked(object sender, RoutedEventArgs e) {
            m_sideBRexEntityBrowser.SelectedEntity = Guid.Empty;
            UpdateExclusions(m_inputComboEntityBrowsers);
        }

        private void OnButtonEntrySensorBRemoveClicked(object sender, RoutedEventArgs e) {
            m_sideBEntrySensorEntityBrowser.SelectedEntity = Guid.Empty;
            UpdateExclusions(m_inputComboEntityBrowsers);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Empties every fixed combo and both pickers, then rebuilds the lists with only the fixed
        /// combos, so added connection combos are no longer registered. The counter reset lets the
        /// next batch of InitializeComboEntityBrowser calls reach the warning threshold again.
        /// </summary>
        public void CleanComboEntityBrowsers() {
            m_sideAEntrySensorEntityBrowser.SelectedDevice = Guid.Empty;
            m_sideBEntrySensorEntityBrowser.SelectedDevice = Guid.Empty;
            m_sideBRexEntityBrowser.SelectedDevice = Guid.Empty;
            m_sideARexEntityBrowser.SelectedDevice = Guid.Empty;
            m_sideBReaderEntityBrowser.SelectedDevice = Guid.Empty;
            m_sideAReaderEntityBrowser.SelectedDevice = Guid.Empty;
            m_preferredUnitEntityBrowser.SelectedEntity = Guid.Empty;
            m_preferredInterfaceModuleEntityBrowser.SelectedEntity = Guid.Empty;

            m_inputComboEntityBrowsers =
                new List<UnitInterfaceModuleDeviceCombo> {
                    m_sideARexEntityBrowser,
                    m_sideBRexEntityBrowser,
                    m_sideAEntrySensorEntityBrowser,
                    m_sideBEntrySensorEntityBrowser
                };

            m_readerComboEntityBrowsers =
                new List<UnitInterfaceModuleDeviceCombo> {
                    m_sideAReaderEntityBrowser,
                    m_sideBReaderEntityBrowser
                };

            m_outputComboEntityBrowsers = new List<UnitInterfaceModuleDeviceCombo>();

            m_initializeCount = 0;
        }

        /// <summary>
        /// The tree shows access control units, interface modules and devices, with devices
        /// filtered to deviceType by a one-byte array. Only devices can be selected, and an empty
        /// selection is allowed so a combo can be cleared. When a provider exists, it is limited to
        /// the access manager role. PlaceComboEntityBrowser later reads that first filter byte to
        /// choose the list.
        /// </summary>
        private void InitializeComboEntityBrowser(
            DeviceType deviceType,
            UnitInterfaceModuleDeviceCombo comboEntityBrowser) {
            comboEntityBrowser.Initialize(Workspace);
            comboEntityBrowser.IsEmptyGuidAllowed = true;

            comboEntityBrowser.SelectableEntityTypes.Clear();

            // Build a filter
            comboEntityBrowser.EntityTypes.Add(EntityType.AccessControlUnit, new byte[] { });
            comboEntityBrowser.EntityTypes.Add(EntityType.InterfaceModule, new byte[] { });
            comboEntityBrowser.EntityTypes.Add(EntityType.Device, new[] { (byte)deviceType });

            comboEntityBrowser.SelectableEntityTypes.Add(EntityType.Device);

            if (comboEntityBrowser.Provider != null) {
                comboEntityBrowser.Provider.RoleTypes.Clear();
                comboEntityBrowser.Provider.RoleTypes.Add(RoleGuids.AccessManager);
            }

            //Initialize the dictionaries with the device type
            PlaceComboEntityBrowser(comboEntityBrowser);

            UpdateExtraTextTag(comboEntityBrowser);
            m_initializeCount++;
            // Warnings update once the count matches the number of registered combos and exceeds
            // four. After CleanComboEntityBrowsers, six combos are registered; the sixth
            // InitializeInitialEntityComboBrowsers call makes the count 6, equal to Count 6 and
            // above 4, so UpdateWarnings runs and the count resets.
            if (m_initializeCount == AllDeviceEntityBrowsers.Count && m_initializeCount > 4) {
                m_presenter.UpdateWarnings();
                m_initializeCount = 0;
            }
        }

        /// <summary>
        /// Inputs are configured before readers, and exclusions are built once at the end across
        /// all combos. UpdateExclusions returns early until the page is loaded and the presenter is
        /// no longer LOADING, which is why OnPageLoaded repeats the work.
        /// </summary>
        public void InitializeInitialEntityComboBrowsers() {
            // Initialize the entity browser.
            InitializeComboEntityBrowser(DeviceType.Input, m_sideARexEntityBrowser);
            InitializeComboEntityBrowser(DeviceType.Input, m_sideBRexEntityBrowser);
            InitializeComboEntityBrowser(DeviceType.Input, m_sideAEntrySensorEntityBrowser);
            InitializeComboEntityBrowser(DeviceType.Input, m_sideBEntrySensorEntityBrowser);
            InitializeComboEntityBrowser(DeviceType.Reader, m_sideAReaderEntityBrowser);
            InitializeComboEntityBrowser(DeviceType.Reader, m_sideBReaderEntityBrowser);
            UpdateExclusions(AllDeviceEntityBrowsers);
        }

        /// <summary>
        /// With refreshEverything set, only combos with neither a device nor an entity selected are
        /// refreshed, so existing selections are not reloaded. Extra text tags and exclusions are
        /// then rebuilt for all combos except combo, which the caller has just changed.
        /// </summary>
        public void PostRefresh(UnitInterfaceModuleDeviceCombo combo = null, bool refreshEverything = false) {
            if (refreshEverything) {
                foreach (var ceBrowser in AllDeviceEntityBrowsers) {
                    if (ceBrowser.SelectedDevice == Guid.Empty && ceBrowser.SelectedEntity == Guid.Empty) {
                        ceBrowser.Refresh();
                    }
                }
            }

            UpdateExtraTextTag();
            UpdateExclusions(AllDeviceEntityBrowsers, combo);
        }

        /// <summary>
        /// Reloads the unit picker at the presenter's preferred unit, then rebuilds the interface
        /// module picker's exclusions and selection.
        /// </summary>
        public void Refresh() {
            m_preferredUnitEntityBrowser.Refresh(m_presenter.PreferredUnit);
            RefreshInterfaceModuleCb();
        }

        /// <summary>
        /// Reader and other types fall through the switch and leave the lists unchanged, so only
        /// input and output combos can be unregistered here.
        /// </summary>
        public void RemoveDeviceBrowser(UnitInterfaceModuleDeviceCombo ceBrowser, DeviceType selectionType) {
            switch (selectionType) {
                case DeviceType.Input: {
                        m_inputComboEntityBrowsers.Remove(ceBrowser);
                        break;
                    }
                case DeviceType.Output: {
                        m_outputComboEntityBrowsers.Remove(ceBrowser);
                        break;
                    }
            }
        }

        /// <summary>
        /// A null msg restores each combo's EmptySelectionMessage to the dependency property's
        /// metadata default instead of setting null.
        /// </summary>
        public void SetEmptySelectionMessage(string msg) {
            foreach (var entityBrowser in AllDeviceEntityBrowsers) {
                if (msg == null) {
                    entityBrowser.EmptySelectionMessage =
                        ComboEntityBrowser.EmptySelectionMessageProperty.GetMetadata(entityBrowser)
                                          .DefaultValue as string;
                }
                else {
                    entityBrowser.EmptySelectionMessage = msg;
                }
            }

            if (msg == null) {
                m_preferredUnitEntityBrowser.EmptySelectionMessage =
                    ComboEntityBrowser.EmptySelectionMessageProperty.GetMetadata(
                        m_preferredUnitEntityBrowser).DefaultValue as
                        string;
                m_preferredInterfaceModuleEntityBrowser.EmptySelectionMessage =
                    ComboEntityBrowser.EmptySelectionMessageProperty.GetMetadata(
                        m_preferredUnitEntityBrowser).DefaultValue as
                        string;
            }
            else {
                m_preferredUnitEntityBrowser.EmptySelectionMessage = msg;
                m_preferredInterfaceModuleEntityBrowser.EmptySelectionMessage = msg;
            }
        }

        /// <summary>
        /// The argument goes straight to IsEnabled, so true enables the editors and false disables
        /// them. Reader combos are switched through their containers, and added connections through
        /// the additional-connections container.
        /// </summary>
        public void SetReadOnly(bool isEnabled) {
            m_sideAReaderContainer.IsEnabled = isEnabled;
            m_sideBReaderContainer.IsEnabled = isEnabled;
            m_preferredUnitEntityBrowser.IsEnabled = isEnabled;
            m_preferredInterfaceModuleEntityBrowser.IsEnabled = isEnabled;
            m_sideBRexEntityBrowser.IsEnabled = isEnabled;
            m_sideBEntrySensorEntityBrowser.IsEnabled = isEnabled;
            m_sideARexEntityBrowser.IsEnabled = isEnabled;
            m_sideAEntrySensorEntityBrowser.IsEnabled = isEnabled;
            m_additionalConnectionsContainer.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Runs the unit-change handler with a plain sender, which skips its sender-specific block.
        /// If the door's MainUnit already equals the preferred unit, that handler returns and
        /// nothing is refreshed.
        /// </summary>
        public void UpdateAddedConnections() {
            OnPreferredUnitChanged(new object(), new EventArgs());
        }

        /// <summary>
        /// When the selected device's physical parent differs from the preferred unit, the parent's
        /// name is appended after four spaces in parentheses. For example, a device under another
        /// unit named X shows "    (X)". An empty selection or an unresolved device leaves the
        /// current tag unchanged.
        /// </summary>
        public void UpdateExtraTextTag(ComboEntityBrowser comboEntityBrowser) {
            if (comboEntityBrowser.SelectedEntity == Guid.Empty) {
                return;
            }

            var boDevice = Proxy.EntityManager.GetEntity<IBODevice>(comboEntityBrowser.SelectedEntity);

            if (boDevice != null) {
                var physicalParentGuid = boDevice.PhysicalParent;
                if (physicalParentGuid.Equals(m_preferredUnitEntityBrowser.SelectedEntity) == false) {
                    var itemPhysicalParent = new EntityItem(Proxy, physicalParentGuid);
                    comboEntityBrowser.ExtraTextTag = String.Format("    ({0})", itemPhysicalParent.Name);
                }
                else {
                    comboEntityBrowser.ExtraTextTag = String.Empty;
                }
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// base.Initialize runs first so Presenter is available for the cast. The lists are created
        /// before the pickers are configured, and both pickers read their initial selection from
        /// m_presenter.
        /// </summary>
        protected override void Initialize() {
            base.Initialize();
            m_presenter = (DoorHardwarePagePresenter)Presenter;

            m_inputComboEntityBrowsers = new List<UnitInterfaceModuleDeviceCombo>();
            m_readerComboEntityBrowsers = new List<UnitInterfaceModuleDeviceCombo>();
            m_outputComboEntityBrowsers = new List<UnitInterfaceModuleDeviceCombo>();

            InitializePreferredUnitComboBrowser();
            InitializePreferredInterfaceModuleComboBrowser();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Access points are checked in order, and the first one that resolves decides. One linked
        /// to this door returns false, so the device stays selectable here; one linked to any door,
        /// elevator or area returns true. A device with no resolvable access points returns false.
        /// </summary>
        private bool IsDeviceUsedByDoorAccessPoint(IBODevice boDevice) {
            foreach (var accessPointGuid in boDevice.AccessPoint) {
                var boAccessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);
                if (boAccessPoint != null) {
                    if (boAccessPoint.Door == m_presenter.EntityGuid) {
                        return false;
                    }

                    if (boAccessPoint.Door != Guid.Empty
                        || boAccessPoint.Elevator != Guid.Empty
                        || boAccessPoint.Area != Guid.Empty) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds three groups of exclusions: hardware outside the preferred unit and interface
        /// module, entities of other units and access managers, and devices already in use. It then
        /// applies them to each combo in deviceCombos except currentCombo. Each updated combo keeps
        /// its own device and that device's parents visible and is refreshed with its current
        /// device.
        /// </summary>
        private void UpdateExclusions(List<UnitInterfaceModuleDeviceCombo> deviceCombos,
            UnitInterfaceModuleDeviceCombo currentCombo = null) {
            // Before load or while loading, nothing is computed; later PostRefresh calls cover the
            // skipped work.
            if (IsLoaded == false || m_presenter.State == ConfigurationSubPagePresenter.ModelState.LOADING) {
                return;
            }

            // Filled only when both pickers have a selection, so without a preferred unit and
            // interface module no hardware exclusions apply.
            var preferredDeviceExclusions = new List<Guid>();

            // Update hardware exclusion
            if (m_preferredUnitEntityBrowser.SelectedEntity != Guid.Empty
                && m_preferredInterfaceModuleEntityBrowser.SelectedEntity != Guid.Empty) {
                var preferredUnit =
                    Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(m_preferredUnitEntityBrowser.SelectedEntity);

                if (preferredUnit != null) {
                    // Add all interfaces modules of the unit
                    preferredDeviceExclusions.AddRange(
                        preferredUnit.InterfaceModules.Except(new[] { m_presenter.PreferredInterfaceModule }));
                    // Walks up to two ancestor levels of the preferred module. Each ancestor
                    // module is taken out of the exclusions, which keeps the tree path to the
                    // preferred module, and the devices attached directly to those ancestors are
                    // excluded instead.
                    var preferredInterfaceModule = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(m_presenter.PreferredInterfaceModule);
                    if (preferredInterfaceModule != null && preferredInterfaceModule.ParentInterfaceModule != Guid.Empty) {
                        if (preferredDeviceExclusions.Contains(preferredInterfaceModule.ParentInterfaceModule)) {
                            preferredDeviceExclusions.Remove(preferredInterfaceModule.ParentInterfaceModule);
                        }
                        var parentInterfaceModule = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(preferredInterfaceModule.ParentInterfaceModule);
                        if (parentInterfaceModule != null) {
                            if (parentInterfaceModule.ParentInterfaceModule != Guid.Empty) {
                                if (preferredDeviceExclusions.Contains(parentInterfaceModule.ParentInterfaceModule)) {
                                    preferredDeviceExclusions.Remove(parentInterfaceModule.ParentInterfaceModule);
                                }
                                var grandParentInterfaceModule = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(parentInterfaceModule.ParentInterfaceModule);
                                if (grandParentInterfaceModule != null) {
                                    preferredDeviceExclusions.AddRange(grandParentInterfaceModule.Devices);
                                }
                            }
                            preferredDeviceExclusions.AddRange(parentInterfaceModule.Devices);
                        }
                    }

                    // Direct children of the preferred module and their own children are taken
                    // back out of the exclusions, but only when they were excluded as interface
                    // modules of the unit. Deeper descendants stay excluded.
                    if (preferredInterfaceModule != null && preferredInterfaceModule.ChildInterfaceModules.Any()) {
                        foreach (var childInterfaceModule in preferredInterfaceModule.ChildInterfaceModules) {
                            if (preferredDeviceExclusions.Contains(childInterfaceModule)) {
                                preferredDeviceExclusions.Remove(childInterfaceModule);
                                var childBoInterfaceModule = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(childInterfaceModule);
                                if (childBoInterfaceModule != null && childBoInterfaceModule.ChildInterfaceModules.Any()) {
                                    foreach (var exception in childBoInterfaceModule.ChildInterfaceModules) {
                                        if (preferredDeviceExclusions.Contains(exception)) {
                                            preferredDeviceExclusions.Remove(exception);
                                        }

                                    }
                                }
                            }

                        }

                    }

                    // Intercom units keep their unit-only devices selectable; every other unit
                    // type excludes them.
                    if (preferredUnit.AccessControlUnitType != AccessControlUnitType.Intercom) {
                        preferredDeviceExclusions.AddRange(preferredUnit.UnitOnlyDevices);
                    }
                }
            }

            // Computed only when a preferred unit is set. It covers the other units under the same
            // access manager with their modules and devices, then other access managers with their
            // units and those units' modules.
            var accessManagerDeviceExclusions = new List<Guid>();
            if (m_presenter.PreferredUnit != Guid.Empty) {
                var boAccessManager = Proxy.EntityManager.GetEntity<IBORole>(m_presenter.AccessManagerId);

                if (boAccessManager != null) {
                    // Prefetching the role's children and then those units' modules and children
                    // loads them before the GetEntity loop below reads each unit.
                    PrefetchHelper.PrefetchEntitiesStandard(Proxy, new[] { boAccessManager.EntityGuid }, EntityType.Role,
                                                            ValidFlags.Children);
                    var accessManagerUnit = boAccessManager.NetworkChildren.Except(new[] { m_presenter.PreferredUnit }).ToList();
                    accessManagerDeviceExclusions.AddRange(accessManagerUnit);

                    PrefetchHelper.PrefetchEntitiesStandard(Proxy, accessManagerUnit,
                                                            EntityType.AccessControlUnit, ValidFlags.InterfaceModules | ValidFlags.Children);

                    foreach (var entity in accessManagerUnit) {
                        var unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(entity);
                        if (unit != null) {
                            accessManagerDeviceExclusions.AddRange(unit.InterfaceModules);
                            accessManagerDeviceExclusions.AddRange(unit.Devices);
                        }
                    }
                }

                // Exclude interface module of other unit not included in the access manager
                if (m_presenter.AccessManagerId != Guid.Empty) {
                    // Every role entity is checked, and access manager roles other than the door's
                    // own are collected.
                    var entities = Proxy.EntityManager.GetEntityList(EntityType.Role);
                    var access = new List<IBORole>();
                    foreach (var entity in entities) {
                        var access1 = Proxy.EntityManager.GetEntity<IBORole>(entity);
                        if (access1!= null && access1.RoleType == RoleGuids.AccessManager && entity != m_presenter.AccessManagerId) {
                            access.Add(access1);
                        }
                    }

                    // Prefetches load the other access managers and their units' interface modules
                    // before the loop reads them.
                    PrefetchHelper.PrefetchEntitiesStandard(Proxy, access.Select(x=>x.EntityGuid), EntityType.Role, ValidFlags.Parent | ValidFlags.Children);

                    var exceptions = new List<Guid>();
                    foreach (var accessManager in access) {
                        exceptions.AddRange(accessManager.NetworkChildren);
                    }
                    PrefetchHelper.PrefetchEntitiesStandard(Proxy,exceptions, EntityType.AccessControlUnit, ValidFlags.InterfaceModules);

                    // Each other access manager is excluded along with its units and their
                    // interface modules; their devices are not added here.
                    foreach (var accessManager in access) {
                        accessManagerDeviceExclusions.Add(accessManager.EntityGuid);
                        exceptions = new List<Guid>(accessManager.NetworkChildren);
                        accessManagerDeviceExclusions.AddRange(exceptions);

                        foreach (var accessUnit in exceptions) {
                            var unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(accessUnit);
                            if (unit != null) {
                                accessManagerDeviceExclusions.AddRange(unit.InterfaceModules);
                            }
                        }
                    }
                }


            }



            // Update all devices in use exclusions
            var distinctOfEntities = deviceCombos.Where(ddc => ddc.SelectedDevice != Guid.Empty)
                                                 .Select(ddc => ddc.SelectedDevice)
                                                 .ToList();


            // The device list is read under the entity manager's SyncRoot. The lookups after it
            // run outside the lock.
            var devicesEntitiesId = new List<Guid>();
            lock (Proxy.EntityManager.SyncRoot) {
                devicesEntitiesId = Proxy.EntityManager.GetEntityList(EntityType.Device);
            }

            // Members are prefetched for every device so the access point lists read in the next
            // loop are available.
            PrefetchHelper.PrefetchEntitiesStandard(Workspace.Proxy, devicesEntitiesId, ValidFlags.Members);

            var accessPointGuids = new List<Guid>();
            foreach (var id in devicesEntitiesId) {
                var deviceEntity = Proxy.EntityManager.GetEntity<IBODevice>(id);

                if (deviceEntity != null) {
                    var accessPointsForDevice = deviceEntity.AccessPoint;

                    if (accessPointsForDevice.Any()) {
                        accessPointGuids.AddRange(accessPointsForDevice);
                    }
                }
            }

            // Access point names and links are prefetched so IsDeviceUsedByDoorAccessPoint can
            // resolve each point's door, elevator and area.
            if (accessPointGuids.Any()) {
                PrefetchHelper.PrefetchEntitiesStandard(Proxy,accessPointGuids , EntityType.AccessPoint, ValidFlags.Name | ValidFlags.Links);
            }

            // Devices linked to another door, elevator or area are added, so they cannot be picked
            // for this door.
            foreach (var entityId in devicesEntitiesId) {
                var deviceEntity = Proxy.EntityManager.GetEntity<IBODevice>(entityId);
                if (deviceEntity != null && IsDeviceUsedByDoorAccessPoint(deviceEntity)) {
                    distinctOfEntities.Add(entityId);
                }
            }

            // Devices selected in any combo on the page are added as well, even when deviceCombos
            // is only one group. The list can therefore hold the same device several times.
            foreach (var entityBrowser in AllDeviceEntityBrowsers) {
                if (entityBrowser.SelectedDevice != Guid.Empty) {
                    distinctOfEntities.Add(entityBrowser.SelectedDevice);
                }
            }

            // Collects the selected devices of the combos about to be updated and prefetches their
            // parents, so the loop below can read PhysicalParent and InterfaceModule.
            var connectionsExclusions = new List<Guid>();
            foreach (var entityBrowser in deviceCombos) {
                if (entityBrowser != null && !Equals(currentCombo, entityBrowser)) {
                    connectionsExclusions.Add(entityBrowser.SelectedDevice);
                }
            }
            if (connectionsExclusions.Any()) {
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, connectionsExclusions, EntityType.Device, ValidFlags.Parent);
            }
            // Update each deviceEntityBrowser
            foreach (var entityBrowser in deviceCombos) {
                if (currentCombo == null || !Equals(currentCombo, entityBrowser)) {
                    var myselfPhysicalParent = new List<Guid>();
                    var boDevice = Proxy.EntityManager.GetEntity<IBODevice>(entityBrowser.SelectedDevice);
                    if (boDevice != null) {
                        // A combo's own device, its physical parent and its interface module must
                        // stay visible, or the combo could not show its current selection.
                        myselfPhysicalParent = new List<Guid> { boDevice.PhysicalParent, boDevice.EntityGuid };
                        if (boDevice.InterfaceModule != Guid.Empty) {
                            myselfPhysicalParent.Add(boDevice.InterfaceModule);
                        }
                    }


                    // Each combo gets a fresh list, so exclusions from earlier calls do not carry
                    // over.
                    entityBrowser.ExcludedEntities = new List<Guid>();
                    entityBrowser.ExcludedEntities.AddRange(distinctOfEntities);
                    entityBrowser.ExcludedEntities.AddRange(preferredDeviceExclusions);
                    entityBrowser.ExcludedEntities.AddRange(accessManagerDeviceExclusions);

                    // List.Remove deletes only the first match, so the while loop is needed. For
                    // example, a device selected in this combo appears once from deviceCombos and
                    // again from the all-combo pass, and both copies must go.
                    foreach (var entity in myselfPhysicalParent) {
                        while (entityBrowser.ExcludedEntities.Contains(entity)) {
                            entityBrowser.ExcludedEntities.Remove(entity);
                        }
                    }

                    entityBrowser.Refresh(entityBrowser.SelectedDevice);
                }
            }
        }

        /// <summary>
        /// Recomputes the parent-name tag for every registered device combo.
        /// </summary>
        private void UpdateExtraTextTag() {
            foreach (var entityBrowser in AllDeviceEntityBrowsers) {
                UpdateExtraTextTag(entityBrowser);
            }
        }

        /// <summary>
        /// Only acts when nothing is selected and the door's access manager is known. It expands
        /// the access manager node when exactly one tree item matches. Once that expansion ends,
        /// the interface module picker also expands every item of the preferred unit; other combos
        /// stop at the access manager.
        /// </summary>
        private void ExpandSelectedEntity(ComboEntityBrowser comboEntityBrowser) {
            // Do not expend if there is a selected Device
            if (comboEntityBrowser.SelectedEntity != Guid.Empty) {
                return;
            }

            var accessManagerExpandedCallback = new Action(() => {
                if (m_presenter.PreferredUnit != Guid.Empty
                    && comboEntityBrowser.Equals(m_preferredInterfaceModuleEntityBrowser)) {
                    var boldList = comboEntityBrowser.GetItem(m_presenter.PreferredUnit);
                    if (boldList != null && boldList.Count >= 1) {
                        foreach (var browserItem in boldList) {
                            browserItem.BeginExpand();
                        }
                    }
                }
            });

            // Expand the Access Manager Item of the comboEntityBrowser
            if (m_presenter.AccessManagerId != Guid.Empty) {
                var accessManagerBrowserItems = comboEntityBrowser.GetItem(m_presenter.AccessManagerId);

                if (accessManagerBrowserItems != null && accessManagerBrowserItems.Count == 1) {
                    var accessManagerBrowserItem = accessManagerBrowserItems[0];

                    // The completion callback can arrive off the UI thread, so the follow-up is
                    // run directly when the dispatcher has access and queued to it otherwise. The
                    // callback checks IsExpanded first, so a failed expansion goes no deeper.
                    Callflow.BeginExecuteNow(accessManagerBrowserItem.ExpandAsync(), asyncResult =>
                    {
                        var action = new Action(() => {
                            if (accessManagerBrowserItem.IsExpanded) {
                                accessManagerExpandedCallback();
                            }
                        });

                        if (Dispatcher.CheckAccess()) {
                            action();
                        }
                        else {
                            Dispatcher.BeginInvoke(action);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// The tree lists only access control units, which are also the only selectable type. The
        /// initial selection comes from the presenter, so Initialize must set m_presenter first.
        /// </summary>
        private void InitializePreferredUnitComboBrowser() {
            m_preferredUnitEntityBrowser.Initialize(Workspace);
            m_preferredUnitEntityBrowser.SelectableEntityTypes.Clear();

            // Build a filter
            m_preferredUnitEntityBrowser.EntityTypes.Add(EntityType.AccessControlUnit, new byte[] { });

            // Selectable type, if the Unit can be select. Or if only Interface module can be select.
            m_preferredUnitEntityBrowser.SelectableEntityTypes.Add(EntityType.AccessControlUnit);

            m_preferredUnitEntityBrowser.SelectedEntity = m_presenter.PreferredUnit;

            if (m_preferredUnitEntityBrowser.Provider != null) {
                m_preferredUnitEntityBrowser.Provider.RoleTypes.Clear();
                m_preferredUnitEntityBrowser.Provider.RoleTypes.Add(RoleGuids.AccessManager);
            }
        }

        /// <summary>
        /// Units are shown so interface modules can be reached under them, but only interface
        /// modules are selectable.
        /// </summary>
        private void InitializePreferredInterfaceModuleComboBrowser() {
            m_preferredInterfaceModuleEntityBrowser.Initialize(Workspace);
            m_preferredInterfaceModuleEntityBrowser.SelectableEntityTypes.Clear();

            // Build a filter
            m_preferredInterfaceModuleEntityBrowser.EntityTypes.Add(EntityType.AccessControlUnit, new byte[] { });
            m_preferredInterfaceModuleEntityBrowser.EntityTypes.Add(EntityType.InterfaceModule, new byte[] { });

            // Selectable type, if the Unit can be select. Or if only Interface module can be select.
            m_preferredInterfaceModuleEntityBrowser.SelectableEntityTypes.Add(EntityType.InterfaceModule);

            m_preferredInterfaceModuleEntityBrowser.SelectedEntity = m_presenter.PreferredInterfaceModule;

            if (m_preferredInterfaceModuleEntityBrowser.Provider != null) {
                m_preferredInterfaceModuleEntityBrowser.Provider.RoleTypes.Clear();
                m_preferredInterfaceModuleEntityBrowser.Provider.RoleTypes.Add(RoleGuids.AccessManager);
            }
        }

        /// <summary>
        /// With a preferred unit, the picker excludes the other units of the door's access manager
        /// and every other access manager role, which leaves only the preferred unit's branch.
        /// Without a preferred unit, exclusions are cleared to null. If the access manager does not
        /// resolve, the previous exclusions stay. The picker is then reloaded at the presenter's
        /// interface module.
        /// </summary>
        private void RefreshInterfaceModuleCb() {
            if (m_presenter.PreferredUnit != Guid.Empty) {
                var boAccessManager = Proxy.EntityManager.GetEntity<IBORole>(m_presenter.AccessManagerId);

                if (boAccessManager != null) {
                    m_preferredInterfaceModuleEntityBrowser.ExcludedEntities =
                        new List<Guid>(boAccessManager.NetworkChildren.Except(new[] { m_presenter.PreferredUnit }));
                    var allEntities = Proxy.EntityManager.GetEntityList(EntityType.Role);
                    if (allEntities.Contains(m_presenter.AccessManagerId)) {
                        allEntities.Remove(m_presenter.AccessManagerId);
                    }
                    foreach (var entity in allEntities) {
                        var role = Proxy.EntityManager.GetEntity<IBORole>(entity);
                        if (role != null && role.RoleType == RoleGuids.AccessManager) {
                            m_preferredInterfaceModuleEntityBrowser.ExcludedEntities.Add(entity);
                        }
                    }

                }
            }
            else {
                m_preferredInterfaceModuleEntityBrowser.ExcludedEntities = null;
            }

            m_preferredInterfaceModuleEntityBrowser.Refresh(m_presenter.PreferredInterfaceModule);
        }

        private void OpenContextMenu(object sender, RoutedEventArgs e) {
            var button = sender as Button;

            if (button != null) {
                // The Header sort is added only when none exists, so repeated openings do not
                // stack sort descriptions and the items stay alphabetical.
                if (button.ContextMenu.Items.SortDescriptions.Count == 0) {
                    button.ContextMenu.Items.SortDescriptions.Add(new SortDescription("Header",
                                                                                      ListSortDirection.Ascending));
                }

                // The placement target is set before opening, so the menu appears beside the
                // clicked button.
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Registers a combo in the list that matches the first byte of its Device filter. Combos
        /// already registered are skipped, so re-initializing a combo adds no duplicates. Combos
        /// with an empty Device filter are not registered, and neither are device types other than
        /// Input, Reader and Output.
        /// </summary>
        private void PlaceComboEntityBrowser(UnitInterfaceModuleDeviceCombo comboEntityBrowser) {
            if (comboEntityBrowser != null) {
                if (AllDeviceEntityBrowsers.Contains(comboEntityBrowser) == false) {
                    // Get the device type
                    var availableDevice = comboEntityBrowser.EntityTypes[EntityType.Device];

                    // For now all combo box is filled by the presenter, was not initialize only if filter is empty.
                    if (availableDevice.Count == 0) return;
                    switch (availableDevice[0]) {
                        case (byte)DeviceType.Input: {
                                m_inputComboEntityBrowsers.Add(comboEntityBrowser);
                                break;
                            }
                        case (byte)DeviceType.Reader: {
                                m_readerComboEntityBrowsers.Add(comboEntityBrowser);
                                break;
                            }
                        case (byte)DeviceType.Output: {
                                m_outputComboEntityBrowsers.Add(comboEntityBrowser);
                                break;
                            }
                    }
                }
            }
        }

        #endregion

    }
}
