#region Using Directives

using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.Themes;
using Lantedor.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

#endregion Using Directives

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    ///     Presenter containing the elevator access points configuration
    /// </summary>
    [EntityConfigurationSubPage(EntityType.Elevator)]
    public sealed class ElevatorFloorsPagePresenter : ConfigurationSubPagePresenter
    {
        #region Dependency Properties
        /// <summary>
        /// The Access Manager ID
        /// </summary>
        public static readonly DependencyProperty AccessManagerIdProperty =
            DependencyProperty.Register("AccessManagerId", typeof(Guid), typeof(ElevatorFloorsPagePresenter),
                new PropertyMetadata(Guid.Empty));

        /// <summary>
        /// Dependency property for duplicate push button relays warning
        /// </summary>

        public static readonly DependencyProperty DuplicatePushButtonRelaysProperty =
            DependencyProperty.Register("DuplicatePushButtonRelaysVisible", typeof(bool), typeof(ElevatorFloorsPagePresenter),
                new PropertyMetadata(false));

        /// <summary>
        /// Dependency property for duplicate floor tracking warning
        /// </summary>
        public static readonly DependencyProperty DuplicateFloorTrackingProperty =
            DependencyProperty.Register("DuplicateFloorTrackingVisible", typeof(bool), typeof(ElevatorFloorsPagePresenter),
                new PropertyMetadata(false));

        /// <summary>
        ///     Dependency property for multiple units warning
        /// </summary>
        public static readonly DependencyProperty MultipleUnitsWarningVisibleProperty =
            DependencyProperty.Register("MultipleUnitsWarningVisible", typeof(bool), typeof(ElevatorFloorsPagePresenter),
                new PropertyMetadata(false));

        /// <summary>
        ///     Dependency Property to get whether the elevator can be modified.
        /// </summary>
        private static readonly DependencyPropertyKey CanModifyElevatorProperty =
            DependencyProperty.RegisterReadOnly("CanModifyElevator", typeof(bool), typeof(ElevatorFloorsPagePresenter),
                new PropertyMetadata(false));

        /// <summary>
        ///     Dependency Property to get the reader selection state
        /// </summary>
        public static readonly DependencyProperty IsReaderSelectedProperty =
            DependencyProperty.Register("CanEditReader", typeof(bool), typeof(ElevatorFloorsPagePresenter));

        /// <summary>
        ///     Dependency Property to get the unit's guid
        /// </summary>
        public static readonly DependencyProperty PreferredUnitProperty =
            DependencyProperty.Register("PreferredUnit", typeof(Guid), typeof(ElevatorFloorsPagePresenter),
                new PropertyMetadata(OnPropertyPreferredUnitChanged));

        /// <summary>
        ///     Dependency Property to get the reader's guid
        /// </summary>
        public static readonly DependencyProperty ReaderProperty =
            DependencyProperty.Register("Reader", typeof(Guid), typeof(ElevatorFloorsPagePresenter),
                new PropertyMetadata(OnPropertyReaderSelectionChanged));
        #endregion

        #region Fields

        /// <summary>
        ///     Holds the observable collection of floors
        /// </summary>
        private readonly ObservableCollection<ElevatorFloor> m_floors = new ObservableCollection<ElevatorFloor>();

        /// <summary>
        ///     Holds the observable collection of item of the "cabin attached cameras" list
        /// </summary>
        private readonly ObservableCollection<CameraConnection> m_cabinCameraConnectionItems = new ObservableCollection<CameraConnection>();

        /// <summary>
        ///     Holds the observable collection of floors to delete
        /// </summary>
        private readonly List<Guid> m_deletedFloors = new List<Guid>();

        /// <summary>
        ///     Cached Cabin Reader
        /// </summary>
        private IBOAccessPoint m_boCabinReader;

        /// <summary>
        ///     Configuration of the cabin reader
        /// </summary>
        private ReaderConfig m_readerConfig;

        #endregion

        #region Constructor

        /// <summary>
        ///     Default .ctor
        /// </summary>
        public ElevatorFloorsPagePresenter()
        {
            Name = TLanguage.GetString(9104);
            Icon = (ImageSource)ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.Elevator);

            // Create the view
            FloorView = CollectionViewSource.GetDefaultView(Floors);
            // The default view sorts by Name, so the displayed order can differ from the order in
            // m_floors that sets LogicalOrder when saving.
            FloorView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }
        #endregion

        /// <summary>
        /// Return the guid of the Access Manager associated to the current unit.
        /// If no Access Manager can be found, return Guid.empty.
        /// </summary>
        public Guid AccessManagerId
        {
            get { return (Guid)GetValue(AccessManagerIdProperty); }
            set { SetValue(AccessManagerIdProperty, value); }
        }

        /// <summary>
        ///     Gets the cabin camera connections
        /// </summary>
        /// <value>The cabin camera connections.</value>
        public ReadOnlyObservableCollection<CameraConnection> CabinCameraConnections
        {
            // A new read-only wrapper is made on each call, but it still reflects the live inner
            // collection.
            get { return new ReadOnlyObservableCollection<CameraConnection>(m_cabinCameraConnectionItems); }
        }

        /// <summary>
        /// Gets or sets whether the reader can be edited.
        /// </summary>
        public bool CanEditReader
        {
            get { return (bool)GetValue(IsReaderSelectedProperty); }
            set { SetValue(IsReaderSelectedProperty, value); }
        }

        /// <summary>
        /// Indicates if an Elevator exists
        /// </summary>
        public bool CanModifyElevator
        {
            get { return (bool)GetValue(CanModifyElevatorProperty.DependencyProperty); }
            private set { SetValue(CanModifyElevatorProperty, value); }
        }

        /// <summary>
        /// Gets the elevator
        /// </summary>
        public IBOElevator Elevator { get; private set; }

        /// <summary>
        /// Gets the presenter's active page
        /// </summary>
        public ElevatorFloorsPage ElevatorFloorsPage
        {
            get { return (ElevatorFloorsPage)SpecificPage; }
        }

        /// <summary>
        /// Gets the collection of floors
        /// </summary>
        public ReadOnlyObservableCollection<ElevatorFloor> Floors
        {
            get { return new ReadOnlyObservableCollection<ElevatorFloor>(m_floors); }
        }

        /// <summary>
        /// Gets or sets the formatted floor view.
        /// </summary>
        public ICollectionView FloorView { get; set; }

        /// <summary>
        /// Defines whether the reader can be edited
        /// Some roles (like the elevator) shouldn't allow the user to edit the reader.
        /// </summary>
        public bool IsReaderEditable
        {
            get { return m_isReaderEditable; }
            set
            {
                // The page must exist before this setter is used, because SpecificPage is cast and
                // dereferenced.
                ElevatorFloorsPage.SetReadOnly(value);
                m_isReaderEditable = value;
            }
        }
        private bool m_isReaderEditable;

        /// <summary>
        /// Gets or sets whether the multiple unit warning is visible
        /// </summary>
        public bool MultipleUnitsWarningVisible
        {
            get { return (bool)GetValue(MultipleUnitsWarningVisibleProperty); }
            set { SetValue(MultipleUnitsWarningVisibleProperty, value); }
        }

        /// <summary>
        ///     Gets the view priority.
        /// </summary>
        public override int Priority
        {
            get { return 300; }
        }

        /// <summary>
        ///     Gets a bit mask of valid flags monitored for change.
        /// </summary>
        /// <returns>A <see cref="T:Lantedor.Synergis.Common.Enumerations.ValidFlags" />.</returns>
        protected override ValidFlags MonitoredValidFlags
        {
            get { return ValidFlags.Name | ValidFlags.AttachedCameras | ValidFlags.Device; }
        }

        /// <summary>
        /// Gets or sets the preferred access control unit
        /// </summary>
        public Guid PreferredUnit
        {
            get { return (Guid)GetValue(PreferredUnitProperty); }
            set { SetValue(PreferredUnitProperty, value); }
        }

        /// <summary>
        /// Gets or sets the reader guid
        /// </summary>
        public Guid Reader
        {
            get { return (Guid)GetValue(ReaderProperty); }
            set { SetValue(ReaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether duplicate push button relays warning is visible
        /// </summary>
        public bool DuplicatePushButtonRelaysVisible
        {
            get { return (bool)GetValue(DuplicatePushButtonRelaysProperty); }
            set { SetValue(DuplicatePushButtonRelaysProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether duplicate floor tracking warning is visible
        /// </summary>
        public bool DuplicateFloorTrackingVisible
        {
            get { return (bool)GetValue(DuplicateFloorTrackingProperty); }
            set { SetValue(DuplicateFloorTrackingProperty, value); }
        }

        /// <summary>
        ///     Creates the view.
        /// </summary>
        /// <returns>An instance of <see cref="IConfigurationSubPageView" /> used as a view.</returns>
        public override IConfigurationSubPageView CreateView()
        {
            return new ElevatorFloorsPage();
        }

        /// <summary>
        ///     Refresh the data
        /// </summary>
        public override void RefreshData()
        {
            LoadElevatorFromWorkspace();
        }

        /// <summary>
        ///     Removes the cabin camera connection
        /// </summary>
        /// <param name="cameraConnection">The camera connection.</param>
        public void RemoveCabinCameraConnection(CameraConnection cameraConnection)
        {
            m_cabinCameraConnectionItems.Remove(cameraConnection);
            // The connection is removed from the list before being disposed, so the view never
            // binds to a disposed item.
            cameraConnection.Dispose(true);
            FireConfigurationChanged();
        }
        /// <summary>
        /// Adds an elevator floors
        /// </summary>
        public void AddFloor()
        {
            // Create a new floor
            var newFloor = new ElevatorFloor();

            // Add the new floor to the list
            m_floors.Add(newFloor);

            // Give it a default name
            newFloor.Name = string.Format("{0} {1}", TLanguage.GetString(1904), m_floors.Count);

            // Mark the floor as a new floor
            newFloor.Guid = Guid.Empty;

            // Notify that has changed
            FireConfigurationChanged();

        }

        /// <summary>
        /// Helper function to add a GUID to a Dictionary<Guid, List<Guid>>.
        /// </summary>
        /// <param name="guidKey"></param>
        /// <param name="guidList"></param>
        /// <param name="reverseDictionary"></param>
        private void AddGuidsToReverseDictionnary(Guid guidKey, IEnumerable<Guid> guidList, Dictionary<Guid, List<Guid>> reverseDictionary)
        {
            foreach (Guid guidChild in guidList)
            {
                List<Guid> parentList;

                // The same parent is recorded once per child, so the list count equals the number
                // of distinct floors that hold the child.
                if (reverseDictionary.TryGetValue(guidChild, out parentList))
                {
                    if (!parentList.Contains(guidKey))
                    {
                        parentList.Add(guidKey);
                    }
                }
                else
                {
                    reverseDictionary.Add(guidChild, new List<Guid>() { guidKey });
                }
            }
        }

        /// <summary>
        ///     Deletes the floor.
        /// </summary>
        /// <param name="floor">The floor.</param>
        public void DeleteFloor(ElevatorFloor floor)
        {
            // Floors that were never saved have an empty Guid and are just dropped. Only persisted
            // floors are queued for removal when saving.
            if (floor.Guid != Guid.Empty)
            {
                m_deletedFloors.Add(floor.Guid);
            }

            m_floors.Remove(floor);
            FireConfigurationChanged();
        }

        /// <summary>
        ///     Edit the seleted floor
        /// </summary>
        /// <param name="floor">Selected elevator floor</param>
        public void EditFloor(ElevatorFloor floor)
        {
            // Find all devices currently in use
            var notAvailableFloorTracking = new List<Guid>();
            var notAvailablePushButtonRelay = new List<Guid>();
            foreach (var usedFloor in m_floors)
            {
                // A floor still being created has an empty Guid, so it also skips every other
                // unsaved floor. Their devices are then not excluded in the dialog.
                if (floor.Guid == usedFloor.Guid)
                    continue;

                if (usedFloor.FloorTracking != Guid.Empty)
                {
                    notAvailableFloorTracking.Add(usedFloor.FloorTracking);
                }

                if (usedFloor.PushButtonRelay != Guid.Empty)
                {
                    notAvailablePushButtonRelay.Add(usedFloor.PushButtonRelay);
                }
            }

            using (var dlg = new ElevatorFloorPropertiesDlg())
            {
                dlg.Initialize(Workspace);
                dlg.SetReadOnly(!CanModifyElevator);
                dlg.AccessManagerId = AccessManagerId;
                dlg.PreferredUnit = PreferredUnit;
                dlg.ExcludedOutputs = notAvailablePushButtonRelay;
                dlg.ExcludedInputs = notAvailableFloorTracking;
                dlg.Floor = floor;
                if (dlg.ShowDialog() == true)
                {
                    var floorUpdated = dlg.Floor;
                    // Fields are copied onto the existing floor so that bound views and the sorted
                    // FloorView keep the same instance.
                    floor.Name = floorUpdated.Name;
                    floor.PushButtonRelay = floorUpdated.PushButtonRelay;
                    floor.FloorTracking = floorUpdated.FloorTracking;
                    floor.AttachedCameras = floorUpdated.AttachedCameras;
                    UpdateWarnings();
                    FireConfigurationChanged();
                }
            }
        }

        /// <summary>
        /// Move the floor up
        /// </summary>
        /// <param name="floor">The selected floor</param>
        public void MoveUpFloor(ElevatorFloor floor)
        {
            int index = m_floors.IndexOf(floor);
            // No bounds check is done here. At index 0 the target is -1, which Move rejects, so
            // callers must only move a floor that can move.
            m_floors.Move(index, index - 1);
            FireConfigurationChanged();
        }

        /// <summary>
        /// Move the floor down
        /// </summary>
        /// <param name="floor">The selected floor</param>
        public void MoveDownFloor(ElevatorFloor floor)
        {
            int index = m_floors.IndexOf(floor);
            m_floors.Move(index, index + 1);
            FireConfigurationChanged();
        }

        /// <summary>
        /// Update the multiple units warning
        /// </summary>
        public void UpdateWarnings()
        {
            // Exit when elevator attributes are not initialized or when changing model data
            if (State == ModelState.Error || !CanModifyElevator)
            {
                return;
            }

            // reset the warning
            MultipleUnitsWarningVisible = false;
            DuplicatePushButtonRelaysVisible = false;
            DuplicateFloorTrackingVisible = false;

            // Find every feature device in groups
            var parents = new List<Guid>();
            var usedDevices = new List<Guid>();

            // Check every floor device and get its parent group
            foreach (var floor in Floors)
            {
                // One shared list holds relays and inputs, so the same device used in both roles
                // sets a warning. Only the device of the second use is reported.
                if (floor.PushButtonRelay != Guid.Empty && usedDevices.Contains(floor.PushButtonRelay))
                {
                    DuplicatePushButtonRelaysVisible = true;
                }
                if (floor.FloorTracking != Guid.Empty && usedDevices.Contains(floor.FloorTracking))
                {
                    DuplicateFloorTrackingVisible = true;
                }

                // Empty Guids go into the list too. They are skipped below only because no device
                // is found for them.
                usedDevices.Add(floor.PushButtonRelay);
                usedDevices.Add(floor.FloorTracking);
            }

            // A device counts toward the unit total only if it has a physical parent. Two distinct
            // parents show the multiple units warning.
            foreach (var deviceGuid in usedDevices)
            {
                var device = Proxy.EntityManager.GetEntity<IBODevice>(deviceGuid);
                if (device != null && device.PhysicalParent != Guid.Empty && !parents.Contains(device.PhysicalParent))
                {
                    parents.Add(device.PhysicalParent);
                }
            }

            // Show warning when more than one unit is used
            if (parents.Count > 1)
            {
                MultipleUnitsWarningVisible = true;
            }
        }

        /// <summary>
        ///     Called when [proxy entity invalidated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EntityInvalidatedEventArgs" /> instance containing the event data.</param>
        protected override void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            if (e.IsLocalUpdate)
                return;

            foreach (var update in e.Updates)
            {
                if (update.EntityType == EntityType.Elevator && update.EntityGuid == EntityGuid)
                {
                    // Only name or access manager changes from other clients reload the page.
                    // Local updates are ignored so that unsaved edits are not lost.
                    if (update.IsFlagSet(ValidFlags.Name) || update.IsFlagSet(ValidFlags.AccessManager))
                    {
                        RefreshData();
                        break;
                    }
                }
            }

            base.OnProxyEntityInvalidated(sender, e);
        }

        /// <summary>
        ///     Called when [proxy entity invalidated] by the update coming from this entity.
        /// </summary>
        protected override void OnCurrentEntityInvalidated(Synergis.Routables.Events.EventUpdateData update, bool isLocalUpdate)
        {
            // A camera change refreshes the floor devices and skips the base handling. Other flags
            // fall through to the base class.
            if ((update.ValidFlag & ValidFlags.AttachedCameras) == ValidFlags.AttachedCameras)
            {
                foreach (var floor in m_floors)
                {
                    floor.RefreshDevices();
                }
            }
            else
            {
                base.OnCurrentEntityInvalidated(update, isLocalUpdate);
            }
        }

        /// <summary>
        /// Run when another entity has been invalidate
        /// </summary>
        /// <param name="update"></param>
        /// <param name="isLocalUpdate"></param>
        /// <param name="isLast"></param>
        protected override void OnOtherEntityInvalidated(Synergis.Routables.Events.EventUpdateData update, bool isLocalUpdate, bool isLast)
        {
            if ((update.ValidFlag & ValidFlags.AttachedCameras) == ValidFlags.AttachedCameras)
            {
                if (update.EntityType == EntityType.Device)
                {
                    // At most one matching floor is refreshed because of the break.
                    foreach (var floor in m_floors.Where(floor => floor.PushButtonRelay == update.EntityGuid || floor.FloorTracking == update.EntityGuid))
                    {
                        floor.RefreshDevices();
                        break;
                    }
                }
            }
        }

        /// <summary>Resets the state to its initial values.</summary>
        /// <param name="removeFromCache">if set to <see langword="true" /> [remove model from session].</param>
        /// <returns>
        ///     <see langword="true" /> if successful, otherwise, <see langword="false" />
        /// </returns>
        protected override bool ResetState(bool removeFromCache)
        {
            var result = base.ResetState(removeFromCache);
            LoadElevatorFromWorkspace();
            return result;
        }

        /// <summary>
        ///     Overrides the default mechanism for setting the read only mode. Behaves as if the entity was in synchronized mode,
        ///     even if it isn't.
        /// </summary>
        protected override void SetReadOnly(bool isReadOnly)
        {
            base.SetReadOnly(isReadOnly);
            var elevator = Entity as IBOElevator;
            // The page is read-only when asked, when there is no elevator, or when the elevator is
            // synchronised unless an Access Manager has the master role. Because && binds tighter
            // than ||, the ownership test applies only to the synchronised case.
            var entitySynchronized = isReadOnly || elevator == null || elevator.Synchronised &&
                !(elevator.Owners.MasterRoleType == ExternalSystemType.AccessManager);
            ControlBehavior.SetIsReadOnly(SpecificPage, entitySynchronized);
        }

        /// <summary>
        ///     Saves the state.
        /// </summary>
        /// <param name="beforeUnloading">if set to <c>true</c> [before unloading].</param>
        /// <returns></returns>
        protected override bool SaveState(bool beforeUnloading)
        {
            // The confirmation prompt is skipped only when the preferred unit exists and its
            // ExtensionType is 8 or 10. In every other case, including when there is no preferred
            // unit, the user must confirm.
            var isHubDetected = true;

            //trying to raise the warning about properties out of sync from hub and sentry connected to an elevator
            if (PreferredUnit != Guid.Empty)
            {
                var icbUnit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(PreferredUnit);
                if (icbUnit != null)
                {
                    if (icbUnit.ExtensionType == 8 ||
                        icbUnit.ExtensionType == 10)
                        isHubDetected = false;
                }
            }

            // Returning false here cancels the save before anything is written to the workspace.
            if (isHubDetected && !UnitSynchronizationHelper.AskUserConfirmation())
                return false;

            // Switch model state to disable events
            State = ModelState.UpdateInProgress;

            // Since Workspace has an undo workflow, no data needs to be saved when unloading
            SaveElevatorToWorkspace();

            // Load data
            LoadCabinAttachedCameras();

            // Switch Model data after loading
            State = ModelState.Loaded;

            // Check for duplicate relays or floor tracking
            if (IsPushButtonRelayOrFloorTrackingDuplicate())
            {
                return false;
            }

            return base.SaveState(beforeUnloading);
        }

        /// <summary>
        /// Checks if there is a duplicate push button relay or floor tracking.
        /// </summary>
        /// <returns></returns>
        private bool IsPushButtonRelayOrFloorTrackingDuplicate()
        {
            var buttonRelays = new List<Guid>();
            foreach (var floor in Floors)
            {
                // Check for duplicates
                var isDuplicateButtonRelay = floor.PushButtonRelay != Guid.Empty && buttonRelays.Contains(floor.PushButtonRelay);
                // FloorTracking is checked against the same list that holds the relays, so a
                // device used once as a relay and once as floor tracking also counts as a
                // duplicate.
                var isDuplicateFloorTracking = floor.FloorTracking != Guid.Empty && buttonRelays.Contains(floor.FloorTracking);

                // Warning when push button relay and floor tracking are duplicates
                if (isDuplicateButtonRelay && isDuplicateFloorTracking)
                {
                    EmoMessageBox.Show(TLanguage.GetString(11506), String.Empty,
                    TLanguage.GetString(19), EmoMessageBoxImage.Warning);
                    return true;
                }
                // Warning when push button relay or floor tracking is a duplicate
                if (isDuplicateButtonRelay || isDuplicateFloorTracking)
                {
                    EmoMessageBox.Show(isDuplicateButtonRelay ? TLanguage.GetString(9581) : TLanguage.GetString(9582), String.Empty,
                    TLanguage.GetString(19), EmoMessageBoxImage.Warning);
                    return true;
                }

                // Empty Guids are added as well, but they never trigger the warning because of the
                // Guid.Empty checks above.
                buttonRelays.Add(floor.PushButtonRelay);
                buttonRelays.Add(floor.FloorTracking);
            }

            return false;
        }

        /// <summary>
        /// Initializes the Access Manager Id (in case the HID hub was not connected to an ACM system)
        /// </summary>
        public void InitializeAccessManagerId()
        {
            Guid accessmanagerId = Guid.Empty;

            //Get the list fo ACM systems
            ExternalSystemPageQuery pageQuery = new ExternalSystemPageQuery();
            pageQuery.ExternalSystemTypes = new List<ExternalSystemType>() { ExternalSystemType.Acm };

            List<Guid> accessmanagers = new List<Guid>();
            SystemError systemError = null;
            int totalCount = 0;

            if (Proxy.EntityManager.EntityQuery(pageQuery, ref accessmanagers, ref systemError, ref totalCount))
            {
                //If there's exactly 1 ACM system, that must be the right one
                if (accessmanagers.Count == 1)
                {
                    accessmanagerId = accessmanagers[0];
                }
                //If there's more than one ACM system, get the one of the preferred unit since that unit is what kept that info
                else if (accessmanagers.Count > 1 && PreferredUnit != Guid.Empty)
                {
                    var preferredUnitEntity = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(PreferredUnit);
                    if (preferredUnitEntity != null)
                    {
                        accessmanagerId = preferredUnitEntity.NetworkParent;
                    }
                }

            }

            AccessManagerId = accessmanagerId;
        }

        /// <summary>
        ///     Adds the cabin camera.
        /// </summary>
        /// <param name="cConnection">The connection.</param>
        private void AddCabinCamera(CameraConnection cConnection)
        {
            m_cabinCameraConnectionItems.Add(cConnection);
            FireConfigurationChanged();
        }

        /// <summary>
        ///     Adds the cabin camera connection from a camera PTZ command.
        /// </summary>
        /// <param name="cameraPtzCommand">The camera PTZ command.</param>
        private void AddCabinCameraConnection(CameraPTZCommand cameraPtzCommand)
        {
            var cameraConnection = new CameraConnection(cameraPtzCommand, Workspace);
            m_cabinCameraConnectionItems.Add(cameraConnection);
            FireConfigurationChanged();
        }

        /// <summary>
        /// Edits the reader settings
        /// </summary>
        /// <param name="readerConfig">The reader configuration object used to configure the reader task.</param>
        private void EditReaderSettings(ReaderConfig readerConfig)
        {
            if (readerConfig != null)
            {
                using (var readerSettings = new ReaderSettings())
                {
                    readerSettings.Initialize(Workspace);

                    readerSettings.Owner = Application.Current.MainWindow;
                    readerSettings.UseCardAndKeypad = readerConfig.DeviceReaderMode == DeviceReaderMode.CardAndKeypad;
                    readerSettings.GuidCoverage = readerConfig.CardKeypadCoverage;
                    // The configuration stores the timeout in milliseconds and the dialog uses
                    // seconds. For example, 5000 ms shows as 5 and is saved back as 5000. Integer
                    // division drops any sub-second part.
                    readerSettings.Timeout = readerConfig.CardKeypadTimeout / 1000;
                    readerSettings.AssociatedDoorIdentifier = Elevator.EntityGuid;
                    readerSettings.InitializationCompleted = true;

                    bool? result = readerSettings.ShowDialog();
                    if (result != null && (bool)result)
                    {
                        // Reader settings
                        DeviceReaderMode readerMode = readerSettings.UseCardAndKeypad ? DeviceReaderMode.CardAndKeypad : DeviceReaderMode.CardOnly;
                        readerConfig.DeviceReaderMode = readerMode;

                        if (readerMode == DeviceReaderMode.CardAndKeypad)
                        {
                            readerConfig.CardKeypadCoverage = readerSettings.GuidCoverage;
                            readerConfig.CardKeypadTimeout = readerSettings.Timeout * 1000;
                        }
                        else
                        {
                            // In card-only mode the coverage is cleared, but the stored timeout is
                            // left as it was.
                            readerConfig.CardKeypadCoverage = Guid.Empty;
                        }
                        FireConfigurationChanged();
                    }
                }
            }
        }

        /// <summary>
        ///     Fetches the access points.
        /// </summary>
        private void FetchAccessPoints()
        {
            m_boCabinReader = null;

            if (Elevator != null)
            {
                //gets the main reader to make the track opening in the activity console works correctly

                m_boCabinReader = Elevator.FetchCabinReader();
            }
        }

        /// <summary>
        ///     Loads the access points.
        /// </summary>
        /// <param name="elevator">The elevator</param>
        private void LoadAccessPoints(IBOAccessPointGroup elevator)
        {
            ElevatorFloorsPage.InitializeInitialEntityComboBrowsers();

            foreach (var accessPointGuid in elevator.Children)
            {
                var accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);
                if (accessPoint == null)
                {
                    continue;
                }

                switch (accessPoint.AccessPointType)
                {
                    case AccessPointType.Reader:
                        Reader = accessPoint.Device;

                        var device = Proxy.EntityManager.GetEntity<IBODevice>(accessPoint.Device);
                        // A null configuration makes EditReaderSettings do nothing.
                        m_readerConfig = device != null ? new ReaderConfig(device) : null;
                        break;

                    case AccessPointType.Stop:
                        var floor = new ElevatorFloor
                        {
                            Name = accessPoint.Name,
                            Guid = accessPoint.EntityGuid,
                            LogicalOrder = accessPoint.LogicalOrder,
                            AttachedCameras = accessPoint.AttachedCameras
                        };

                        // Fetch the floor tracking device
                        var floorTrackingAccessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPoint.InputAccessPoint);
                        if (floorTrackingAccessPoint != null)
                        {
                            floor.FloorTracking = floorTrackingAccessPoint.Device;
                        }

                        // Fetch the push button relay device
                        var pushButtonAccessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPoint.OutputAccessPoint) as IBOAccessPoint;
                        if (pushButtonAccessPoint != null)
                        {
                            floor.PushButtonRelay = pushButtonAccessPoint.Device;
                        }

                        m_floors.Add(floor);
                        break;
                }
            }
            // Floors are ordered by the comparison in ElevatorFloor. Items are replaced in place,
            // so the collection instance stays the same.
            SortFloors();
        }

        /// <summary>
        ///     Loads the cabin information.
        /// </summary>
        private void LoadElevatorFromWorkspace()
        {
            State = ModelState.UpdateInProgress;
            try
            {
                PrepareForLoad();

                // Prefetch elevator
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, EntityGuid,  ValidFlags.Name|ValidFlags.AccessManager|ValidFlags.UnitBrowser);
                Elevator = Proxy.EntityManager.GetEntity<IBOElevator>(EntityGuid);

                // If the elevator role is null, do nothing
                if (Elevator == null)
                {
                    return;
                }

                // The reader is editable only for non-synchronised elevators. PrepareForLoad first
                // resets this to true.
                IsReaderEditable = !Elevator.Synchronised;

                // Get floor info
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, Elevator.Children, EntityType.AccessPoint, ValidFlags.Name | ValidFlags.LogicalOrder | ValidFlags.AccessControlFeatures | ValidFlags.AccessRule);
                FetchAccessPoints();

                // Fetch the preferred unit
                var unitGuid = Elevator.MainUnit;

                // The preferred unit is defined and deleted, that means the preferred unit is from an other system (Access Manager)
                if (Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(unitGuid) == null && Proxy.EntityManager.EntityExist(unitGuid, true))
                {
                    IsReaderEditable = false;
                    // This early return leaves State at UpdateInProgress. RefreshAvailability in
                    // the finally block still runs.
                    LoadCabinAttachedCameras();
                    return;
                }

                PreferredUnit = unitGuid;

                LoadCabinAttachedCameras();

                LoadAccessPoints(Elevator);

                UpdateWarnings();

                ElevatorFloorsPage.Refresh();

                State = ModelState.Loaded;
            }
            catch
            {
                // Any failure while loading puts the page into the Error state, which disables
                // UpdateWarnings.
                State = ModelState.Error;
            }
            finally
            {
                // Runs on every exit path, including the early returns, so CanModifyElevator
                // always reflects the latest Elevator.
                RefreshAvailability();
            }
        }

        /// <summary>
        ///     Loads the cabin attached cameras.
        /// </summary>
        private void LoadCabinAttachedCameras()
        {
            // Without a cabin reader the camera list is not cleared and keeps its previous items.
            if (m_boCabinReader != null)
            {
                m_cabinCameraConnectionItems.Clear();

                foreach (var cameraPtz in m_boCabinReader.AttachedCameras)
                {
                    var ptz = cameraPtz as CameraPTZCommand;
                    if (ptz != null)
                    {
                        // PTZ commands pointing at a camera that cannot be loaded are hidden
                        // rather than shown as empty rows.
                        var camera = Proxy.EntityManager.GetEntity<IBOCamera>(ptz.Camera);
                        if (camera == null)
                        {
                            continue;
                        }

                        AddCabinCameraConnection(ptz);
                    }
                }
            }
        }

        /// <summary>
        ///     Called when the property of the preferred unit has changed
        /// </summary>
        private void OnPreferredUnitChanged()
        {
            var preferredUnit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(PreferredUnit);

            if (preferredUnit != null)
            {
                // Prefetch devices from this unit
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, preferredUnit.Devices, EntityType.Device, ValidFlags.PhysicalParentAndOrder | ValidFlags.Types, SortingOption.None);
            }

            // The access manager reference may be wrong (standalone hub with an ACM system), update it correctly
            InitializeAccessManagerId();
        }

        /// <summary>
        ///     Called when the property reader selection has changed.
        /// </summary>
        /// <param name="e">The event data holding the new reader.</param>
        private void OnReaderSelectionChanged(DependencyPropertyChangedEventArgs e)
        {
            var device = Proxy.EntityManager.GetEntity<IBODevice>((Guid)e.NewValue);
            m_readerConfig = device != null ? new ReaderConfig(device) : null;
            RefreshAvailability();
        }

        /// <summary>
        /// Prepares for loading.
        /// </summary>
        private void PrepareForLoad()
        {
            IsReaderEditable = true;
            m_floors.Clear();
            m_deletedFloors.Clear();
            ElevatorFloorsPage.CleanComboEntityBrowsers();
        }

        /// <summary>
        /// Refreshes the availability of UI.
        /// </summary>
        private void RefreshAvailability()
        {
            // Modification needs a writable page and a loaded, non-synchronised elevator. Reader
            // editing also needs a reader to be selected.
            CanModifyElevator = !GetReadOnly() && Elevator != null && !Elevator.Synchronised;
            CanEditReader = Reader != Guid.Empty && CanModifyElevator;
        }

        /// <summary>
        ///     Saves the access points.
        /// </summary>
        /// <param name="elevator">The elevator.</param>
        private void SaveAccessPoints(IBOAccessPointGroup elevator)
        {
            var allReaders = new List<Guid>();
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, elevator.Children, EntityType.AccessPoint, ValidFlags.AccessPointType | ValidFlags.Device);
            foreach (var accessPointGuid in elevator.Children)
            {
                var accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);
                if (accessPoint == null)
                {
                    continue;
                }

                switch (accessPoint.AccessPointType)
                {
                    case AccessPointType.Reader:
                        var readerDevice = Proxy.EntityManager.GetEntity<IBODevice>(Reader);
                        if (readerDevice != null)
                        {
                            // m_readerConfig is created from the device that is currently
                            // selected, so it matches the Reader being saved here.
                            m_readerConfig.Save(readerDevice);

                            // Change the reader state if it is placed on a Security Center Embedded unit
                            if (readerDevice.PhysicalParent != Guid.Empty)
                            {
                                var unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(readerDevice.PhysicalParent);
                                if (unit != null)
                                {
                                    // A reader on a unit that is neither a card reader nor an IP
                                    // camera gets NotApplicable. Moving back to such a unit turns
                                    // NotApplicable into None again.
                                    if (unit.AccessControlUnitType != AccessControlUnitType.CardReader && unit.AccessControlUnitType != AccessControlUnitType.IpCamera)
                                    {
                                        accessPoint.DeviceState = DeviceState.NotApplicable;
                                    }
                                    else if (accessPoint.DeviceState == DeviceState.NotApplicable)
                                    {
                                        accessPoint.DeviceState = DeviceState.None;
                                    }
                                }
                            }
                        }
                        accessPoint.Device = Reader;

                        allReaders.Add(accessPoint.EntityGuid);
                        break;
                }
            }
        }

        /// <summary>
        /// Save cameras to an access point
        /// </summary>
        /// <param name="accessPoint"></param>
        /// <param name="connections"></param>
        private void SaveCameras(IBOAccessPoint accessPoint, IEnumerable<CameraConnection> connections)
        {
            if (connections != null)
            {
                var camerasPtzCommands = new List<ICameraPtzCommand>();

                foreach (var cnx in connections)
                {
                    // Create or Update a PTZCommand
                    var ptz = cnx.CameraPtzCommand;

                    if (ptz != null)
                    {
                        // The camera picked in the UI replaces the one in the command. Commands
                        // whose camera no longer resolves are dropped.
                        ptz.Camera = cnx.Selection;

                        // Save the camera only if it can be located on the system
                        if (Proxy.EntityManager.GetEntity<IBOCamera>(ptz.Camera) != null)
                        {
                            camerasPtzCommands.Add(ptz);
                        }
                    }
                }
                if (accessPoint != null)
                {
                    // A new list is assigned, so the access point does not share the local list.
                    accessPoint.AttachedCameras = new List<ICameraPtzCommand>(camerasPtzCommands);
                }
            }
        }


        /// <summary>
        ///     Saves the elevator to the workspace
        /// </summary>
        private void SaveElevatorToWorkspace()
        {
            if (Elevator == null)
            {
                return;
            }

            // The main unit and the reader are written only when the reader is editable. Cameras
            // and floors are always saved.
            if (IsReaderEditable)
            {
                Elevator.MainUnit = PreferredUnit;
                SaveAccessPoints(Elevator);
            }

            SaveCameras(m_boCabinReader, m_cabinCameraConnectionItems);

            SaveFloors();
        }

        /// <summary>
        /// Saves the floors.
        /// </summary>
        private void SaveFloors()
        {
            // Fetch all floors AccessPoints
            var elevatorFloors = Elevator.GetFloors();
           
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, elevatorFloors, EntityType.AccessPoint, ValidFlags.FloorSettings, SortingOption.None);
            // Delete the selected floors
            var deletedFloorsRulesAndChildren = new List<Guid>();
            // Floors are first gathered and prefetched in one pass and only removed in a second
            // pass, so the prefetch covers everything that will be touched.
            foreach (var floor in elevatorFloors)
            {
                if (m_deletedFloors.Contains(floor))
                {
                    var floorAp = Proxy.EntityManager.GetEntity<IBOAccessPoint>(floor);
                    if (floorAp != null)
                    {
                        deletedFloorsRulesAndChildren.AddRange(floorAp.HierarchicalParents);
                        deletedFloorsRulesAndChildren.AddRange(floorAp.Children);
                    }
                }
            }
            // Rules, parents and children of the floors being deleted are prefetched before
            // RemoveFloor runs on them.
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, deletedFloorsRulesAndChildren, ValidFlags.Name | ValidFlags.AccessRule);
            foreach (var floor in elevatorFloors)
            {
                if (m_deletedFloors.Contains(floor))
                {
                    Elevator.RemoveFloor(floor);
                }
            }

            foreach (var floor in Floors)
            {
                IBOAccessPoint floorAp;
                // Add floor
                if (floor.Guid == Guid.Empty)
                {
                    // The position in Floors becomes the logical order, and the Guid is written
                    // back so that a second save updates this floor instead of creating it again.
                    floorAp = Elevator.AddFloor(floor.Name, Floors.IndexOf(floor));
                    floor.Guid = floorAp.EntityGuid;

                    var newGeneralAccessRules = new Dictionary<Guid, List<Guid>>();
                    var newUnlockingCoverages = new Dictionary<Guid, List<Guid>>();
                    var newUnlockingExceptionsCoverages = new Dictionary<Guid, List<Guid>>();

                    // Builds reverse maps from each rule or coverage to the floors that hold it.
                    // The new floor is part of this list, but it holds no rules yet, so it adds no
                    // entries.
                    foreach (var floorGuid in Elevator.GetFloors())
                    {
                        IBOAccessPoint floorChild = Proxy.EntityManager.GetEntity<IBOAccessPoint>(floorGuid);
                        AddGuidsToReverseDictionnary(floorGuid, floorChild.AccessPointRule, newGeneralAccessRules);
                        AddGuidsToReverseDictionnary(floorGuid, floorChild.UnlockingCoverages, newUnlockingCoverages);
                        AddGuidsToReverseDictionnary(floorGuid, floorChild.UnlockingExceptionsCoverages, newUnlockingExceptionsCoverages);
                    }

                    // Add the common rules between the new floor and the existing floor at the end of the floorAP access rule list
                    foreach (KeyValuePair<Guid, List<Guid>> keyValuePair in newGeneralAccessRules)
                    {
                        // A rule shared by every pre-existing floor is copied onto the new floor.
                        // GetFloors() already includes the new floor, so a rule found on all other
                        // floors has Count - 1 parents. For example, with 4 floors after adding, a
                        // rule on the 3 old floors is copied, and a rule on only 2 is not.
                        if (keyValuePair.Value.Count == Elevator.GetFloors().Count - 1)
                        {
                            floorAp.AddRule(keyValuePair.Key);
                        }
                    }

                    // Add the common Unlocking Coverages between the new floor and the existing floor at the end of the floorAp List
                    foreach (KeyValuePair<Guid, List<Guid>> keyValuePair in newUnlockingCoverages)
                    {
                        if (keyValuePair.Value.Count == Elevator.GetFloors().Count - 1)
                        {
                            // The collection is read, changed and assigned back, so the access
                            // point receives the updated list through its setter.
                            var unlockingCoverages = floorAp.UnlockingCoverages;
                            unlockingCoverages.Add(keyValuePair.Key);
                            floorAp.UnlockingCoverages = unlockingCoverages;
                        }
                    }

                    // Add the common Unlocking Exceptions Coverages between the new floor and the existing floor at the end of the floorAp List
                    foreach (KeyValuePair<Guid, List<Guid>> keyValuePair in newUnlockingExceptionsCoverages)
                    {
                        if (keyValuePair.Value.Count == Elevator.GetFloors().Count - 1)
                        {
                            var unlockingExceptionCoverages = floorAp.UnlockingExceptionsCoverages;
                            unlockingExceptionCoverages.Add(keyValuePair.Key);
                            floorAp.UnlockingExceptionsCoverages = unlockingExceptionCoverages;
                        }
                    }
                }
                else
                {
                    floorAp = Proxy.EntityManager.GetEntity<IBOAccessPoint>(floor.Guid);
                }

                // Update floor
                if (floorAp != null)
                {
                    floorAp.Name = floor.Name;
                    floorAp.LogicalOrder = Floors.IndexOf(floor);
                    floorAp.AttachedCameras = floor.AttachedCameras;

                    // Update FloorTracking
                    var floorTrackingAp = Proxy.EntityManager.GetEntity<IBOAccessPoint>(floorAp.InputAccessPoint);
                    if (floorTrackingAp != null)
                    {
                        floorTrackingAp.Device = floor.FloorTracking;
                    }

                    // Update PushButtonRelay
                    var pushButtonAp = Proxy.EntityManager.GetEntity<IBOAccessPoint>(floorAp.OutputAccessPoint);
                    if (pushButtonAp != null)
                    {
                        pushButtonAp.Device = floor.PushButtonRelay;
                    }
                }
            }
        }

        /// <summary>
        /// Sorts the floors
        /// </summary>
        private void SortFloors()
        {
            if (m_floors.Count > 1)
            {
                var floorArray = new ElevatorFloor[m_floors.Count];
                m_floors.CopyTo(floorArray, 0);
                Array.Sort(floorArray);
                for (int i = 0; i < floorArray.Length; i++)
                {
                    m_floors[i] = floorArray[i];
                }
            }
        }

        #region Events Handlers

        #region Control bindings
        ///<summary>
        /// Callback for add cabin camera button
        /// </summary>
        public void OnButtonAddCabinCameraClicked(object sender, RoutedEventArgs e)
        {
            AddCabinCamera(new CameraConnection(Workspace));
        }

        /// <summary>
        /// Callback for add preset button
        /// </summary>
        public void OnCameraPresetEdit(CameraConnection cameraConnection)
        {
            var camera = Proxy.EntityManager.GetEntity<IBOCamera>(cameraConnection.Selection);
            if (camera != null)
            {
                var platformService = Workspace.Services.Get<IPlatformService>();
                if (platformService != null)
                {
                    var selectPreset = platformService.SelectPreset(camera, cameraConnection.CameraPtzCommand.Preset);
                    if (selectPreset != null)
                    {
                        // A changed preset marks the page dirty. The value -1 clears the preset
                        // label.
                        if (selectPreset != cameraConnection.CameraPtzCommand.Preset)
                        {
                            cameraConnection.CameraPtzCommand.Preset = selectPreset.Value;
                            FireConfigurationChanged();
                        }
                        if (selectPreset != -1)
                            cameraConnection.Control.m_ceBrowser.ExtraTextTag = string.Format("  ({0} {1})", TLanguage.GetString(710), selectPreset);
                        else
                            cameraConnection.Control.m_ceBrowser.ExtraTextTag = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Processes a change to the PreferredUnitProperty.
        /// </summary>
        /// <param name="d">A <see cref="ElevatorFloorsPagePresenter"/> with a changed Preferred Unit property.</param>
        /// <param name="e">Empty.</param>
        private static void OnPropertyPreferredUnitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as ElevatorFloorsPagePresenter;
            if (presenter != null)
            {
                presenter.OnPreferredUnitChanged();
            }
        }

        /// <summary>
        /// Processes a change to the ReaderProperty.
        /// </summary>
        /// <param name="d">An <see cref="ElevatorFloorsPagePresenter"/> with a changed Reader property.</param>
        /// <param name="e">Empty.</param>
        private static void OnPropertyReaderSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var elevatorFloorsPagePresenter = d as ElevatorFloorsPagePresenter;
            if (elevatorFloorsPagePresenter != null)
            {
                elevatorFloorsPagePresenter.OnReaderSelectionChanged(e);
            }
        }

        /// <summary>
        /// Callback for reader configuration button.
        /// </summary>
        public void OnReaderConfigureClicked()
        {
            EditReaderSettings(m_readerConfig);
        }
        #endregion

        #endregion
    }
}
