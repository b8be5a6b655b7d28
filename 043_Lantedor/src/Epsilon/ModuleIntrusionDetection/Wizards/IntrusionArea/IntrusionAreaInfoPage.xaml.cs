/*
 * Wizard step where the user picks an intrusion unit and fills in a settings control that depends
 * on that unit's extension. The unit combo is set up in the constructor, and both its
 * SelectionChanged event and the settings control's Modified event raise the page's state-changed
 * notification. IsStateValid does more than check: it copies the unit's master role and
 * application into ExternalSystemId and ApplicationGuid, clears them when no unit is found, and
 * loads a new settings control when the unit's extension changes. Assigning IntrusionAreaControl
 * moves the Modified subscription from the old control to the new one through the property-changed
 * callback.
 */
namespace Lantedor.Epsilon.ModuleIntrusionDetection.Wizards.IntrusionArea
{
    using Lantedor.IntrusionDetection.Ddk.Controls;
    using Lantedor.IntrusionDetection.Interfaces;
    using Lantedor.IntrusionDetection.UnitExtensions;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Platform.Windows.Controls.Wizards.Pages;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Windows.Controls.Wizards;
    using System;
    using System.Windows;

    /// <summary>
    /// Interaction logic for IntrusionAreaInfoPage.xaml
    /// </summary>
    public partial class IntrusionAreaInfoPage : WizardPageBase
    {
        /// <summary>
        /// Holds the extension GUID of the loaded settings control, so the control is reloaded only
        /// when the unit's extension differs. It is reset to Guid.Empty whenever no usable unit is
        /// selected, which forces a reload on the next valid selection.
        /// </summary>
        private Guid m_alarmPanelExtensionType;

        /// <summary>
        /// A read-only dependency property, so only code holding this key can set it (the private
        /// setter does). Its change callback re-wires the Modified handlers.
        /// </summary>
        private static readonly DependencyPropertyKey IntrusionAreaControlPropertyKey =
            DependencyProperty.RegisterReadOnly("IntrusionAreaControl", typeof(IXSettingsControl),
                typeof(IntrusionAreaInfoPage),
                new PropertyMetadata(default(IXSettingsControl),
                                     OnPropertyIntrusionAreaControlChanged));

        public IntrusionAreaInfoPage(WizardStateMachine wizardStateMachine, GetPageDelegate backPage,
            GetPageDelegate nextPage)
            : base(wizardStateMachine, backPage, nextPage)
        {
            InitializeComponent();

            // Runs after InitializeComponent because it uses the combo field created by the XAML.
            InitializeIntrusionDetectionUnitCombo();
        }

        /// <summary>
        /// Gets the wizard page title.
        /// </summary>
        public override string StepTitle
        {
            get { return TLanguage.GetString(5315); }
        }

        /// <summary>
        /// Gets a value indicating whether the wizard step is complete or not.
        /// </summary>
        /// <returns>True if the wizard page is valid; otherwise False.</returns>
        public override bool IsStateValid
        {
            get
            {
                var intrusionUnitEntity = Proxy.EntityManager.GetEntity<IBOIntrusionUnit>(IntrusionUnit);

                // No Entity selected
                if (intrusionUnitEntity == null)
                {
                    // Clears every value derived from the unit, so nothing from an earlier
                    // selection remains when the selection is empty or not a unit.
                    ExternalSystemId = Guid.Empty;
                    ApplicationGuid = Guid.Empty;
                    IntrusionAreaControl = null;
                    m_alarmPanelExtensionType = Guid.Empty;
                    return false;
                }

                // These values are recorded before the synchronized check, so they are also set
                // for synchronized units, which still make the page invalid.
                ExternalSystemId = intrusionUnitEntity.Owners.MasterRole;
                ApplicationGuid = intrusionUnitEntity.Owners.MasterApplication;

                // Synchronized Entity
                if ((intrusionUnitEntity.Capabilities & IntrusionUnitCapabilities.Synchronized) ==
                    IntrusionUnitCapabilities.Synchronized)
                {
                    // Synchronized units can be chosen because the combo allows them, but they
                    // never make this page valid.
                    IntrusionAreaControl = null;
                    m_alarmPanelExtensionType = Guid.Empty;
                    return false;
                }

                // Load AlarmPanelWizardControl
                if (m_alarmPanelExtensionType != intrusionUnitEntity.ExtensionId)
                {
                    // If a new unit shares the previous unit's extension, this block is skipped
                    // and the existing control is kept.
                    IntrusionAreaControl = LoadIntrusionAreaWizardControl(intrusionUnitEntity.ExtensionId);
                    m_alarmPanelExtensionType = intrusionUnitEntity.ExtensionId;
                    // The extension is recorded even when no control was loaded, so later calls
                    // with the same extension skip the reload and return false.
                    if (IntrusionAreaControl == null) return false;
                }

                // The page is valid only when a settings control exists and reports itself valid.
                return IntrusionAreaControl != null && IntrusionAreaControl.IsValid;
            }
        }

