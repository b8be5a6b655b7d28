/*
 * Edits the configuration of one input on an access control board: its four analog-to-digital
 * limits, its debounce time, whether it is normally open or normally closed and supervised, and
 * whether it is disabled. Initialize reads the board type, interface and status bit from the input
 * descriptor, picks that input's EEPROM addresses (or, on V1000, its local A2D channel), and then
 * RefreshValues loads the stored settings from the unit's extension descriptor. RefreshValues
 * infers the mode by matching the stored limits against the nested AtoDLimit default tables.
 * Changing NormallyOpen, Supervised or Custom reloads the default limits unless Custom is set.
 * SaveConfiguration writes limits and debounce back into the descriptor, copies its XML onto the
 * unit and closes the window that ShowDialog runs modally.
 */
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Actions;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Queries;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Windows.Controls;
using System;
using System.Windows;

namespace Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs
{
    /// <summary>
    /// A HID VertX input configuration dialog presenter.
    /// </summary>
    public class VertXInputEditorPresenter : BaseDevicePresenter
    {
        /// <summary>
        /// Collects the interface and address pairs whose live A2D reading should be requested from
        /// the unit. QueueMissingADValue adds to it, and LaunchADValueQuery sends the whole batch
        /// as one device-specific action and then empties it. The same instance is therefore reused
        /// for every query the dialog makes.
        /// </summary>
        private readonly QueryADValueAction m_queryADValue = new QueryADValueAction();
        /// <summary>
        /// Default limit table for the current board and input, indexed by the AtoDLimit constants
        /// 0 to 3. It is null when GetDefaults has no table for the board or status bit, and both
        /// readers check for that before indexing.
        /// </summary>
        private AtoDLimit[] m_defaultLimits;
        /// <summary>
        /// Set from the InputDescriptor in Initialize. It selects the address tables, the default
        /// limit table and the debounce step (24 for V200, 8 otherwise). It also decides whether
        /// reads and writes use EEPROM addresses or the V1000 local A2D channel.
        /// </summary>
        private BoardType m_boardType;
        /// <summary>
        /// Local A2D channel used in place of EEPROM addresses when the board is V1000. Initialize
        /// sets it from the status bit; for a V1000 bit that its switch does not list, it keeps the
        /// enum's default value.
        /// </summary>
        private V1000LocalA2DAddress m_V1000LocalAtoD;
        /// <summary>
        /// Status-bit number of the input. Each use casts it to the StatusBits enum of the current
        /// board, so the same number means a different input on each board type.
        /// </summary>
        private int m_inputID;
        /// <summary>
        /// Interface identifier passed, together with the board type, to every descriptor read and
        /// write and to each queued A2D query.
        /// </summary>
        private int m_interfaceID;
        /// <summary>
        /// EEPROM address of this input's debounce value, chosen by GetDebounceAddress. It stays 0
        /// on V1000 and for status bits that the per-board switch does not list.
        /// </summary>
        private ushort m_addressDebounce;
        /// <summary>
        /// The four limit addresses are always assigned together by GetLimitsAddress. In every
        /// table row they are consecutive in the order HRUL, HRLL, LRUL, LRLL; for example, a V100
        /// TamperInput uses 30506 to 30509.
        /// </summary>
        private ushort m_addressHRLL;
        private ushort m_addressHRUL;
        private ushort m_addressLRLL;
        private ushort m_addressLRUL;
        /// <summary>
        /// Input descriptor parsed from the device XML. The board, interface and input IDs, and so
        /// all of the addresses, are known only when it is an InputDescriptor.
        /// </summary>
        private IInput m_inputDescriptor;
        /// <summary>
        /// Window created at the end of Initialize with this presenter as its data source.
        /// ShowDialog and CloseDlg act on it, and both do nothing with it when it is null.
        /// </summary>
        private VertXInputEditor m_inputEditor;

        // Ctor

        public VertXInputEditorPresenter()
        {
        }

        #region HRUL

        /// <summary>
        /// Identifies the HRUL dependency property.
        /// </summary>
        public static readonly DependencyProperty HRULProperty = DependencyProperty.Register(
            nameof(HRUL),
            typeof(int),
            typeof(VertXInputEditorPresenter),
            new PropertyMetadata(
                0,
                PropertyChangedCallback));

        /// <summary>
        /// Gets or sets the A2D (Log HRUL) high range upper limit.
        /// </summary>
        public int HRUL
        {
            // The four limit properties get their values either from the unit in RefreshValues or
            // from a default row in OnPropertyADChanged. SaveConfiguration narrows them to ushort
            // for SetNewSettings, and on V1000 SetNewSettings narrows them again to byte.
            get { return (int)GetValue(HRULProperty); }
            set { SetValue(HRULProperty, value); }
        }
        #endregion

        #region HRLL

        /// <summary>
        /// Identifies the HRLL dependency property.
        /// </summary>
        public static readonly DependencyProperty HRLLProperty = DependencyProperty.Register(
            nameof(HRLL),
            typeof(int),
            typeof(VertXInputEditorPresenter),
            new PropertyMetadata(
                0,
                PropertyChangedCallback));

        /// <summary>
        /// Gets or sets the A2D (Log HRLL) high range lower limit.
        /// </summary>
        public int HRLL
        {
            // The four limits are written as a set. RefreshValues compares all four against each
            // default row, so changing only one and saving makes the input read back as Custom the
            // next time it is loaded.
            get { return (int)GetValue(HRLLProperty); }
            set { SetValue(HRLLProperty, value); }
        }
        #endregion

        #region LRUL

        /// <summary>
        /// Identifies the LRUL dependency property.
        /// </summary>
        public static readonly DependencyProperty LRULProperty = DependencyProperty.Register(
            nameof(LRUL),
            typeof(int),
            typeof(VertXInputEditorPresenter),
            new PropertyMetadata(
                0,
                PropertyChangedCallback));

        /// <summary>
        /// Gets or sets the A2D (Log) low range upper limit.
        /// </summary>
        public int LRUL
        {
            // Every value in the default tables lies between 0x00 and 0xFF, for this limit and for
            // the other three.
            get { return (int)GetValue(LRULProperty); }
            set { SetValue(LRULProperty, value); }
        }
        #endregion

        #region LRLL

        /// <summary>
        /// Identifies the LRLL dependency property.
        /// </summary>
        public static readonly DependencyProperty LRLLProperty = DependencyProperty.Register(
            nameof(LRLL),
            typeof(int),
            typeof(VertXInputEditorPresenter),
            new PropertyMetadata(
                0,
                PropertyChangedCallback));

        /// <summary>
        /// Gets or sets the A2D (Log) low range lower limit.
        /// </summary>
        public int LRLL
        {
            // OnPropertyADChanged assigns this limit last, from the same default row it uses for
            // the other three.
            get { return (int)GetValue(LRLLProperty); }
            set { SetValue(LRLLProperty, value); }
        }
        #endregion

        #region Custom

        /// <summary>
        /// Identifies the Custom dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomProperty = DependencyProperty.Register(
            nameof(Custom),
            typeof(bool),
            typeof(VertXInputEditorPresenter),
            new PropertyMetadata(
                false,
                PropertyADChangedCallback));

        /// <summary>
        /// Gets or sets if the A2D limit is customized or not.
        /// </summary>
        public bool Custom
        {
            // When true, OnPropertyADChanged leaves the four limits untouched, so values typed by
            // hand survive changes to NO/NC or supervision. RefreshValues sets it to true when the
            // stored limits match no default row. Setting it back to false runs
            // OnPropertyADChanged at once, which reloads the defaults for the current mode.
            get { return (bool)GetValue(CustomProperty); }
            set { SetValue(CustomProperty, value); }
        }
        #endregion

        #region Debounce

        /// <summary>
        /// Identifies the Debounce dependency property.
        /// </summary>
        public static readonly DependencyProperty DebounceProperty = DependencyProperty.Register(
            nameof(Debounce),
            typeof(int),
            typeof(VertXInputEditorPresenter),
            new PropertyMetadata(
                0,
                DebounceChangedCallback));

        /// <summary>
        /// Gets or sets the debounce value in milli-seconds.
        /// </summary>
        public int Debounce
        {
            // Held in milliseconds, while the unit stores a count of steps. GetDebounce multiplies
            // the stored count by IncDebounce and SetDebounce divides by it, so only multiples of
            // IncDebounce round-trip exactly. Each change recomputes IsDebounceValid through
            // DebounceChangedCallback.
            get { return (int)GetValue(DebounceProperty); }
            set { SetValue(DebounceProperty, value); }
        }
        #endregion

        #region IsDebounceValid

        /// <summary>
        /// Identifies the IsDebounceValid dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDebounceValidProperty = DependencyProperty.Register(
            nameof(IsDebounceValid),
            typeof(bool),
            typeof(VertXInputEditorPresenter),
            new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets if the debounce value supplied is valid.
        /// </summary>
        public bool IsDebounceValid
        {
            // Recomputed only when Debounce changes. SaveConfiguration does not read this flag; it
            // repeats the same multiple-of-IncDebounce test itself.
            get { return (bool)GetValue(IsDebounceValidProperty); }
            set { SetValue(IsDebounceValidProperty, value); }
        }
        #endregion

        #region DebounceToolTipErrorMessage

        /// <summary>
        /// Identifies the DebounceToolTipErrorMessage dependency property.
        /// </summary>
        public static readonly DependencyProperty DebounceToolTipErrorMessageProperty = DependencyProperty
            .Register(
                nameof(DebounceToolTipErrorMessage),
                typeof(string),
                typeof(VertXInputEditorPresenter),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Built in RefreshValues from a localized format string, with IncDebounce as its argument.
        /// SaveConfiguration shows the same message when it rejects a debounce value.
        /// </summary>
        public string DebounceToolTipErrorMessage
        {
            get { return (string) GetValue(DebounceToolTipErrorMessageProperty); }
            set { SetValue(DebounceToolTipErrorMessageProperty, value); }
        }

        #endregion DebounceToolTipErrorMessage

        #region MaximumDebounceValue

        /// <summary>
        /// Identifies the MaximumDebounceValue dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumDebounceValueProperty = DependencyProperty.Register(
            nameof(MaximumDebounceValue),
            typeof(int),
            typeof(VertXInputEditorPresenter),
            new PropertyMetadata(2040));

        /// <summary>
        /// Gets or sets the maximum debounce value in milli-seconds.
        /// </summary>
        public int MaximumDebounceValue
        {
            // The default of 2040 is 255 steps of 8 ms. GetDebounceAddress sets 6120 (255 × 24)
            // for V200, which matches the maximum that GetDebounce computes and that RefreshValues
            // clamps to.
            get { return (int)GetValue(MaximumDebounceValueProperty); }
            set { SetValue(MaximumDebounceValueProperty, value); }
        }
        #endregion

