/*
 * Drives the Hardware tab of a door's configuration. It reads the door's access points, units,
 * interface modules and attached cameras from the proxy's entity manager into dependency
 * properties and observable connection lists that the view binds to, and writes them back on save.
 * RefreshData resolves the access manager; LoadDoorFromWorkspace then clears earlier state through
 * PrepareForLoad, creates any missing default access points, maps each access point to a side A or
 * side B slot or to an extra device row, and computes warnings. SaveState checks that no device is
 * chosen twice, then SaveDoorToWorkspace writes names, preferred unit and module, devices, reader
 * settings, removals and cameras onto the entities. Changes to PreferredUnit,
 * PreferredInterfaceModule, the readers and the side headers come back through dependency-property
 * callbacks that refresh enablement, mismatch warnings and cached reader settings, and most edits
 * end in FireConfigurationChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Base;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Controls;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// The attribute ties this presenter to the Door entity type as one of its configuration
    /// sub-pages.
    /// </summary>
    [EntityConfigurationSubPage(EntityType.Door)]

    /// <summary>
    /// Presenter for the Hardware tab in the Door configuration task.
    /// </summary>
    public sealed class DoorHardwarePagePresenter : ConfigurationSubPagePresenter
    {
        /// <summary>
        /// Extra access points shown as rows beyond the six fixed side slots: locks, buzzers, pull
        /// stations, sensors, and rex or entry sensors that have no side. They are exposed only
        /// through read-only wrappers. TryAddDeviceConnection keeps at most one row per access
        /// point, and removals are recorded in RemovedChildren so that the save can delete them.
        /// </summary>
        private readonly ObservableCollection<DeviceConnection> m_deviceConnectionItems = new ObservableCollection<DeviceConnection>();
        /// <summary>
        /// Holds the connection objects that PrepareForLoad captures at the start of the latest
        /// load, before the live lists are cleared; Dispose releases whatever this list holds.
        /// </summary>
        private readonly List<IDisposable> m_disposables = new List<IDisposable>();
        /// <summary>
        /// Camera rows for side A. They are rebuilt from the side A access point's AttachedCameras
        /// on load and after each save, and written back by SaveCameras.
        /// </summary>
        private readonly ObservableCollection<CameraConnection> m_sideACameraConnectionItems = new ObservableCollection<CameraConnection>();
        /// <summary>
        /// Camera rows for side B, handled the same way as side A through the side B access point.
        /// </summary>
        private readonly ObservableCollection<CameraConnection> m_sideBCameraConnectionItems = new ObservableCollection<CameraConnection>();

        /// <summary>
        /// Side A access point, filled by Door.FetchDoorSides during load. When it is null, the
        /// side A name and cameras are neither loaded from it nor saved to it.
        /// </summary>
        private IBOAccessPoint m_boAlphaAP;
        /// <summary>
        /// Side B access point, filled by the same FetchDoorSides call; null has the same effect as
        /// for side A.
        /// </summary>
        private IBOAccessPoint m_boOmegaAP;
        private IBODoor m_door;
        /// <summary>
        /// Backing value of IsDoorEditable. PrepareForLoad sets it to true, and the load lowers it
        /// for synchronised doors or for doors whose main unit exists but cannot be read. When it
        /// is false, ValidateSelections passes at once and the save writes only cameras.
        /// </summary>
        private bool m_isDoorEditable;
        /// <summary>
        /// Pending reader settings for side A, built from the selected reader device and edited
        /// through the settings dialog; SaveAccessPoints writes them to the device. They are
        /// rebuilt when the side A reader changes and set to null by OnProxyEntityInvalidated,
        /// after which the configure button rebuilds them lazily.
        /// </summary>
        private ReaderConfig m_sideAReaderConfig;
        /// <summary>
        /// Pending reader settings for side B, with the same lifecycle as side A but driven by
        /// SideBReader.
        /// </summary>
        private ReaderConfig m_sideBReaderConfig;
        /// <summary>
        /// AccessManagerId - Unique ID of this entity
        /// </summary>
        public static readonly DependencyProperty AccessManagerIdProperty = DependencyProperty.Register("AccessManagerId",
            typeof (Guid),
            typeof (DoorHardwarePagePresenter),
            new PropertyMetadata(Guid.Empty));

        /// <summary>
        /// Specify if Add Buzzer should be visible or not.
        /// </summary>
        public static readonly DependencyProperty AddBuzzerVisibilityProperty = DependencyProperty.Register("AddBuzzerVisibility", typeof(bool), typeof(DoorHardwarePagePresenter));

        /// <summary>
        /// Specify if Add Lock should be visible or not.
        /// </summary>
        public static readonly DependencyProperty AddLockVisibilityProperty = DependencyProperty.Register("AddLockVisibility", typeof(bool), typeof(DoorHardwarePagePresenter));

        /// <summary>
        /// Specify if the side A reader can be edited.
        /// </summary>
        public static readonly DependencyProperty IsSideAReaderSelectedProperty = DependencyProperty.Register("CanEditAlphaReader",
            typeof (bool),
            typeof (DoorHardwarePagePresenter));

        /// <summary>
        /// Specify if the side B reader can be edited.
        /// </summary>
        public static readonly DependencyProperty IsSideBReaderSelectedProperty = DependencyProperty.Register("CanEditOmegaReader",
            typeof(bool),
            typeof(DoorHardwarePagePresenter));

        /// <remarks>
        /// Using a DependencyProperty as the backing store for CanModifyDoor.
        /// This enables animation, styling, binding, etc...
        /// </remarks>
        private static readonly DependencyPropertyKey CanModifyDoorPropertyKey =
            DependencyProperty.RegisterReadOnly("CanModifyDoor",
                typeof (bool),
                typeof (DoorHardwarePagePresenter),
                new PropertyMetadata(false));

        /// <remarks>
        /// Using a DependencyProperty as the backing store for EntrySensorsVisibility.
        /// This enables animation, styling, binding, etc...
        /// </remarks>
        public static readonly DependencyProperty EntrySensorsVisibilityProperty =
            DependencyProperty.Register("EntrySensorsVisibility",
                typeof (bool),
                typeof (DoorHardwarePagePresenter),
                new UIPropertyMetadata(false));

        /// <summary>
        /// InterfaceUnitMismatchWarningVisible - Specify if the interface module / unit mismatch warning is visible.
        /// </summary>
        public static readonly DependencyProperty InterfaceUnitMismatchWarningVisibleProperty = DependencyProperty.Register("InterfaceUnitMismatchWarningVisible",
            typeof (bool),
            typeof (DoorHardwarePagePresenter),
            new PropertyMetadata(false));

        /// <summary>
        /// DoorSideAIsInEditMode - Specify if the side A header is in edit mode.
        /// </summary>
        public static readonly DependencyProperty DoorSideAIsInEditModeProperty = DependencyProperty.Register("DoorSideAIsInEditMode",
            typeof (bool),
            typeof (DoorHardwarePagePresenter));

        /// <summary>
        /// DoorSideBIsInEditMode - Specify if the side B header is in edit mode.
        /// </summary>
        public static readonly DependencyProperty DoorSideBIsInEditModeProperty = DependencyProperty.Register("DoorSideBIsInEditMode",
            typeof (bool),
            typeof (DoorHardwarePagePresenter));

        /// <summary>
        /// LockConfiguredWarningVisible - Specify if the missing lock warning is visible.
        /// </summary>
        public static readonly DependencyProperty LockConfiguredWarningVisibleProperty = DependencyProperty.Register("LockConfiguredWarningVisible",
            typeof (bool),
            typeof (DoorHardwarePagePresenter),
            new PropertyMetadata(false));

        /// <summary>
        /// LockPreferredWarningVisible - Specify if the non preferred lock warning is visible.
        /// </summary>
        public static readonly DependencyProperty LockPreferredWarningVisibleProperty = DependencyProperty.Register("LockPreferredWarningVisible",
            typeof (bool),
            typeof (DoorHardwarePagePresenter),
            new PropertyMetadata(false));

        /// <summary>
        /// PartitionAccessWarningVisible - Specify if the partition access warning is visible.
        /// </summary>
        public static readonly DependencyProperty PartitionAccessWarningVisibleProperty = DependencyProperty.Register("PartitionAccessWarningVisible",
            typeof (bool),
            typeof (DoorHardwarePagePresenter),
            new PropertyMetadata(false));

        /// <remarks>
        /// Using a DependencyProperty as the backing store for PreferredInterfaceModule.
        /// This enables animation, styling, binding, etc...
        /// </remarks>
        public static readonly DependencyProperty PreferredInterfaceModuleProperty =
            DependencyProperty.Register("PreferredInterfaceModule",
                typeof (Guid),
                typeof (DoorHardwarePagePresenter),
                new PropertyMetadata(OnPropertyPreferredInterfaceModuleChanged));

        /// <remarks>
        /// Using a DependencyProperty as the backing store for PreferredInterfaceModuleEnabled.
        /// This enables animation, styling, binding, etc...
        /// </remarks>
        public static readonly DependencyProperty IsPreferredInterfaceModuleEnabledProperty = DependencyProperty.Register("IsPreferredInterfaceModuleEnabled",
            typeof (bool),
            typeof (DoorHardwarePagePresenter),
            new PropertyMetadata(false));

        /// <remarks>
        /// Using a DependencyProperty as the backing store for PreferredUnit.
        /// This enables animation, styling, binding, etc...
        /// </remarks>
        public static readonly DependencyProperty PreferredUnitProperty = DependencyProperty.Register("PreferredUnit",
            typeof (Guid),
            typeof (DoorHardwarePagePresenter),
            new PropertyMetadata(OnPropertyPreferredUnitChanged));

        /// <remarks>
        /// Using a DependencyProperty as the backing store for ShowCameras.
        /// This enables animation, styling, binding, etc...
        /// </remarks>
        public static readonly DependencyProperty ShowCamerasProperty = DependencyProperty.Register("ShowCameras",
            typeof (bool),
            typeof (DoorHardwarePagePresenter),
            new PropertyMetadata(false));

        /// <remarks>
        /// Using a DependencyProperty as the backing store for SideAEntrySensor.
        /// This enables animation, styling, binding, etc...
        /// </remarks>
        public static readonly DependencyProperty SideAEntrySensorProperty =
            DependencyProperty.Register("SideAEntrySensor",
                typeof (Guid),
                typeof (DoorHardwarePagePresenter));

        /// <remarks>
        /// Using a DependencyProperty as the backing store for SideAHeader.
        /// This enables animation, styling, binding, etc...
        /// </remarks>
        public static readonly DependencyProperty SideAHeaderProperty =
            DependencyProperty.Register("SideAHeader",
                typeof (string),
                typeof (DoorHardwarePagePresenter),
                new PropertyMetadata(OnPropertySideAHeaderChanged));

        /// <remarks>
        /// Using a DependencyProperty as the backing store for SideAReader.
        /// This enables animation, styling, binding, etc...
        /// </remarks>
        public static readonly DependencyProperty SideAReaderProperty =
            DependencyProperty.Register("SideAReader",
                typeof (Guid),
                typeof (DoorHardwarePagePresenter),
                new PropertyMetadata(OnPropertyReaderASelectionChanged));

        /// <remarks>
        /// Using a DependencyProperty as the backing store for SideARex.
        /// This enables animation, styling, binding, etc...
        /// </remarks>
        public static readonly DependencyProperty SideARexProperty = DependencyProperty.Register("SideARex",
            typeof (Guid),
            typeof (DoorHardwarePagePresenter));

        /// <remarks>
        /// Using a DependencyProperty as the backing store for SideBEntrySensor.
        /// This enables animation, styling, binding, etc...
        /// </remarks>
        public static readonly DependencyProperty SideBEntrySensorProperty =
            DependencyProperty.Register("SideBEntrySensor",
                typeof (Guid),
                typeof (DoorHardwarePagePresenter));

        /// <remarks>
        /// Using a DependencyProperty as the backing store for SideBHeader.
        /// This enables animation, styling, binding, etc...
        /// </remarks>
        public static readonly DependencyProperty SideBHeaderProperty =
            DependencyProperty.Register("SideBHeader",
                typeof (string),
                typeof (DoorHardwarePagePresenter),
                new PropertyMetadata(OnPropertySideBHeaderChanged));

        /// <remarks>
        /// Using a DependencyProperty as the backing store for SideBReader.
        /// This enables animation, styling, binding, etc...
        /// </remarks>
        public static readonly DependencyProperty SideBReaderProperty =
            DependencyProperty.Register("SideBReader",
                typeof (Guid),
                typeof (DoorHardwarePagePresenter),
                new PropertyMetadata(OnPropertyReaderBSelectionChanged));

        /// <remarks>
        /// Using a DependencyProperty as the backing store for SideBRex.
        /// This enables animation, styling, binding, etc...
        /// </remarks>
        public static readonly DependencyProperty SideBRexProperty = DependencyProperty.Register("SideBRex",
            typeof (Guid),
            typeof (DoorHardwarePagePresenter));

        /// <summary>
        /// UnitsMixedWarningVisible - Specify if the mixed units warning is visible.
        /// </summary>
        public static readonly DependencyProperty UnitsMixedWarningVisibleProperty = DependencyProperty.Register("UnitsMixedWarningVisible",
            typeof (bool),
            typeof (DoorHardwarePagePresenter),
            new PropertyMetadata(false));

        /// <remarks>
        /// Using a DependencyProperty as the backing store for ObfuscateEntityNames.
        /// This enables animation, styling, binding, etc...
        /// </remarks>
        public static readonly DependencyProperty ObfuscateEntityNamesProperty =
            DependencyProperty.Register("ObfuscateEntityNames",
                typeof (bool),
                typeof (DoorHardwarePagePresenter));

        /// <summary>
        /// Constructor
        /// </summary>
        public DoorHardwarePagePresenter()
        {
            // The default view wraps a read-only wrapper of m_deviceConnectionItems. The wrapper
            // forwards the inner collection's change notifications, so rows added or removed later
            // show up in this view.
            AdditionnalConnectionView = CollectionViewSource.GetDefaultView(DeviceConnections);
            // Rows are ordered by their Name property, regardless of the order in which
            // connections were added.
            AdditionnalConnectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        /// <summary>
        /// AccessManagerId - Unique ID of this entity
        /// </summary>
        public Guid AccessManagerId
        {
            get
            {
                return (Guid)GetValue(AccessManagerIdProperty);
            }
            set
            {
                SetValue(AccessManagerIdProperty, value);
            }
        }

        /// <summary>
        /// Specify if Add Buzzer should be visible or not.
        /// </summary>
        public bool AddBuzzerVisibility
        {
            get
            {
                return (bool)GetValue(AddBuzzerVisibilityProperty);
            }
            set
            {
                SetValue(AddBuzzerVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets the view on the DeviceConnectionItems.
        /// </summary>
        public ICollectionView AdditionnalConnectionView { get; set; }

        /// <summary>
        /// Specify if Add Lock should be visible or not.
        /// </summary>
        public bool AddLockVisibility
        {
            get
            {
                return (bool)GetValue(AddLockVisibilityProperty);
            }
            set
            {
                SetValue(AddLockVisibilityProperty, value);
            }
        }


        /// <summary>
        /// Gets the Side A Access Point.
        /// </summary>
        public IBOAccessPoint APSideA
        {
            get
            {
                return m_boAlphaAP;
            }
        }

        /// <summary>
        /// Gets the Side B Access Point.
        /// </summary>
        public IBOAccessPoint APSideB
        {
            get
            {
                return m_boOmegaAP;
            }
        }

        /// <summary>
        /// Specify if the side A reader can be edited.
        /// </summary>
        public bool CanEditAlphaReader
        {
            get
            {
                return (bool)GetValue(IsSideAReaderSelectedProperty);
            }
            set
            {
                SetValue(IsSideAReaderSelectedProperty, value);
            }
        }

        /// <summary>
        /// Specify if the side B reader can be edited.
        /// </summary>
        public bool CanEditOmegaReader
        {
            get
            {
                return (bool)GetValue(IsSideBReaderSelectedProperty);
            }
            set
            {
                SetValue(IsSideBReaderSelectedProperty, value);
            }
        }

        /// <summary>
        /// Can the door be modified?
        /// </summary>
        public bool CanModifyDoor
        {
            get
            {
                return (bool)GetValue(CanModifyDoorPropertyKey.DependencyProperty);
            }
            // The setter goes through the read-only key, so only this class can change the value;
            // RefreshAvailability is where it is set.
            private set
            {
                SetValue(CanModifyDoorPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets the view on the DeviceConnectionItems.
        /// </summary>
        public ReadOnlyObservableCollection<DeviceConnection> DeviceConnections
        {
            get
            {
                // A new wrapper is built on every read. All wrappers share
                // m_deviceConnectionItems, so callers see the live contents but cannot add or
                // remove items through them.
                return new ReadOnlyObservableCollection<DeviceConnection>(m_deviceConnectionItems);
            }
        }

        /// <summary>
        /// Gets the instance of Door.
        /// </summary>
        public IBODoor Door
        {
            get
            {
                return m_door;
            }
            private set
            {

                // Only reference changes are stored, and no change notification is raised, so
                // bindings to Door are not refreshed by this setter.
                if (m_door != value)
                {
                    m_door = value;
                }
            }
        }

        /// <summary>
        /// Gets the reference to the view.
        /// </summary>
        public DoorHardwarePage DoorHardwarePage
        {
            get
            {
                // This is null when the view has not been created or is of another type.
                // OnEntityGuidChanged checks for that; the other callers in this class expect the
                // view to exist.
                return SpecificPage as DoorHardwarePage;
            }
        }

        /// <summary>
        /// InterfaceUnitMismatchWarningVisible - Specify if the interface module / unit mismatch warning is visible.
        /// </summary>
        public bool InterfaceUnitMismatchWarningVisible
        {
            get
            {
                return (bool)GetValue(InterfaceUnitMismatchWarningVisibleProperty);
            }
            set
            {
                SetValue(InterfaceUnitMismatchWarningVisibleProperty, value);
            }
        }

        /// <summary>
        /// DoorSideAIsInEditMode - Specify if the side A header is in edit mode.
        /// </summary>
        public bool DoorSideAIsInEditMode
        {
            get
            {
                return (bool)GetValue(DoorSideAIsInEditModeProperty);
            }
            set
            {
                SetValue(DoorSideAIsInEditModeProperty, value);
            }
        }

        /// <summary>
        /// DoorSideBIsInEditMode - Specify if the side B header is in edit mode.
        /// </summary>
        public bool DoorSideBIsInEditMode
        {
            get
            {
                return (bool)GetValue(DoorSideBIsInEditModeProperty);
            }
            set
            {
                SetValue(DoorSideBIsInEditModeProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating if the page is part of access control system.
        /// </summary>
        public override bool IsAccessControlRelated
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Is the door editable
        /// </summary>
        public bool IsDoorEditable
        {
            get
            {
                return m_isDoorEditable;
            }
            set
            {
                // An editable door clears the empty-selection message, and a non-editable one
                // shows a localized message in empty selectors.
                DoorHardwarePage.SetEmptySelectionMessage(value ? null : TLanguage.GetString(708));
                // The view receives the same flag through SetReadOnly before the backing field
                // changes.
                DoorHardwarePage.SetReadOnly(value);
                m_isDoorEditable = value;
            }
        }

        /// <summary>
        /// LockConfiguredWarningVisible - Specify if the missing lock warning is visible.
        /// </summary>
        public bool LockConfiguredWarningVisible
        {
            get
            {
                return (bool)GetValue(LockConfiguredWarningVisibleProperty);
            }
            set
            {
                SetValue(LockConfiguredWarningVisibleProperty, value);
            }
        }

        /// <summary>
        /// LockPreferredWarningVisible - Specify if the non preferred lock warning is visible.
        /// </summary>
        public bool LockPreferredWarningVisible
        {
            get
            {
                return (bool)GetValue(LockPreferredWarningVisibleProperty);
            }
            set
            {
                SetValue(LockPreferredWarningVisibleProperty, value);
            }
        }

        /// <summary>
        /// PartitionAccessWarningVisible - Specify if the partition access warning is visible.
        /// </summary>
        public bool PartitionAccessWarningVisible
        {
            get
            {
                return (bool)GetValue(PartitionAccessWarningVisibleProperty);
            }
            set
            {
                SetValue(PartitionAccessWarningVisibleProperty, value);
            }
        }

        /// <summary>
        /// Gets all potential devices assigned to the door.
        /// </summary>
        public List<Guid> PotentialDevices
        {
            get
            {
                // The order is fixed: the two readers, then the two rex devices, then the two
                // entry sensors. Unset slots stay Guid.Empty, and UpdateWarnings and
                // ValidateSelections skip them.
                List<Guid> guids = new List<Guid>
                    {
                        SideAReader,
                        SideBReader,
                        SideARex,
                        SideBRex,
                        SideAEntrySensor,
                        SideBEntrySensor,
                    };

                // Each extra row adds its current selection, so a door with two extra rows yields
                // a list of eight Guids.
                foreach (var deviceConnection in DeviceConnections)
                {
                    guids.Add(deviceConnection.Selection);
                }

                // A fresh list is built on every read, so a caller that enumerates it twice builds
                // it twice.
                return guids;
            }
        }

        /// <summary>
        /// Preferred Unit
        /// </summary>
        public Guid PreferredUnit
        {
            get
            {
                return (Guid)GetValue(PreferredUnitProperty);
            }
            set
            {
                SetValue(PreferredUnitProperty, value);
            }
        }

        /// <summary>
        /// Preferred Unit Interface Module
        /// </summary>
        public Guid PreferredInterfaceModule
        {
            get
            {
                return (Guid)GetValue(PreferredInterfaceModuleProperty);
            }
            set
            {
                SetValue(PreferredInterfaceModuleProperty, value);
            }
        }

        /// <summary>
        /// Get the Door Hardware Page's tab priority
        /// </summary>
        public override int Priority
        {
            get { return 300; }
        }

        /// <summary> Children's UID to remove </summary>
        public List<Guid> RemovedChildren { get; set; }

        /// <summary>
        /// Show Cameras.
        /// </summary>
        public bool ShowCameras
        {
            get
            {
                return (bool)GetValue(ShowCamerasProperty);
            }
            set
            {
                SetValue(ShowCamerasProperty, value);
            }
        }

        /// <summary>
        /// Gets the view on the SideACameraConnectionItems.
        /// </summary>
        public ReadOnlyObservableCollection<CameraConnection> SideACameraConnections
        {
            get
            {
                return new ReadOnlyObservableCollection<CameraConnection>(m_sideACameraConnectionItems);
            }
        }

        /// <summary>
        /// SideAEntrySensor - Unique ID of this entity
        /// </summary>
        public Guid SideAEntrySensor
        {
            get
            {
                return (Guid)GetValue(SideAEntrySensorProperty);
            }
            set
            {
                SetValue(SideAEntrySensorProperty, value);
            }
        }

        /// <summary>
        /// SideAHeader - Name of the side A access point
        /// </summary>
        public string SideAHeader
        {
            get
            {
                return (string)GetValue(SideAHeaderProperty);
            }
            set
            {
                SetValue(SideAHeaderProperty, value);
            }
        }



        /// <summary>
        /// SideAReader - Unique ID of this entity
        /// </summary>
        public Guid SideAReader
        {
            get
            {
                return (Guid)GetValue(SideAReaderProperty);
            }
            set
            {
                SetValue(SideAReaderProperty, value);
            }
        }

        /// <summary>
        /// SideARex - Unique ID of this entity
        /// </summary>
        public Guid SideARex
        {
            get
            {
                return (Guid)GetValue(SideARexProperty);
            }
            set
            {
                SetValue(SideARexProperty, value);
            }
        }

        /// <summary>
        /// Gets the view on the SideBCameraConnectionItems.
        /// </summary>
        public ReadOnlyObservableCollection<CameraConnection> SideBCameraConnections
        {
            get
            {
                return new ReadOnlyObservableCollection<CameraConnection>(m_sideBCameraConnectionItems);
            }
        }

        /// <summary>
        /// SideBEntrySensor - Unique ID of this entity
        /// </summary>
        public Guid SideBEntrySensor
        {
            get
            {
                return (Guid)GetValue(SideBEntrySensorProperty);
            }
            set
            {
                SetValue(SideBEntrySensorProperty, value);
            }
        }

        /// <summary>
        /// SideBHeader - Name of the side B access point
        /// </summary>
        public string SideBHeader
        {
            get
            {
                return (string)GetValue(SideBHeaderProperty);
            }
            set
            {
                SetValue(SideBHeaderProperty, value);
            }
        }

        /// <summary>
        /// SideBReader - Unique ID of this entity
        /// </summary>
        public Guid SideBReader
        {
            get
            {
                return (Guid)GetValue(SideBReaderProperty);
            }
            set
            {
                SetValue(SideBReaderProperty, value);
            }
        }

        /// <summary>
        /// SideBRex - Unique ID of this entity
        /// </summary>
        public Guid SideBRex
        {
            get
            {
                return (Guid)GetValue(SideBRexProperty);
            }
            set
            {
                SetValue(SideBRexProperty, value);
            }
        }

        /// <summary>
        /// Preferred module is visible or not.
        /// </summary>
        public bool IsPreferredInterfaceModuleEnabled
        {
            get
            {
                return (bool)GetValue(IsPreferredInterfaceModuleEnabledProperty);
            }
            set
            {
                SetValue(IsPreferredInterfaceModuleEnabledProperty, value);
            }
        }

        /// <summary>
        /// The tab header bitmap
        /// </summary>
        public override ImageSource TabImage
        {
            get
            {
                return ImageProvider.GetImageSource(Images.SmallImage.DoorHardware);
            }
        }

        /// <summary>
        /// The tab header text
        /// </summary>
        public override string TabText
        {
            get { return TLanguage.GetString(5919); }
        }

        /// <summary>
        /// UnitsMixedWarningVisible - Specify if the mixed units warning is visible.
        /// </summary>
        public bool UnitsMixedWarningVisible
        {
            get
            {
                return (bool)GetValue(UnitsMixedWarningVisibleProperty);
            }
            set
            {
                SetValue(UnitsMixedWarningVisibleProperty, value);
            }
        }

        /// <summary>
        /// Monitored valid flags
        /// </summary>
        protected override ValidFlags MonitoredValidFlags
        {
            // These are the flags handed to the base class as the entity data this page watches:
            // name, network parent and access point type.
            get { return ValidFlags.Name | ValidFlags.NetworkParent | ValidFlags.AccessPointType; }
        }

        /// <summary>
        /// Gets/sets a flag that indicates if the gui can unobfuscate or not
        /// </summary>
        public bool ObfuscateEntityNames
        {
            get
            {
                return (bool)GetValue(ObfuscateEntityNamesProperty);
            }
            set
            {
                SetValue(ObfuscateEntityNamesProperty, value);
            }
        }

        /// <summary>
        /// Disposes the connection rows that the last PrepareForLoad captured in m_disposables,
        /// then runs the base dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (var disposable in m_disposables)
            {
                disposable.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The cast filters out any other owner type before the instance handler runs. WPF calls
        /// this only when the stored Guid actually changes, so assigning the same module again does
        /// not rerun the mismatch check.
        /// </summary>
        private static void OnPropertyPreferredInterfaceModuleChanged(
           DependencyObject d,
           DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorHardwarePagePresenter;
            if (presenter != null)
                presenter.OnPreferredInterfaceModuleChanged();
        }

        /// <summary>
        /// Forwards PreferredUnit changes only when the value really changes. Reassigning the
        /// current unit during a reload therefore leaves AccessManagerId as
        /// InitializeAccessManagerId set it.
        /// </summary>
        private static void OnPropertyPreferredUnitChanged(
          DependencyObject d,
          DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorHardwarePagePresenter;
            if (presenter != null)
                presenter.OnPreferredUnitChanged();
        }

        /// <summary>
        /// Passes the event args through so the handler can read the newly selected reader Guid.
        /// </summary>
        private static void OnPropertyReaderASelectionChanged(
           DependencyObject d,
           DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorHardwarePagePresenter;
            if (presenter != null)
                presenter.OnReaderASelectionChanged(e);
        }

        /// <summary>
        /// Same forwarding for side B, again only when the reader Guid changes.
        /// </summary>
        private static void OnPropertyReaderBSelectionChanged(
           DependencyObject d,
           DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorHardwarePagePresenter;
            if (presenter != null)
                presenter.OnReaderBSelectionChanged(e);
        }

        /// <summary>
        /// Runs on every change of SideAHeader, including the shortened value that the handler
        /// itself assigns.
        /// </summary>
        private static void OnPropertySideAHeaderChanged(
           DependencyObject d,
           DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorHardwarePagePresenter;
            if (presenter != null)
                presenter.OnSideAHeaderChanged();
        }

        /// <summary>
        /// Runs on every change of SideBHeader, including the shortened value that the handler
        /// itself assigns.
        /// </summary>
        private static void OnPropertySideBHeaderChanged(
           DependencyObject d,
           DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorHardwarePagePresenter;
            if (presenter != null)
                presenter.OnSideBHeaderChanged();
        }

        /// <summary>
        /// Creates a new buzzer access point entity and adds it as a DoorLock-category row. It
        /// becomes a child of the door only when SaveAccessPoints calls AddChild. The add button is
        /// hidden afterwards.
        /// </summary>
        public void OnAddBuzzerConnection(object sender, RoutedEventArgs routedEventArgs)
        {
            var boAccessPoint = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(Lantedor.Synergis.Common.Enumerations.EntityType.AccessPoint);
            // BeginEdit and EndEdit bracket the type assignment on the freshly created entity; the
            // other add handlers follow the same pattern.
            boAccessPoint.BeginEdit();
            boAccessPoint.AccessPointType = Lantedor.Synergis.Common.Enumerations.AccessPointType.Buzzer;
            boAccessPoint.EndEdit();

            TryAddDeviceConnection(boAccessPoint, DeviceType.DoorLock);

            AddBuzzerVisibility = false;
        }
        /// <summary>
        /// Creates an entry detection sensor access point with no side and adds it as a
        /// Sensor-category row. The add button stays visible, so more than one can be added.
        /// </summary>
        public void OnAddEntryDetectionSensorConnection(object sender, RoutedEventArgs routedEventArgs)
        {
            var boAccessPoint = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(Lantedor.Synergis.Common.Enumerations.EntityType.AccessPoint);
            boAccessPoint.BeginEdit();
            boAccessPoint.AccessPointType = Lantedor.Synergis.Common.Enumerations.AccessPointType.EntryDetectionSensor;
            boAccessPoint.EndEdit();

            TryAddDeviceConnection(boAccessPoint, DeviceType.Sensor);
        }

        /// <summary>
        /// Creates a lock access point in the DoorLock category and then hides the add-lock button.
        /// UpdateWarnings looks only at rows of this kind when it searches for a connected lock.
        /// </summary>
        public void OnAddLockConnection(object sender, RoutedEventArgs routedEventArgs)
        {
            var boAccessPoint = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(Lantedor.Synergis.Common.Enumerations.EntityType.AccessPoint);
            boAccessPoint.BeginEdit();
            boAccessPoint.AccessPointType = Lantedor.Synergis.Common.Enumerations.AccessPointType.Lock;
            boAccessPoint.EndEdit();

            TryAddDeviceConnection(boAccessPoint, DeviceType.DoorLock);

            AddLockVisibility = false;
        }

        /// <summary>
        /// Creates a pull station access point as a Sensor-category row; the button stays
        /// available.
        /// </summary>
        public void OnAddPullStationConnection(object sender, RoutedEventArgs routedEventArgs)
        {
            var boAccessPoint = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(Lantedor.Synergis.Common.Enumerations.EntityType.AccessPoint);
            boAccessPoint.BeginEdit();
            boAccessPoint.AccessPointType = Lantedor.Synergis.Common.Enumerations.AccessPointType.PullStation;
            boAccessPoint.EndEdit();

            TryAddDeviceConnection(boAccessPoint, DeviceType.Sensor);
        }

        /// <summary>
        /// Rex rows added here are extra connections, separate from the side A and side B rex
        /// slots, which belong to sided access points.
        /// </summary>
        public void OnAddRexConnection(object sender, RoutedEventArgs routedEventArgs)
        {
            var boAccessPoint = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(Lantedor.Synergis.Common.Enumerations.EntityType.AccessPoint);
            boAccessPoint.BeginEdit();
            boAccessPoint.AccessPointType = Lantedor.Synergis.Common.Enumerations.AccessPointType.Rex;
            boAccessPoint.EndEdit();

            TryAddDeviceConnection(boAccessPoint, DeviceType.Sensor);
        }

        /// <summary>
        /// Creates a generic sensor access point as a Sensor-category row.
        /// </summary>
        public void OnAddSensorConnection(object sender, RoutedEventArgs routedEventArgs)
        {
            var boAccessPoint = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(Lantedor.Synergis.Common.Enumerations.EntityType.AccessPoint);
            boAccessPoint.BeginEdit();
            boAccessPoint.AccessPointType = Lantedor.Synergis.Common.Enumerations.AccessPointType.Sensor;
            boAccessPoint.EndEdit();

            TryAddDeviceConnection(boAccessPoint, DeviceType.Sensor);
        }

        /// <summary>
        /// Adds an empty side A camera row. Nothing is stored on the access point until SaveCameras
        /// runs during save.
        /// </summary>
        public void OnButtonAddCameraSideAClicked(object sender, RoutedEventArgs e)
        {
            AddSideACameraConnection(new CameraConnection(Workspace));
        }

        /// <summary>
        /// Adds an empty side B camera row; it is stored in the same way through SaveCameras.
        /// </summary>
        public void OnButtonAddCameraSideBClicked(object sender, RoutedEventArgs e)
        {
            AddSideBCameraConnection(new CameraConnection(Workspace));
        }

        /// <summary>
        /// The edit preset button was clicked, show a ICameraPlatformService preset selectiondialog.
        /// </summary>
        public void OnCameraPresetEdit(CameraConnection cameraConnection)
        {
            // Without a camera entity that can be resolved there are no presets to pick from, so
            // the click does nothing.
            IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(cameraConnection.Selection);

            if (camera != null)
            {
                // The platform service comes from the workspace; when it is absent, no dialog is
                // shown and nothing changes.
                IPlatformService platformService = Workspace.Services.Get<IPlatformService>();

                if (platformService != null)
                {
                    // The current preset is passed so the dialog can start from it. A null result
                    // means no choice was made and leaves everything as it is.
                    int? preset = platformService.SelectPreset(camera, cameraConnection.CameraPtzCommand.Preset);

                    if (preset.HasValue)
                    {
                        // Only a different preset marks the configuration as changed; picking the
                        // same one again just refreshes the label.
                        if (preset != cameraConnection.CameraPtzCommand.Preset)
                        {
                            cameraConnection.CameraPtzCommand.Preset = preset.Value;
                            FireConfigurationChanged();
                        }

                        // Any value other than -1 is appended to the browser label. For example,
                        // preset 3 gives two spaces, then the localized word and 3 in parentheses.
                        // A value of -1 clears the label instead.
                        if (preset != -1)
                        {
                            cameraConnection.Control.m_ceBrowser.ExtraTextTag = string.Format("  ({0} {1})",
                                TLanguage.GetString(710),
                                preset);
                        }
                        else
                        {
                            cameraConnection.Control.m_ceBrowser.ExtraTextTag = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only switches the side A header into edit mode; the new name arrives later through
        /// SideAHeader and its change callback.
        /// </summary>
        public void OnEditDoorSideAClicked()
        {
            DoorSideAIsInEditMode = true;
        }

        public void OnEditDoorSideBClicked()
        {
            DoorSideBIsInEditMode = true;
        }

        public void OnSideAReaderConfigureClicked()
        {
            // The cached settings can be null after OnProxyEntityInvalidated, or when no reader
            // resolved earlier, so they are rebuilt from the current SideAReader before the dialog
            // opens.
            if (m_sideAReaderConfig == null)
            {
                var boDevice = Proxy.EntityManager.GetEntity<IBODevice>(SideAReader);
                // If the reader Guid still resolves to nothing, the null passed on makes
                // EditReaderSettings do nothing.
                m_sideAReaderConfig = boDevice != null ? new ReaderConfig(boDevice) : null;
            }

            EditReaderSettings(m_sideAReaderConfig);
        }

        public void OnSideBReaderConfigureClicked()
        {
            // Same lazy rebuild for side B, keyed on SideBReader.
            if (m_sideBReaderConfig == null)
            {
                var boDevice = Proxy.EntityManager.GetEntity<IBODevice>(SideBReader);
                m_sideBReaderConfig = boDevice != null ? new ReaderConfig(boDevice) : null;
            }

            EditReaderSettings(m_sideBReaderConfig);
        }

        /// <summary>
        /// When the entity guid has changed.
        /// </summary>
        protected override void OnEntityGuidChanged()
        {
            // The base class handles the Guid change first. The view then stops taking hit tests,
            // when it exists.
            base.OnEntityGuidChanged();

            if (DoorHardwarePage != null)
            {
                DoorHardwarePage.IsHitTestVisible = false;
            }

            // The tab is visible only for an existing door that is either not synchronised or has
            // Local as its master role type. For example, a synchronised door owned by another
            // system hides the tab.
            IBODoor door = Proxy.EntityManager.GetEntity<IBODoor>(EntityGuid);
            IsTabVisible = door != null && (!door.Synchronised || door.Owners.MasterRoleType == ExternalSystemType.Local);
        }

        private void OnPreferredInterfaceModuleChanged()
        {
            // Prefetches the module's devices with name and parent data. A module that cannot be
            // resolved skips the prefetch but still runs the mismatch check.
            IBOInterfaceModule entity = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(PreferredInterfaceModule);

            if (entity != null)
            {
                PrefetchHelper.PrefetchEntitiesStandard(Workspace.Proxy,
                    entity.Devices,
                    ValidFlags.Name | ValidFlags.PhysicalParent | ValidFlags.NetworkParent);
            }
            IsPreferredUnitMismatch();
        }

        private void OnPreferredUnitChanged()
        {
            // Starts disabled, so a unit that cannot be resolved leaves the module picker off.
            IsPreferredInterfaceModuleEnabled = false;

            var unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(PreferredUnit);
            if (unit != null)
            {
                // The unit types listed here never offer an interface module choice. Any other
                // type enables the picker only when the unit has at least one interface module.
                switch (unit.AccessControlUnitType)
                {
                    case AccessControlUnitType.Concentrator:
                    case AccessControlUnitType.MercPeripheralHost:
                    case AccessControlUnitType.SynergisCorp1:
                    case AccessControlUnitType.HidGateway:
                    case AccessControlUnitType.ConventionalUnit:
                        IsPreferredInterfaceModuleEnabled = false;
                        break;
                    default:
                        if (unit.InterfaceModules != null && unit.InterfaceModules.Count > 0)
                        {
                            IsPreferredInterfaceModuleEnabled = true;
                        }
                        else
                        {
                            IsPreferredInterfaceModuleEnabled = false;
                        }
                        break;
                }

                // Prefetches the unit's devices here, and its interface modules below, so names,
                // parents, devices and serial numbers are ready for the pickers.
                PrefetchHelper.PrefetchEntitiesStandard(Workspace.Proxy, unit.Devices,
                    ValidFlags.Name | ValidFlags.PhysicalParent | ValidFlags.NetworkParent);

                if (unit.InterfaceModules != null && unit.InterfaceModules.Count > 0)
                {
                    PrefetchHelper.PrefetchEntitiesStandard(Workspace.Proxy, unit.InterfaceModules,
                        EntityType.InterfaceModule, ValidFlags.PhysicalParent | ValidFlags.NetworkParent | ValidFlags.Name | ValidFlags.Devices | ValidFlags.SerialNumber, SortingOption.Name);
                }

                // The unit's network parent replaces the access manager found by
                // InitializeAccessManagerId, and that role entity is prefetched by name.
                AccessManagerId = unit.NetworkParent;
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, new[] { AccessManagerId }, EntityType.Role,
                    ValidFlags.Name, SortingOption.Name);
            }
            // Runs even when the unit is null, so the warning always reflects the new unit and
            // module pair.
            IsPreferredUnitMismatch();
        }

        /// <summary>
        /// Require to prefetch data from InterfaceModule and Unit after refrech
        /// </summary>
        private void IsPreferredUnitMismatch()
        {
            // Cleared first, so every path without a confirmed mismatch ends hidden: no module
            // selected, or a module that cannot be resolved.
            InterfaceUnitMismatchWarningVisible = false;
            if (PreferredInterfaceModule != Guid.Empty)
            {
                var entity = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(PreferredInterfaceModule);
                if (entity != null)
                {
                    // Example: module M belongs to unit U1 while PreferredUnit is U2, so the
                    // warning shows; with PreferredUnit set to U1 it stays hidden.
                    if (entity.Unit != PreferredUnit)
                    {
                        InterfaceUnitMismatchWarningVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Called when side A reader selection changed.
        /// </summary>
        private void OnReaderASelectionChanged(DependencyPropertyChangedEventArgs e)
        {
            // The new value may be Guid.Empty, which resolves to no device and leaves the cached
            // settings null.
            var newValue = (Guid)e.NewValue;
            var boReader = Proxy.EntityManager.GetEntity<IBODevice>(newValue);
            // Any unsaved dialog edits for the previous reader are discarded together with the old
            // config.
            m_sideAReaderConfig = boReader != null ? new ReaderConfig(boReader) : null;
            // Recomputes CanEditAlphaReader, which needs a non-empty reader and a writable page.
            RefreshAvailability();
        }

        /// <summary>
        /// Called when side B reader selection changed.
        /// </summary>
        private void OnReaderBSelectionChanged(DependencyPropertyChangedEventArgs e)
        {
            var newValue = (Guid)e.NewValue;
            var boReader = Proxy.EntityManager.GetEntity<IBODevice>(newValue);
            // Same rebuild for side B; earlier unsaved side B edits are dropped.
            m_sideBReaderConfig = boReader != null ? new ReaderConfig(boReader) : null;
            RefreshAvailability();
        }

        /// <summary>
        /// Called when side A header changed.
        /// </summary>
        private void OnSideAHeaderChanged()
        {
            // Headers are capped at 100 characters, so a 120-character name is cut to its first
            // 100. Assigning the shorter value re-enters this handler, which then passes the
            // check, so an over-long name fires FireConfigurationChanged twice.
            if (!string.IsNullOrEmpty(SideAHeader) && SideAHeader.Length > 100)
            {
                SideAHeader = SideAHeader.Substring(0, 100);
            }

            FireConfigurationChanged();
        }

        /// <summary>
        /// Called when side B header changed.
        /// </summary>
        private void OnSideBHeaderChanged()
        {
            // Same 100-character cap and double notification for side B.
            if (!string.IsNullOrEmpty(SideBHeader) && SideBHeader.Length > 100)
            {
                SideBHeader = SideBHeader.Substring(0, 100);
            }

            FireConfigurationChanged();
        }

        /// <summary>
        /// The view that will be used to instantiate the specific page
        /// </summary>
        public override IConfigurationSubPageView CreateView()
        {
            return new DoorHardwarePage();
        }

        private void InitializeAccessManagerId()
        {
            // Starts at Guid.Empty, so zero access managers, several of them, or a failed query
            // all leave AccessManagerId empty.
            Guid accessManagerId = Guid.Empty;
            var query = new ExternalSystemPageQuery();
            query.ExternalSystemTypes = new List<ExternalSystemType> { ExternalSystemType.AccessManager };

            var result = Proxy.EntityManager.ExecuteEntityQuery(query);
            // Only an unambiguous result is used, meaning exactly one access manager external
            // system. Its role entity is prefetched by name.
            if (result != null && result.Successful && result.Results.Count == 1)
            {
                accessManagerId = result.Results[0];
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, new[] { accessManagerId }, EntityType.Role,
                                                        ValidFlags.Name, SortingOption.Name);
            }
            AccessManagerId = accessManagerId;

        }

        public override void RefreshData()
        {
            // The access manager is resolved before loading. The load may then replace it through
            // the PreferredUnit callback with the selected unit's network parent.
            InitializeAccessManagerId();
            LoadDoorFromWorkspace();
        }

        public void RemoveDeviceConnection(DeviceConnectionCtl deviceConnectionCtl)
        {
            // Unwraps the control to its DeviceConnection and uses the same removal path.
            RemoveDeviceConnection(deviceConnectionCtl.DeviceConnection);
        }

        /// <summary>
        /// Removes the row, records its access point in RemovedChildren, detaches its browser from
        /// the view, disposes it and marks the change, in that order. SaveAccessPoints later
        /// removes the recorded access point from the door and from the entity manager.
        /// RemovedChildren must already exist, which PrepareForLoad ensures.
        /// </summary>
        public void RemoveDeviceConnection(DeviceConnection deviceConnection)
        {
            m_deviceConnectionItems.Remove(deviceConnection);
            RemovedChildren.Add(deviceConnection.AccessPoint.EntityGuid);
            DoorHardwarePage.RemoveDeviceBrowser(deviceConnection.Control.m_ceBrowser, deviceConnection.SelectionType);
            deviceConnection.Dispose(true);
            FireConfigurationChanged();
        }

        /// <summary>
        /// Removes a camera from a side.
        /// </summary>
        public void RemoveSideACameraConnection(CameraConnection cameraConnection)
        {
            // Camera removals need no bookkeeping, because SaveCameras rebuilds AttachedCameras
            // from the remaining rows.
            m_sideACameraConnectionItems.Remove(cameraConnection);
            cameraConnection.Dispose(true);
            FireConfigurationChanged();
        }

        /// <summary>
        /// Removes a camera from a side.
        /// </summary>
        public void RemoveSideBCameraConnection(CameraConnection cameraConnection)
        {
            // Same as side A: the row is dropped, disposed, and the change is signalled.
            m_sideBCameraConnectionItems.Remove(cameraConnection);
            cameraConnection.Dispose(true);
            FireConfigurationChanged();
        }

        /// <summary>
        /// Resets the selected preset.
        /// </summary>
        public void ResetPreset(CameraConnection cConnection)
        {
            // Replaces the PTZ command with a fresh one for the selected camera, which drops the
            // chosen preset, and clears the preset label.
            cConnection.CameraPtzCommand = new CameraPTZCommand(cConnection.Selection);
            cConnection.Control.m_ceBrowser.ExtraTextTag = string.Empty;
        }

        public void UpdateWarnings()
        {
            // No warnings are computed after a failed read or for a non-editable door. The flags
            // then keep their values, which PrepareForLoad resets at each load.
            if (State == ModelState.ReadIssues || !IsDoorEditable)
            {
                return;
            }

            PartitionAccessWarningVisible = false;
            LockPreferredWarningVisible = false;
            LockConfiguredWarningVisible = false;
            UnitsMixedWarningVisible = false;


            IBODevice connectedLock = null;

            bool partitionAccess = false;
            // A preferred unit that is Guid.Empty or unknown resolves to null here.
            IBOAccessControlUnit unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(PreferredUnit);

            // Check to see if the mainboard is in the same partition otherwise tag validation error
            if (unit == null && Proxy.EntityManager.EntityExist(PreferredUnit, true))
            {
                // The unit exists but cannot be read, which this page treats as a partition access
                // problem. That suppresses the lock and unit checks further down.
                partitionAccess = true;
            }
            else
            {
                // Find if we have a lock conencted if so verify if it is the preferred door lock
                foreach (DeviceConnection connection in DeviceConnections)
                {
                    // Only a DoorLock row whose access point is a Lock counts, so buzzers are
                    // ignored. With several lock rows, the last one wins.
                    if (connection.SelectionType == DeviceType.DoorLock &&
                        connection.AccessPoint.AccessPointType == Lantedor.Synergis.Common.Enumerations.AccessPointType.Lock)
                    {
                        connectedLock = Proxy.EntityManager.GetEntity<IBODevice>(connection.Selection);
                    }
                }
            }

            // Get all Physical parents, if they are not all the same alert user.
            Guid unitGuid = Guid.Empty;
            // Example: readers on unit U1 and a rex on U1 keep this true, while an entry sensor on
            // U2 sets it to false. Empty slots and devices that do not resolve are ignored, and
            // the first resolved device sets the reference unit.
            bool isAllDevicesInSameUnit = true;
            // Physical parents for every potential device are prefetched, empty slots included,
            // before the loop reads them.
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, PotentialDevices, ValidFlags.PhysicalParent);
            foreach (Guid guid in PotentialDevices)
            {
                if (guid == Guid.Empty)
                {
                    continue;
                }
                IBODevice device = Proxy.EntityManager.GetEntity<IBODevice>(guid);
                if (device != null)
                {
                    if (unitGuid == Guid.Empty)
                    {
                        unitGuid = device.PhysicalParent;
                    }
                    else if (unitGuid != device.PhysicalParent)
                    {
                        isAllDevicesInSameUnit = false;
                    }
                }
            }

            // if we are included in a partition we want to suppress the validations below
            if (partitionAccess)
            {
                // The partition warning stands alone; the other flags stay cleared from the top of
                // the method.
                PartitionAccessWarningVisible = true;
                return;
            }

            // Validate the presence of a connected lock and the prefered door lock
            if (connectedLock == null)
            {
                // With no lock row, the missing-lock warning shows. A lock that fails
                // ValidatePreferedDoorLock gets the non-preferred warning instead, so the two are
                // never shown together.
                LockConfiguredWarningVisible = true;
            }
            else if (!ValidatePreferedDoorLock(connectedLock))
            {
                LockPreferredWarningVisible = true;
            }

            if (!isAllDevicesInSameUnit)
            {
                // The mixed-units warning is independent of the lock warnings and can appear
                // alongside either of them.
                UnitsMixedWarningVisible = true;
            }
        }

        protected override bool ResetState(bool removeFromCache)
        {
            // The base reset runs first, then the page reloads from the workspace; the base result
            // is returned unchanged.
            var result = base.ResetState(removeFromCache);
            LoadDoorFromWorkspace();
            return result;
        }

        protected override bool SaveState(bool beforeUnloading)
        {
            string validationText;

            // State ReadSuccess will be set if read was successful
            if (ValidateSelections(out validationText))
            {
                // State is ValidState during the save and ReadSuccess afterwards. The base save
                // then runs, and its result is returned.
                State = ModelState.ValidState;
                SaveDoorToWorkspace();
                // Camera rows are rebuilt from what was just written, so rows whose camera no
                // longer resolves drop out of the view.
                LoadDoorAttachedCameras();
                State = ModelState.ReadSuccess;
                return base.SaveState(beforeUnloading);
            }

            // On a duplicate selection, the localized message is shown as an error and the save is
            // refused before any entity is touched.
            EmoMessageBox.Show(validationText, string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Error);
            return false;
        }

        protected override void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            base.OnProxyEntityInvalidated(sender, e);

            // The updates are copied into a list before the loop walks them.
            var updates = e.Updates.ToList();
            foreach (EventUpdateData update in updates)
            {
                // Only network-parent changes on access points are handled here. The cached reader
                // settings for the affected side are dropped so that they are rebuilt from fresh
                // data.
                if (update.ValidFlag == ValidFlags.NetworkParent && update.EntityType == EntityType.AccessPoint)
                {
                    // Only access points that belong to one of the door's reader devices are
                    // considered.
                    foreach (IBODevice bodevice in Door.Readers)
                    {
                        if (bodevice.AccessPoint != null && bodevice.AccessPoint.Contains(update.EntityGuid))
                        {
                            var entity = Proxy.EntityManager.GetEntity<IBOAccessPoint>(update.EntityGuid);
                            if (entity != null)
                            {
                                // Alpha or Both clears side A, and Omega or Both2 clears side B.
                                // Each break leaves the reader loop, so one update clears at most
                                // one side. The configure buttons rebuild the settings on their
                                // next click.
                                if (entity.AccessPointSide == AccessPointSide.Alpha || entity.AccessPointSide == AccessPointSide.Both)
                                {
                                    m_sideAReaderConfig = null;
                                    break;
                                }
                                if (entity.AccessPointSide == AccessPointSide.Omega || entity.AccessPointSide == AccessPointSide.Both2)
                                {
                                    m_sideBReaderConfig = null;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void AddDeviceConnection(IBOAccessPoint accessPoint, DeviceType selectionType)
        {
            // Adds without a duplicate check; TryAddDeviceConnection provides that check. The new
            // row is built against the current view.
            var deviceConnection = new DeviceConnection(accessPoint, selectionType, DoorHardwarePage);
            m_deviceConnectionItems.Add(deviceConnection);
            FireConfigurationChanged();
        }

        /// <summary>
        /// Adds a camera connection to side A.
        /// </summary>
        private void AddSideACameraConnection(CameraConnection cConnection)
        {
            // Each add marks the configuration as changed, including the adds made while cameras
            // are loaded.
            m_sideACameraConnectionItems.Add(cConnection);
            FireConfigurationChanged();
        }

        /// <summary>
        /// Adds a camera connection to side A.
        /// </summary>
        private void AddSideACameraConnection(CameraPTZCommand cameraPtzCommand)
        {
            // Wraps an existing PTZ command read from the access point, keeping its camera and
            // preset.
            var cConnection = new CameraConnection(cameraPtzCommand, Workspace);
            m_sideACameraConnectionItems.Add(cConnection);
            FireConfigurationChanged();
        }

        /// <summary>
        /// Adds a camera connection to side B.
        /// </summary>
        private void AddSideBCameraConnection(CameraConnection cConnection)
        {
            // Side B counterpart: appends the row and signals the change.
            m_sideBCameraConnectionItems.Add(cConnection);
            FireConfigurationChanged();
        }

        /// <summary>
        /// Adds a camera connection to side B.
        /// </summary>
        private void AddSideBCameraConnection(CameraPTZCommand cameraPtzCommand)
        {
            // Wraps a stored side B PTZ command into a row and signals the change.
            var cConnection = new CameraConnection(cameraPtzCommand, Workspace);
            m_sideBCameraConnectionItems.Add(cConnection);
            FireConfigurationChanged();
        }

        /// <summary>
        /// Create default access point in case missing.
        /// </summary>
        private void CreateDefaultAccessPoints(IBOAccessPointGroup boDoor)
        {
            // A null group leaves the door untouched.
            if (boDoor == null)
            {
                return;
            }

            bool isReaderAlphaFound = false;
            bool isReaderOmegaFound = false;
            bool isRexAlphaFound = false;
            bool isRexOmegaFound = false;
            bool isSensorAlphaFound = false;
            bool isSensorOmegaFound = false;

            List<Guid> children = new List<Guid>();
            // If the children cannot be read, no defaults are created.
            if (!boDoor.GetChildren(children))
            {
                return;
            }

            // Each child is classified by type and side. Only the Alpha and Omega sides count, so
            // rex or entry sensors without a side do not fill a slot. Other access point types are
            // ignored.
            foreach (Guid child in children)
            {
                IBOAccessPoint ap = Proxy.EntityManager.GetEntity<IBOAccessPoint>(child);

                if (ap == null)
                {
                    continue;
                }

                switch (ap.AccessPointType)
                {
                    case Lantedor.Synergis.Common.Enumerations.AccessPointType.Reader:
                        switch (ap.AccessPointSide)
                        {
                            case AccessPointSide.Alpha:
                                isReaderAlphaFound = true;
                                break;
                            case AccessPointSide.Omega:
                                isReaderOmegaFound = true;
                                break;
                        }
                        break;
                    case Lantedor.Synergis.Common.Enumerations.AccessPointType.Rex:
                        switch (ap.AccessPointSide)
                        {
                            case AccessPointSide.Alpha:
                                isRexAlphaFound = true;
                                break;
                            case AccessPointSide.Omega:
                                isRexOmegaFound = true;
                                break;
                        }
                        break;
                    case Lantedor.Synergis.Common.Enumerations.AccessPointType.EntryDetectionSensor:
                        switch (ap.AccessPointSide)
                        {
                            case AccessPointSide.Alpha:
                                isSensorAlphaFound = true;
                                break;
                            case AccessPointSide.Omega:
                                isSensorOmegaFound = true;
                                break;
                        }
                        break;
                }
            }
            // When all six slots exist, nothing is created and no change is signalled.
            if (isRexAlphaFound && isRexOmegaFound && isReaderAlphaFound && isReaderOmegaFound && isSensorAlphaFound && isSensorOmegaFound)
            {
                return;
            }

            // Each missing slot gets a new access point with its side and type set, attached to
            // the door. For example, a door lacking only its Omega rex gains exactly one new
            // access point.
            if (!isReaderAlphaFound)
            {
                IBOAccessPoint boNewAP = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.AccessPoint);
                boNewAP.AccessPointSide = AccessPointSide.Alpha;
                boNewAP.AccessPointType = Lantedor.Synergis.Common.Enumerations.AccessPointType.Reader;
                boDoor.AddChild(boNewAP.EntityGuid);
            }
            if (!isReaderOmegaFound)
            {
                IBOAccessPoint boNewAP = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.AccessPoint);
                boNewAP.AccessPointSide = AccessPointSide.Omega;
                boNewAP.AccessPointType = Lantedor.Synergis.Common.Enumerations.AccessPointType.Reader;
                boDoor.AddChild(boNewAP.EntityGuid);
            }
            if (!isRexAlphaFound)
            {
                IBOAccessPoint boNewAP = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.AccessPoint);
                boNewAP.AccessPointSide = AccessPointSide.Alpha;
                boNewAP.AccessPointType = Lantedor.Synergis.Common.Enumerations.AccessPointType.Rex;
                boDoor.AddChild(boNewAP.EntityGuid);
            }
            if (!isRexOmegaFound)
            {
                IBOAccessPoint boNewAP = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.AccessPoint);
                boNewAP.AccessPointSide = AccessPointSide.Omega;
                boNewAP.AccessPointType = Lantedor.Synergis.Common.Enumerations.AccessPointType.Rex;
                boDoor.AddChild(boNewAP.EntityGuid);
            }
            if (!isSensorAlphaFound)
            {
                IBOAccessPoint boNewAP = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.AccessPoint);
                boNewAP.AccessPointSide = AccessPointSide.Alpha;
                boNewAP.AccessPointType = Lantedor.Synergis.Common.Enumerations.AccessPointType.EntryDetectionSensor;
                // Entry sensors also get a localized name formatted with the side letter; reader
                // and rex access points created here are not named.
                boNewAP.Name = string.Format(TLanguage.GetString(8982), "A");
                boDoor.AddChild(boNewAP.EntityGuid);
            }
            if (!isSensorOmegaFound)
            {
                IBOAccessPoint boNewAP = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.AccessPoint);
                boNewAP.AccessPointSide = AccessPointSide.Omega;
                boNewAP.AccessPointType = Lantedor.Synergis.Common.Enumerations.AccessPointType.EntryDetectionSensor;
                boNewAP.Name = string.Format(TLanguage.GetString(8982), "B");
                boDoor.AddChild(boNewAP.EntityGuid);
            }

            // Reached only when at least one access point was created, so the page reports unsaved
            // changes.
            FireConfigurationChanged();
        }

        /// <summary>
        /// Edit the reader settings.
        /// </summary>
        private void EditReaderSettings(ReaderConfig readerConfig)
        {
            if (readerConfig != null)
            {
                // The confirmation dialog is shown by default. A preferred unit that resolves and
                // has extension type 8 or 10 turns it off.
                bool confirmationDialog = true;
                if (PreferredUnit != Guid.Empty)
                {
                    var unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(PreferredUnit);
                    if (unit != null)
                    {
                        if (unit.ExtensionType == 8 ||
                            unit.ExtensionType == 10)
                        {
                            confirmationDialog = false;
                        }
                    }
                }

                // The dialog is created, filled, shown and disposed within this block.
                // InitializationCompleted is set last, after every input value.
                using (var settsView = new ReaderSettings())
                {
                    settsView.Initialize(Workspace);
                    settsView.Owner = Application.Current.MainWindow;
                    settsView.UseCardAndKeypad = readerConfig.DeviceReaderMode == DeviceReaderMode.CardAndKeypad;
                    settsView.GuidCoverage = readerConfig.CardKeypadCoverage;
                    // The stored timeout is divided by 1000 for the dialog and multiplied back on
                    // save. For example, 15000 shows as 15 and, if kept, is written back as 15000.
                    settsView.Timeout = readerConfig.CardKeypadTimeout / 1000;
                    settsView.AssociatedDoorIdentifier = Door.EntityGuid;
                    settsView.ShowConfirmationDialog = confirmationDialog;
                    settsView.InitializationCompleted = true;

                    var dialogResult = settsView.ShowDialog();
                    // Only an explicit true result applies the changes; closing or cancelling
                    // leaves the config untouched.
                    if (dialogResult.HasValue && dialogResult.Value)
                    {
                        var deviceReaderMode = settsView.UseCardAndKeypad
                            ? DeviceReaderMode.CardAndKeypad
                            : DeviceReaderMode.CardOnly;

                        readerConfig.DeviceReaderMode = deviceReaderMode;
                        readerConfig.CardKeypadTimeout = settsView.Timeout * 1000;
                        // Coverage is kept only in card-and-keypad mode; card-only clears it to
                        // Guid.Empty.
                        readerConfig.CardKeypadCoverage = deviceReaderMode == DeviceReaderMode.CardAndKeypad
                            ? settsView.GuidCoverage
                            : Guid.Empty;
                        // The changes live only in the ReaderConfig until SaveAccessPoints writes
                        // them to the device.
                        FireConfigurationChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Loads reader/rex/sensor and custom devices.
        /// </summary>
        private void LoadAccessPoints(IBOAccessPointGroup door)
        {
            DoorHardwarePage.InitializeInitialEntityComboBrowsers();

            var accessPointDevices = new List<Guid>();
            // A first pass gathers the devices of all child access points, so that one prefetch
            // loads their names and parents.
            foreach (var accessPoint in door.Children)
            {
                var boAccessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPoint);
                if (boAccessPoint != null)
                {
                    accessPointDevices.Add(boAccessPoint.Device);
                }
            }
            if (accessPointDevices.Count > 0)
            {
                PrefetchHelper.PrefetchEntitiesStandard(Workspace.Proxy, accessPointDevices, EntityType.DeviceList,
                 ValidFlags.Name | ValidFlags.PhysicalParent | ValidFlags.NetworkParent, SortingOption.Name);
            }

            // A second pass maps each child. Alpha and Omega readers, rex devices and entry
            // sensors fill the side properties. Rex and entry sensors without a side, locks,
            // buzzers, pull stations and sensors become extra rows. Readers without a side are not
            // shown.
            foreach (var childId in door.Children)
            {
                var accesspoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(childId);
                if (accesspoint != null)
                {
                    switch (accesspoint.AccessPointType)
                    {
                        case Lantedor.Synergis.Common.Enumerations.AccessPointType.Reader:
                            switch (accesspoint.AccessPointSide)
                            {
                                case AccessPointSide.Alpha:
                                    // Setting SideAReader can already run
                                    // OnReaderASelectionChanged and build a config. The explicit
                                    // build here also covers the case where the value is unchanged
                                    // and the callback does not fire.
                                    SideAReader = accesspoint.Device;
                                    var deviceAlpha = Proxy.EntityManager.GetEntity<IBODevice>(accesspoint.Device);
                                    m_sideAReaderConfig = deviceAlpha != null ? new ReaderConfig(deviceAlpha) : null;
                                    break;
                                case AccessPointSide.Omega:
                                    // Same handling for the side B reader and its cached settings.
                                    SideBReader = accesspoint.Device;
                                    var deviceOmega = Proxy.EntityManager.GetEntity<IBODevice>(accesspoint.Device);
                                    m_sideBReaderConfig = deviceOmega != null ? new ReaderConfig(deviceOmega) : null;
                                    break;
                            }
                            break;
                        case Lantedor.Synergis.Common.Enumerations.AccessPointType.Rex:
                            switch (accesspoint.AccessPointSide)
                            {
                                case AccessPointSide.Alpha:
                                    SideARex = accesspoint.Device;
                                    break;
                                case AccessPointSide.Omega:
                                    SideBRex = accesspoint.Device;
                                    break;
                                case AccessPointSide.None:
                                    TryAddDeviceConnection(accesspoint, DeviceType.Sensor);
                                    break;
                            }
                            break;
                        case Lantedor.Synergis.Common.Enumerations.AccessPointType.EntryDetectionSensor:
                            switch (accesspoint.AccessPointSide)
                            {
                                case AccessPointSide.Alpha:
                                    SideAEntrySensor = accesspoint.Device;
                                    break;
                                case AccessPointSide.Omega:
                                    SideBEntrySensor = accesspoint.Device;
                                    break;
                                case AccessPointSide.None:
                                    TryAddDeviceConnection(accesspoint, DeviceType.Sensor);
                                    break;
                            }
                            break;
                        case Lantedor.Synergis.Common.Enumerations.AccessPointType.Lock:
                        case Lantedor.Synergis.Common.Enumerations.AccessPointType.Buzzer:
                            TryAddDeviceConnection(accesspoint, DeviceType.DoorLock);
                            break;

                        case Lantedor.Synergis.Common.Enumerations.AccessPointType.PullStation:
                        case Lantedor.Synergis.Common.Enumerations.AccessPointType.Sensor:
                            TryAddDeviceConnection(accesspoint, DeviceType.Sensor);
                            break;
                    }
                }
            }

            // Recomputes edit flags now that the reader slots are filled.
            RefreshAvailability();
        }

        /// <summary>
        /// Loads all attached cameras.
        /// </summary>
        private void LoadDoorAttachedCameras()
        {
            // Each side is skipped when its access point is null, which leaves that side's rows as
            // they were; during a load, PrepareForLoad has already cleared them.
            if (m_boAlphaAP != null)
            {
                // Config values, name and XML list are prefetched for the access point before
                // AttachedCameras is read.
                PrefetchHelper.PrefetchEntitiesStandard(Workspace.Proxy, new[] { m_boAlphaAP.EntityGuid },
                    EntityType.AccessPoint, ValidFlags.ConfigValues | ValidFlags.Name | ValidFlags.XmlList, SortingOption.Name);

                m_sideACameraConnectionItems.Clear();

                foreach (ICameraPtzCommand ptzCommand in m_boAlphaAP.AttachedCameras)
                {
                    // Only CameraPTZCommand entries whose camera still resolves become rows. Other
                    // entries are left out here and, because SaveCameras rebuilds the list from
                    // rows, they disappear at the next save.
                    CameraPTZCommand cameraPtzCommand = ptzCommand as CameraPTZCommand;
                    if (cameraPtzCommand != null)
                    {
                        IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(cameraPtzCommand.Camera);
                        if (camera != null)
                        {
                            AddSideACameraConnection(cameraPtzCommand);
                        }
                    }
                }
            }


            if (m_boOmegaAP != null)
            {
                PrefetchHelper.PrefetchEntitiesStandard(Workspace.Proxy, new[] { m_boOmegaAP.EntityGuid },
                    EntityType.AccessPoint, ValidFlags.ConfigValues | ValidFlags.Name | ValidFlags.XmlList, SortingOption.Name);

                m_sideBCameraConnectionItems.Clear();

                foreach (ICameraPtzCommand ptzCommand in m_boOmegaAP.AttachedCameras)
                {
                    CameraPTZCommand cameraPtzCommand = ptzCommand as CameraPTZCommand;
                    if (cameraPtzCommand != null)
                    {
                        IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(cameraPtzCommand.Camera);
                        if (camera != null)
                        {
                            AddSideBCameraConnection(cameraPtzCommand);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Loads the door configuration from workspace.
        /// </summary>
        private void LoadDoorFromWorkspace()
        {
            // ValidState during the load lets UpdateWarnings run. Success ends in ReadSuccess, and
            // an exception ends in ReadIssues.
            State = ModelState.ValidState;
            ObfuscateEntityNames = Proxy.ObfuscateEntityNames;

            bool loaded = false;
            try
            {
                PrepareForLoad();
                PrefetchHelper.PrefetchEntitiesStandard(Workspace.Proxy, new[] { EntityGuid }, EntityType.Unknown,
                    ValidFlags.EntityType | ValidFlags.AccessPointType, SortingOption.Name);

                // A missing door ends the load early. The finally block still recomputes
                // availability but skips PostRefresh.
                Door = Proxy.EntityManager.GetEntity<IBODoor>(EntityGuid);
                if (Door == null)
                {
                    return;
                }

                // Synchronised doors are read-only; the partition check below can also lower this.
                IsDoorEditable = !Door.Synchronised;

                PrefetchHelper.PrefetchEntitiesStandard(Proxy, Door.Children, EntityType.AccessPoint,
                    ValidFlags.Device | ValidFlags.AccessPointSide | ValidFlags.AccessPointType, SortingOption.Name);

                // Fills both side access point fields through out parameters; they drive headers,
                // names and cameras.
                Door.FetchDoorSides(out m_boAlphaAP, out m_boOmegaAP);

                Guid accessControlUnitId = Door.MainUnit;

                PrefetchHelper.PrefetchEntitiesStandard(Workspace.Proxy, new[] { accessControlUnitId }, EntityType.Unit,
                    ValidFlags.Name | ValidFlags.PhysicalParent | ValidFlags.NetworkParent | ValidFlags.AccessControlUnitType, SortingOption.Name);

                var unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(accessControlUnitId);

                // A main unit that exists but cannot be read leaves the door read-only with only
                // the partition warning and cameras loaded. The access points are not mapped in
                // this case.
                if (unit == null && Proxy.EntityManager.EntityExist(accessControlUnitId, true))
                {
                    IsDoorEditable = false;
                    PartitionAccessWarningVisible = true;
                    LoadDoorAttachedCameras();
                    return;
                }

                if (unit != null)
                {
                    PrefetchHelper.PrefetchEntitiesStandard(Workspace.Proxy, unit.Devices,
                                                            ValidFlags.Name | ValidFlags.PhysicalParent | ValidFlags.NetworkParent);

                    if (unit.InterfaceModules != null && unit.InterfaceModules.Count > 0)
                    {
                        PrefetchHelper.PrefetchEntitiesStandard(Workspace.Proxy, unit.InterfaceModules,
                             EntityType.InterfaceModule, ValidFlags.PhysicalParent | ValidFlags.NetworkParent | ValidFlags.Name | ValidFlags.Devices | ValidFlags.SerialNumber, SortingOption.Name);
                    }
                }

                if (unit == null)
                {
                    // A door whose unit cannot be found is detached from its unit and module, on
                    // both the entity and the page. These assignments run the PreferredUnit and
                    // PreferredInterfaceModule callbacks when the values change.
                    Door.MainUnit = PreferredUnit = Guid.Empty;
                    Door.InterfaceModule = PreferredInterfaceModule = Guid.Empty;
                }
                else
                {
                    // The unit's modules were prefetched above, so the door's module can be
                    // resolved here. A module that no longer resolves is cleared on the door as
                    // well as on the page.
                    PreferredUnit = accessControlUnitId;
                    if (Proxy.EntityManager.GetEntity<IBOInterfaceModule>(Door.InterfaceModule) != null)
                    {
                        PreferredInterfaceModule = Door.InterfaceModule;
                    }
                    else
                    {
                        PreferredInterfaceModule = Door.InterfaceModule = Guid.Empty;
                    }
                }

                LoadDoorAttachedCameras();

                // Each side header falls back to a localized default when that side's access point
                // is missing.
                var tempDefaultName = TLanguage.GetString(256);
                SideAHeader = APSideA != null ? APSideA.Name : tempDefaultName;
                SideBHeader = APSideB != null ? APSideB.Name : tempDefaultName;

                // Default access points are created before mapping, so every side slot has an
                // access point to save into.
                CreateDefaultAccessPoints(Door);
                LoadAccessPoints(Door);
                DoorHardwarePage.Refresh();
                // loaded is set before UpdateWarnings, so PostRefresh still runs if computing the
                // warnings throws.
                loaded = true;
                UpdateWarnings();
                State = ModelState.ReadSuccess;
            }
            catch
            {
                // Any exception marks the read as failed, which also makes UpdateWarnings skip its
                // checks until the next successful load.
                State = ModelState.ReadIssues;
            }
            finally
            {
                if (loaded)
                {
                    DoorHardwarePage.PostRefresh(null, true);
                }
                // Always runs, so the edit and camera flags match the final state even after an
                // early return or an exception.
                RefreshAvailability();
            }
        }

        /// <summary>
        /// Prepare generic items for a reload event.
        /// </summary>
        private void PrepareForLoad()
        {
            // Warnings are reset here because UpdateWarnings returns early for read-only doors and
            // would otherwise leave stale flags.
            PartitionAccessWarningVisible = false;
            LockConfiguredWarningVisible = false;
            LockPreferredWarningVisible = false;
            UnitsMixedWarningVisible = false;

            // The current rows are captured in m_disposables before the live lists are cleared, so
            // that Dispose can release them.
            m_disposables.Clear();
            m_disposables.AddRange(m_deviceConnectionItems);
            m_disposables.AddRange(m_sideACameraConnectionItems);
            m_disposables.AddRange(m_sideBCameraConnectionItems);

            m_deviceConnectionItems.Clear();
            m_sideACameraConnectionItems.Clear();
            m_sideBCameraConnectionItems.Clear();
            // A fresh removal list for each load, so deletions chosen before a reload are
            // forgotten.
            RemovedChildren = new List<Guid>();

            // Set to editable through the setter, which also updates the view; the load lowers it
            // when needed.
            IsDoorEditable = true;
            DoorHardwarePage.CleanComboEntityBrowsers();
        }

        /// <summary>
        /// Refresh the availability of features.
        /// </summary>
        private void RefreshAvailability()
        {
            // Reader settings can be edited only when the page is writable and that side has a
            // reader. For example, a selected side A reader on a read-only page still leaves the
            // button disabled.
            CanModifyDoor = !GetReadOnly();
            CanEditAlphaReader = SideAReader != Guid.Empty && CanModifyDoor;
            CanEditOmegaReader = SideBReader != Guid.Empty && CanModifyDoor;
            // The camera sections depend on a feature availability check against a fixed
            // identifier.
            ShowCameras = FeatureAvailabilityManager.Instance.IsAvailable(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" });
        }

        /// <summary>
        /// Save all accesspoints.
        /// </summary>
        private void SaveAccessPoints(IBOAccessPointGroup door)
        {
            var needSaving = new List<Guid>();
            // Each child access point is written from the page's slot properties according to its
            // type and side. Access points without a side and other types are left to the device
            // connection rows below.
            foreach (var accesspoint in door.Children)
            {
                var boAccessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accesspoint);
                if (boAccessPoint != null)
                {
                    switch (boAccessPoint.AccessPointType)
                    {
                        case Lantedor.Synergis.Common.Enumerations.AccessPointType.Reader:
                            switch (boAccessPoint.AccessPointSide)
                            {
                                case AccessPointSide.Alpha:
                                    // Reader settings are written to the newly selected device,
                                    // not to the device the access point pointed to before. When
                                    // SideAReader is empty, nothing resolves and only the access
                                    // point's device is cleared.
                                    var deviceAlpha = Proxy.EntityManager.GetEntity<IBODevice>(SideAReader);
                                    if (deviceAlpha != null)
                                    {
                                        if (m_sideAReaderConfig != null)
                                        {
                                            m_sideAReaderConfig.Save(deviceAlpha);
                                        }

                                        if (deviceAlpha.PhysicalParent != Guid.Empty)
                                        {
                                            var unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(deviceAlpha.PhysicalParent);
                                            if (unit != null)
                                            {
                                                //
                                                // If this reader is connected to a main unit
                                                //
                                                if (unit.AccessControlUnitType != AccessControlUnitType.MercSoftware &&
                                                    unit.AccessControlUnitType != AccessControlUnitType.ConventionalUnit)
                                                {
                                                    //
                                                    // Reader on the main unit needs to be disabled to perform reconfiguration.
                                                    // This special device state will cause the Access Manager to ignore
                                                    // configuration comparison and will force the reconfiguration of the reader.
                                                    //
                                                    boAccessPoint.DeviceState = DeviceState.ForceConfigDisabled;
                                                }
                                                else if (boAccessPoint.DeviceState == DeviceState.ForceConfigDisabled)
                                                {
                                                    //
                                                    // If the main unit was changed to a main board is not needed to
                                                    // disable the reader. Setting the normal DeviceState will override
                                                    // the special one.
                                                    //
                                                    boAccessPoint.DeviceState = DeviceState.Normal;
                                                }
                                            }
                                        }
                                    }

                                    // Assigned even when it is Guid.Empty, which removes the
                                    // reader from this access point.
                                    boAccessPoint.Device = SideAReader;
                                    needSaving.Add(boAccessPoint.EntityGuid);
                                    break;
                                case AccessPointSide.Omega:
                                    // Same handling as side A, using SideBReader and the side B
                                    // settings.
                                    var deviceOmega = Proxy.EntityManager.GetEntity<IBODevice>(SideBReader);
                                    if (deviceOmega != null)
                                    {
                                        if (m_sideBReaderConfig != null)
                                        {
                                            m_sideBReaderConfig.Save(deviceOmega);
                                        }

                                        if (deviceOmega.PhysicalParent != Guid.Empty)
                                        {
                                            var unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(deviceOmega.PhysicalParent);
                                            if (unit != null)
                                            {
                                                //
                                                // If this reader is connected to a main unit
                                                //
                                                if (unit.AccessControlUnitType != AccessControlUnitType.MercSoftware &&
                                                    unit.AccessControlUnitType != AccessControlUnitType.ConventionalUnit)
                                                {
                                                    //
                                                    // Reader on the main unit needs to be disabled to perform reconfiguration.
                                                    // This special device state will cause the Access Manager to ignore
                                                    // configuration comparison and will force the reconfiguration of the reader.
                                                    //
                                                    boAccessPoint.DeviceState = DeviceState.ForceConfigDisabled;
                                                }
                                                else if (boAccessPoint.DeviceState == DeviceState.ForceConfigDisabled)
                                                {
                                                    //
                                                    // If the main unit was changed to a main board is not needed to
                                                    // disable the reader. Setting the normal DeviceState will override
                                                    // the special one.
                                                    //
                                                    boAccessPoint.DeviceState = DeviceState.Normal;
                                                }
                                            }
                                        }
                                    }

                                    boAccessPoint.Device = SideBReader;
                                    needSaving.Add(boAccessPoint.EntityGuid);
                                    break;
                            }
                            break;
                        case Lantedor.Synergis.Common.Enumerations.AccessPointType.Rex:
                            switch (boAccessPoint.AccessPointSide)
                            {
                                case AccessPointSide.Alpha:
                                    // Rex and entry sensor slots are copied as they are, and
                                    // Guid.Empty clears the device.
                                    boAccessPoint.Device = SideARex;
                                    needSaving.Add(boAccessPoint.EntityGuid);
                                    break;
                                case AccessPointSide.Omega:
                                    boAccessPoint.Device = SideBRex;
                                    needSaving.Add(boAccessPoint.EntityGuid);
                                    break;
                            }
                            break;
                        case Lantedor.Synergis.Common.Enumerations.AccessPointType.EntryDetectionSensor:
                            switch (boAccessPoint.AccessPointSide)
                            {
                                case AccessPointSide.Alpha:
                                    boAccessPoint.Device = SideAEntrySensor;
                                    needSaving.Add(boAccessPoint.EntityGuid);
                                    break;
                                case AccessPointSide.Omega:
                                    boAccessPoint.Device = SideBEntrySensor;
                                    needSaving.Add(boAccessPoint.EntityGuid);
                                    break;
                            }
                            break;
                    }
                }
            }

            // Remove remaining child
            foreach (var guid in RemovedChildren)
            {
                // Only access points that still resolve and are still children of the door are
                // detached and deleted.
                var ap = Proxy.EntityManager.GetEntity<IBOAccessPoint>(guid);
                if (ap != null && Door.Children.Contains(ap.EntityGuid))
                {
                    Door.RemoveChild(ap.EntityGuid);
                    Proxy.EntityManager.RemoveEntity(ap.EntityGuid);
                }
            }

            // Each remaining row saves its own selection, and its access point is attached to the
            // door; this is how newly added rows become children.
            foreach (DeviceConnection deviceConnection in DeviceConnections)
            {
                deviceConnection.Save();
                Door.AddChild(deviceConnection.AccessPoint.EntityGuid);
            }
        }

        private void SaveCameras(IBOAccessPoint doorSide, IEnumerable<CameraConnection> connections)
        {
            // A null sequence leaves AttachedCameras unchanged, while an empty one clears it.
            if (connections != null)
            {
                var doorconfig = new List<ICameraPtzCommand>();
                foreach (CameraConnection connection in connections)
                {
                    CameraPTZCommand cameraPtzCommand = connection.CameraPtzCommand;
                    if (cameraPtzCommand != null)
                    {
                        // The row's current camera selection is copied into its command before the
                        // existence check, so rows without a camera that resolves are left out of
                        // the saved list.
                        cameraPtzCommand.Camera = connection.Selection;

                        if (Proxy.EntityManager.GetEntity<IBOCamera>(cameraPtzCommand.Camera) != null)
                        {
                            doorconfig.Add(cameraPtzCommand);
                        }
                    }
                }

                // The side's camera list is replaced as a whole by a new list.
                doorSide.AttachedCameras = new List<ICameraPtzCommand>(doorconfig);
            }
        }

        /// <summary>
        /// Save everything on the door page to the door.
        /// </summary>
        private void SaveDoorToWorkspace()
        {
            // Without a loaded door there is nothing to write.
            if (Door == null)
            {
                return;
            }

            // Names, unit, module and access points are written only for editable doors; cameras
            // below are saved in every case.
            if (IsDoorEditable)
            {
                // Blank or whitespace-only headers get a localized default for each side before
                // being copied to the access point names.
                if (SideAHeader.Trim().Length == 0)
                {
                    SideAHeader = TLanguage.GetString(6737);
                }

                if (SideBHeader.Trim().Length == 0)
                {
                    SideBHeader = TLanguage.GetString(6738);
                }

                if (APSideA != null)
                {
                    APSideA.Name = SideAHeader;
                }
                if (APSideB != null)
                {
                    APSideB.Name = SideBHeader;
                }
                // The page's unit and module choices become the door's.
                Door.MainUnit = PreferredUnit;
                Door.InterfaceModule = PreferredInterfaceModule;
                SaveAccessPoints(Door);
            }

            if (APSideA != null)
            {
                SaveCameras(APSideA, SideACameraConnections);
            }
            if (APSideB != null)
            {
                SaveCameras(APSideB, SideBCameraConnections);
            }
        }

        /// <summary>
        /// Add a device connection if one does not already exist for the same access point.
        /// </summary>
        private void TryAddDeviceConnection(IBOAccessPoint accessPoint, DeviceType deviceType)
        {
            // Duplicates are detected with Equals on the access point, so re-adding an access
            // point that is already listed adds no second row.
            bool addItem = true;
            foreach (var deviceConnection in m_deviceConnectionItems)
            {
                if (deviceConnection.AccessPoint.Equals(accessPoint))
                {
                    addItem = false;
                }
            }

            if (addItem)
            {
                AddDeviceConnection(accessPoint, deviceType);
            }
        }

        /// <summary>
        /// Verify if the prefered door lock is a physical lock on the unit selected.
        /// </summary>
        private bool ValidatePreferedDoorLock(IBODevice doorLock)
        {
            // Returns false when the door or the lock is missing.
            if (Door == null || doorLock == null)
            {
                return false;
            }

            // Only the selected readers are compared with the lock; Guid.Empty slots are left out.
            var devices = new List<IBODevice>();
            if (SideAReader != Guid.Empty)
            {
                devices.Add(Proxy.EntityManager.GetEntity<IBODevice>(SideAReader));
            }
            if (SideBReader != Guid.Empty)
            {
                devices.Add(Proxy.EntityManager.GetEntity<IBODevice>(SideBReader));
            }

            if (devices.Count == 0)
            {
                // Nothing to validate
                return true;
            }

            // Passed to IsPreferredDoorLock so the check knows whether both sides have a reader.
            bool hasTwoReaders = devices.Count == 2;

            // A lock whose unit cannot be resolved fails. Otherwise its extension is built from
            // that unit's extension type and the lock's XML data.
            var lockPhysicalParent = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(doorLock.PhysicalParent);
            if (lockPhysicalParent == null)
            {
                return false;
            }
            IOutput lockExtension = DeviceExtensionManager.Instance.GetOutput(lockPhysicalParent.ExtensionType, doorLock.XmlData);

            foreach (var reader in devices)
            {
                // Any selected reader that does not resolve, or whose unit does not resolve, fails
                // the whole check at once.
                if (reader == null)
                {
                    return false;
                }

                var readerPhysicalParent = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(reader.PhysicalParent);

                if (readerPhysicalParent == null)
                {
                    return false;
                }

                // Check that the reader and the lock are connected to the same unit
                if (doorLock.PhysicalParent == readerPhysicalParent.EntityGuid)
                {
                    // Readers on other units are skipped, and only a reader on the lock's unit is
                    // asked. Example: reader A on U1, reader B on U2 and the lock on U2, so only B
                    // is checked; if B prefers the lock, the result is true.
                    IReader readerExtension = DeviceExtensionManager.Instance.GetReader(
                        readerPhysicalParent.ExtensionType, reader.XmlData);

                    if (readerExtension == null)
                    {
                        return false;
                    }

                    // Check that the lock is preferred (depends if we have one or two readers)
                    if (readerExtension.IsPreferredDoorLock(lockExtension, hasTwoReaders))
                    {
                        // Only one reader needs to match this condition to validate the lock
                        return true;
                    }
                }
            }

            // No reader on the lock's unit accepted it as preferred.
            return false;
        }

        /// <summary>
        /// Verify if all selections are different.
        /// </summary>
        private bool ValidateSelections(out string msg)
        {
            msg = string.Empty;

            // For read-only doors the save writes no device slots, so there is nothing to check.
            if (!IsDoorEditable)
            {
                return true;
            }

            var selectedGuids = new List<Guid>();
            // Example: SideAReader and an extra row both set to G, so the second G is found in
            // selectedGuids and the localized duplicate message is returned with false. Empty
            // slots never count as duplicates.
            foreach (Guid potentialDevice in PotentialDevices)
            {
                if (potentialDevice == Guid.Empty)
                {
                    continue;
                }

                if (selectedGuids.Contains(potentialDevice))
                {
                    msg = TLanguage.GetString(3921);
                    return false;
                }

                selectedGuids.Add(potentialDevice);
            }

            return true;
        }
    }
}
