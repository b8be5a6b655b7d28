/*
 * Code-behind for the elevator floors configuration page. It routes the floor list commands (add,
 * edit, delete, move up, move down) to a presenter, and it enables them from the current selection
 * and from whether the presenter allows the elevator to be modified. It also manages two entity
 * combo browsers: one where access control units are chosen as the preferred unit, and one where a
 * reader device is picked. Each time the preferred unit changes or the page refreshes, it
 * recomputes which entities the reader combo must hide. Initialize must run before any handler,
 * because it sets the presenter they all use.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Concurrency;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Converters;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    ///     Interaction logic for ElevatorFloorsPage.xaml
    /// </summary>
    public partial class ElevatorFloorsPage : ConfigurationSubPageView
    {
        #region Static Fields

        /// <summary>
        /// Add floor command
        /// </summary>
        public static RoutedUICommand AddFloor = new RoutedUICommand("AddFloor", "AddFloor", typeof(ElevatorFloorsPage));

        /// <summary>
        /// Edit floor command
        /// </summary>
        public static RoutedUICommand EditFloor = new RoutedUICommand("EditFloor", "EditFloor", typeof(ElevatorFloorsPage));

        /// <summary>
        /// Move Down floor command
        /// </summary>
        public static RoutedUICommand MoveDownFloor = new RoutedUICommand("MoveDownFloor", "MoveDownFloor", typeof(ElevatorFloorsPage));

        /// <summary>
        /// Move up floor command
        /// </summary>
        public static RoutedUICommand MoveUpFloor = new RoutedUICommand("MoveUpFloor", "MoveUpFloor", typeof(ElevatorFloorsPage));
        #endregion                  

        #region Fields

        /// <summary>
        /// Assigned in Initialize by casting the base Presenter; every handler and helper below
        /// dereferences it, so they rely on Initialize having run first.
        /// </summary>
        private ElevatorFloorsPagePresenter m_presenter;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Default constructor
        /// </summary>
        public ElevatorFloorsPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Dispose resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first; the preferred unit browser is released only on an
            // explicit dispose, not from a finalizer path.
            base.Dispose(disposing);
            if (disposing)
            {
                m_preferredUnitEntityBrowser.Dispose();
            }
        }

        private void OnButtonAddCabinCameraClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            m_presenter.OnButtonAddCabinCameraClicked(sender, e);
        }

        private void OnButtonReaderRemoveClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Clears the reader combo's selection; the presenter hears about it through the reader
            // SelectionChanged handler.
            m_readerEntityBrowser.ClearValue();
        }

        private void OnCameraPresetEdit(object sender, EventArgs e)
        {
            CameraConnection cameraConnection = sender as CameraConnection;
            if (cameraConnection != null)
            {
                this.m_presenter.OnCameraPresetEdit(cameraConnection);
            }
        }

        private void OnCameraRemoved(object sender, EventArgs e)
        {
            // Removals raised while the page is loading or is read-only are ignored, so populating
            // or displaying the page does not remove cabin camera connections from the presenter.
            if (this.m_presenter.State == ConfigurationSubPagePresenter.ModelState.Initializing || this.m_presenter.State == ConfigurationSubPagePresenter.ModelState.ReadOnlyMode)
            {
                return;
            }

            CameraConnectionCtl cameraConnectionCtl = sender as CameraConnectionCtl;
            if (cameraConnectionCtl != null)
            {
                this.m_presenter.RemoveCabinCameraConnection(cameraConnectionCtl.CameraConnection);
            }
        }

        private void OnCameraSelectionChanged(object sender, CameraConnectionCtl.CameraConnectionSelectionChangedEventArgs e)
        {
            // A camera selection change marks the configuration dirty only in Configuring state,
            // not while the page loads or is read-only.
            if (this.m_presenter.State != ConfigurationSubPagePresenter.ModelState.Configuring)
            {
                return;
            }

            this.m_presenter.FireConfigurationChanged();
        }

        private void OnCommandAddFloorCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Adding needs no selection, only the presenter's permission to modify the elevator.
            e.CanExecute = m_presenter.CanModifyElevator;
            e.Handled = true;
        }

        private void OnCommandAddFloorExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.AddFloor();            
            e.Handled = true;
        }

        private void OnCommandDeleteFloorCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_listFloors.SelectedItems.Count > 0 && m_presenter.CanModifyElevator;
            e.Handled = true;        
        }

        private void OnCommandDeleteFloorExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The selection is first copied into a separate list, so the DeleteFloor calls run
            // over a fixed set even if removing a floor changes SelectedItems.
            var itemsToRemove = new List<ElevatorFloor>();
            foreach (ElevatorFloor item in m_listFloors.SelectedItems)
            {
                itemsToRemove.Add(item);
            }
            foreach (var itemToRemove in itemsToRemove)
            {
                m_presenter.DeleteFloor(itemToRemove); 
            }            
            e.Handled = true;
        }

        private void OnCommandEditFloorCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Editing is enabled only for exactly one selected floor, and it does not depend on
            // CanModifyElevator.
            e.CanExecute = m_listFloors.SelectedItems.Count == 1;
            e.Handled = true;            
        }

        private void OnCommandEditFloorExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ElevatorFloor floor = m_listFloors.SelectedItem as ElevatorFloor;
            if (floor != null)
            {
                m_presenter.EditFloor(floor);
            }
            e.Handled = true;
        }

        private void OnCommandMoveDownFloorCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Moving down needs exactly one selected floor that is not the last one. With four
            // floors, indices 0 to 2 enable the command and index 3 disables it.
            e.CanExecute = m_listFloors.SelectedItems.Count == 1 &&  
                           m_listFloors.SelectedIndex >= 0 &&
                           m_listFloors.SelectedIndex < m_listFloors.Items.Count - 1 && 
                           m_presenter.CanModifyElevator;
            e.Handled = true;                
        }

        private void OnCommandMoveDownFloorExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ElevatorFloor floor = m_listFloors.SelectedItem as ElevatorFloor;
            if (floor != null)
            {
                m_presenter.MoveDownFloor(floor);
            }
            e.Handled = true;            
        }

        private void OnCommandMoveUpFloorCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Moving up needs exactly one selected floor whose index is above 0, so the first
            // floor can never move up.
            e.CanExecute = m_listFloors.SelectedItems.Count == 1 && 
                           m_listFloors.SelectedIndex > 0 &&
                           m_presenter.CanModifyElevator;
            e.Handled = true;
        }

        private void OnCommandMoveUpFloorExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ElevatorFloor floor = m_listFloors.SelectedItem as ElevatorFloor;
            if (floor != null)
            {
                m_presenter.MoveUpFloor(floor);
            }
            e.Handled = true;
        }

        private void OnPreferredUnitChanged(object sender, EventArgs e)
        {
            // Nothing happens while the page is loading, is read-only, or the presenter reports
            // the reader as not editable.
            if (this.m_presenter.State == ConfigurationSubPagePresenter.ModelState.Initializing || this.m_presenter.State == ConfigurationSubPagePresenter.ModelState.ReadOnlyMode || !this.m_presenter.IsReaderEditable)
            {
                return;
            }

            // The reader combo's excluded set depends on the preferred unit, so it is recomputed
            // before the reader tree is refreshed.
            this.UpdateExcludedEntities(m_readerEntityBrowser);

            // Refreshing with the current selection keeps the chosen reader in place; with no
            // selection, a plain refresh is enough.
            if (this.m_readerEntityBrowser.SelectedEntity != Guid.Empty)
            {
                this.m_readerEntityBrowser.Refresh(this.m_readerEntityBrowser.SelectedEntity);
            }
            else
            {
                this.m_readerEntityBrowser.Refresh();
            }

            // Warnings are updated before the change is announced, so listeners see the new
            // warning state.
            this.m_presenter.UpdateWarnings();
            this.m_presenter.FireConfigurationChanged();
        }

        private void OnReaderConfigureClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.m_presenter.OnReaderConfigureClicked();
        }

        private void OnReaderSelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // The handler detaches itself while it runs, so a SelectionChanged raised by the
                // presenter calls below cannot re-enter it. The finally block re-attaches it even
                // on the early return.
                this.m_readerEntityBrowser.SelectionChanged -= this.OnReaderSelectionChanged;

                if (this.m_presenter.State != ConfigurationSubPagePresenter.ModelState.Configuring || !this.m_presenter.IsReaderEditable)
                {
                    return;
                }

                this.m_presenter.UpdateWarnings();

                // Passing null event args lets a direct call refresh warnings without marking the
                // configuration as changed.
                if (e != null)
                {
                    this.m_presenter.FireConfigurationChanged();
                }
            }
            finally
            {
                this.m_readerEntityBrowser.SelectionChanged += this.OnReaderSelectionChanged;
            }
        }
               
        /// <summary>
        ///     Clean the entity browsers values.
        /// </summary>
        public void CleanComboEntityBrowsers()
        {
            // Both combos are reset to no selection, the preferred unit first.
            this.m_preferredUnitEntityBrowser.SelectedEntity = Guid.Empty;
            m_readerEntityBrowser.SelectedEntity = Guid.Empty;
        }

        /// <summary>
        ///     Initializes the combo entity browsers.
        /// </summary>
        public void InitializeInitialEntityComboBrowsers()
        {
            // The reader combo is limited to devices of the Reader type before its first refresh.
            this.InitializeComboEntityBrowser(DeviceType.Reader, this.m_readerEntityBrowser);
            this.m_readerEntityBrowser.Refresh();
        }

        /// <summary>
        ///     Refreshes this instance.
        /// </summary>
        public void Refresh()
        {                        
            // Re-reads the preferred unit from the presenter. It then expands its tree, recomputes
            // the reader exclusions and refreshes the reader combo with its current selection
            // kept.
            m_preferredUnitEntityBrowser.SelectedEntity = m_presenter.PreferredUnit;

            this.ExpandSelectedEntity(this.m_preferredUnitEntityBrowser);

            this.UpdateExcludedEntities(m_readerEntityBrowser);
            this.m_readerEntityBrowser.Refresh(this.m_readerEntityBrowser.SelectedEntity);
        }

        public void SetReadOnly(bool isEnabled)
        {
            // The flag is applied as-is to IsEnabled of the preferred unit browser; the reader
            // browser is not affected.
            m_preferredUnitEntityBrowser.IsEnabled = isEnabled;
        }

        protected override void Initialize()
        {
            // The presenter is cast first because the combo initializers below read its
            // PreferredUnit. The access manager id is set up before the exclusion and expansion
            // logic that uses it.
            m_presenter = (ElevatorFloorsPagePresenter)Presenter;
            m_presenter.InitializeAccessManagerId();
            this.InitializePreferredUnitComboBrowser();
            this.InitializeInitialEntityComboBrowsers();
            this.InitializeConverters(this.Workspace);
        }


        private void InitializeComboEntityBrowser(DeviceType deviceType, AccessControlUnitInterfaceModuleCombo comboEntityBrowser)
        {
            // The combo's tree shows access control units, interface modules and devices of the
            // given type, with the type passed as a byte. After SelectableEntityTypes is cleared,
            // only devices can be selected.
            comboEntityBrowser.Initialize(this.Workspace);

            comboEntityBrowser.SelectableEntityTypes.Clear();

            comboEntityBrowser.EntityTypes.Add(EntityType.AccessControlUnitEntity);

            comboEntityBrowser.EntityTypes.Add(EntityType.InterfaceModule);

            comboEntityBrowser.EntityTypes.Add(EntityType.Device, (byte)deviceType);

            comboEntityBrowser.SelectableEntityTypes.Add(EntityType.Device);

            var provider = comboEntityBrowser.Provider;
            if (provider != null)
            {
                // Limits the provider to the AccessManager role. Unlike the preferred unit
                // browser, no Contains check guards against adding the role twice.
                provider.RoleTypes.Add(Lantedor.Sentinel.Common.Config.Define.RoleGuids.AccessManager);
            }
        }

        private void InitializeConverters(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            // Each converter is looked up by key in the page resources and given the workspace, so
            // it can reach the proxy when it converts. A missing key or a resource of another type
            // is skipped.
            WorkspaceConverter converter = Resources["CameraPtzCommandListToStringConverter"] as WorkspaceConverter;
            if (converter != null)
            {
                converter.Initialize(workspace);
            }

            converter = Resources["EntityToNameConverter"] as WorkspaceConverter;
            if (converter != null)
            {
                converter.Initialize(workspace);
            }

            converter = Resources["EntityGuidToImageConverter"] as WorkspaceConverter;
            if (converter != null)
            {
                converter.Initialize(workspace);
            }        
        }

        private void InitializePreferredUnitComboBrowser()
        {
            // Only access control units are shown and selectable here, and the presenter's
            // preferred unit is preselected before the first refresh.
            m_preferredUnitEntityBrowser.Initialize(this.Workspace);

            m_preferredUnitEntityBrowser.SelectableEntityTypes.Clear();

            m_preferredUnitEntityBrowser.EntityTypes.Add(EntityType.AccessControlUnitEntity);

            m_preferredUnitEntityBrowser.SelectableEntityTypes.Add(EntityType.AccessControlUnitEntity);

            m_preferredUnitEntityBrowser.SelectedEntity = m_presenter.PreferredUnit;

            var provider = m_preferredUnitEntityBrowser.Provider;
            if (provider != null && !provider.RoleTypes.Contains(Lantedor.Sentinel.Common.Config.Define.RoleGuids.AccessManager))
                provider.RoleTypes.Add(Lantedor.Sentinel.Common.Config.Define.RoleGuids.AccessManager);

            m_preferredUnitEntityBrowser.Refresh();
        }

        private void UpdateExcludedEntities(AccessControlUnitInterfaceModuleCombo combo)
        {
            // Builds the reader combo's hidden set. With a preferred unit chosen, it holds the
            // access manager's other network children, their interface modules and devices, and
            // every other access manager role. With no preferred unit chosen, the set starts
            // empty. In both cases it then adds each device whose access point is linked to a
            // door, elevator or area.
            var excludedEntities = new List<Guid>();
            var preferredUnitList = new List<Guid>();

            if (m_preferredUnitEntityBrowser.SelectedEntity != Guid.Empty)
            {
                var accessManager = this.Proxy.EntityManager.GetEntity<IBORole>(m_presenter.AccessManagerId);
                
                if (accessManager != null)
                {
                    // For example, if the access manager's network children are U1, U2 and U3 and
                    // the preferred unit is U1, this list is U2 and U3.
                    preferredUnitList = new List<Guid>(accessManager.NetworkChildren.Except(new[] { m_preferredUnitEntityBrowser.SelectedEntity }));
                }

                // The combo was configured to show devices of the accessManager only (getting system/trunk). The browser returns all the devices of 
                // the system (including all sub children). So instead of bypassing the combo logic, we parse the entity list.
                if (m_presenter.AccessManagerId != Guid.Empty)
                {                    
                    List<Guid> roles;
                    // Only the call that fetches the role list is made under the entity manager's
                    // lock; the returned list is then walked outside it.
                    lock (this.Proxy.EntityManager.SyncRoot)
                    {
                        roles = this.Proxy.EntityManager.GetEntityList(EntityType.AccessControlRole);
                    }
                    if (roles.Contains(m_presenter.AccessManagerId))
                    {
                        roles.Remove(m_presenter.AccessManagerId);
                    }
                    foreach (var userRoleGuid in roles)
                    {
                        var userRole = this.Proxy.EntityManager.GetEntity<IBORole>(userRoleGuid);
                        if (userRole != null && userRole.RoleType == Lantedor.Sentinel.Common.Config.Define.RoleGuids.AccessManager)
                        {
                            excludedEntities.Add(userRoleGuid);
                        }

                    }
                }
            }            

            // The other units are prefetched in one batch before the loop reads each one's
            // interface modules and devices.
            PrefetchHelper.PrefetchEntitiesStandard(this.Proxy, preferredUnitList, EntityType.AccessControlUnitEntity,
                ValidFlags.DiscoveredFlag | ValidFlags.DevicesFlag);

            foreach (var accessControlUnitGuid in preferredUnitList)
            {
                var acu = this.Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(accessControlUnitGuid);
                if (acu != null)
                {
                    excludedEntities.AddRange(acu.InterfaceModules);
                    excludedEntities.AddRange(acu.Devices);
                }
            }

            List<Guid> deviceList;
            lock (this.Proxy.EntityManager.SyncRoot)
            {
                // Every device in the system is considered, not only those under the access
                // manager.
                deviceList = this.Proxy.EntityManager.GetEntityList(EntityType.Device);
            }

            // Prefetching happens in two stages: devices first, since their access point ids are
            // known only after the devices are read, and then those access points before
            // IsDeviceUsedByDoorAccessPoint reads them.
            PrefetchHelper.PrefetchEntitiesStandard(this.Proxy, deviceList, ValidFlags.VisibleFlag | ValidFlags.AccessPointsFlag);

            var accessPoints = new List<Guid>();
            foreach (var device in deviceList)
            {
                var boDevice = this.Proxy.EntityManager.GetEntity<IBODevice>(device);
                if (boDevice != null)
                {
                    accessPoints.AddRange(boDevice.AccessPoint);
                }
            }
            PrefetchHelper.PrefetchEntitiesStandard(this.Proxy, accessPoints, ValidFlags.ValidFlag | ValidFlags.LinksFlag);

            foreach (var device in deviceList)
            {
                var boDevice = this.Proxy.EntityManager.GetEntity<IBODevice>(device);
                if (boDevice != null && IsDeviceUsedByDoorAccessPoint(boDevice))
                {
                    excludedEntities.Add(device);
                }
            }

            // The combo's current selection is removed from the hidden set, so the chosen reader
            // stays visible. The other units' own ids are added afterwards, so units U2 and U3 in
            // the earlier example are hidden as well.
            combo.ExcludedEntities = new List<Guid>(excludedEntities.Except(new[] { combo.SelectedEntity }));
            combo.ExcludedEntities.AddRange(preferredUnitList);
        }

        private bool IsDeviceUsedByDoorAccessPoint(IBODevice boDevice)
        {
            // Returns true as soon as any resolved access point references a door, elevator or
            // area. A device with no access points, or with none that resolve, returns false.
            foreach (var guid in boDevice.AccessPoint)
            {
                var accessPoint = this.Proxy.EntityManager.GetEntity<IBOAccessPoint>(guid);
                if (accessPoint != null)
                {
                    if (accessPoint.Door != Guid.Empty || accessPoint.Elevator != Guid.Empty || accessPoint.Area != Guid.Empty)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        // Expand all children node of the item.
        private void ExpandRecursive(ComboEntityBrowser comboEntityBrowser, Guid item)
        {
            // GetItem can return several browser items for one entity id; each one is expanded
            // separately.
            var listItems = comboEntityBrowser.GetItem(item);

            if (listItems != null && listItems.Count >= 1)
            {
                foreach (var sourceItem in listItems)
                {
                    ExpandRecursive(sourceItem);
                }
            }
        }

        private void ExpandRecursive(BrowserItem item)
        {
            if (item != null)
            {
                // Once an item has expanded, its visible children are walked, and each child is
                // expanded in turn. The recursion ends at items with no visible children, or where
                // the cast to BrowserItem yields null.
                Action pFunc = () =>
                {
                    if (item.VisibleChildren != null && !item.VisibleChildren.IsEmpty)
                    {
                        foreach (var child in item.VisibleChildren)
                        {
                            ExpandRecursive(child as BrowserItem);
                        }
                    }
                };
                // ExpandAsync runs through Callflow, and its completion callback posts the child
                // walk back to the page's Dispatcher, so the children are read on the UI thread
                // after the expansion has finished.
                Callflow.BeginExecuteNow(item.ExpandAsync(), asyncResult =>
                {
                    this.Dispatcher.BeginInvoke(pFunc);
                });
            }
        }

        private void ExpandSelectedEntity(ComboEntityBrowser comboEntityBrowser)
        {
            if (m_presenter.AccessManagerId != Guid.Empty)
            {
                // The access manager node is expanded only when exactly one browser item matches
                // its id.
                var item = comboEntityBrowser.GetItem(m_presenter.AccessManagerId);
                if (item != null && item.Count == 1)
                {
                    item[0].BeginExpand();
                }
            }

            // Expansion starts from the combo's own selection, or else from the preferred unit
            // browser's selection; with neither set, only the access manager node is opened.
            if (comboEntityBrowser.SelectedEntity != Guid.Empty)
            {
                ExpandRecursive(comboEntityBrowser, comboEntityBrowser.SelectedEntity);
            }
            else
            {
                if (m_preferredUnitEntityBrowser.SelectedEntity != Guid.Empty)
                {
                    ExpandRecursive(comboEntityBrowser, m_preferredUnitEntityBrowser.SelectedEntity);
                }
            }
        }

        #endregion
    }
}