        #region DoorForcedOpenGracePeriod

        /// <summary>
        /// Identifies the DoorForcedOpenGracePeriod dependency property.
        /// </summary>
        public static readonly DependencyProperty DoorForcedOpenGracePeriodProperty = DependencyProperty.Register(
            nameof(DoorForcedOpenGracePeriod),
            typeof(int),
            typeof(VertXInputEditorPresenter),
            new PropertyMetadata(
                0,
                PropertyChangedCallback));

        /// <summary>
        /// Gets or sets the door forced open grace period.
        /// </summary>
        public int DoorForcedOpenGracePeriod
        {
            get { return (int)GetValue(DoorForcedOpenGracePeriodProperty); }
            set { SetValue(DoorForcedOpenGracePeriodProperty, value); }
        }
        #endregion

        #region IncDebounce

        /// <summary>
        /// Identifies the IncDebounce dependency property.
        /// </summary>
        public static readonly DependencyProperty IncDebounceProperty = DependencyProperty.Register(
            nameof(IncDebounce),
            typeof(int),
            typeof(VertXInputEditorPresenter),
            new PropertyMetadata(8));

        /// <summary>
        /// Gets the value to multiply the Debounce value by.
        /// </summary>
        public int IncDebounce
        {
            // Step between valid debounce values in milliseconds: 24 on V200 and 8 on every other
            // board. RefreshValues takes it from GetDebounce whether or not the read succeeded,
            // because GetDebounce sets the step before it reads anything.
            get { return (int)GetValue(IncDebounceProperty); }
            set { SetValue(IncDebounceProperty, value); }
        }
        #endregion

        #region Is3StateSupervisedActive