        /// <summary>
        /// Gets the UI control for specific alarm panel.
        /// </summary>
        public IXSettingsControl IntrusionAreaControl
        {
            get { return (IXSettingsControl)GetValue(IntrusionAreaControlPropertyKey.DependencyProperty); }
            private set { SetValue(IntrusionAreaControlPropertyKey, value); }
        }

        /// <summary>
        /// Gets the GUID of the selected IntrusionDetectionUnit by the user
        /// </summary>
        /// <returns>The GUID of the IntrusionDetectionUnit</returns>
        public Guid IntrusionUnit
        {
            get { return m_cbIntrusionDetectionUnit.SelectedEntity; }
        }

        public Guid ExternalSystemId { get; private set; }

        public Guid ApplicationGuid { get; private set; }

        /// <summary>
        /// IntrusionArea don't have unique unique across expansions. 
        /// We use the panel specific combobox (ucPanelInfo) to get  value for the UniqueExpansionData
        /// </summary>
        public string IntrusionAreaUniqueIdentifier
        {
            // Always returns an empty string.
            get { return string.Empty; }
        }

        /// <summary>
        /// Called when the wizard step is displayed
        /// </summary>
        public override void BeforeShowing()
        {
            StateMachine.WizardDialog.StepTitle = StepTitle;
            StateMachine.WizardDialog.StepSubtitle = "";
        }

        private void InitializeIntrusionDetectionUnitCombo()
        {
            m_cbIntrusionDetectionUnit.Initialize(Workspace);
            // Restricts the combo to intrusion units, includes synchronized ones, reloads it and
            // preselects the first entry, so a unit may already be selected when the page first
            // shows.
            m_cbIntrusionDetectionUnit.ViewType = typeof(EntityBrowserFlatView);
            m_cbIntrusionDetectionUnit.ClearFilter();
            m_cbIntrusionDetectionUnit.EntityTypes.Clear();
            m_cbIntrusionDetectionUnit.SelectableEntityTypes.Clear();
            m_cbIntrusionDetectionUnit.EntityTypes.Add(EntityType.IntrusionUnit);
            m_cbIntrusionDetectionUnit.SelectableEntityTypes.Add(EntityType.IntrusionUnit);
            m_cbIntrusionDetectionUnit.AllowSynchronizedEntities = true;
            m_cbIntrusionDetectionUnit.Refresh();
            m_cbIntrusionDetectionUnit.SelectFirstEntity();

            // Unsubscribing first means the handler stays attached only once if this setup runs
            // again; removing a handler that isn't attached does nothing.
            UnsubscribeIntrusionDetectionUnitCombo();
            SubscribeIntrusionDetectionUnitCombo();
        }

        private IXSettingsControl LoadIntrusionAreaWizardControl(Guid extensionId)
        {
            var alarmPanelExtension = IntrusionExtensionLoader.FindExtension(extensionId);
            if (alarmPanelExtension != null)
            {
                // The unit is read through the general unit interface for its Manufacturer and
                // Model, which pick the panel-specific control.
                var intrusionUnitEntity = Proxy.EntityManager.GetEntity<IBOUnit>(IntrusionUnit);
                if (intrusionUnitEntity != null)
                {
                    return alarmPanelExtension.GetIntrusionAreaWizardControl(intrusionUnitEntity.Manufacturer,
                                                                  intrusionUnitEntity.Model);
                }
            }

            // If the extension or the unit is not found, the current control is returned
            // unchanged, so the previous control stays in place.
            return IntrusionAreaControl;
        }

        private void SubscribeIntrusionDetectionUnitCombo()
        {
            m_cbIntrusionDetectionUnit.SelectionChanged += OnIntrusionDetectionUnitComboSelectionChanged;
        }

        private void UnsubscribeIntrusionDetectionUnitCombo()
        {
            m_cbIntrusionDetectionUnit.SelectionChanged -= OnIntrusionDetectionUnitComboSelectionChanged;
        }

        private void SubscribeIntrusionAreaControls(IntrusionAreaWizardControl instance)
        {
            // Only controls of type IntrusionAreaWizardControl are hooked, because the
            // property-changed callback converts with "as"; other IXSettingsControl types arrive
            // here as null and get no Modified handler.
            if (instance != null)
            {
                instance.Modified += OnIntrusionAreaWizardControlModified;
            }
        }

        private void UnsubscribeIntrusionAreaControl(IntrusionAreaWizardControl instance)
        {
            if (instance != null)
            {
                instance.Modified -= OnIntrusionAreaWizardControlModified;
            }
        }

        private void OnIntrusionDetectionUnitComboSelectionChanged(object sender, EventArgs e)
        {
            RaiseStateChanged();
        }

        private void OnIntrusionAreaWizardControlModified(object sender, EventArgs e)
        {
            RaiseStateChanged();
        }

        private static void OnPropertyIntrusionAreaControlChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is IntrusionAreaInfoPage control)
            {
                // The old control is detached before the new one is attached, so a replaced
                // control can no longer raise state changes on this page.
                control.UnsubscribeIntrusionAreaControl(e.OldValue as IntrusionAreaWizardControl);
                control.SubscribeIntrusionAreaControls(e.NewValue as IntrusionAreaWizardControl);
            }
        }
    }
}
