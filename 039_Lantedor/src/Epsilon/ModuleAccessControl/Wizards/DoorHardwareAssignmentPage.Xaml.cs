/*
 * A wizard page that fills seven device combo boxes from one access control unit and writes the
 * user's choices back into a parent DoorDefinition. Setting Flyweight copies the side names, sets
 * SelectedUnit (which rebuilds every combo through InitializeCombos) and then preselects the
 * devices already stored in the definition. While it does this, m_suspendCombo is raised so that
 * OnSelectedIndexChanged does not write anything back. Later selection changes update the matching
 * DoorDefinition field and notify the state machine. The GetDevice* methods read the final
 * choices, treating a disabled combo or the placeholder at index 0 as no device.
 */
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls.Wizards;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards
{
    /// <summary>
    /// Interaction logic for DoorHardwareAssignmentPage.xaml
    /// </summary>
    public partial class DoorHardwareAssignmentPage
    {
        /// <summary>
        /// Backing store for AlphaDoorSideName, which the Flyweight setter fills from the
        /// definition and GetDeviceLabel returns for SideAlpha.
        /// </summary>
        public static readonly DependencyProperty
            AlphaDoorSideNameProperty = DependencyProperty.Register(nameof(AlphaDoorSideName), typeof(string), typeof(DoorHardwareAssignmentPage));

        /// <summary>
        /// Backing store for OmegaDoorSideName; GetDeviceLabel returns it for SideOmega.
        /// </summary>
        public static readonly DependencyProperty
            OmegaDoorSideNameProperty = DependencyProperty.Register(nameof(OmegaDoorSideName), typeof(string), typeof(DoorHardwareAssignmentPage));

        #region Public Types
        /// <summary>
        /// List of enumerations used to get references to the comboboxes
        /// </summary>
        public enum DeviceCombo
        {
            /// <summary>
            /// Each value maps to one combo through GetCombobox and to one label through
            /// GetDeviceLabel.
            /// </summary>
            DoorLock, SideAlpha, SideOmega, RequestToExit, ManualStation, DoorSensor, Buzzer
        }

        /// <summary>
        /// One combo entry; the shared placeholder uses Guid.Empty and DeviceType.None, so reading
        /// it yields "no device".
        /// </summary>
        private class DeviceItem
        {
            public string Text { get; private set; }
            public Guid Device { get; private set; }
            public DeviceType DeviceType { get; private set; }

            public DeviceItem(string text, Guid guid, DeviceType deviceType)
            {
                Text = text;
                Device = guid;
                DeviceType = deviceType;
            }
        }
        #endregion

        #region Private data
        /// <summary>
        /// True while the Flyweight setter rebuilds and preselects the combos;
        /// OnSelectedIndexChanged then leaves the DoorDefinition untouched.
        /// </summary>
        private bool m_suspendCombo;
        /// <summary>
        /// Unit whose devices populate the combos; changed only through SelectedUnit, which also
        /// rebuilds them.
        /// </summary>
        private Guid m_selectedUnit;

        #endregion

        #region Public members
        public override string StepTitle => TLanguage.GetString(566);

        /// <summary>
        /// This page uses an master-detail relation with its parent page
        /// </summary>
        public override Windows.Controls.Wizards.IFlyweight Flyweight
        {
            get { return base.Flyweight; }
            set
            {
                // The base value is stored first because InitializeCombos, reached through
                // SelectedUnit below, reads Flyweight to decide what goes into the omega combo.
                base.Flyweight = value;
                if (value != null)
                {
                    if (value is DoorDefinition doorDef)
                    {
                        AlphaDoorSideName = doorDef.AlphaDoorSide.SideName;
                        OmegaDoorSideName = doorDef.OmegaDoorSide.SideName;
                        // Raised before SelectedUnit because rebuilding the combos resets every
                        // selection to index 0. Without it, that reset and the preselection below
                        // would overwrite the definition's devices.
                        m_suspendCombo = true;
                        SelectedUnit = doorDef.AlphaDoorSide.Unit;
                        SelectIndex(m_cbSideAlpha, doorDef.AlphaDoorSide.Device);

                        // we do not enable both entry and exit readers or sensors on maglockdoor
                        m_cbSideAlpha.IsEnabled = false;
                        SelectIndex(m_cbSideOmega, doorDef.OmegaDoorSide.Device);
                        // The omega side stays editable only when the definition did not mark it
                        // as initially set.
                        m_cbSideOmega.IsEnabled = !doorDef.OmegaDoorSide.InitiallySet;
                        SelectIndex(m_cbRequestToExit, doorDef.Rex);
                        SelectIndex(m_cbManualStation, doorDef.PullStation);
                        SelectIndex(m_cbDoorSensor, doorDef.DoorSensor);
                        SelectIndex(m_cbDoorLock, doorDef.LockControl);
                        SelectIndex(m_cbBuzzer, doorDef.Buzzer);
                    }
                    // Cleared for any non-null value, including one that is not a DoorDefinition.
                    m_suspendCombo = false;
                }
            }
        }

        /// <summary>
        /// Returns Guid.Empty when the combo is disabled or shows the placeholder at index 0. For
        /// example, the disabled alpha combo always yields Guid.Empty.
        /// </summary>
        public Guid GetDeviceGuid(DeviceCombo deviceCombo)
        {
            var combo = GetCombobox(deviceCombo);
            if (combo.IsEnabled && combo.SelectedIndex > 0)
            {
                return ((DeviceItem)combo.SelectedItem).Device;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Applies the same disabled and placeholder rules as GetDeviceGuid, returning
        /// DeviceType.None in those cases.
        /// </summary>
        public DeviceType GetDeviceType(DeviceCombo deviceCombo)
        {

            var combo = GetCombobox(deviceCombo);
            if (combo.IsEnabled && combo.SelectedIndex > 0)
            {
                return ((DeviceItem)combo.SelectedItem).DeviceType;
            }
            return DeviceType.None;
        }

        /// <summary>
        /// Applies the same rules as GetDeviceGuid but returns null rather than a name.
        /// </summary>
        public string GetDeviceName(DeviceCombo deviceCombo)
        {
            var combo = GetCombobox(deviceCombo);
            if (combo.IsEnabled && combo.SelectedIndex > 0)
            {
                return ((DeviceItem)combo.SelectedItem).Text;
            }
            return null;
        }

        /// <summary>
        /// The two door sides take their text from the side-name properties and the other devices
        /// from their label controls; an unknown value yields an empty string.
        /// </summary>
        public string GetDeviceLabel(DeviceCombo deviceCombo)
        {
            switch (deviceCombo)
            {
                case DeviceCombo.DoorLock:
                    return this.m_lblDoorLock.Content.ToString();
                case DeviceCombo.SideAlpha:
                    return this.AlphaDoorSideName;
                case DeviceCombo.SideOmega:
                    return this.OmegaDoorSideName;
                case DeviceCombo.RequestToExit:
                    return this.m_lblRequestToExit.Content.ToString();
                case DeviceCombo.ManualStation:
                    return this.m_lblManualStation.Content.ToString();
                case DeviceCombo.DoorSensor:
                    return this.m_lblDoorSensor.Content.ToString();
                case DeviceCombo.Buzzer:
                    return this.m_lblBuzzer.Content.ToString();
                default:
                    return string.Empty;
            }
        }

        public string AlphaDoorSideName
        {
            get => (string) GetValue(AlphaDoorSideNameProperty);
            set => this.SetValue(AlphaDoorSideNameProperty, value);
        }

        public string OmegaDoorSideName
        {
            get => (string)GetValue(OmegaDoorSideNameProperty);
            set => this.SetValue(OmegaDoorSideNameProperty, value);
        }

        /// <summary>
        /// Every assignment clears and refills all seven combos, so earlier selections are lost
        /// unless the caller selects them again, as the Flyweight setter does.
        /// </summary>
        public Guid SelectedUnit
        {
            get { return m_selectedUnit; }
            set
            {
                m_selectedUnit = value;
                InitializeCombos();
            }
        }
        #endregion

        #region Construction
        public DoorHardwareAssignmentPage(WizardStateMachine wizardStateMachine, GetPageDelegate backPage, GetPageDelegate nextPage)
            : base(wizardStateMachine, backPage, nextPage)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the wizard step title and leaves the subtitle empty.
        /// </summary>
        public override void BeforeShowing()
        {
            StateMachine.WizardDialog.StepTitle = StepTitle;
            StateMachine.WizardDialog.StepSubtitle = "";
        }

        private void InitializeCombos()
        {
            // May be null; in that case each combo ends up holding only the placeholder.
            var accessControlUnit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(SelectedUnit);
            m_cbDoorLock.Items.Clear();
            m_cbSideAlpha.Items.Clear();
            m_cbSideOmega.Items.Clear();
            m_cbRequestToExit.Items.Clear();
            m_cbManualStation.Items.Clear();
            m_cbDoorSensor.Items.Clear();
            m_cbBuzzer.Items.Clear();
            // A single instance is shared by all seven combos. At index 0 it is what the getters
            // treat as "none".
            var defaultItem = new DeviceItem(TLanguage.GetString(570), Guid.Empty, DeviceType.None);

            m_cbDoorLock.Items.Add(defaultItem);
            m_cbSideAlpha.Items.Add(defaultItem);
            m_cbSideOmega.Items.Add(defaultItem);
            m_cbRequestToExit.Items.Add(defaultItem);
            m_cbManualStation.Items.Add(defaultItem);
            m_cbDoorSensor.Items.Add(defaultItem);
            m_cbBuzzer.Items.Add(defaultItem);


            // Prefetch devices and access controls to avoid a serie of independent request on iandler's event panel.
            PrefetchDevicesAndAccessPoints(accessControlUnit);

            foreach (var deviceGuid in accessControlUnit?.Devices ?? Enumerable.Empty<Guid>())
            {
                var device = Proxy.EntityManager.GetEntity<IBODevice>(deviceGuid);
                // Only sensors, discrete-point lock controls and readers are offered; any other
                // device type, or an entity that cannot be resolved, is skipped.
                if (device == null || (device.DeviceType != DeviceType.Sensor && device.DeviceType != DeviceType.DiscretePointLockControl && device.DeviceType != DeviceType.Reader))
                    continue;

                var accessPoints = device.AccessPoint.Select(accessPointId => Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointId))
                                                     .Where(accessPoint => accessPoint != null);

                // A device is skipped if any of its resolved access points already belongs to a
                // door. A device with no resolvable access points passes, because All over an
                // empty sequence is true.
                if (!accessPoints.All(accessPoint => accessPoint.Door == Guid.Empty))
                    continue;

                var item = new DeviceItem(device.Name, deviceGuid, device.DeviceType);

                // Readers and sensors go to the alpha combo. Sensors also go to request-to-exit,
                // door sensor and manual station. Lock controls go only to door lock and buzzer.
                if (device.DeviceType != DeviceType.DiscretePointLockControl)
                {
                    // Omega receives the item when there is no definition, when the definition
                    // already has an omega device, or when the item is a sensor. For example, with
                    // an empty omega device a Reader appears only under alpha.
                    m_cbSideAlpha.Items.Add(item);
                    // we only add the predefined magnetic lock omega sides of parent door definition
                    if (Flyweight == null || !((DoorDefinition)Flyweight).OmegaDoorSide.Device.Equals(Guid.Empty) || item.DeviceType == DeviceType.Sensor)
                        m_cbSideOmega.Items.Add(item);
                }

                if (device.DeviceType == DeviceType.Sensor)
                {
                    m_cbRequestToExit.Items.Add(item);
                    m_cbDoorSensor.Items.Add(item);
                    m_cbManualStation.Items.Add(item);
                }

                if (device.DeviceType == DeviceType.DiscretePointLockControl)
                {
                    m_cbDoorLock.Items.Add(item);
                    m_cbBuzzer.Items.Add(item);
                }
            }
            // Starts every combo on the placeholder; the Flyweight setter then moves the combos to
            // the stored devices.
            m_cbDoorLock.SelectedIndex = 0;
            m_cbSideAlpha.SelectedIndex = 0;
            m_cbSideOmega.SelectedIndex = 0;
            m_cbRequestToExit.SelectedIndex = 0;
            m_cbManualStation.SelectedIndex = 0;
            m_cbDoorSensor.SelectedIndex = 0;
            m_cbBuzzer.SelectedIndex = 0;
        }
        /// <summary>
        /// Loads the unit's devices, and then their access points, in two bulk requests, so the
        /// per-device GetEntity calls in InitializeCombos find entities that are already loaded. A
        /// null unit does nothing.
        /// </summary>
        private void PrefetchDevicesAndAccessPoints(IBOSupportDevices accessControlUnit)
        {
            if (accessControlUnit == null)
            {
                return;
            }

            PrefetchHelper.PrefetchEntitiesStandard(Proxy,
                    accessControlUnit.Devices,
                    EntityType.Device,
                    ValidFlags.Valid | ValidFlags.InvalidOrUnknown | ValidFlags.LastKnown,
                    SortingOption.SortByName);

            // Devices are resolved here only to collect their access point IDs; devices that
            // cannot be resolved are dropped.
            var accessPointList = accessControlUnit.Devices
                    .Select(deviceId => Proxy.EntityManager.GetEntity<IBODevice>(deviceId))
                    .Where(device => device != null)
                    .SelectMany(device => device.AccessPoint);

            PrefetchHelper.PrefetchEntitiesStandard(Proxy,
                    accessPointList,
                    EntityType.AccessPoint,
                    ValidFlags.InvalidOrUnknown | ValidFlags.LastKnown,
                    SortingOption.SortByName);
        }

        /// <summary>
        /// Returns null for a value outside the seven listed cases.
        /// </summary>
        private ComboBox GetCombobox(DeviceCombo deviceCombo)
        {
            switch (deviceCombo)
            {
                case DeviceCombo.DoorLock: return m_cbDoorLock;
                case DeviceCombo.SideAlpha: return m_cbSideAlpha;
                case DeviceCombo.SideOmega: return m_cbSideOmega;
                case DeviceCombo.RequestToExit: return m_cbRequestToExit;
                case DeviceCombo.ManualStation: return m_cbManualStation;
                case DeviceCombo.DoorSensor: return m_cbDoorSensor;
                case DeviceCombo.Buzzer: return m_cbBuzzer;
            }
            return null;
        }

        /// <summary>
        /// Guid.Empty selects the placeholder. Otherwise the matching item is selected and the last
        /// match wins; with no match, the current selection (the placeholder after a rebuild) is
        /// kept.
        /// </summary>
        private void SelectIndex(ComboBox cb, Guid g)
        {
            if (g.Equals(Guid.Empty))
            {
                cb.SelectedIndex = 0;
                return;
            }
            foreach (DeviceItem item in cb.Items)
            {
                if (item.Device.Equals(g))
                {
                    cb.SelectedItem = item;
                }

            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Copies the sending combo's device into the matching DoorDefinition field; choosing the
        /// placeholder stores Guid.Empty. The alpha combo has no branch, so its selection is never
        /// written back.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (Flyweight != null)
            {
                if (!m_suspendCombo)
                {
                    if (Flyweight is DoorDefinition doorDefinition)
                    {
                        if (sender == m_cbSideOmega)
                        {
                            doorDefinition.OmegaDoorSide.Device = ((DeviceItem) m_cbSideOmega.SelectedItem).Device;
                            doorDefinition.OmegaDoorSide.DeviceType = ((DeviceItem)m_cbSideOmega.SelectedItem).DeviceType;
                        }
                        else if (sender == m_cbRequestToExit)
                        {
                            doorDefinition.Rex = ((DeviceItem)m_cbRequestToExit.SelectedItem).Device;
                        }
                        else if (sender == m_cbDoorSensor)
                        {
                            doorDefinition.DoorSensor = ((DeviceItem)m_cbDoorSensor.SelectedItem).Device;
                        }
                        else if (sender == m_cbManualStation)
                        {
                            doorDefinition.PullStation = ((DeviceItem) m_cbManualStation.SelectedItem).Device;
                        }
                        else if (sender == m_cbDoorLock)
                        {
                            doorDefinition.LockControl = ((DeviceItem) m_cbDoorLock.SelectedItem).Device;
                        }
                        else if (sender == m_cbBuzzer)
                        {
                            doorDefinition.Buzzer = ((DeviceItem) m_cbBuzzer.SelectedItem).Device;
                        }
                    }
                }
            }
            // Runs on every change, even while write-back is suspended or no definition is set, so
            // the wizard re-evaluates this page each time.
            StateMachine.StateChanged(this.Identifier);
        }
        #endregion
    }
}
