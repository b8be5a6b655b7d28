/*
 * Edits one reader's Mercury-specific settings as WPF dependency properties. RefreshData loads
 * them from the reader descriptor's specific XML, and SaveData writes them back as a newly
 * serialized MercuryReaderSpecificXml. Seven static templates each pair a MercuryReaderType with a
 * full set of settings. Picking a type copies its template onto the properties, while changing one
 * setting looks for a template that matches and otherwise falls back to Custom. The shared
 * SMCReaderEditorPresenter gates both directions through InitializationCompleted, and its
 * m_refreshing flag is raised while a template is copied so the half-copied state is not matched
 * again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Lantedor.AccessControl.Common.Descriptors;
using Lantedor.AccessControl.Common.Enumerations;
using Lantedor.AccessControl.Common.Interfaces;
using Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs;
using Lantedor.AccessControl.Windows.Controls.Messages;
using Lantedor.Platform.Resources.Provider;
using Lantedor.Sdk.Resources;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule.Mercury;

namespace Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs.SMC.SpecificReaderSettings
{
    public partial class MercuryReaderSettings : ISpecificSettings
    {
        /// <summary>
        /// Source of the stored SpecificXmlInfo read by RefreshData; SaveData does not write
        /// through this field but through the descriptor that AlterReaderDescriptor hands its
        /// callback.
        /// </summary>
        private readonly IReader m_readerDescriptor;
        /// <summary>
        /// Lookup list of the static templates, built once by the main constructor. Because
        /// matching stops at the first hit, the order from FillMercuryReaderTemplateList decides
        /// ties. It stays null when the parameterless constructor is used.
        /// </summary>
        private readonly ICollection<ReaderTypeTemplate> m_mercuryReaderTypeTemplates;

        #region Mercury Reader Type Template
        /// <summary>
        /// Differs from every other template in having WiegandPulses set to true.
        /// </summary>
        private readonly static ReaderTypeTemplate s_standardWiegandTemplate = new ReaderTypeTemplate(){KeypadMode = KeypadMode.OffsetAndFourBit, LedDriveMode = LedDriveMode.AnsiWiegand, WiegandPulses = true, TrimZeroBits = false, FormatToNibbleArray = false, AllowBidirectionalMagDecode = false, AllowNorthernMagDecode = false, Casi1WireF2F = false, Supervised = false, InputsComeFromReader = false, MercuryReaderType = MercuryReaderType.StandardWiegand};
        /// <summary>
        /// The only template using KeypadMode.Wiegand, and it also turns on trimming, nibble
        /// formatting, bidirectional decode, supervision and reader inputs.
        /// </summary>
        private readonly static ReaderTypeTemplate s_standardMagstripeTemplate = new ReaderTypeTemplate(){KeypadMode = KeypadMode.Wiegand, LedDriveMode = LedDriveMode.AnsiWiegand, WiegandPulses = false, TrimZeroBits = true, FormatToNibbleArray = true, AllowBidirectionalMagDecode = true, AllowNorthernMagDecode = false, Casi1WireF2F = false, Supervised = true, InputsComeFromReader = true, MercuryReaderType = MercuryReaderType.StandardMagstripe};
        /// <summary>
        /// Uses LedDriveMode.custom and leaves every flag false, so it differs from the secured
        /// OSDP template in its LED mode and its OSDP2 fields.
        /// </summary>
        private readonly static ReaderTypeTemplate s_standardOSDPTemplate = new ReaderTypeTemplate(){KeypadMode = KeypadMode.OffsetAndFourBit, LedDriveMode = LedDriveMode.custom, WiegandPulses = false, TrimZeroBits = false, FormatToNibbleArray = false, AllowBidirectionalMagDecode = false, AllowNorthernMagDecode = false, Casi1WireF2F = false, Supervised = false, InputsComeFromReader = false, MercuryReaderType = MercuryReaderType.StandardOSDP};
        /// <summary>
        /// The only template that fills in the OSDP2 fields (Secured, Tracing, SmartCard, Address,
        /// BaudRate). Its SecureCustom LED mode is the value that makes CustomOSDPSelected true.
        /// </summary>
        private readonly static ReaderTypeTemplate s_standardSecuredOSDPTemplate = new ReaderTypeTemplate(){KeypadMode = KeypadMode.OffsetAndFourBit, LedDriveMode = LedDriveMode.SecureCustom, WiegandPulses = false, TrimZeroBits = false, FormatToNibbleArray = false, AllowBidirectionalMagDecode = false, AllowNorthernMagDecode = false, Casi1WireF2F = false, Supervised = false, InputsComeFromReader = false, MercuryReaderType = MercuryReaderType.StandardOSDP2, Secured = true, Tracing = false, SmartCard = false, Address = 0, BaudRate = AvailableOSDPBaudRates._9600};
        /// <summary>
        /// Base F2F settings: nibble array and Casi1WireF2F on, supervision and reader inputs off.
        /// </summary>
        private readonly static ReaderTypeTemplate s_standardF2FTemplate = new ReaderTypeTemplate(){KeypadMode = KeypadMode.OffsetAndFourBit, LedDriveMode = LedDriveMode.AnsiWiegand, WiegandPulses = false, TrimZeroBits = false, FormatToNibbleArray = true, AllowBidirectionalMagDecode = false, AllowNorthernMagDecode = false, Casi1WireF2F = true, Supervised = false, InputsComeFromReader = false, MercuryReaderType = MercuryReaderType.StandardF2F};
        /// <summary>
        /// Same as the F2F template except that Supervised and InputsComeFromReader are both true.
        /// </summary>
        private readonly static ReaderTypeTemplate s_standardSupervisedF2FTemplate = new ReaderTypeTemplate(){KeypadMode = KeypadMode.OffsetAndFourBit, LedDriveMode = LedDriveMode.AnsiWiegand, WiegandPulses = false, TrimZeroBits = false, FormatToNibbleArray = true, AllowBidirectionalMagDecode = false, AllowNorthernMagDecode = false, Casi1WireF2F = true, Supervised = true, InputsComeFromReader = true, MercuryReaderType = MercuryReaderType.StandardSupervisedF2F};
        /// <summary>
        /// Same as the supervised F2F template except that InputsComeFromReader is false, so the
        /// three F2F templates differ only in those two flags.
        /// </summary>
        private readonly static ReaderTypeTemplate s_supervisedF2FWithoutInputsTemplate = new ReaderTypeTemplate(){KeypadMode = KeypadMode.OffsetAndFourBit, LedDriveMode = LedDriveMode.AnsiWiegand, WiegandPulses = false, TrimZeroBits = false, FormatToNibbleArray = true, AllowBidirectionalMagDecode = false, AllowNorthernMagDecode = false, Casi1WireF2F = true, Supervised = true, InputsComeFromReader = false, MercuryReaderType = MercuryReaderType.SupervisedF2FWithoutInputs};
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Has no change callback. Every other callback reads it without a null check, so it must
        /// be set before any setting changes.
        /// </summary>
        public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register(nameof(Presenter), typeof(SMCReaderEditorPresenter), typeof(MercuryReaderSettings));
        /// <summary>
        /// The metadata default is one dictionary shared by all instances; the main constructor
        /// replaces it with an instance of its own.
        /// </summary>
        public static readonly DependencyProperty AvailableOSDPBaudRatesWithCaptionProperty = DependencyProperty.Register(nameof(AvailableOSDPBaudRatesWithCaption), typeof(Dictionary<AvailableOSDPBaudRates, string>), typeof(MercuryReaderSettings), new PropertyMetadata(new Dictionary<AvailableOSDPBaudRates, string>()));
        /// <summary>
        /// As with the captions, the metadata default collection is shared, and the main
        /// constructor assigns the collection returned for the interface type.
        /// </summary>
        public static readonly DependencyProperty AvailableMercuryReaderTypeProperty = DependencyProperty.Register(nameof(AvailableMercuryReaderType), typeof(ObservableCollection<MercuryReaderType>), typeof(MercuryReaderSettings), new PropertyMetadata(new ObservableCollection<MercuryReaderType>()));
        /// <summary>
        /// Changing the type runs OnMercuryReaderTypePropertyChanged, which copies the matching
        /// template. WPF only raises the callback when the value actually changes, so setting the
        /// same type again does not reapply it.
        /// </summary>
        public static readonly DependencyProperty MercuryReaderTypeProperty = DependencyProperty.Register(nameof(MercuryReaderType), typeof(MercuryReaderType), typeof(MercuryReaderSettings), new PropertyMetadata(MercuryReaderType.StandardWiegand, OnMercuryReaderTypeChangedCallback));
        /// <summary>
        /// KeypadMode and the other properties registered with OnMercurySettingChangedCallback (LED
        /// mode and the eight boolean decode flags) are the ones whose changes re-evaluate the
        /// reader type.
        /// </summary>
        public static readonly DependencyProperty KeypadModeProperty = DependencyProperty.Register(nameof(KeypadMode), typeof(KeypadMode), typeof(MercuryReaderSettings), new PropertyMetadata(KeypadMode.OffsetAndFourBit, OnMercurySettingChangedCallback));
        public static readonly DependencyProperty LedDriveModeProperty = DependencyProperty.Register(nameof(LedDriveMode), typeof(LedDriveMode), typeof(MercuryReaderSettings), new PropertyMetadata(LedDriveMode.AnsiWiegand, OnMercurySettingChangedCallback));
        /// <summary>
        /// Secured, Tracing, SmartCard, Address and BaudRate only notify the presenter. Changing
        /// them never re-evaluates the reader type, and they are not gated on
        /// InitializationCompleted.
        /// </summary>
        public static readonly DependencyProperty SecuredProperty = DependencyProperty.Register(nameof(Secured), typeof(bool), typeof(MercuryReaderSettings), new PropertyMetadata(false, OnMercuryOSDP2SettingsChangedCallback));
        public static readonly DependencyProperty TracingProperty = DependencyProperty.Register(nameof(Tracing), typeof(bool), typeof(MercuryReaderSettings), new PropertyMetadata(false, OnMercuryOSDP2SettingsChangedCallback));
        public static readonly DependencyProperty SmartCardProperty = DependencyProperty.Register(nameof(SmartCard), typeof(bool), typeof(MercuryReaderSettings), new PropertyMetadata(false, OnMercuryOSDP2SettingsChangedCallback));
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(nameof(Address), typeof(int), typeof(MercuryReaderSettings), new PropertyMetadata(0, OnMercuryOSDP2SettingsChangedCallback));
        public static readonly DependencyProperty BaudRateProperty = DependencyProperty.Register(nameof(BaudRate), typeof(AvailableOSDPBaudRates), typeof(MercuryReaderSettings), new PropertyMetadata(AvailableOSDPBaudRates._9600, OnMercuryOSDP2SettingsChangedCallback));
        public static readonly DependencyProperty WiegandPulsesProperty = DependencyProperty.Register(nameof(WiegandPulses), typeof(bool), typeof(MercuryReaderSettings), new PropertyMetadata(false, OnMercurySettingChangedCallback));
        public static readonly DependencyProperty TrimZeroBitsProperty = DependencyProperty.Register(nameof(TrimZeroBits), typeof(bool), typeof(MercuryReaderSettings), new PropertyMetadata(false, OnMercurySettingChangedCallback));
        /// <summary>
        /// Derived state with no callback, recomputed as LedDriveMode == SecureCustom by both
        /// change handlers.
        /// </summary>
        public static readonly DependencyProperty CustomOSDPSelectedProperty = DependencyProperty.Register(nameof(CustomOSDPSelected), typeof(bool), typeof(MercuryReaderSettings), new PropertyMetadata(false));
        /// <summary>
        /// Set without a callback, by the constructor, by RefreshData and by the type-change
        /// handler, from the current reader type and the details toggle.
        /// </summary>
        public static readonly DependencyProperty OSDP2SelectedProperty = DependencyProperty.Register(nameof(OSDP2Selected), typeof(bool), typeof(MercuryReaderSettings), new PropertyMetadata(false));
        public static readonly DependencyProperty FormatToNibbleArrayProperty = DependencyProperty.Register(nameof(FormatToNibbleArray), typeof(bool), typeof(MercuryReaderSettings), new PropertyMetadata(false, OnMercurySettingChangedCallback));
        public static readonly DependencyProperty AllowBidirectionalMagDecodeProperty = DependencyProperty.Register(nameof(AllowBidirectionalMagDecode), typeof(bool), typeof(MercuryReaderSettings), new PropertyMetadata(false, OnMercurySettingChangedCallback));
        public static readonly DependencyProperty AllowNorthernMagDecodeProperty = DependencyProperty.Register(nameof(AllowNorthernMagDecode), typeof(bool), typeof(MercuryReaderSettings), new PropertyMetadata(false, OnMercurySettingChangedCallback));
        public static readonly DependencyProperty Casi1WireF2FProperty = DependencyProperty.Register(nameof(Casi1WireF2F), typeof(bool), typeof(MercuryReaderSettings), new PropertyMetadata(false, OnMercurySettingChangedCallback));
        public static readonly DependencyProperty SupervisedProperty = DependencyProperty.Register(nameof(Supervised), typeof(bool), typeof(MercuryReaderSettings), new PropertyMetadata(false, OnMercurySettingChangedCallback));
        public static readonly DependencyProperty InputsComeFromReaderProperty = DependencyProperty.Register(nameof(InputsComeFromReader), typeof(bool), typeof(MercuryReaderSettings), new PropertyMetadata(false, OnMercurySettingChangedCallback));
        #endregion

        #region Dependency Properties CLR Wrappers
        public Dictionary<AvailableOSDPBaudRates, string> AvailableOSDPBaudRatesWithCaption
        {
            get { return (Dictionary<AvailableOSDPBaudRates, string>) GetValue(AvailableOSDPBaudRatesWithCaptionProperty); }
            set { SetValue(AvailableOSDPBaudRatesWithCaptionProperty, value); }
        }

        public SMCReaderEditorPresenter Presenter
        {
            get { return (SMCReaderEditorPresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        public ObservableCollection<MercuryReaderType> AvailableMercuryReaderType
        {
            get { return (ObservableCollection<MercuryReaderType>) GetValue(AvailableMercuryReaderTypeProperty); }
            set { SetValue(AvailableMercuryReaderTypeProperty, value); }
        }
        public MercuryReaderType MercuryReaderType
        {
            get { return (MercuryReaderType) GetValue(MercuryReaderTypeProperty); }
            set { SetValue(MercuryReaderTypeProperty, value); }
        }
        public KeypadMode KeypadMode
        {
            get { return (KeypadMode) GetValue(KeypadModeProperty); }
            set { SetValue(KeypadModeProperty, value); }
        }
        public LedDriveMode LedDriveMode
        {
            get { return (LedDriveMode) GetValue(LedDriveModeProperty); }
            set { SetValue(LedDriveModeProperty, value); }
        }
        public bool CustomOSDPSelected
        {
            get => (bool)GetValue(CustomOSDPSelectedProperty);
            set => SetValue(CustomOSDPSelectedProperty, value);
        }
        public bool OSDP2Selected
        {
            get => (bool)GetValue(OSDP2SelectedProperty);
            set => SetValue(OSDP2SelectedProperty, value);
        }
        public bool Secured
        {
            get => (bool)GetValue(SecuredProperty);
            set => SetValue(SecuredProperty, value);
        }
        public bool Tracing
        {
            get => (bool)GetValue(TracingProperty);
            set => SetValue(TracingProperty, value);
        }
        public bool SmartCard
        {
            get => (bool)GetValue(SmartCardProperty);
            set => SetValue(SmartCardProperty, value);
        }
        public int Address
        {
            get => (int)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }
        public AvailableOSDPBaudRates BaudRate
        {
            get => (AvailableOSDPBaudRates)GetValue(BaudRateProperty);
            set => SetValue(BaudRateProperty, value);
        }
        public bool WiegandPulses
        {
            get { return (bool) GetValue(WiegandPulsesProperty); }
            set { SetValue(WiegandPulsesProperty, value); }
        }
        public bool TrimZeroBits
        {
            get { return (bool) GetValue(TrimZeroBitsProperty); }
            set { SetValue(TrimZeroBitsProperty, value); }
        }
        public bool FormatToNibbleArray
        {
            get { return (bool) GetValue(FormatToNibbleArrayProperty); }
            set { SetValue(FormatToNibbleArrayProperty, value); }
        }
        public bool AllowBidirectionalMagDecode
        {
            get { return (bool) GetValue(AllowBidirectionalMagDecodeProperty); }
            set { SetValue(AllowBidirectionalMagDecodeProperty, value); }
        }
        public bool AllowNorthernMagDecode
        {
            get { return (bool) GetValue(AllowNorthernMagDecodeProperty); }
            set { SetValue(AllowNorthernMagDecodeProperty, value); }
        }
        public bool Casi1WireF2F
        {
            get { return (bool) GetValue(Casi1WireF2FProperty); }
            set { SetValue(Casi1WireF2FProperty, value); }
        }
        public bool Supervised
        {
            get { return (bool) GetValue(SupervisedProperty); }
            set { SetValue(SupervisedProperty, value); }
        }
        public bool InputsComeFromReader
        {
            get { return (bool) GetValue(InputsComeFromReaderProperty); }
            set { SetValue(InputsComeFromReaderProperty, value); }
        }
        #endregion

        /// <summary>
        /// Order matters: Presenter must be assigned before the available types are read from its
        /// interface module, and before any property callback can fire.
        /// </summary>
        public MercuryReaderSettings(IReader readerDescriptor, SMCReaderEditorPresenter readerPresenter)
        {
            InitializeComponent();

            m_readerDescriptor = readerDescriptor;
            Presenter = readerPresenter;
            // The combo list depends on the interface type of the presenter's module; RefreshData
            // may later add a stored type that is missing from it.
            AvailableMercuryReaderType = MercuryReaderTypeHelper.GetSupportedReaderTypeForInterface(Presenter.InterfaceModule.InterfaceType);

            // Maps each baud rate enum value to the caption text shown for it; the insertion order
            // is the order in which the entries are enumerated.
            AvailableOSDPBaudRatesWithCaption = new Dictionary<AvailableOSDPBaudRates, string>
            {
                { AvailableOSDPBaudRates._9600, "9600" },
                { AvailableOSDPBaudRates._115200, "115200" },
                { AvailableOSDPBaudRates._19200, "19200" },
                { AvailableOSDPBaudRates._38400, "38400" },
                { AvailableOSDPBaudRates.Auto, "Auto" }
            };

            // The nested detail controls, including the OSDP2 details inside MercuryDetails, use
            // this control as their presenter so they can bind to its properties.
            MercuryDetails.Presenter = this;
            MercuryOSDP2Details.Presenter = this;
            MercuryDetails.m_mercuryOSDP2DetailsCtl.Presenter = this;
            if (m_btnShowDetails.IsChecked == false && MercuryReaderType == MercuryReaderType.StandardOSDP2)
                OSDP2Selected = true;

            // Created only after the steps above, so any callback fired earlier finds the list
            // null; the null checks in the template helpers cover that case.
            m_mercuryReaderTypeTemplates = new Collection<ReaderTypeTemplate>();
            FillMercuryReaderTemplateList();
        }

        /// <summary>
        /// Builds only the visual tree. The descriptor, presenter, template list and available
        /// types keep their defaults.
        /// </summary>
        public MercuryReaderSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reloads every setting from the stored XML. If deserialization yields null, the current
        /// values are left untouched.
        /// </summary>
        public void RefreshData()
        {
            var reader = MercuryReaderSpecificXml.Deserialize(m_readerDescriptor.SpecificXmlInfo);

            if (reader is not null)
            {
                // Keeps a stored type selectable even when this interface does not list it, by
                // inserting it at the head of the list.
                if (!AvailableMercuryReaderType.Contains(reader.MercuryReaderType))
                {
                    AvailableMercuryReaderType.Insert(0, reader.MercuryReaderType);
                }

                // The type is set first, so any template it applies (when the presenter has
                // finished initializing) is then overwritten by the stored individual values
                // assigned after it.
                MercuryReaderType = reader.MercuryReaderType;
                KeypadMode = reader.KeypadMode;
                LedDriveMode = reader.LedDriveMode;
                Secured = reader.Secured;
                Tracing = reader.Tracing;
                SmartCard = reader.SmartCard;
                Address = reader.Address;
                // The stored numeric value is cast straight to the enum, the reverse of the uint
                // cast in SaveData.
                BaudRate = (AvailableOSDPBaudRates) reader.BaudRate;
                WiegandPulses = reader.WiegandPulses;
                TrimZeroBits = reader.TrimZeroBits;
                FormatToNibbleArray = reader.FormatToNibbleArray;
                AllowBidirectionalMagDecode = reader.AllowBidirectionalMagDecode;
                AllowNorthernMagDecode = reader.AllowNorthernMagDecode;
                Casi1WireF2F = reader.Casi1WireF2F;
                Supervised = reader.Supervised;
                InputsComeFromReader = reader.InputsComeFromReader;

                // A stored Custom type opens the details toggle and clears OSDP2Selected; in the
                // other cases OSDP2Selected is only ever set here, never cleared.
                if (m_btnShowDetails.IsChecked == false && MercuryReaderType == MercuryReaderType.StandardOSDP2)
                    OSDP2Selected = true;
                else if (MercuryReaderType == MercuryReaderType.Custom)
                {
                    m_btnShowDetails.IsChecked = true;
                    OSDP2Selected = false;
                }
            }
        }

        /// <summary>
        /// Always returns true. Nothing is written unless the descriptor given to the callback is
        /// an IReader whose SpecificXmlInfo is already non-null.
        /// </summary>
        public bool SaveData(IDeviceExtensionDescriptor deviceExtensionDescriptor, IBODevice device)
        {
            SMCReaderEditorPresenter.AlterReaderDescriptor(deviceExtensionDescriptor, device, descriptor =>
            {
                // Builds a new XML object from the current property values, so every field,
                // including the OSDP2 ones, is written whatever the reader type.
                if (descriptor is IReader readerDescriptor && readerDescriptor.SpecificXmlInfo != null)
                {
                    // Ready the specificXml for this interface to be saved into the DB.
                    var mercuryReaderSpecific = new MercuryReaderSpecificXml
                    {
                        MercuryReaderType = MercuryReaderType,
                        KeypadMode = KeypadMode,
                        LedDriveMode = LedDriveMode,
                        WiegandPulses = WiegandPulses,
                        TrimZeroBits = TrimZeroBits,
                        FormatToNibbleArray = FormatToNibbleArray,
                        AllowBidirectionalMagDecode = AllowBidirectionalMagDecode,
                        AllowNorthernMagDecode = AllowNorthernMagDecode,
                        Casi1WireF2F = Casi1WireF2F,
                        Supervised = Supervised,
                        InputsComeFromReader = InputsComeFromReader,
                        BaudRate = (uint) BaudRate,
                        Tracing = Tracing,
                        SmartCard = SmartCard,
                        Address = Address,
                        Secured = Secured,
                    };
                    // Replaces the whole specific XML string; no fields from the earlier XML are
                    // merged in.
                    readerDescriptor.SpecificXmlInfo = mercuryReaderSpecific.Serialize();
                }
            });

            return true;
        }

        /// <summary>
        /// Static WPF callback that forwards to the instance handler and ignores objects that are
        /// not this control.
        /// </summary>
        private static void OnMercuryReaderTypeChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            (dependencyObject as MercuryReaderSettings)?.OnMercuryReaderTypePropertyChanged();
        }

        /// <summary>
        /// Runs on a reader type change: copies the type's template, syncs OSDP2Selected, opens
        /// details for Custom, and notifies the presenter.
        /// </summary>
        public void OnMercuryReaderTypePropertyChanged()
        {
            // Computed before the initialization gate, so the flag follows LedDriveMode even while
            // the editor is still loading.
            CustomOSDPSelected = LedDriveMode == LedDriveMode.SecureCustom;
            // Before initialization completes, a type change does not overwrite the individual
            // settings and does not raise a presenter change.
            if (!Presenter.InitializationCompleted)
            {
                return;
            }

            // For Custom no template exists, so the user's individual settings stay as they are.
            SelectSettingsBasedOnSelectedReaderType();
            // Together with the next check this sets OSDP2Selected to true exactly when the type
            // is StandardOSDP2.
            if (MercuryReaderType == MercuryReaderType.StandardOSDP2)
            {
                OSDP2Selected = true;
            }
            if (MercuryReaderType != MercuryReaderType.StandardOSDP2)
            {
                OSDP2Selected = false;
            }
            // Custom only ever checks the details toggle and never unchecks it.
            if (MercuryReaderType == MercuryReaderType.Custom)
            {
                m_btnShowDetails.IsChecked = true;
            }
            Presenter.OnPropertyChanged();
        }

        /// <summary>
        /// Static callback for the five OSDP2 connection properties; it forwards to the instance
        /// handler.
        /// </summary>
        private static void OnMercuryOSDP2SettingsChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            (dependencyObject as MercuryReaderSettings)?.OnMercuryOSDP2SettingsPropertyChanged();
        }

        /// <summary>
        /// Only marks the presenter as changed. Because there is no InitializationCompleted check,
        /// this also runs while RefreshData loads values.
        /// </summary>
        public void OnMercuryOSDP2SettingsPropertyChanged()
        {
            Presenter.OnPropertyChanged();
        }


        /// <summary>
        /// Static callback for the keypad, LED and decode-flag properties; it forwards to the
        /// instance handler.
        /// </summary>
        private static void OnMercurySettingChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            (dependencyObject as MercuryReaderSettings)?.OnMercurySettingPropertyChanged();
        }

        public void OnMercurySettingPropertyChanged()
        {
            // Kept ahead of the gate so that an LED mode change made during loading still updates
            // the OSDP detail visibility flag.
            CustomOSDPSelected = LedDriveMode == LedDriveMode.SecureCustom;
            {
                if (!Presenter.InitializationCompleted)
                {
                    return;
                }

                // After an edit the type may change to a template's type or to Custom, which in
                // turn runs the type-change handler.
                ReevaluateMercuryReaderTypeBasedOnSettings();

                Presenter.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sets MercuryReaderType to the type of the first template that ReaderTypeTemplate.Equals
        /// accepts against this control, or to Custom when none does or the list is null.
        /// </summary>
        private void ReevaluateMercuryReaderTypeBasedOnSettings()
        {
            // While ApplyTemplate is part-way through, the properties mix two templates; matching
            // then would wrongly switch the type to Custom mid-copy.
            if (Presenter.m_refreshing)
            {
                return;
            }

            if (m_mercuryReaderTypeTemplates != null)
            {
                // The return inside the loop makes the first match win, in the order set by
                // FillMercuryReaderTemplateList.
                foreach (var mercuryReaderTypeTemplate in m_mercuryReaderTypeTemplates.Where(mercuryReaderTypeTemplate => mercuryReaderTypeTemplate.Equals(this)))
                {
                    MercuryReaderType = mercuryReaderTypeTemplate.MercuryReaderType;
                    return;
                }
            }
            MercuryReaderType = MercuryReaderType.Custom;
        }

        /// <summary>
        /// Copies the current type's template onto the properties inside the m_refreshing window,
        /// so the setting callbacks fired by each assignment skip re-evaluation.
        /// </summary>
        private void SelectSettingsBasedOnSelectedReaderType()
        {
            // Lowered again below. If ApplyTemplate threw, the flag would stay true and later
            // edits would stop re-evaluating the type.
            Presenter.m_refreshing = true;
            // Find the template corresponding to our reader type
            var templateCorrespondingToReaderType = GetTemplateBasedOnReaderType(MercuryReaderType);
            // Custom, and any type without a template, yields null here, leaving the settings
            // unchanged.
            if (templateCorrespondingToReaderType != null)
            {
                // Apply the settings of this template to our utility properties
                ApplyTemplate(templateCorrespondingToReaderType);
            }
            Presenter.m_refreshing = false;
        }

        /// <summary>
        /// Clearing first means a second call does not duplicate entries; the result is always the
        /// seven static templates in this order.
        /// </summary>
        private void FillMercuryReaderTemplateList()
        {
            if (m_mercuryReaderTypeTemplates != null)
            {
                if (m_mercuryReaderTypeTemplates.Any())
                {
                    m_mercuryReaderTypeTemplates.Clear();
                }
                m_mercuryReaderTypeTemplates.Add(s_standardWiegandTemplate);
                m_mercuryReaderTypeTemplates.Add(s_standardMagstripeTemplate);
                m_mercuryReaderTypeTemplates.Add(s_standardOSDPTemplate);
                m_mercuryReaderTypeTemplates.Add(s_standardSecuredOSDPTemplate);
                m_mercuryReaderTypeTemplates.Add(s_standardF2FTemplate);
                m_mercuryReaderTypeTemplates.Add(s_standardSupervisedF2FTemplate);
                m_mercuryReaderTypeTemplates.Add(s_supervisedF2FWithoutInputsTemplate);
            }
        }

        /// <summary>
        /// Returns the first template with the given type, or null when the list is missing or no
        /// template has that type (for example Custom).
        /// </summary>
        private ReaderTypeTemplate GetTemplateBasedOnReaderType(MercuryReaderType readerType)
        {
            if (m_mercuryReaderTypeTemplates == null)
            {
                return null;
            }
            // Each template type appears once in the list, so at most one entry can match.
            return m_mercuryReaderTypeTemplates.FirstOrDefault(mercuryReaderTypeTemplate => mercuryReaderTypeTemplate.MercuryReaderType == readerType);
        }

        /// <summary>
        /// Each assignment can raise a setting or OSDP2 callback, and each of those notifies the
        /// presenter, so one type change can send several change notifications.
        /// </summary>
        private void ApplyTemplate(ReaderTypeTemplate template)
        {
            if (template == null)
            {
                return;
            }

            KeypadMode = template.KeypadMode;
            LedDriveMode = template.LedDriveMode;
            WiegandPulses = template.WiegandPulses;
            TrimZeroBits = template.TrimZeroBits;
            FormatToNibbleArray = template.FormatToNibbleArray;
            AllowBidirectionalMagDecode = template.AllowBidirectionalMagDecode;
            AllowNorthernMagDecode = template.AllowNorthernMagDecode;
            Casi1WireF2F = template.Casi1WireF2F;
            Supervised = template.Supervised;
            InputsComeFromReader = template.InputsComeFromReader;
            // Templates that do not set the OSDP2 fields pass on whatever ReaderTypeTemplate holds
            // for them by default.
            BaudRate = template.BaudRate;
            Tracing = template.Tracing;
            SmartCard = template.SmartCard;
            Address = template.Address;
            Secured = template.Secured;
        }
    }
}