        /// <summary>
        /// Identifies the Is3StateSupervisedActive dependency property.
        /// </summary>
        public static readonly DependencyProperty Is3StateSupervisedActiveProperty = DependencyProperty.Register(
            nameof(Is3StateSupervisedActive),
            typeof(bool),
            typeof(VertXInputEditorPresenter),
            new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets if the Is3StateSupervisedActive is selected.
        /// </summary>
        public bool Is3StateSupervisedActive
        {
            get { return (bool)GetValue(Is3StateSupervisedActiveProperty); }
            set { SetValue(Is3StateSupervisedActiveProperty, value); }
        }
        #endregion        

        #region Is4StateSupervisedActive

        /// <summary>
        /// Identifies the Is4StateSupervisedActive dependency property.
        /// </summary>
        public static readonly DependencyProperty Is4StateSupervisedActiveProperty = DependencyProperty.Register(
            nameof(Is4StateSupervisedActive),
            typeof(bool),
            typeof(VertXInputEditorPresenter),
            new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets if the Is4StateSupervisedActive is selected.
        /// </summary>
        public bool Is4StateSupervisedActive
        {
            // Initialize sets this to true whenever the access control unit is available, whatever
            // the board type.
            get { return (bool)GetValue(Is4StateSupervisedActiveProperty); }
            set { SetValue(Is4StateSupervisedActiveProperty, value); }
        }
        #endregion        

        #region IsEdgeEvoTamperInput

        /// <summary>
        /// Identifies the IsEdgeEvoTamperInput dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEdgeEvoTamperInputProperty = DependencyProperty.Register(
            nameof(IsEdgeEvoTamperInput),
            typeof(bool),
            typeof(VertXInputEditorPresenter),
            new PropertyMetadata(
                false));

        /// <summary>
        /// Gets if this input is a Edge EVO board tamper input.
        /// </summary>
        public bool IsEdgeEvoTamperInput
        {
            // Set in Initialize when the unit type is EdgeEVO and the device's physical name ends
            // with "Tamper". Nothing in the class sets it back to false.
            get { return (bool)GetValue(IsEdgeEvoTamperInputProperty); }
            set { SetValue(IsEdgeEvoTamperInputProperty, value); }
        }
        #endregion

        #region LastADValue

        /// <summary>
        /// Identifies the LastADValue dependency property.
        /// </summary>
        public static readonly DependencyProperty LastADValueProperty = DependencyProperty.Register(
            nameof(LastADValue),
            typeof(int?),
            typeof(VertXInputEditorPresenter),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets the last AD value.
        /// </summary>
        public int? LastADValue
        {
            // Latest analog reading for this input, as cached in the descriptor.
            // RefreshLastADValue writes 0 when no cached reading exists, so 0 may be either a real
            // reading or a missing one. Null appears only before the first refresh.
            get { return (int?)GetValue(LastADValueProperty); }
            set { SetValue(LastADValueProperty, value); }
        }
        #endregion

        #region NormallyOpen

        /// <summary>
        /// Identifies the NormallyOpen dependency property.
        /// </summary>
        public static readonly DependencyProperty NormallyOpenProperty = DependencyProperty.Register(
            nameof(NormallyOpen),
            typeof(bool),
            typeof(VertXInputEditorPresenter),
            new PropertyMetadata(
                true,
                PropertyADChangedCallback));

        /// <summary>
        /// Gets or sets if the input is Normally Open or Normally Closed.
        /// </summary>
        public bool NormallyOpen
        {
            // Together with Supervised, this selects the default row. Not supervised gives row 0
            // for NC or row 1 for NO; any supervision value other than None gives the 4-state
            // rows, 2 for NC or 3 for NO.
            get { return (bool)GetValue(NormallyOpenProperty); }
            set { SetValue(NormallyOpenProperty, value); }
        }
        #endregion

        #region Supervised

        /// <summary>
        /// Identifies the Supervised dependency property.
        /// </summary>
        public static readonly DependencyProperty SupervisedProperty = DependencyProperty.Register(
            nameof(Supervised),
            typeof(ESupervisedInput),
            typeof(VertXInputEditorPresenter),
            new PropertyMetadata(
                ESupervisedInput.None,
                PropertyADChangedCallback));

        /// <summary>
        /// Gets or sets the Supervision value.
        /// </summary>
        public ESupervisedInput Supervised
        {
            // This class only compares Supervised against None. RefreshValues writes ActiveState
            // when the stored limits match a supervised row, and any value other than None selects
            // the 4-state rows when defaults are loaded.
            get { return (ESupervisedInput)GetValue(SupervisedProperty); }
            set { SetValue(SupervisedProperty, value); }
        }
        #endregion

        #region CanChangeNONC

        /// <summary>
        /// Identifies the CanChangeNONC dependency property.
        /// </summary>
        public static readonly DependencyProperty CanChangeNONCProperty = DependencyProperty.Register(
            nameof(CanChangeNONC),
            typeof(bool),
            typeof(VertXInputEditorPresenter),
            new PropertyMetadata(true));

        /// <summary>
        /// Gets a value indicating if we should allow the user to change the NONC.
        /// </summary>
        public bool CanChangeNONC
        {
            get { return (bool)GetValue(CanChangeNONCProperty); }
            set { SetValue(CanChangeNONCProperty, value); }
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Runs after NormallyOpen, Supervised or Custom changes. It first calls OnPropertyChanged,
        /// then, unless Custom is set, maps the mode to an AtoDLimit row and copies that row's four
        /// values into the limit properties. For example, NormallyOpen true with Supervised None
        /// picks NO_NOTSUPERVISED (1), which on a V100 TamperInput gives 0xFF, 0xC1, 0xC0 and 0x00.
        /// </summary>
        private void OnPropertyADChanged()
        {
            OnPropertyChanged();

            if (Custom)
            {
                return;
            }

            // The four branches cover every combination of None or not None with NO or NC, so this
            // initial 0 is always replaced before it is used.
            var supervisionType = 0;
            if (Supervised != ESupervisedInput.None && NormallyOpen)
            {
                supervisionType = AtoDLimit.NO_4STATESUPERVISED;
            }
            else if (Supervised != ESupervisedInput.None && !NormallyOpen)
            {
                supervisionType = AtoDLimit.NC_4STATESUPERVISED;
            }
            else if (Supervised == ESupervisedInput.None && NormallyOpen)
            {
                supervisionType = AtoDLimit.NO_NOTSUPERVISED;
            }
            else if (Supervised == ESupervisedInput.None && !NormallyOpen)
            {
                supervisionType = AtoDLimit.NC_NOTSUPERVISED;
            }
            // Load the new limits.

            m_defaultLimits = AtoDLimit.GetDefaults(m_boardType, m_inputID);
            // GetDefaults returns null for an unknown board or status bit; in that case the limits
            // keep their current values.
            if (m_defaultLimits != null)
            {
                // Every default table has exactly four rows, so the indices 0 to 3 that come from
                // the constants are always within range.
                HRUL = m_defaultLimits[supervisionType].HRUL;
                HRLL = m_defaultLimits[supervisionType].HRLL;
                LRUL = m_defaultLimits[supervisionType].LRUL;
                LRLL = m_defaultLimits[supervisionType].LRLL;
            }
        }

        /// <summary>
        /// Static callback for Debounce, where d is the presenter whose value changed. Validity is
        /// a remainder test: with IncDebounce 8, 2040 (255 × 8) is valid and 2041 is not. The
        /// callback then forwards to OnPropertyChanged.
        /// </summary>
        private static void DebounceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var dialogPresenter = d as VertXInputEditorPresenter;

            if (dialogPresenter != null)
            {
                // Make sure the debounce value is valid.
                dialogPresenter.IsDebounceValid = dialogPresenter.Debounce % dialogPresenter.IncDebounce == 0;
                dialogPresenter.OnPropertyChanged();
            }
        }

        /// <summary>
        /// The handler ignores e, so every invalidation raised by the proxy's entity manager
        /// reloads the descriptor. It refreshes LastADValue without forcing: a reading that is
        /// still missing is queued, but it is not sent until LaunchADValueQuery next runs.
        /// </summary>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            RefreshDescriptor();
            RefreshLastADValue(false);
        }
        #endregion

        #region BaseDevicePresenter overrides
        /// <summary>
        /// Close the device editor dialog.
        /// </summary>
        public void CloseDlg(bool result = false)
        {
            // Unsubscribes first, so no invalidation reaches the presenter once the window is
            // closing. Removing a C# event handler that is not attached does nothing, so the
            // second UnsubscribeProxy in ShowDialog has no effect.
            UnsubscribeProxy();

            if (m_inputEditor != null)
            {
                // DialogResult is set before Close, so ShowDialog returns true after a successful
                // save and false otherwise.
                m_inputEditor.DialogResult = result;
                m_inputEditor.Close();
            }
        }

        /// <summary>
        /// Initializes the dialog presenter object.
        /// </summary>
        /// <param name="workspace">A workspace.</param>
        /// <param name="device"> The device.</param>
        /// <param name="hasPrivilegeToEdit">Indicates wether user has privilege or not.</param>
        public override void Initialize(IWorkspace workspace, IBODevice device, bool hasPrivilegeToEdit)
        {
            // Both arguments are checked before base.Initialize receives them. AccessControlUnit,
            // Device, Proxy and DeviceExtensionDescriptor, used below, are members that are not
            // declared in this class.
            Guard.ArgumentNotNull(device, nameof(device));
            Guard.ArgumentNotNull(workspace, nameof(workspace));
            base.Initialize(workspace, device, hasPrivilegeToEdit);

            // With no access control unit, only the window is created: no addresses, limits,
            // debounce or A2D reading are loaded.
            if (AccessControlUnit != null)
            {
                var inputDescriptor = DeviceExtensionManager.Instance.GetInput(AccessControlUnit.ExtensionType, Device.XmlData);

                if (inputDescriptor != null)
                {
                    m_inputDescriptor = inputDescriptor;
                    // Every later read and write of limits and debounce goes through this
                    // descriptor, cast to Descriptor. RefreshDescriptor replaces it from the unit
                    // entity's current XML.
                    DeviceExtensionDescriptor = DeviceExtensionManager.Instance.GetDescriptor(AccessControlUnit.ExtensionType, AccessControlUnit.SpecificExtensionXml);
                    // RefreshValues keeps these values only when the stored limits turn out to be
                    // custom. Otherwise it overwrites them with the mode that the stored limits
                    // match.
                    NormallyOpen = inputDescriptor.NormallyOpen;
                    Supervised = inputDescriptor.Supervised;
                }

                // The subscription lasts until CloseDlg runs or ShowDialog returns, and both of
                // them unsubscribe.
                SubscribeProxy();

                // string.EndsWith(string) compares with the current culture and is case-sensitive,
                // so only the exact casing "Tamper" sets the flag.
                if (AccessControlUnit.AccessControlUnitType == Synergis.Common.Config.Enumerations.AccessControlUnitType.EdgeEVO && Device.PhysicalName.EndsWith("Tamper"))
                {
                    IsEdgeEvoTamperInput = true;
                }

                Is4StateSupervisedActive = true;
                // Only an InputDescriptor carries the board, interface and input IDs. For any
                // other descriptor type, the addresses stay 0 and RefreshValues is never called.
                var inputDefinition = m_inputDescriptor as InputDescriptor;
                if (inputDefinition != null)
                {
                    m_boardType = inputDefinition.Board;
                    m_interfaceID = inputDefinition.InterfaceID;
                    m_inputID = inputDefinition.InputID;

                    // On V1000, limits and debounce are read and written per local A2D channel,
                    // not per EEPROM address. The channels chosen here match the indices that
                    // GetA2DAddressV1000 returns for the same bits (0, 2, 5, 6 and 7).
                    if (m_boardType == BoardType.V1000)
                    {
                        switch ((StatusBits.V1000StatusBit)m_inputID)
                        {
                            case StatusBits.V1000StatusBit.IPDoor1LocalIn:
                                m_V1000LocalAtoD = V1000LocalA2DAddress.LocalA2D_0;
                                break;

                            case StatusBits.V1000StatusBit.IPDoor2LocalIn:
                                m_V1000LocalAtoD = V1000LocalA2DAddress.LocalA2D_2;
                                break;

                            case StatusBits.V1000StatusBit.TamperInput:
                                m_V1000LocalAtoD = V1000LocalA2DAddress.LocalA2D_5;
                                break;

                            case StatusBits.V1000StatusBit.Aux1Input:
                                m_V1000LocalAtoD = V1000LocalA2DAddress.LocalA2D_6;
                                break;

                            case StatusBits.V1000StatusBit.Aux2Input:
                                m_V1000LocalAtoD = V1000LocalA2DAddress.LocalA2D_7;
                                break;
                        }
                    }

                    Manufacturer = "HID";

                    // The limit and debounce addresses must be set before RefreshValues, because
                    // RefreshValues reads the current limits and debounce through them.
                    GetLimitsAddress();
                    GetDebounceAddress();
                    RefreshValues();
                }
            }

            // Created even when no unit or input descriptor was found, so ShowDialog can still
            // open the window. The window's owner is the application's main window.
            m_inputEditor = new VertXInputEditor(workspace, this) { Owner = Application.Current.MainWindow };
            InitializationCompleted = true;
        }

        /// <summary>
        /// Validates and saves the specific A2D values.
        /// </summary>
        public void SaveConfiguration()
        {
            // When nothing has changed, the window closes with a false result and nothing is
            // written.
            if (!IsDirty)
            {
                CloseDlg();
                return;
            }

            // If the logical ID or the device name cannot be applied, the window stays open and
            // none of the steps below run, including the descriptor writes.
            if (!SetLogicalId())
            {
                return;
            }

            if (!SetDeviceName())
            {
                return;
            }

            if (AccessControlUnit != null)
            {
                // The limits are written into the in-memory descriptor before the debounce check.
                // If the debounce is then rejected, that object has already changed, but
                // SpecificExtensionXml and the saved state have not.
                SetNewSettings((ushort)HRUL, (ushort)HRLL, (ushort)LRUL, (ushort)LRLL, IsDisabled);

                // Same rule as IsDebounceValid. On V200, 240 passes (10 × 24), while 250 fails and
                // shows the localized error, whose text includes the step size.
                if (Debounce % IncDebounce == 0)
                {
                    SetDebounce(Debounce);
                }
                else
                {
                    EmoMessageBox.Show(TLanguage.GetString((int)ResourceIds.LocalizationIds.debounceValueError), string.Format(TLanguage.GetString((int)ResourceIds.LocalizationIds.debounceValueErrorMsg), IncDebounce), TLanguage.GetString((int)ResourceIds.AccessControlEnum.TestResult_Error), EmoMessageBoxImage.Error);
                    return;
                }

                // Only this assignment copies the descriptor edits onto the unit entity. Without a
                // Descriptor here, the limit and debounce changes never reach
                // SpecificExtensionXml.
                var descriptor = DeviceExtensionDescriptor as Descriptor;
                if (descriptor != null)
                {
                    AccessControlUnit.SpecificExtensionXml = descriptor.XmlData;
                }
            }

            // If SaveState fails, the window stays open. The device's disabled state is applied
            // only after a successful save, and only when it differs from the value the device
            // already has.
            if (!SaveState())
            {
                return;
            }

            if (Device.IsDisabled != IsDisabled)
            {
                Device.SetDeviceState(IsDisabled);
            }

            // Closing with true is what makes ShowDialog return true.
            CloseDlg(true);
        }

        /// <summary>
        /// Shows the dialog modally.
        /// </summary>
        /// <returns>True if the dialog was closed with the OK button, false if Cancel was clicked.</returns>
        public bool ShowDialog()
        {
            // Returns false without showing anything when Initialize has not created the window.
            if (m_inputEditor == null)
            {
                return false;
            }

            // The using block disposes the editor once the modal dialog returns, whatever the
            // result.
            using (m_inputEditor)
            {
                var dialogResult = m_inputEditor.ShowDialog();
                // Unsubscribes here as well, because the window can be closed without going
                // through CloseDlg.
                UnsubscribeProxy();
                // A null DialogResult, meaning the window closed without one being set, counts as
                // false.
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion BaseDevicePresenter overrides

        /// <summary>
        /// Forces a fresh reading. It reloads the descriptor, queues the input's A2D address even
        /// when a cached value exists, and sends the query at once. A later entity invalidation
        /// then re-reads the descriptor and LastADValue.
        /// </summary>
        public void RefreshADValuesClicked()
        {
            RefreshDescriptor();
            RefreshLastADValue(true);
            LaunchADValueQuery();
        }

        /// <summary>
        /// Looks up the cached reading for this input's A2D channel. A missing reading is always
        /// queued and shown as 0. A reading that is present is shown, and it is queued again only
        /// when forceQueryUnit is true. Queuing alone sends nothing.
        /// </summary>
        private void RefreshLastADValue(bool forceQueryUnit)
        {
            // ConvertInputIdToA2D gives -1 for an input with no known channel, and that value is
            // used below both for the lookup and for the queue.
            var tempA2D = ConvertInputIdToA2D(m_boardType, m_inputID);
            ushort a2dValue;

            if (GetCurrentADValue(m_boardType, m_interfaceID, tempA2D, out a2dValue))
            {
                LastADValue = a2dValue;
                if (forceQueryUnit)
                    QueueMissingADValue(m_boardType, m_interfaceID, tempA2D);
            }
            else
            {
                QueueMissingADValue(m_boardType, m_interfaceID, tempA2D);
                LastADValue = 0;
            }
        }

        /// <summary>
        /// Loads everything the dialog shows from the unit, in an order that matters. Defaults and
        /// the descriptor come first, Custom is cleared, the stored limits are copied in, and then
        /// the mode is inferred from them. It ends by queueing and sending a fresh A2D query.
        /// </summary>
        private void RefreshValues()
        {
            // Get the default A2D value.
            m_defaultLimits = AtoDLimit.GetDefaults(m_boardType, m_inputID);

            RefreshDescriptor();

            // If Custom was true, this change itself loads the defaults, and the stored values
            // below overwrite them. Because Custom is false, the mode switch that follows reloads
            // exactly the row the stored limits matched, so the limits stay the same. When nothing
            // matches, the switch sets Custom again.
            Custom = false;

            // Get current settings.
            ushort nHRUL;
            ushort nHRLL;
            ushort nLRUL;
            ushort nLRLL;
            bool disabled;

            // When the read fails, the limits show 0 and the input shows as enabled. The matching
            // loop then compares the zeroed outputs, which match no default row, so the input is
            // shown as Custom.
            if (GetCurrentSettings(out nHRUL, out nHRLL, out nLRUL, out nLRLL, out disabled))
            {
                HRUL = nHRUL;
                HRLL = nHRLL;
                LRUL = nLRUL;
                LRLL = nLRLL;
                IsDisabled = disabled;
            }
            else
            {
                HRUL = 0;
                HRLL = 0;
                LRUL = 0;
                LRLL = 0;
                IsDisabled = false;
            }

            // A value of -1 means no default row matched, which leads to the Custom case below.
            var type = -1;

            // Find the limit type.
            if (m_defaultLimits != null)
            {
                // The first row whose four values all equal the stored ones wins. For example, a
                // V100 IPDoor1Reader storing 0xC4, 0x9F, 0xD7 and 0xC5 stops the loop at i = 2,
                // which is NC_4STATESUPERVISED.
                for (var i = 0; i < m_defaultLimits.Length; i++)
                {
                    if (m_defaultLimits[i].HRUL == nHRUL && m_defaultLimits[i].HRLL == nHRLL && m_defaultLimits[i].LRUL == nLRUL && m_defaultLimits[i].LRLL == nLRLL)
                    {
                        type = i;
                        break;
                    }
                }
            }

            // Each matched row sets both NormallyOpen and Supervised. Those setters run
            // OnPropertyADChanged, which with Custom false copies the same row back into the
            // limits.
            switch (type)
            {
                case AtoDLimit.NC_NOTSUPERVISED:
                    NormallyOpen = false;
                    Supervised = ESupervisedInput.None;
                    break;

                case AtoDLimit.NO_NOTSUPERVISED:
                    NormallyOpen = true;
                    Supervised = ESupervisedInput.None;
                    break;

                case AtoDLimit.NC_4STATESUPERVISED:
                    NormallyOpen = false;
                    Supervised = ESupervisedInput.ActiveState;
                    break;

                case AtoDLimit.NO_4STATESUPERVISED:
                    NormallyOpen = true;
                    Supervised = ESupervisedInput.ActiveState;
                    break;

                // NormallyOpen and Supervised keep the values taken from the input descriptor in
                // Initialize, and the stored limits stay as read.
                default:
                    Custom = true;
                    break;
            }

            int tempDebounce;
            int tempMaxValue;
            int tempIncrement;

            // GetDebounce returns milliseconds, so the clamp below compares like with like.
            if (GetDebounce(out tempDebounce, out tempIncrement, out tempMaxValue))
            {
                IncDebounce = tempIncrement;
                // A stored count above 255 would give more than the maximum, so it is shown as the
                // maximum instead. On V100, a stored count of 255 gives exactly 2040 and is left
                // unchanged.
                if (tempDebounce > tempMaxValue)
                {
                    tempDebounce = tempMaxValue;
                }

                Debounce = tempDebounce;
            }
            else
            {
                // IncDebounce still receives the board's step when the read fails, because
                // GetDebounce sets nIncrement before it reads anything.
                IncDebounce = tempIncrement;
                Debounce = 0;
            }

            // Built after IncDebounce has been set, so the message names the step for this board.
            DebounceToolTipErrorMessage = string.Format(TLanguage.GetString((int)ResourceIds.LocalizationIds.debounceValueErrorMsg), IncDebounce);

            // The forced refresh queues this input's address even when a cached reading exists, so
            // LaunchADValueQuery always has at least this request to send.
            RefreshLastADValue(true);
            LaunchADValueQuery();
        }

        #region A2D address fetcher.
        /// <summary>
        /// Maps an Edge status bit to its A2D channel index, and returns -1 for any other bit.
        /// Aux1Input uses channel 0, which other boards give to their first door or request input.
        /// </summary>
        private static int GetA2DAddressEdge(StatusBits.EdgeStatusBit statusBit)
        {
            var ret = -1;

            switch (statusBit)
            {
                case StatusBits.EdgeStatusBit.Aux1Input:
                    ret = 0;
                    break;

                case StatusBits.EdgeStatusBit.IPDoor1LocalIn:
                    ret = 2;
                    break;

                case StatusBits.EdgeStatusBit.TamperInput:
                    ret = 5;
                    break;

                case StatusBits.EdgeStatusBit.BoardTamper:
                    ret = 6;
                    break;

                case StatusBits.EdgeStatusBit.LowVoltage:
                    ret = 7;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Maps a V100 status bit to its A2D channel index; bits not listed give -1. The table
        /// skips channel 4, and GetA2DAddressV2000 holds the same mapping.
        /// </summary>
        private static int GetA2DAddressV100(StatusBits.V100StatusBit statusBit)
        {
            var ret = -1;

            switch (statusBit)
            {
                case StatusBits.V100StatusBit.IPDoor1Request:
                    ret = 0;
                    break;

                case StatusBits.V100StatusBit.IPDoor2Reader:
                    ret = 1;
                    break;

                case StatusBits.V100StatusBit.IPDoor1Reader:
                    ret = 2;
                    break;

                case StatusBits.V100StatusBit.IPDoor2Request:
                    ret = 3;
                    break;

                case StatusBits.V100StatusBit.TamperInput:
                    ret = 5;
                    break;

                case StatusBits.V100StatusBit.Aux1Input:
                    ret = 6;
                    break;

                case StatusBits.V100StatusBit.Aux2Input:
                    ret = 7;
                    break;
            }

            return ret;
        }
        /// <summary>
        /// Maps a V1000 status bit to its A2D channel index, using the same channels as
        /// GetA2DAddressV300. The indices agree with the local channel that Initialize picks for
        /// each bit.
        /// </summary>
        private static int GetA2DAddressV1000(StatusBits.V1000StatusBit statusBit)
        {
            var ret = -1;

            switch (statusBit)
            {
                case StatusBits.V1000StatusBit.IPDoor1LocalIn:
                    ret = 0;
                    break;
                case StatusBits.V1000StatusBit.IPDoor2LocalIn:
                    ret = 2;
                    break;
                case StatusBits.V1000StatusBit.TamperInput:
                    ret = 5;
                    break;
                case StatusBits.V1000StatusBit.Aux1Input:
                    ret = 6;
                    break;
                case StatusBits.V1000StatusBit.Aux2Input:
                    ret = 7;
                    break;
            }

            return ret;
        }


        /// <summary>
        /// For V200, the channel is the input number minus 2: Input7 gives 5 and Input25 gives 23.
        /// Bits not listed give -1.
        /// </summary>
        private static int GetA2DAddressV200(StatusBits.V200StatusBit statusBit)
        {
            var ret = -1;

            switch (statusBit)
            {
                case StatusBits.V200StatusBit.Input7:
                    ret = 5;
                    break;

                case StatusBits.V200StatusBit.Input8:
                    ret = 6;
                    break;

                case StatusBits.V200StatusBit.Input9:
                    ret = 7;
                    break;

                case StatusBits.V200StatusBit.Input10:
                    ret = 8;
                    break;

                case StatusBits.V200StatusBit.Input11:
                    ret = 9;
                    break;

                case StatusBits.V200StatusBit.Input12:
                    ret = 10;
                    break;

                case StatusBits.V200StatusBit.Input13:
                    ret = 11;
                    break;

                case StatusBits.V200StatusBit.Input14:
                    ret = 12;
                    break;

                case StatusBits.V200StatusBit.Input15:
                    ret = 13;
                    break;

                case StatusBits.V200StatusBit.Input16:
                    ret = 14;
                    break;

                case StatusBits.V200StatusBit.Input17:
                    ret = 15;
                    break;

                case StatusBits.V200StatusBit.Input18:
                    ret = 16;
                    break;

                case StatusBits.V200StatusBit.Input19:
                    ret = 17;
                    break;

                case StatusBits.V200StatusBit.Input20:
                    ret = 18;
                    break;

                case StatusBits.V200StatusBit.Input21:
                    ret = 19;
                    break;

                case StatusBits.V200StatusBit.Input22:
                    ret = 20;
                    break;

                case StatusBits.V200StatusBit.Input23:
                    ret = 21;
                    break;

                case StatusBits.V200StatusBit.Input24:
                    ret = 22;
                    break;

                case StatusBits.V200StatusBit.Input25:
                    ret = 23;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Same mapping as GetA2DAddressV100: the door request and reader inputs take channels 0 to
        /// 3, and tamper and the two aux inputs take 5 to 7.
        /// </summary>
        private static int GetA2DAddressV2000(StatusBits.V2000StatusBit statusBit)
        {
            var ret = -1;

            switch (statusBit)
            {
                case StatusBits.V2000StatusBit.IPDoor1Request:
                    ret = 0;
                    break;

                case StatusBits.V2000StatusBit.IPDoor2Reader:
                    ret = 1;
                    break;

                case StatusBits.V2000StatusBit.IPDoor1Reader:
                    ret = 2;
                    break;

                case StatusBits.V2000StatusBit.IPDoor2Request:
                    ret = 3;
                    break;

                case StatusBits.V2000StatusBit.TamperInput:
                    ret = 5;
                    break;

                case StatusBits.V2000StatusBit.Aux1Input:
                    ret = 6;
                    break;

                case StatusBits.V2000StatusBit.Aux2Input:
                    ret = 7;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Only two door inputs exist on V300, on channels 0 and 2. Tamper and the aux inputs use 5
        /// to 7, the same as on V100.
        /// </summary>
        private static int GetA2DAddressV300(StatusBits.V300StatusBit statusBit)
        {
            var ret = -1;

            switch (statusBit)
            {
                case StatusBits.V300StatusBit.IPDoor1LocalIn:
                    ret = 0;
                    break;

                case StatusBits.V300StatusBit.IPDoor2LocalIn:
                    ret = 2;
                    break;

                case StatusBits.V300StatusBit.TamperInput:
                    ret = 5;
                    break;

                case StatusBits.V300StatusBit.Aux1Input:
                    ret = 6;
                    break;

                case StatusBits.V300StatusBit.Aux2Input:
                    ret = 7;
                    break;
            }

            return ret;
        }
        #endregion

        #region Callbacks

        /// <summary>
        /// Static entry point registered for NormallyOpen, Supervised and Custom. It forwards to
        /// the instance method only when the changed object is this presenter type.
        /// </summary>
        private static void PropertyADChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var vertXInputInfo = dependencyObject as VertXInputEditorPresenter;

            if (vertXInputInfo != null)
            {
                vertXInputInfo.OnPropertyADChanged();
            }
        }
        #endregion

        #region A2D logic
        /// <summary>
        /// V100_3_1 shares the V100 mapping. A board type not listed here returns -1.
        /// </summary>
        private int ConvertInputIdToA2D(BoardType boardType, int inputId)
        {
            var ret = -1;

            switch (boardType)
            {
                case BoardType.V100:
                case BoardType.V100_3_1:
                    ret = GetA2DAddressV100((StatusBits.V100StatusBit)inputId);
                    break;

                case BoardType.V200:
                    ret = GetA2DAddressV200((StatusBits.V200StatusBit)inputId);
                    break;

                case BoardType.V300:
                    ret = GetA2DAddressV300((StatusBits.V300StatusBit)inputId);
                    break;

                case BoardType.V2000:
                    ret = GetA2DAddressV2000((StatusBits.V2000StatusBit)inputId);
                    break;

                case BoardType.Edge:
                    ret = GetA2DAddressEdge((StatusBits.EdgeStatusBit)inputId);
                    break;
                case BoardType.V1000:
                    ret = GetA2DAddressV1000((StatusBits.V1000StatusBit)inputId);
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Returns false with 0 when the descriptor is not a Descriptor or when it has no cached
        /// value for the channel. The descriptor's error text is discarded.
        /// </summary>
        private bool GetCurrentADValue(BoardType boardType, int interfaceId, int addressA2D, out ushort currentA2DValue)
        {
            currentA2DValue = 0;

            var ret = false;
            var descriptor = DeviceExtensionDescriptor as Descriptor;
            ushort a2dValue;
            string strError;
            if (descriptor != null && descriptor.TryGetADValue(boardType, interfaceId, addressA2D, out a2dValue, out strError))
            {
                currentA2DValue = a2dValue;
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Reads the four stored limits and the disabled flag. V1000 reads byte-sized limits for
        /// the local channel. The other boards need all four EEPROM reads to succeed before any
        /// output changes, and the &amp;&amp; chain stops at the first failure.
        /// </summary>
        private bool GetCurrentSettings(out ushort nHRUL, out ushort nHRLL, out ushort nLRUL, out ushort nLRLL, out bool disabled)
        {
            var ret = false;
            nHRUL = 0;
            nHRLL = 0;
            nLRUL = 0;
            nLRLL = 0;
            disabled = false;
            var descriptor = DeviceExtensionDescriptor as Descriptor;

            if (descriptor == null)
            {
                return false;
            }

            if (m_boardType == BoardType.V1000)
            {
                byte bynHRUL;
                byte bynHRLL;
                byte bynLRUL;
                byte bynLRLL;
                bool bDisabled;
                if (descriptor.TryGetLocalA2DLimits(m_V1000LocalAtoD, out bynHRUL, out bynHRLL, out bynLRUL, out bynLRLL, out bDisabled))
                {
                    nHRUL = bynHRUL;
                    nHRLL = bynHRLL;
                    nLRUL = bynLRUL;
                    nLRLL = bynLRLL;
                    disabled = bDisabled;
                    ret = true;
                }
            }
            else
            {
                ushort tempHRUL;
                ushort tempHRLL;
                ushort tempLRUL;
                ushort tempLRLL;
                string strError;

                if (descriptor.TryGetEEPROMSetting(m_boardType, m_interfaceID, m_addressHRUL, out tempHRUL, out strError) && descriptor.TryGetEEPROMSetting(m_boardType, m_interfaceID, m_addressHRLL, out tempHRLL, out strError) && descriptor.TryGetEEPROMSetting(m_boardType, m_interfaceID, m_addressLRUL, out tempLRUL, out strError) && descriptor.TryGetEEPROMSetting(m_boardType, m_interfaceID, m_addressLRLL, out tempLRLL, out strError))
                {
                    nHRUL = tempHRUL;
                    nHRLL = tempHRLL;
                    nLRUL = tempLRUL;
                    nLRLL = tempLRLL;
                    ret = true;
                }

                // The input counts as disabled only when all four limit addresses report disabled.
                // This is computed even when the limit reads failed, but the method then returns
                // false, and RefreshValues shows the input as enabled.
                disabled = descriptor.GetDisabledInputs(m_boardType, m_interfaceID, m_addressHRUL)
                    && descriptor.GetDisabledInputs(m_boardType, m_interfaceID, m_addressHRLL)
                    && descriptor.GetDisabledInputs(m_boardType, m_interfaceID, m_addressLRUL)
                    && descriptor.GetDisabledInputs(m_boardType, m_interfaceID, m_addressLRLL);
            }


            return ret;
        }
        #endregion

        #region Address fetcher

        /// <summary>
        /// Sets the debounce address together with the matching maximum, which equals 255 times the
        /// step that GetDebounce uses for the board. A board type not listed leaves both unchanged.
        /// </summary>
        private void GetDebounceAddress()
        {
            switch (m_boardType)
            {
                case BoardType.V100:
                case BoardType.V100_3_1:
                    GetDebounceV100();
                    MaximumDebounceValue = 2040; // 255 * 8.
                    break;

                case BoardType.V200:
                    GetDebounceV200();
                    MaximumDebounceValue = 6120; // 255 * 24.
                    break;

                case BoardType.V300:
                    GetDebounceV300();
                    MaximumDebounceValue = 2040; // 255 * 8.
                    break;

                case BoardType.V2000:
                    GetDebounceV2000();
                    MaximumDebounceValue = 2040; // 255 * 8.
                    break;

                case BoardType.Edge:
                    GetDebounceEdge();
                    MaximumDebounceValue = 2040; // 255 * 8.
                    break;

                case BoardType.V1000:
                    GetDebounceV1000();
                    MaximumDebounceValue = 2040; // 255 * 8.
                    break;
            }
        }

        /// <summary>
        /// These values are found in the HID VertX Datasheets, specifically in the EEPROM maps.
        /// </summary>
        private void GetDebounceEdge()
        {
            // A status bit not listed leaves m_addressDebounce as it was. The addresses fall in
            // the same 30696 to 30703 range as on V100.
            switch ((StatusBits.EdgeStatusBit)m_inputID)
            {
                case StatusBits.EdgeStatusBit.TamperInput:     m_addressDebounce = 30701; break;
                case StatusBits.EdgeStatusBit.BoardTamper:     m_addressDebounce = 30702; break;
                case StatusBits.EdgeStatusBit.LowVoltage:      m_addressDebounce = 30703; break;
                case StatusBits.EdgeStatusBit.IPDoor1LocalIn: m_addressDebounce = 30698; break;
                case StatusBits.EdgeStatusBit.Aux1Input:     m_addressDebounce = 30696; break;
            }
        }

        /// <summary>
        /// Seven inputs in the range 30696 to 30703, with 30700 not used. GetDebounceV2000 holds
        /// the identical table.
        /// </summary>
        private void GetDebounceV100()
        {
            switch ((StatusBits.V100StatusBit)m_inputID)
            {
                case StatusBits.V100StatusBit.TamperInput:     m_addressDebounce = 30701; break;
                case StatusBits.V100StatusBit.Aux1Input:       m_addressDebounce = 30702; break;
                case StatusBits.V100StatusBit.Aux2Input:       m_addressDebounce = 30703; break;
                case StatusBits.V100StatusBit.IPDoor1Reader:   m_addressDebounce = 30698; break;
                case StatusBits.V100StatusBit.IPDoor1Request: m_addressDebounce = 30696; break;
                case StatusBits.V100StatusBit.IPDoor2Request: m_addressDebounce = 30699; break;
                case StatusBits.V100StatusBit.IPDoor2Reader:  m_addressDebounce = 30697; break;
            }
        }
        /// <summary>
        /// Nothing is set here: on V1000, GetDebounce and SetDebounce go through the local A2D
        /// channel and never read m_addressDebounce.
        /// </summary>
        private void GetDebounceV1000()
        {
        }
        /// <summary>
        /// On V200 the address is 30694 plus the input number, so Input7 maps to 30701 and Input25
        /// to 30719.
        /// </summary>
        private void GetDebounceV200()
        {
            switch ((StatusBits.V200StatusBit)m_inputID)
            {
                case StatusBits.V200StatusBit.Input7:  m_addressDebounce = 30701; break;
                case StatusBits.V200StatusBit.Input8: m_addressDebounce = 30702; break;
                case StatusBits.V200StatusBit.Input9:   m_addressDebounce = 30703; break;
                case StatusBits.V200StatusBit.Input10: m_addressDebounce = 30704; break;
                case StatusBits.V200StatusBit.Input11: m_addressDebounce = 30705; break;
                case StatusBits.V200StatusBit.Input12: m_addressDebounce = 30706; break;
                case StatusBits.V200StatusBit.Input13: m_addressDebounce = 30707; break;
                case StatusBits.V200StatusBit.Input14: m_addressDebounce = 30708; break;
                case StatusBits.V200StatusBit.Input15: m_addressDebounce = 30709; break;
                case StatusBits.V200StatusBit.Input16: m_addressDebounce = 30710; break;
                case StatusBits.V200StatusBit.Input17: m_addressDebounce = 30711; break;
                case StatusBits.V200StatusBit.Input18: m_addressDebounce = 30712; break;
                case StatusBits.V200StatusBit.Input19: m_addressDebounce = 30713; break;
                case StatusBits.V200StatusBit.Input20: m_addressDebounce = 30714; break;
                case StatusBits.V200StatusBit.Input21: m_addressDebounce = 30715; break;
                case StatusBits.V200StatusBit.Input22: m_addressDebounce = 30716; break;
                case StatusBits.V200StatusBit.Input23: m_addressDebounce = 30717; break;
                case StatusBits.V200StatusBit.Input24: m_addressDebounce = 30718; break;
                case StatusBits.V200StatusBit.Input25: m_addressDebounce = 30719; break;
            }
        }

        /// <summary>
        /// Identical to the V100 table, input by input.
        /// </summary>
        private void GetDebounceV2000()
        {
            switch ((StatusBits.V2000StatusBit)m_inputID)
            {
                case StatusBits.V2000StatusBit.TamperInput:     m_addressDebounce = 30701; break;
                case StatusBits.V2000StatusBit.Aux1Input:       m_addressDebounce = 30702; break;
                case StatusBits.V2000StatusBit.Aux2Input:       m_addressDebounce = 30703; break;
                case StatusBits.V2000StatusBit.IPDoor1Reader:   m_addressDebounce = 30698; break;
                case StatusBits.V2000StatusBit.IPDoor1Request: m_addressDebounce = 30696; break;
                case StatusBits.V2000StatusBit.IPDoor2Request: m_addressDebounce = 30699; break;
                case StatusBits.V2000StatusBit.IPDoor2Reader:  m_addressDebounce = 30697; break;
            }
        }

        /// <summary>
        /// Only the two door inputs differ from V100: IPDoor1LocalIn uses 30696 and IPDoor2LocalIn
        /// uses 30698.
        /// </summary>
        private void GetDebounceV300()
        {
            switch ((StatusBits.V300StatusBit)m_inputID)
            {
                case StatusBits.V300StatusBit.TamperInput:    m_addressDebounce = 30701; break;
                case StatusBits.V300StatusBit.Aux1Input:      m_addressDebounce = 30702; break;
                case StatusBits.V300StatusBit.Aux2Input:      m_addressDebounce = 30703; break;
                case StatusBits.V300StatusBit.IPDoor1LocalIn: m_addressDebounce = 30696; break;
                case StatusBits.V300StatusBit.IPDoor2LocalIn:  m_addressDebounce = 30698; break;
            }
        }

        /// <summary>
        /// V100_3_1 uses the V100 addresses. A board type not listed leaves all four addresses
        /// unchanged.
        /// </summary>
        private void GetLimitsAddress()
        {
            switch (m_boardType)
            {
                case BoardType.V100:
                    GetLimitsV100();
                    break;

                case BoardType.V200:
                    GetLimitsV200();
                    break;

                case BoardType.V300:
                    GetLimitsV300();
                    break;

                case BoardType.V2000:
                    GetLimitsV2000();
                    break;

                case BoardType.Edge:
                    GetLimitsEdge();
                    break;

                case BoardType.V100_3_1:
                    GetLimitsV100();
                    break;

                case BoardType.V1000:
                    GetLimitsV1000();
                    break;
            }
        }

        /// <summary>
        /// These values are found in the HID VertX Datasheets, specifically in the EEPROM maps.
        /// Do not touch unless you know what you are doing or you might
        /// affect the devices stability.
        /// </summary>
        private void GetLimitsEdge()
        {
            // HRUL, HRLL, LRUL, LRLL
            switch ((StatusBits.EdgeStatusBit)m_inputID)
            {
                // Edge reuses V100 address blocks by position: TamperInput, BoardTamper and
                // LowVoltage take the V100 tamper, Aux1 and Aux2 blocks. The two remaining inputs
                // take the blocks at 30491 and 30481.
                case StatusBits.EdgeStatusBit.TamperInput: 
                    m_addressHRUL = 30506; m_addressHRLL = 30507; m_addressLRUL = 30508; m_addressLRLL = 30509; 
                    break;
                case StatusBits.EdgeStatusBit.BoardTamper:
                    m_addressHRUL = 30511; m_addressHRLL = 30512; m_addressLRUL = 30513; m_addressLRLL = 30514; 
                    break;
                case StatusBits.EdgeStatusBit.LowVoltage: 
                    m_addressHRUL = 30516; m_addressHRLL = 30517; m_addressLRUL = 30518; m_addressLRLL = 30519; 
                    break;
                case StatusBits.EdgeStatusBit.IPDoor1LocalIn:      
                    m_addressHRUL = 30491; m_addressHRLL = 30492; m_addressLRUL = 30493; m_addressLRLL = 30494; 
                    break;
                case StatusBits.EdgeStatusBit.Aux1Input: 
                    m_addressHRUL = 30481; m_addressHRLL = 30482; m_addressLRUL = 30483; m_addressLRLL = 30484; 
                    break;
            }
        }

        /// <summary>
        /// Each input's block starts five addresses after the previous one, from 30481 to 30516,
        /// and holds its four limits in its first four addresses.
        /// </summary>
        private void GetLimitsV100()
        {
            switch ((StatusBits.V100StatusBit)m_inputID)
            {
                case StatusBits.V100StatusBit.TamperInput:     m_addressHRUL = 30506; m_addressHRLL = 30507; m_addressLRUL = 30508; m_addressLRLL = 30509; break;
                case StatusBits.V100StatusBit.Aux1Input:       m_addressHRUL = 30511; m_addressHRLL = 30512; m_addressLRUL = 30513; m_addressLRLL = 30514; break;
                case StatusBits.V100StatusBit.Aux2Input:       m_addressHRUL = 30516; m_addressHRLL = 30517; m_addressLRUL = 30518; m_addressLRLL = 30519; break;
                case StatusBits.V100StatusBit.IPDoor1Reader:   m_addressHRUL = 30491; m_addressHRLL = 30492; m_addressLRUL = 30493; m_addressLRLL = 30494; break;
                case StatusBits.V100StatusBit.IPDoor1Request:  m_addressHRUL = 30481; m_addressHRLL = 30482; m_addressLRUL = 30483; m_addressLRLL = 30484; break;
                case StatusBits.V100StatusBit.IPDoor2Request:  m_addressHRUL = 30496; m_addressHRLL = 30497; m_addressLRUL = 30498; m_addressLRLL = 30499; break;
                case StatusBits.V100StatusBit.IPDoor2Reader:   m_addressHRUL = 30486; m_addressHRLL = 30487; m_addressLRUL = 30488; m_addressLRLL = 30489; break;
            }
        }

        /// <summary>
        /// Nothing is set here: on V1000, GetCurrentSettings and SetNewSettings use
        /// m_V1000LocalAtoD rather than the limit addresses.
        /// </summary>
        private void GetLimitsV1000()
        {
        }
        /// <summary>
        /// Input7 to Input9 use the same blocks as the V100 tamper and aux inputs. From Input10 on,
        /// HRUL is 30721 + 5 × (n − 10), so Input25 starts at 30796.
        /// </summary>
        private void GetLimitsV200()
        {
            switch ((StatusBits.V200StatusBit)m_inputID)
            {
                case StatusBits.V200StatusBit.Input7:  m_addressHRUL = 30506; m_addressHRLL = 30507; m_addressLRUL = 30508; m_addressLRLL = 30509; break;
                case StatusBits.V200StatusBit.Input8:  m_addressHRUL = 30511; m_addressHRLL = 30512; m_addressLRUL = 30513; m_addressLRLL = 30514; break;
                case StatusBits.V200StatusBit.Input9:  m_addressHRUL = 30516; m_addressHRLL = 30517; m_addressLRUL = 30518; m_addressLRLL = 30519; break;
                case StatusBits.V200StatusBit.Input10: m_addressHRUL = 30721; m_addressHRLL = 30722; m_addressLRUL = 30723; m_addressLRLL = 30724; break;
                case StatusBits.V200StatusBit.Input11: m_addressHRUL = 30726; m_addressHRLL = 30727; m_addressLRUL = 30728; m_addressLRLL = 30729; break;
                case StatusBits.V200StatusBit.Input12: m_addressHRUL = 30731; m_addressHRLL = 30732; m_addressLRUL = 30733; m_addressLRLL = 30734; break;
                case StatusBits.V200StatusBit.Input13: m_addressHRUL = 30736; m_addressHRLL = 30737; m_addressLRUL = 30738; m_addressLRLL = 30739; break;
                case StatusBits.V200StatusBit.Input14: m_addressHRUL = 30741; m_addressHRLL = 30742; m_addressLRUL = 30743; m_addressLRLL = 30744; break;
                case StatusBits.V200StatusBit.Input15: m_addressHRUL = 30746; m_addressHRLL = 30747; m_addressLRUL = 30748; m_addressLRLL = 30749; break;
                case StatusBits.V200StatusBit.Input16: m_addressHRUL = 30751; m_addressHRLL = 30752; m_addressLRUL = 30753; m_addressLRLL = 30754; break;
                case StatusBits.V200StatusBit.Input17: m_addressHRUL = 30756; m_addressHRLL = 30757; m_addressLRUL = 30758; m_addressLRLL = 30759; break;
                case StatusBits.V200StatusBit.Input18: m_addressHRUL = 30761; m_addressHRLL = 30762; m_addressLRUL = 30763; m_addressLRLL = 30764; break;
                case StatusBits.V200StatusBit.Input19: m_addressHRUL = 30766; m_addressHRLL = 30767; m_addressLRUL = 30768; m_addressLRLL = 30769; break;
                case StatusBits.V200StatusBit.Input20: m_addressHRUL = 30771; m_addressHRLL = 30772; m_addressLRUL = 30773; m_addressLRLL = 30774; break;
                case StatusBits.V200StatusBit.Input21: m_addressHRUL = 30776; m_addressHRLL = 30777; m_addressLRUL = 30778; m_addressLRLL = 30779; break;
                case StatusBits.V200StatusBit.Input22: m_addressHRUL = 30781; m_addressHRLL = 30782; m_addressLRUL = 30783; m_addressLRLL = 30784; break;
                case StatusBits.V200StatusBit.Input23: m_addressHRUL = 30786; m_addressHRLL = 30787; m_addressLRUL = 30788; m_addressLRLL = 30789; break;
                case StatusBits.V200StatusBit.Input24: m_addressHRUL = 30791; m_addressHRLL = 30792; m_addressLRUL = 30793; m_addressLRLL = 30794; break;
                case StatusBits.V200StatusBit.Input25: m_addressHRUL = 30796; m_addressHRLL = 30797; m_addressLRUL = 30798; m_addressLRLL = 30799; break;
            }
        }

        /// <summary>
        /// Same addresses as V100, input by input.
        /// </summary>
        private void GetLimitsV2000()
        {
            switch ((StatusBits.V2000StatusBit)m_inputID)
            {
                case StatusBits.V2000StatusBit.TamperInput:     m_addressHRUL = 30506; m_addressHRLL = 30507; m_addressLRUL = 30508; m_addressLRLL = 30509; break;
                case StatusBits.V2000StatusBit.Aux1Input:       m_addressHRUL = 30511; m_addressHRLL = 30512; m_addressLRUL = 30513; m_addressLRLL = 30514; break;
                case StatusBits.V2000StatusBit.Aux2Input:       m_addressHRUL = 30516; m_addressHRLL = 30517; m_addressLRUL = 30518; m_addressLRLL = 30519; break;
                case StatusBits.V2000StatusBit.IPDoor1Reader:   m_addressHRUL = 30491; m_addressHRLL = 30492; m_addressLRUL = 30493; m_addressLRLL = 30494; break;
                case StatusBits.V2000StatusBit.IPDoor1Request:  m_addressHRUL = 30481; m_addressHRLL = 30482; m_addressLRUL = 30483; m_addressLRLL = 30484; break;
                case StatusBits.V2000StatusBit.IPDoor2Request:  m_addressHRUL = 30496; m_addressHRLL = 30497; m_addressLRUL = 30498; m_addressLRLL = 30499; break;
                case StatusBits.V2000StatusBit.IPDoor2Reader:   m_addressHRUL = 30486; m_addressHRLL = 30487; m_addressLRUL = 30488; m_addressLRLL = 30489; break;
            }
        }

        /// <summary>
        /// Same tamper and aux blocks as V100; the two door inputs take the blocks at 30481 and
        /// 30491.
        /// </summary>
        private void GetLimitsV300()
        {
            switch ((StatusBits.V300StatusBit)m_inputID)
            {
                case StatusBits.V300StatusBit.TamperInput:    m_addressHRUL = 30506; m_addressHRLL = 30507; m_addressLRUL = 30508; m_addressLRLL = 30509; break;
                case StatusBits.V300StatusBit.Aux1Input:      m_addressHRUL = 30511; m_addressHRLL = 30512; m_addressLRUL = 30513; m_addressLRLL = 30514; break;
                case StatusBits.V300StatusBit.Aux2Input:      m_addressHRUL = 30516; m_addressHRLL = 30517; m_addressLRUL = 30518; m_addressLRLL = 30519; break;
                case StatusBits.V300StatusBit.IPDoor1LocalIn: m_addressHRUL = 30481; m_addressHRLL = 30482; m_addressLRUL = 30483; m_addressLRLL = 30484; break;
                case StatusBits.V300StatusBit.IPDoor2LocalIn:  m_addressHRUL = 30491; m_addressHRLL = 30492; m_addressLRUL = 30493; m_addressLRLL = 30494; break;
            }
        }
        #endregion

        #region Values from the unit

        /// <summary>
        /// Sends every queued A2D request as one serialized device-specific action, bracketed by an
        /// event transaction on the proxy. When nothing is queued, nothing is sent, and the queue
        /// is emptied in either case so the next call starts fresh.
        /// </summary>
        private void LaunchADValueQuery()
        {
            if (m_queryADValue.Query.Count > 0)
            {
                string strAction = VertXSpecificActionBuilder.Serialize(m_queryADValue);
                var transaction = Proxy.EventManager.BeginEventTransaction();
                AccessControlUnit.ThrowDeviceSpecificAction(transaction, strAction);
                Proxy.EventManager.EndEventTransaction(transaction);
            }

            m_queryADValue.Query.Clear();
        }

        private void QueueMissingADValue(BoardType boardType, int interfaceId, int address)
        {
            // Converts the address to ushort for the request, pairing it with the board type and
            // interface so the unit knows which board to read.
            m_queryADValue.Query.Add(new QueryADValueAction.InterfaceAndAddress(boardType, interfaceId, (ushort)address));
        }

        /// <summary>
        /// Fetches the unit entity again by GUID and rebuilds DeviceExtensionDescriptor from its
        /// current XML. If the entity is not found, the previous descriptor is kept.
        /// </summary>
        private void RefreshDescriptor()
        {
            var entity = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(AccessControlUnit.EntityGuid);

            if (entity != null)
            {
                DeviceExtensionDescriptor = DeviceExtensionManager.Instance.GetDescriptor(entity.ExtensionType, entity.SpecificExtensionXml);
            }
        }
        #endregion

        #region Debounce

        /// <summary>
        /// Returns the debounce in milliseconds together with the step and the maximum. On V200, a
        /// stored count of 10 gives 10 × 24 = 240 ms with a maximum of 6120; on other boards, the
        /// same count gives 80 ms with a maximum of 2040.
        /// </summary>
        private bool GetDebounce(out int nDebounce, out int nIncrement, out int nMaxValue)
        {
            nDebounce = 0;

            var ret = false;

            // Both out values are set before any read, so callers always get the board's step and
            // maximum, even on failure.
            nIncrement = m_boardType == BoardType.V200 ? 24 : 8;
            nMaxValue = 255 * nIncrement;

            ushort tempDebounce = 0;

            if (m_boardType == BoardType.V1000)
            {
                var descriptor = DeviceExtensionDescriptor as Descriptor;
                byte byDebounce;
                if (descriptor != null && descriptor.TryGetLocalDebounce(m_V1000LocalAtoD, out byDebounce))
                {
                    tempDebounce = byDebounce;
                    ret = true;
                }
            }
            else
            {
                var descriptor = DeviceExtensionDescriptor as Descriptor;
                string strError;

                if (descriptor != null && descriptor.TryGetEEPROMSetting(m_boardType, m_interfaceID, m_addressDebounce, out tempDebounce, out strError))
                {
                    ret = true;
                }
            }

            if (ret)
            {
                nDebounce = tempDebounce * nIncrement;
            }

            return ret;
        }

        private void SetDebounce(int nDebounce)
        {
            // Integer division turns milliseconds back into a count; on V200, 240 / 24 gives 10.
            // Convert.ToByte throws OverflowException when the quotient exceeds 255, so Debounce
            // must not be more than 255 steps.
            var value = m_boardType == BoardType.V200 ? Convert.ToByte(nDebounce / 24) : Convert.ToByte(nDebounce / 8);

            ushort debouceValue = value;

            var descriptor = DeviceExtensionDescriptor as Descriptor;

            if (descriptor != null)
            {
                if (m_boardType == BoardType.V1000)
                {
                    descriptor.SetLocalDebounce(m_V1000LocalAtoD, value);
                }
                else
                {
                    // The final flag is the same parameter that SetNewSettings uses for the
                    // disabled state; here false is passed for the debounce address.
                    descriptor.SetEEPROMSetting(m_boardType, m_interfaceID, m_addressDebounce, debouceValue, false);
                }
            }
        }

        /// <summary>
        /// V1000 writes the four limits and the disabled flag for the local channel in one call,
        /// narrowing each limit to byte. Other boards write each limit to its own EEPROM address
        /// with the same disabled flag, and GetCurrentSettings reads that flag back for each
        /// address.
        /// </summary>
        private void SetNewSettings(ushort nHRUL, ushort nHRLL, ushort nLRUL, ushort nLRLL, bool disabled)
        {
            var descriptor = DeviceExtensionDescriptor as Descriptor;

            if (descriptor != null)
            {
                if (m_boardType == BoardType.V1000)
                {
                    descriptor.SetLocalA2DLimits(m_V1000LocalAtoD, (byte)nHRUL, (byte)nHRLL, (byte)nLRUL,
                                                 (byte)nLRLL, disabled);
                }
                else
                {
                    descriptor.SetEEPROMSetting(m_boardType, m_interfaceID, m_addressHRUL, nHRUL, disabled);
                    descriptor.SetEEPROMSetting(m_boardType, m_interfaceID, m_addressHRLL, nHRLL, disabled);
                    descriptor.SetEEPROMSetting(m_boardType, m_interfaceID, m_addressLRUL, nLRUL, disabled);
                    descriptor.SetEEPROMSetting(m_boardType, m_interfaceID, m_addressLRLL, nLRLL, disabled);
                }
            }
        }

        #endregion Debounce

        /// <summary>
        /// Does nothing when there is no proxy. Each call adds another handler, so it is paired
        /// with the unsubscribe in CloseDlg or ShowDialog.
        /// </summary>
        private void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
            }
        }

        /// <summary>
        /// Does nothing when there is no proxy.
        /// </summary>
        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
            }
        }

        //
        // Private class AtoDLimit.
        //
        private class AtoDLimit
        {
            // Constants.
            public const int NC_NOTSUPERVISED = 0;
            /// <summary>
            /// Row indices into every default table. The switch in RefreshValues and the lookup in
            /// OnPropertyADChanged both rely on each table keeping its rows in this order.
            /// </summary>
            public const int NO_NOTSUPERVISED = 1;
            public const int NC_4STATESUPERVISED = 2;
            public const int NO_4STATESUPERVISED = 3;

            /// <summary>
            /// Set only in the constructor, so a row cannot change after the tables that hold it
            /// are built.
            /// </summary>
            private readonly ushort m_HRUL;
            private readonly ushort m_HRLL;
            private readonly ushort m_LRUL;
            private readonly ushort m_LRLL;

            // Public properties.

            public ushort HRUL
            {
                get { return m_HRUL; }
            }

            public ushort HRLL
            {
                get { return m_HRLL; }
            }

            public ushort LRUL
            {
                get { return m_LRUL; }
            }

            public ushort LRLL
            {
                get { return m_LRLL; }
            }

            /// <summary>
            /// Arguments follow the same order as the EEPROM address blocks: HRUL, HRLL, LRUL,
            /// LRLL.
            /// </summary>
            public AtoDLimit(ushort hrul, ushort hrll, ushort lrul, ushort lrll)
            {
                m_HRUL = hrul;
                m_HRLL = hrll;
                m_LRUL = lrul;
                m_LRLL = lrll;
            }

            // These values were taken from a PROM-- not to be altered.

            public static AtoDLimit[] GetDefaults(BoardType boardType, int statusBit)
            {
                // This switch and every per-board helper throw ArgumentOutOfRangeException for
                // cases they do not handle. The catch turns any of them into null, which both
                // callers treat as having no defaults.
                try
                {
                    switch (boardType)
                    {
                        case BoardType.V100:
                        case BoardType.V100_3_1:
                            return GetDefaultsForV100((StatusBits.V100StatusBit)statusBit);
                        case BoardType.V200:
                            return GetDefaultsForV200((StatusBits.V200StatusBit)statusBit);
                        case BoardType.V300:
                            return GetDefaultsForV300((StatusBits.V300StatusBit)statusBit);
                        case BoardType.V1000:
                            return GetDefaultsForV1000((StatusBits.V1000StatusBit)statusBit);
                        case BoardType.V2000:
                            return GetDefaultsForV2000((StatusBits.V2000StatusBit)statusBit);
                        case BoardType.Edge:
                            return GetDefaultsForEdge((StatusBits.EdgeStatusBit)statusBit);
                        default:
                            throw new ArgumentOutOfRangeException(nameof(boardType), "Unexpected board type while getting default A/D limits");
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    return null;
                }
            }
           

            // Hardware Ranges for V300.
            // NC no supervision:	&H0,&H5F,&HC0,&HBF
            // NO no supervision:	&HC0,&HBF,&H0,&H5F
            // NC supervision:		&H8F,&H0,&HFF,&H90
            // NO supervision:		&HC4,&H9F,&HD7,&HC5
            // NO Ternary no tamper (37k Ohms)  :	&HC4&H9F&HD7&HC5
            // NC Ternary no tamper (27k Ohms)	:	&H8F&H90&HFF&H0
            // Nominal NC Ternaty tamper (25.5k):	&H71&H5F&H8E&H73
            // NO Ternary tamper (38.25k)	 :		&HC2&H9F&HD4&HC3

            #region Arrays

            #region ADLimits_V100_AlarmInput
            private static readonly AtoDLimit[] ADLimits_V100_AlarmInput =
            {
                new AtoDLimit(0xC0, 0x00, 0xFF, 0xC1),
                new AtoDLimit(0xFF, 0xC1, 0xC0, 0x00),

                new AtoDLimit(0xCC, 0xA1, 0xE8, 0xCD),
                new AtoDLimit(0xE8, 0xCD, 0xCC, 0xA1)
            };
            #endregion

            #region ADLimits_V100_DoorSwitch
            /// <summary>
            /// In each pair of rows, 0 with 1 and 2 with 3, the NO row is the NC row with its
            /// high-range and low-range pairs swapped.
            /// </summary>
            private static readonly AtoDLimit[] ADLimits_V100_DoorSwitch =
            {
                new AtoDLimit(0xC4, 0, 0xFF, 0xC5),
                new AtoDLimit(0xFF, 0xC5, 0xC4, 0),

                new AtoDLimit(0xC4, 0x9F, 0xD7, 0xC5),
                new AtoDLimit(0xD7, 0xC5, 0xC4, 0x9F)

            };
            #endregion

            #region ADLimits_V100_RexSwitch
            // Same values as for Door Switch.  Seperate for clarity
            private static readonly AtoDLimit[] ADLimits_V100_RexSwitch = ADLimits_V100_DoorSwitch;


            #endregion

            #region ADLimits_V200_AlarmInput
            /// <summary>
            /// Refers to the same array instance as the V100 alarm table; the rows are not copied.
            /// </summary>
            private static readonly AtoDLimit[] ADLimits_V200_AlarmInput = ADLimits_V100_AlarmInput;
            #endregion

            #region ADLimits_V200_InputPoint
            /// <summary>
            /// Rows 0 and 1 are mirror images of each other, with their pairs swapped, while rows 2
            /// and 3 hold different values.
            /// </summary>
            private static readonly AtoDLimit[] ADLimits_V200_InputPoint =
            {
                new AtoDLimit(0x80, 0x0, 0xFF, 0x81),
                new AtoDLimit(0xFF, 0x81, 0x80, 0x0),
                
                new AtoDLimit(0x83, 0x76, 0xAC, 0x9B),
                new AtoDLimit(0xAF, 0x9E, 0x84, 0x77)              
            
            };
            #endregion

            #region ADLimits_V300_AlarmInput
            /// <summary>
            /// Same array instance as the V100 alarm table.
            /// </summary>
            private static readonly AtoDLimit[] ADLimits_V300_AlarmInput = ADLimits_V100_AlarmInput;
            #endregion

            #region ADLimits_V300_InputPoint
            /// <summary>
            /// As in the V100 door table, each NO row swaps the high-range and low-range pairs of
            /// the NC row before it.
            /// </summary>
            private static readonly AtoDLimit[] ADLimits_V300_InputPoint =
            {
                new AtoDLimit(0x8F, 0x0, 0xFF, 0x90),
                new AtoDLimit(0xFF, 0x90, 0x8F, 0x0),
                new AtoDLimit(0xC4, 0x9F, 0xD7, 0xC5),
                new AtoDLimit(0xD7, 0xC5, 0xC4, 0x9F)
            };

            #endregion

            #region ADLimits_V1000_AlarmInput
            /// <summary>
            /// Rows 0 and 1 split at 0x7F/0x80, where the V200 input-point table splits at
            /// 0x80/0x81. Rows 2 and 3 hold the same values as that table.
            /// </summary>
            private static readonly AtoDLimit[] ADLimits_V1000_AlarmInput =
            {
                new AtoDLimit(0x7F, 0x0, 0xFF, 0x80),
                new AtoDLimit(0xFF, 0x80, 0x7F, 0x0),
                new AtoDLimit(0x83, 0x76, 0xAC, 0x9B), //Calc Values same as V200
                new AtoDLimit(0xAF, 0x9E, 0x84, 0x77)

            };
            #endregion

            #region ADLimits_V1000_InputPoint
            /// <summary>
            /// Same array instance as the V200 input-point table.
            /// </summary>
            private static readonly AtoDLimit[] ADLimits_V1000_InputPoint = ADLimits_V200_InputPoint;
            #endregion

            #region ADLimits_V2000_AlarmInput
            /// <summary>
            /// V2000 uses the V100 alarm array directly, and its door and rex tables below do the
            /// same.
            /// </summary>
            private static readonly AtoDLimit[] ADLimits_V2000_AlarmInput = ADLimits_V100_AlarmInput;
            #endregion

            #region ADLimits_V2000_DoorSwitch
            /// <summary>
            /// Same instance as ADLimits_V100_DoorSwitch, which the rex tables also point to.
            /// </summary>
            private static readonly AtoDLimit[] ADLimits_V2000_DoorSwitch = ADLimits_V100_DoorSwitch;

            #endregion

            #region ADLimits_V2000_RexSwitch
            // Same values as for Door Switch.  Seperate for clarity
            private static readonly AtoDLimit[] ADLimits_V2000_RexSwitch = ADLimits_V100_RexSwitch;


            #endregion

            #region ADLimits_Edge_AlarmInput
            /// <summary>
            /// Edge tables are also aliases of the V100 arrays, so every Edge default equals the
            /// V100 default for the matching role.
            /// </summary>
            private static readonly AtoDLimit[] ADLimits_Edge_AlarmInput = ADLimits_V100_AlarmInput;
            #endregion

            #region ADLimits_Edge_DoorSwitch
            /// <summary>
            /// Same array instance as ADLimits_V100_DoorSwitch.
            /// </summary>
            private static readonly AtoDLimit[] ADLimits_Edge_DoorSwitch = ADLimits_V100_DoorSwitch;

            #endregion

            #region ADLimits_Edge_RexSwitch
            // Same values as for Door Switch.  Seperate for clarity
            private static readonly AtoDLimit[] ADLimits_Edge_RexSwitch = ADLimits_V100_RexSwitch;
            #endregion
            #endregion Arrays


            /// <summary>
            /// The three alarm-type bits share the alarm table. The door and rex tables are one
            /// V100 array, so IPDoor1LocalIn and Aux1Input get identical defaults. Any other bit
            /// throws, and GetDefaults turns that into null.
            /// </summary>
            private static AtoDLimit[] GetDefaultsForEdge(StatusBits.EdgeStatusBit statusBit)
            {
                switch (statusBit)
                {
                    case StatusBits.EdgeStatusBit.TamperInput:
                    case StatusBits.EdgeStatusBit.BoardTamper:
                    case StatusBits.EdgeStatusBit.LowVoltage:
                        return ADLimits_Edge_AlarmInput;

                    case StatusBits.EdgeStatusBit.IPDoor1LocalIn:
                        return ADLimits_Edge_DoorSwitch;

                    case StatusBits.EdgeStatusBit.Aux1Input:
                        return ADLimits_Edge_RexSwitch;
                    default:
                        throw new  ArgumentOutOfRangeException(nameof(statusBit));
                }
            }

            /// <summary>
            /// Reader inputs take the door-switch table and request inputs take the rex table,
            /// which is the same array. Any other bit throws.
            /// </summary>
            private static AtoDLimit[] GetDefaultsForV100(StatusBits.V100StatusBit statusBit)
            {
                switch (statusBit)
                {
                    case StatusBits.V100StatusBit.TamperInput:
                    case StatusBits.V100StatusBit.Aux1Input:
                    case StatusBits.V100StatusBit.Aux2Input:
                        return ADLimits_V100_AlarmInput;

                    case StatusBits.V100StatusBit.IPDoor1Reader:
                    case StatusBits.V100StatusBit.IPDoor2Reader:
                        return ADLimits_V100_DoorSwitch;

                    case StatusBits.V100StatusBit.IPDoor1Request:
                    case StatusBits.V100StatusBit.IPDoor2Request:
                        return ADLimits_V100_RexSwitch;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(statusBit));
                }
            }

            /// <summary>
            /// The split matches the address tables: Input7 to Input9 use the alarm defaults, and
            /// Input10 to Input25 use the input-point defaults.
            /// </summary>
            private static AtoDLimit[] GetDefaultsForV200(StatusBits.V200StatusBit statusBit)
            {
                switch (statusBit)
                {
                    case StatusBits.V200StatusBit.Input7:
                    case StatusBits.V200StatusBit.Input8:
                    case StatusBits.V200StatusBit.Input9:
                        return ADLimits_V200_AlarmInput;

                    case StatusBits.V200StatusBit.Input10:
                    case StatusBits.V200StatusBit.Input11:
                    case StatusBits.V200StatusBit.Input12:
                    case StatusBits.V200StatusBit.Input13:
                    case StatusBits.V200StatusBit.Input14:
                    case StatusBits.V200StatusBit.Input15:
                    case StatusBits.V200StatusBit.Input16:
                    case StatusBits.V200StatusBit.Input17:
                    case StatusBits.V200StatusBit.Input18:
                    case StatusBits.V200StatusBit.Input19:
                    case StatusBits.V200StatusBit.Input20:
                    case StatusBits.V200StatusBit.Input21:
                    case StatusBits.V200StatusBit.Input22:
                    case StatusBits.V200StatusBit.Input23:
                    case StatusBits.V200StatusBit.Input24:
                    case StatusBits.V200StatusBit.Input25:
                        return ADLimits_V200_InputPoint;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(statusBit));
                }
            }

            /// <summary>
            /// The two door inputs use the V300 input-point table. Tamper and both aux inputs use
            /// the alarm table shared with V100.
            /// </summary>
            private static AtoDLimit[] GetDefaultsForV300(StatusBits.V300StatusBit statusBit)
            {
                switch (statusBit)
                {
                    case StatusBits.V300StatusBit.TamperInput:
                    case StatusBits.V300StatusBit.Aux1Input:
                    case StatusBits.V300StatusBit.Aux2Input:
                        return ADLimits_V300_AlarmInput;

                    case StatusBits.V300StatusBit.IPDoor1LocalIn:
                    case StatusBits.V300StatusBit.IPDoor2LocalIn:
                        return ADLimits_V300_InputPoint;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(statusBit));
                }
            }

            /// <summary>
            /// The two local door inputs share the V200 input-point array. Tamper and aux inputs
            /// use V1000's own alarm table.
            /// </summary>
            private static AtoDLimit[] GetDefaultsForV1000(StatusBits.V1000StatusBit statusBit)
            {
                switch (statusBit)
                {
                    case StatusBits.V1000StatusBit.TamperInput:
                    case StatusBits.V1000StatusBit.Aux1Input:
                    case StatusBits.V1000StatusBit.Aux2Input:
                        return ADLimits_V1000_AlarmInput;

                    case StatusBits.V1000StatusBit.IPDoor1LocalIn:
                    case StatusBits.V1000StatusBit.IPDoor2LocalIn:
                        return ADLimits_V1000_InputPoint;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(statusBit));
                }
            }

            /// <summary>
            /// Same grouping as V100. Every table returned here is a V100 array, so V2000 defaults
            /// match V100 input by input.
            /// </summary>
            private static AtoDLimit[] GetDefaultsForV2000(StatusBits.V2000StatusBit statusBit)
            {
                switch (statusBit)
                {
                    case StatusBits.V2000StatusBit.TamperInput:
                    case StatusBits.V2000StatusBit.Aux1Input:
                    case StatusBits.V2000StatusBit.Aux2Input:
                        return ADLimits_V2000_AlarmInput;

                    case StatusBits.V2000StatusBit.IPDoor1Reader:
                    case StatusBits.V2000StatusBit.IPDoor2Reader:
                        return ADLimits_V2000_DoorSwitch;

                    case StatusBits.V2000StatusBit.IPDoor1Request:
                    case StatusBits.V2000StatusBit.IPDoor2Request:
                        return ADLimits_V2000_RexSwitch;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(statusBit));
                }
            }
        }
    }
}
