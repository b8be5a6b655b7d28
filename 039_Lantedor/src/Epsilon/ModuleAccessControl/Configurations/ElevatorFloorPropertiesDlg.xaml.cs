namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using Lantedor.AccessControl.ModuleControls;
    using Lantedor.Directory.Proxy.Helpers;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Epsilon.ModuleVideoMonitoringControls;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Themes;

    /// <summary>
    /// Properties UI of the elevator floor object.
    /// </summary>
    public partial class ElevatorFloorPropertiesDlg
    {
        /// <summary>
        /// DependencyProperty for AccessManagerId property.
        /// </summary>
        public static readonly DependencyProperty AccessManagerIdProperty = DependencyProperty.Register(
            nameof(AccessManagerId), typeof(Guid), typeof(ElevatorFloorPropertiesDlg), new PropertyMetadata(Guid.Empty));

        /// <summary>
        /// DependencyProperty for Floor property.
        /// </summary>
        public static readonly DependencyProperty FloorProperty = DependencyProperty.Register(
            nameof(Floor), typeof(ElevatorFloor), typeof(ElevatorFloorPropertiesDlg), new PropertyMetadata(null, OnPropertyFloorChanged));

        /// <summary>
        /// DependencyProperty for PreferredUnit property.
        /// </summary>
        public static readonly DependencyProperty PreferredUnitProperty = DependencyProperty.Register(
            nameof(PreferredUnit), typeof(Guid), typeof(ElevatorFloorPropertiesDlg));

        /// <summary>
        /// DependencyProperty for the preferred interface module.
        /// </summary>
        public static readonly DependencyProperty PreferredInterfaceModuleProperty = DependencyProperty.Register(
            "PreferredInterfaceModule", typeof(Guid), typeof(ElevatorFloorPropertiesDlg));

        /// <summary>
        /// DependencyProperty for ObfuscateEntityNames property.
        /// </summary>
        public static readonly DependencyProperty ObfuscateEntityNamesProperty = DependencyProperty.Register(
            nameof(ObfuscateEntityNames), typeof(bool), typeof(ElevatorFloorPropertiesDlg));

        /// <summary>
        /// Backing list for CameraConnections; every add and remove goes through this field so the
        /// read-only wrapper reflects it.
        /// </summary>
        private readonly ObservableCollection<CameraConnection> m_cameraConnectionItems = new ObservableCollection<CameraConnection>();

        /// <summary>
        /// Gets or sets the identifier of the access manager.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Int", Justification = "Recommended code as device pair")]
        public Guid AccessManagerId
        {
            get { return (System.Guid)base.GetValue(AccessManagerIdProperty); }
            set { base.SetValue(AccessManagerIdProperty, value); }
        }

        /// <summary>
        /// Gets the camera connections.
        /// </summary>
        public ReadOnlyObservableCollection<CameraConnection> CameraConnections => new ReadOnlyObservableCollection<CameraConnection>(this.m_cameraConnectionItems);

        /// <summary>
        /// Gets or sets the list of Input excluded by the caller.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Int", Justification = "Recommended code as device pair")]
        public List<Guid> ExcludedInputs { get; set; }

        /// <summary>
        /// Gets or sets the list of Output excluded by the caller.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Int", Justification = "Recommended code as device pair")]
        public List<Guid> ExcludedOutputs { get; set; }

        /// <summary>
        /// Gets or sets the elevator floor.
        /// </summary>
        public ElevatorFloor Floor
        {
            get { return (ElevatorFloor)base.GetValue(FloorProperty); }
            // The setter stores a clone, so edits made in the dialog stay off the caller's object
            // until it reads Floor back; a null value throws here rather than clearing the
            // property.
            set { base.SetValue(FloorProperty, value.Clone()); }
        }

        /// <summary>
        /// Gets or sets the preferred unit.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Int", Justification = "Recommended code as device pair")]
        public Guid PreferredUnit
        {
            get { return (System.Guid)base.GetValue(PreferredUnitProperty); }
            set { base.SetValue(PreferredUnitProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [obfuscate entity names].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [obfuscate entity names]; otherwise, <c>false</c>.
        /// </value>
        public bool ObfuscateEntityNames
        {
            get
            {
                return (bool)this.GetValue(ObfuscateEntityNamesProperty);
            }

            set
            {
                base.SetValue(ObfuscateEntityNamesProperty, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElevatorFloorPropertiesDlg"/> class.
        /// </summary>
        public ElevatorFloorPropertiesDlg()
        {
            this.InitializeComponent();

            // Focus is deferred to Input priority so it runs after the window has loaded and laid
            // out; calling Focus directly after InitializeComponent would act on a control not yet
            // shown.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() =>
            {
                this.m_txtName.Focus();
                this.m_txtName.SelectAll();
            }));
        }

        /// <summary>
        /// Sets the read only.
        /// </summary>
        /// <param name="isReadOnly">if set to <c>true</c> [is read only].</param>
        public void SetReadOnly(bool isReadOnly)
        {
            // Only the name and the two device pickers are locked; the camera list and its add
            // button stay editable in read-only mode.
            ControlBehavior.SetIsReadOnly(this.m_txtName, isReadOnly);
            ControlBehavior.SetIsReadOnly(this.m_pushButtonRelayContainer, isReadOnly);
            ControlBehavior.SetIsReadOnly(this.m_floorTrackingContainer, isReadOnly);
        }

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);

            // Copied from the workspace proxy before the browsers are set up so they render names
            // with the same setting.
            this.ObfuscateEntityNames = workspace.Proxy.ObfuscateEntityNames;
            // Browsers must be initialized before cameras load, and both need the workspace that
            // base.Initialize just stored.
            this.InitializeInitialEntityComboBrowsers();
            this.LoadCabinAttachedCameras();
        }

        /// <summary>
        /// Initializes the initial entity combo browsers.
        /// </summary>
        public void InitializeInitialEntityComboBrowsers()
        {
            this.InitializeComboEntityBrowser(Lantedor.Synergis.Common.Enumerations.DeviceType.Output, this.m_pushButtonRelayEntityBrowser);
            this.InitializeComboEntityBrowser(Lantedor.Synergis.Common.Enumerations.DeviceType.Input, this.m_floorTrackingEntityBrowser);
        }

        /// <summary>
        /// Initializes the combo entity browser.
        /// </summary>
        /// <param name="deviceType">Type of the device.</param>
        /// <param name="comboEntityBrowser">The combo entity browser.</param>
        private void InitializeComboEntityBrowser(Lantedor.Synergis.Common.Enumerations.DeviceType deviceType, ComboEntityBrowser comboEntityBrowser)
        {
            comboEntityBrowser.Initialize(this.Workspace);
            comboEntityBrowser.SelectableEntityTypes.Clear();
            comboEntityBrowser.SelectableEntityTypes.Add(Lantedor.Synergis.Common.Enumerations.EntityType.Device);
            // Network units and interface modules are listed with no subtype filter so the tree
            // can be walked down to devices; only devices are selectable, and only of the given
            // type.
            comboEntityBrowser.EntityTypes.Add(Lantedor.Synergis.Common.Enumerations.EntityType.NetworkUnit, new byte[0]);
            comboEntityBrowser.EntityTypes.Add(Lantedor.Synergis.Common.Enumerations.EntityType.InterfaceModule, new byte[0]);
            comboEntityBrowser.EntityTypes.Add(Lantedor.Synergis.Common.Enumerations.EntityType.Device, new[] { (byte)deviceType });

            // The access manager role is added once; the Contains check keeps a second call from
            // adding a duplicate entry.
            if (comboEntityBrowser.Provider != null && !comboEntityBrowser.Provider.RoleTypes.Contains(RoleGuids.AccessManager))
            {
                comboEntityBrowser.Provider.RoleTypes.Add(RoleGuids.AccessManager);
            }
        }

        /// <summary>
        /// Loads the attached camera.
        /// </summary>
        private void LoadCabinAttachedCameras()
        {
            // Cleared first so a reload after Floor changes never keeps cameras from the previous
            // floor.
            this.m_cameraConnectionItems.Clear();

            if (this.Floor == null)
            {
                return;
            }

            if (this.Floor.AttachedCameras == null || this.Floor.AttachedCameras.Count == 0)
            {
                return;
            }

            foreach (var cameraPtzCommand in this.Floor.AttachedCameras)
            {
                // Entries that are not CameraPTZCommand, or whose camera entity no longer
                // resolves, are skipped, so they drop out of the floor on the next save.
                var ptzCommand = cameraPtzCommand as Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance.CameraPTZCommand;
                if (ptzCommand == null)
                {
                    continue;
                }

                Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCamera entity = base.Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCamera>(ptzCommand.Camera);
                if (entity == null)
                {
                    continue;
                }

                var cameraConnection = new CameraConnection(ptzCommand, base.Workspace);
                this.m_cameraConnectionItems.Add(cameraConnection);
            }
        }

        /// <summary>
        /// Called when [button add camera clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonAddCameraClicked(object sender, RoutedEventArgs e)
        {
            // A new row starts with no camera; SaveCameras discards it unless a camera that
            // resolves is chosen.
            var cameraConnection = new CameraConnection(this.Workspace);
            this.m_cameraConnectionItems.Add(cameraConnection);
        }

        /// <summary>
        /// Called when [button cancel click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnButtonCancelClick(object sender, EventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Button OK clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnButtonOkClick(object sender, EventArgs e)
        {
            // Cameras are written into the cloned Floor before DialogResult is set, so the caller
            // reads them back with the rest of the floor.
            this.SaveCameras();
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Called when [button remove relay clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonRelayRemoveClicked(object sender, RoutedEventArgs e)
        {
            this.m_pushButtonRelayEntityBrowser.ClearValue();
        }

        /// <summary>
        /// Called when [button remove tracking clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonTrackingRemoveClicked(object sender, RoutedEventArgs e)
        {
            this.m_floorTrackingEntityBrowser.ClearValue();
        }

        /// <summary>
        /// Called when [camera preset edit].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnCameraPresetEdit(object sender, EventArgs e)
        {
            CameraConnection cameraConnection = sender as CameraConnection;

            if (cameraConnection != null)
            {
                var camera = this.Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCamera>(cameraConnection.Selection);

                if (camera != null)
                {
                    var platformService = this.Workspace.Services.Get<Lantedor.Synergis.Common.Interfaces.Services.IPlatformService>();

                    if (platformService != null)
                    {
                        // SelectPreset returns null when the user dismisses the picker; in that
                        // case nothing changes.
                        var presetNumber = platformService.SelectPreset(camera, cameraConnection.CameraPtzCommand.Preset);

                        if (presetNumber != null)
                        {
                            if (presetNumber != cameraConnection.CameraPtzCommand.Preset)
                            {
                                cameraConnection.CameraPtzCommand.Preset = presetNumber.Value;
                            }

                            // A preset of -1 means none is set, so the preset suffix is cleared
                            // instead of showing "-1".
                            if (presetNumber != -1)
                            {
                                cameraConnection.Control.m_ceBrowser.ExtraTextTag =
                                    $"  ({Sentinel.Resources.TLanguage.GetString(710)} {presetNumber})";
                            }
                            else
                            {
                                cameraConnection.Control.m_ceBrowser.ExtraTextTag = string.Empty;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when [camera removed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnCameraRemoved(object sender, EventArgs e)
        {
            if (sender is CameraConnectionCtl ctl)
            {
                // Removed from the list before disposal so the bound items control no longer shows
                // a disposed connection.
                this.m_cameraConnectionItems.Remove(ctl.CameraConnection);
                ctl.CameraConnection.Dispose(true);
            }
        }

        /// <summary>
        /// Called when [property floor changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnPropertyFloorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as ElevatorFloorPropertiesDlg;
            // Runs for every new Floor value, including the clone made by the setter.
            ctl?.OnFloorChanged();
        }

        /// <summary>
        /// Called when [floor changed].
        /// </summary>
        private void OnFloorChanged()
        {
            // Exclusions depend on the current relay and tracking values, so they are rebuilt for
            // each floor before the combos refresh to that selection.
            this.LoadCabinAttachedCameras();
            this.UpdateExcludedEntitiesOutput(this.m_pushButtonRelayEntityBrowser);
            this.UpdateExcludedEntitiesInput(this.m_floorTrackingEntityBrowser);
        }

        /// <summary>
        /// Saves the cameras.
        /// </summary>
        private void SaveCameras()
        {
            if (this.m_cameraConnectionItems != null)
            {
                var cameraPtzCommands = new List<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.ICameraPtzCommand>();

                foreach (CameraConnection connection in this.m_cameraConnectionItems)
                {
                    var ptzCommand = connection.CameraPtzCommand;
                    if (ptzCommand == null)
                    {
                        continue;
                    }

                    // The selected camera is copied into the command before the lookup; rows whose
                    // camera does not resolve, or any row when Proxy is null, are left out.
                    ptzCommand.Camera = connection.Selection;

                    if (this.Proxy != null)
                    {
                        var camera = this.Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCamera>(ptzCommand.Camera);
                        if (camera != null)
                        {
                            cameraPtzCommands.Add(ptzCommand);
                        }
                    }
                }

                // AttachedCameras is replaced wholesale, so removed rows disappear; an empty list
                // is stored when nothing survives.
                this.Floor.AttachedCameras = new List<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.ICameraPtzCommand>(cameraPtzCommands);
            }
        }

        /// <summary>
        /// Gets the entities to exclude for output.
        /// </summary>
        /// <returns>Collection of item that should be excluded.</returns>
        private List<Guid> GetEntitiesToExcludeForOutput()
        {
            var excludedEntities = this.GetEntitiesToExclude();

            // The current relay must stay selectable even when another rule excludes it;
            // List.Remove drops only the first match, so a duplicate entry would still exclude it.
            excludedEntities.Remove(this.Floor.PushButtonRelay);

            if (this.Floor.PushButtonRelay != Guid.Empty)
            {
                // Retrieve the origin of PushButton
                excludedEntities.Remove(this.Floor.PushButtonRelay);
                var device = this.Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBODevice>(this.Floor.PushButtonRelay);
                // When the relay sits on a unit other than the preferred one, its interface
                // module, unit and owning role are un-excluded so the combo can still show the
                // path to the current selection.
                if (device != null && device.PhysicalParent != this.PreferredUnit)
                {
                    if (device.InterfaceModule != Guid.Empty)
                    {
                        excludedEntities.Remove(device.InterfaceModule);
                    }

                    if (device.PhysicalParent != Guid.Empty)
                    {
                        excludedEntities.Remove(device.PhysicalParent);
                    }

                    excludedEntities.Remove(device.Owners.MasterRole);
                }
            }

            return excludedEntities;
        }

        /// <summary>
        /// Gets the entities to exclude for input.
        /// </summary>
        /// <returns>Collection of item that should be excluded.</returns>
        private List<Guid> GetEntitiesToExcludeForInput()
        {
            var excludedEntities = this.GetEntitiesToExclude();

            // Same rule as for the output: the current tracking input and its path stay
            // selectable.
            excludedEntities.Remove(this.Floor.FloorTracking);

            if (this.Floor.FloorTracking != Guid.Empty)
            {
                // Retrieve the origin of the FloorTracking
                excludedEntities.Remove(this.Floor.FloorTracking);
                var device = this.Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBODevice>(this.Floor.FloorTracking);
                if (device != null && device.PhysicalParent != this.PreferredUnit)
                {
                    if (device.InterfaceModule != Guid.Empty)
                    {
                        excludedEntities.Remove(device.InterfaceModule);
                    }

                    if (device.PhysicalParent != Guid.Empty)
                    {
                        excludedEntities.Remove(device.PhysicalParent);
                    }

                    excludedEntities.Remove(device.Owners.MasterRole);
                }
            }

            return excludedEntities;
        }

        /// <summary>
        /// Gets a list of entities to exclude.
        /// </summary>
        /// <returns>Collection of item that should be excluded.</returns>
        private List<Guid> GetEntitiesToExclude()
        {
            // Exclude all AccessManager role
            var excludedEntities1 = new List<Guid>();

            // Exclude all DEvices directly attached to an AccessControlUnit
            var excludedEntities2 = new List<Guid>();
            // Both lists stay empty without a preferred unit, so only the door, elevator and area
            // rule below applies.
            if (this.PreferredUnit != Guid.Empty)
            {
                var role = this.Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBORole>(this.AccessManagerId);
                if (role != null)
                {
                    // Get all network children except the preferred unit
                    excludedEntities1.AddRange(role.NetworkChildren.Except(new[] { this.PreferredUnit }));
                    excludedEntities2.AddRange(role.NetworkChildren.Except(new[] { this.PreferredUnit }));

                    List<Guid> roleTypes;
                    // The entity list is read under SyncRoot so it is not read while the entity
                    // manager is changing it.
                    lock (this.Proxy.EntityManager.SyncRoot)
                    {
                        roleTypes = this.Proxy.EntityManager.GetEntityList(Lantedor.Synergis.Common.Enumerations.EntityType.Role);
                    }

                    // Every other role whose type is access manager is excluded; this dialog's own
                    // manager is kept.
                    if (roleTypes.Contains(this.AccessManagerId))
                    {
                        roleTypes.Remove(this.AccessManagerId);
                    }

                    foreach (Guid roleType in roleTypes)
                    {
                        var childRoleTypes = this.Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBORole>(roleType);

                        if (childRoleTypes != null && childRoleTypes.RoleType == RoleGuids.AccessManager)
                        {
                            excludedEntities1.Add(roleType);
                        }
                    }
                }
            }

            // Prefetched so the per-unit lookups below can read interface modules without one
            // fetch per unit.
            PrefetchHelper.PrefetchEntitiesStandard(this.Proxy, excludedEntities2, Lantedor.Synergis.Common.Enumerations.ValidFlags.InterfaceModules);

            foreach (var entityRole in excludedEntities2)
            {
                var entity = this.Proxy.EntityManager.GetEntity<Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject.IBOAccessControlUnit>(entityRole);

                if (entity != null)
                {
                    excludedEntities1.AddRange(entity.InterfaceModules);
                    excludedEntities1.AddRange(entity.Devices);
                }
            }

            // Exclude all device attached to a door acces point and to AntiPassBackZone
            var devices = new List<Guid>();
            lock (this.Proxy.EntityManager.SyncRoot)
            {
                devices = this.Proxy.EntityManager.GetEntityList(Lantedor.Synergis.Common.Enumerations.EntityType.Device);
            }

            // Every device in the system is prefetched with access point data, so this cost grows
            // with the device count each time the floor changes.
            PrefetchHelper.PrefetchEntitiesStandard(this.Workspace.Proxy, devices, Lantedor.Synergis.Common.Enumerations.ValidFlags.AccessPoint);

            foreach (var deviceRole in devices)
            {
                var entity = this.Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBODevice>(deviceRole);
                if (entity != null && this.IsDeviceUsedByDoorAccessPoint(entity))
                {
                    excludedEntities1.Add(deviceRole);
                }
            }

            return excludedEntities1;
        }

        /// <summary>
        /// Determines whether the device is used by an door access point.
        /// </summary>
        /// <param name="boDevice">The bo device entity.</param>
        /// <returns>
        ///   <c>true</c> if the device is connected to a door access point; <c>false</c> otherwise.
        /// </returns>
        private bool IsDeviceUsedByDoorAccessPoint(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBODevice boDevice)
        {
            foreach (Guid accessPointGuid in boDevice.AccessPoint)
            {
                var accessPointEntity = this.Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOAccessPoint>(accessPointGuid);

                if (accessPointEntity != null)
                {
                    // A device counts as used if any access point links it to a door, an elevator
                    // or an area.
                    if (accessPointEntity.Door != System.Guid.Empty ||
                        accessPointEntity.Elevator != System.Guid.Empty ||
                        accessPointEntity.Area != System.Guid.Empty)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Updates the Excluded entities for output.
        /// </summary>
        /// <param name="combo"> The combo <see cref="ComboEntityBrowser"/></param>
        private void UpdateExcludedEntitiesOutput(ComboEntityBrowser combo)
        {
            combo.ExcludedEntities = this.GetEntitiesToExcludeForOutput();
            // The caller's exclusions are appended after the computed ones, so the current relay
            // is excluded again if the caller lists it.
            combo.ExcludedEntities.AddRange(this.ExcludedOutputs);
            // The combo refreshes with the floor's relay so the current value stays selected.
            combo.Refresh(this.Floor.PushButtonRelay);
        }

        /// <summary>
        /// Updates the excluded entities for input.
        /// </summary>
        /// <param name="combo"> Th combo <see cref="ComboEntityBrowser"/></param>
        private void UpdateExcludedEntitiesInput(ComboEntityBrowser combo)
        {
            combo.ExcludedEntities = this.GetEntitiesToExcludeForInput();
            // The caller's input exclusions are appended last, so one listing the current tracking
            // input excludes it again.
            combo.ExcludedEntities.AddRange(this.ExcludedInputs);
            combo.Refresh(this.Floor.FloorTracking);
        }
    }
}
