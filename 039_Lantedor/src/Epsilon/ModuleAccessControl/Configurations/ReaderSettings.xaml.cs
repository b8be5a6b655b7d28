namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using Lantedor.AccessControl.ModuleControls;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Sentinel.Common.Interfaces;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Windows.Controls.CustomWindow;

    /// <summary>
    /// Xaml code behind for ReaderSettings.
    /// </summary>
    public partial class ReaderSettings
    {
        /// <summary>
        /// DependencyProperty for UseCardAndKeypad property.
        /// </summary>
        public static readonly DependencyProperty UseCardAndKeypadProperty = DependencyProperty.Register(
            nameof(UseCardAndKeypad), typeof(bool), typeof(ReaderSettings), new PropertyMetadata(false, OnPropertyValueChanged));

        /// <summary>
        /// DependencyProperty for GuidCoverage property.
        /// </summary>
        public static readonly DependencyProperty GuidCoverageProperty = DependencyProperty.Register(
            "GuidCoverage", typeof(Guid), typeof(ReaderSettings), new PropertyMetadata(Guids.AlwaysSchedule, OnPropertyValueChanged, CoerceGuidCoverage));

        /// <summary>
        /// DependencyProperty for Timeout property.
        /// </summary>
        public static readonly DependencyProperty TimeoutProperty = DependencyProperty.Register(
            nameof(Timeout), typeof(int), typeof(ReaderSettings), new PropertyMetadata(5 /*5 secs*/, OnPropertyValueChanged));

        /// <summary>
        /// DependencyProperty for SaveButtonEnabled property.
        /// </summary>
        public static readonly DependencyProperty SaveButtonEnabledProperty = DependencyProperty.Register(
            "SaveButtonEnabled", typeof(bool), typeof(ReaderSettings), new PropertyMetadata(false));

        /// <summary>
        /// Flag indicating whether synchronization validation is needed.
        /// </summary>
        private bool m_validateSync;

        /// <summary>
        /// Flag indicating whether the confirmation dialog should be shown.
        /// </summary>
        private bool m_showConfirmationDialog = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReaderSettings"/> class.
        /// </summary>
        public ReaderSettings()
        {
            // The UI is built before any property changes arrive; callers set the initial values
            // and then set InitializationCompleted.
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets and sets the associated door identifier.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Required for usability.")]
        public Guid AssociatedDoorIdentifier { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether initialization has been completed.
        /// </summary>
        public bool InitializationCompleted { get; set; }

        /// <summary>
        /// Gets or sets the DependencyProperty for the schedule.
        /// </summary>
        public Guid GuidCoverage
        {
            get { return (Guid)this.GetValue(GuidCoverageProperty); }
            set { this.SetValue(GuidCoverageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DependencyProperty for Timeout Property.
        /// </summary>
        public int Timeout
        {
            get { return (int)base.GetValue(TimeoutProperty); }
            set { base.SetValue(TimeoutProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DependencyProperty for UseCardAndKeypad property.
        /// </summary>
        public bool UseCardAndKeypad
        {
            get { return (bool)base.GetValue(UseCardAndKeypadProperty); }
            set { base.SetValue(UseCardAndKeypadProperty, value); }
        }

        /// <summary>
        /// Gets or set the workspace information.
        /// </summary>
        private IWorkspace Workspace { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the confirmation dialog should be shown.
        /// </summary>
        public bool ShowConfirmationDialog
        {
            get
            {
                return this.m_showConfirmationDialog;
            }

            set
            {
                this.m_showConfirmationDialog = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the save button is enabled.
        /// </summary>
        public bool SaveButtonEnabled
        {
            get
            {
                return (bool)this.GetValue(SaveButtonEnabledProperty);
            }

            set
            {
                base.SetValue(SaveButtonEnabledProperty, value);
            }
        }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        /// <param name="workspace">Workspace class.</param>
        public void Initialize(IWorkspace workspace)
        {
            this.Workspace = workspace;
            // The schedule browser is limited to Generic schedules in a flat view and must get the
            // workspace before its type filter is set.
            this.m_browserSchedule.Initialize(workspace);
            this.m_browserSchedule.ViewType = typeof(EntityBrowserFlatView);
            this.m_browserSchedule.IsEmptyGuidAllowed = false;
            ((ICollection<EntityType>)this.m_browserSchedule.EntityTypes).Clear();
            this.m_browserSchedule.EntityTypes.Add(EntityType.Schedule, new byte[] { (byte)ScheduleType.Generic });
            this.m_browserSchedule.Refresh();
        }

        /// <summary>
        /// Shows confirmation dialog if enbaled.
        /// </summary>
        /// <returns>True if the synchronization was confirmed or not needed.</returns>
        public bool ValidateSynchronisation()
        {
            // Ignore user confirmation if validation is not needed
            if (!this.m_validateSync)
            {
                // With no user change after initialization there is nothing to sync, so OK needs
                // no prompt.
                return true;
            }

            // Ignore user confirmation if previously specified
            if (!this.ShowConfirmationDialog)
            {
                // Callers turn this off to skip the prompt once it has been answered.
                return true;
            }

            // A refusal keeps the dialog open, because OnButtonOkClick returns without closing.
            return UnitSynchronizationHelper.AskUserConfirmation();
        }

        /// <summary>
        /// Event handler for when the cancel button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event argument.</param>
        private void OnButtonCancelClick(object sender, EventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Event handler for when the OK button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event argument.</param>
        private void OnButtonOkClick(object sender, EventArgs e)
        {
            // The confirmation gate runs before DialogResult is set; the dialog closes only when
            // it passes.
            if (!this.ValidateSynchronisation())
            {
                return;
            }

            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// On value changed, do the necessary actions.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnPropertyValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ReaderSettings control = sender as ReaderSettings;
            control?.OnValueChanged();
        }

        /// <summary>
        /// On value changed event handler.
        /// </summary>
        private void OnValueChanged()
        {
            // Values set before InitializationCompleted are loaded values, not edits, so they
            // neither enable Save nor request a sync prompt.
            if (this.InitializationCompleted)
            {
                this.m_validateSync = true;
                this.SaveButtonEnabled = true;
            }
        }

        /// <summary>
        /// Coerce the value of the schedule id, replace empty with AlwaysSchedule.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="value">The value in input.</param>
        /// <returns>"Always Schedule" instead of empty guid.</returns>
        private static object CoerceGuidCoverage(DependencyObject d, object value)
        {
            // An empty schedule is coerced to AlwaysSchedule, so GuidCoverage never reads back as
            // Guid.Empty; the browser also refuses empty values.
            if ((Guid)value == Guid.Empty)
            {
                return Guids.AlwaysSchedule;
            }

            return value;
        }
    }
}
