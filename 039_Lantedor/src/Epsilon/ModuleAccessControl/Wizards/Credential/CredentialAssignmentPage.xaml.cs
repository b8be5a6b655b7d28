/*
 * Drives a WPF wizard page where the user either defers credential assignment or picks a
 * cardholder or user group from an entity combo box now. Two dependency properties hold the state:
 * IsAssignCredentialLaterOn (default true) and Cardholder, and their static change callbacks
 * forward to instance handlers. A Cardholder change looks up the entity and caches its id and
 * name. CardholderGuid and CardholderName expose that cache only while the "assign later" radio
 * button is unchecked. Each time the page is shown it sets the dialog titles and, in an add-entity
 * wizard whose parent partition resolves, preselects that entity and switches off deferral.
 */
using System;
using System.Windows;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.Credential
{
    ///---------------------------------------------------------------------------------------------
    ///<summary>
    /// Page to choose whether to create the credential now or later
    ///</summary>
    ///---------------------------------------------------------------------------------------------
    public partial class CredentialAssignmentPage : Lantedor.Platform.Windows.Controls.Wizards.Pages.WizardPageBase
    {
        /// <summary>
        /// Defaults to true, so the page opens in deferred mode; the callback runs only on an
        /// actual value change, so assigning the current value does nothing.
        /// </summary>
        public static readonly DependencyProperty IsAssignCredentialLaterOnProperty =
            DependencyProperty.Register("IsAssignCredentialLaterOn", typeof(bool), typeof(CredentialAssignmentPage),
                new PropertyMetadata(true, OnPropertyIsAssignCredentialLaterOnChanged));
        public bool IsAssignCredentialLaterOn
        {
            get { return (bool)GetValue(IsAssignCredentialLaterOnProperty); }
            set { SetValue(IsAssignCredentialLaterOnProperty, value); }
        }

        /// <summary>
        /// These cached values are written only by OnCardholderChanged, and are cleared when the
        /// lookup fails.
        /// </summary>
        private Guid m_cardholderGuid = Guid.Empty;
        private string m_cardholderName = string.Empty;

        /// <summary>
        /// Defaults to Guid.Empty; every change is forwarded to OnCardholderChanged, which
        /// refreshes the cached id and name.
        /// </summary>
        public static readonly DependencyProperty CardholderProperty =
            DependencyProperty.Register("Cardholder", typeof(Guid), typeof(CredentialAssignmentPage),
                new PropertyMetadata(Guid.Empty, OnPropertyCardholderChanged));

        public Guid Cardholder
        {
            get { return (Guid)GetValue(CardholderProperty); }
            set { SetValue(CardholderProperty, value); }
        }

        public Guid CardholderGuid
        {
            get
            {
                // Reads the radio button rather than IsAssignCredentialLaterOn; a null
                // (indeterminate) IsChecked counts as unchecked, so the cached id is returned.
                if (m_rbAssignCredentialLater.IsChecked != true)
                {
                    return m_cardholderGuid;
                }
                return Guid.Empty;
            }
        }

        public string CardholderName
        {
            get
            {
                // When assignment is deferred, the localized string for the Unknown resource key
                // is returned instead of the cached name.
                if (m_rbAssignCredentialLater.IsChecked != true)
                {
                    return m_cardholderName;
                }
                return Lantedor.Sentinel.Resources.TLanguage.GetString(Lantedor.Sentinel.Resources.RG390.Unknown);
            }
        }

        public override string StepTitle
        {
            get { return Lantedor.Sentinel.Resources.TLanguage.GetString(Lantedor.Sentinel.Resources.RG390.TPageCredentialAssignmentTitle); }
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="CredentialAssignmentPage"/> class.
        ///</summary>
        public CredentialAssignmentPage(WizardStateMachine wizardStateMachine, GetPageDelegate backPage, GetPageDelegate nextPage)
            : base(wizardStateMachine, backPage, nextPage)
        {
            InitializeComponent();

            // Must follow InitializeComponent, because m_cbCardholder only exists once the XAML is
            // loaded.
            InitializeCardholderCombo();
        }

        public override void BeforeShowing()
        {
            base.StateMachine.WizardDialog.StepTitle = StepTitle;
            // Clears any subtitle a previous wizard page left on the shared dialog.
            base.StateMachine.WizardDialog.StepSubtitle = "";

            // Runs on every visit to the page, so the owner preselection is reapplied each time it
            // is shown.
            SetOwner();
        }

        private void InitializeCardholderCombo()
        {
            // Be sure to first initialize, then call base methods for viewmodel.
            m_cbCardholder.Initialize(this.Workspace);
            m_cbCardholder.ClearFilter();
            // Clearing first removes any default types, so only the two types added below are
            // listed and selectable.
            m_cbCardholder.EntityTypes.Clear();
            m_cbCardholder.SelectableEntityTypes.Clear();
            m_cbCardholder.EntityTypes.Add(EntityType.UserGroup);
            m_cbCardholder.EntityTypes.Add(EntityType.Cardholder);
            m_cbCardholder.SelectableEntityTypes.Add(EntityType.UserGroup);
            m_cbCardholder.SelectableEntityTypes.Add(EntityType.Cardholder);
            m_cbCardholder.AutoDetermineMode();
            // Sync cardholders need to be shown in the browser because allow users to see and select them for propagation purposes
            m_cbCardholder.AllowSynchronizedEntities = true;
            // Called last so the list reflects all of the settings above.
            m_cbCardholder.Refresh();
        }

        private void OnCardholderChanged()
        {
            // If Cardholder is Guid.Empty or does not resolve to an IBOCardholder, the null branch
            // below resets the cache.
            IBOCardholder card = this.Proxy.EntityManager.GetEntity<IBOCardholder>(this.Cardholder);
            // When the lookup returns null, the previously cached id and name are cleared.
            if (card == null) { m_cardholderGuid = Guid.Empty; m_cardholderName = string.Empty; return; }

            m_cardholderName = card.Name;
            m_cardholderGuid = card.EntityGuid;
        }

        private void OnIsAssignCredentialLaterOnChanged()
        {
            // Acts only when switching to "assign now" with nothing selected, so an existing
            // selection is kept.
            if (IsAssignCredentialLaterOn == false
                && m_cbCardholder.SelectedEntity == Guid.Empty)
            {
                // Select the first available cardholder (user group or cardholder)
                m_cbCardholder.SelectFirstEntity();
            }
        }

        private void SetOwner()
        {
            // Only add-entity wizards carry a parent partition; with any other state machine the
            // selection is left untouched.
            AddEntityWizardStateMachine addEntityWizardStateMachine = this.StateMachine as AddEntityWizardStateMachine;
            if (addEntityWizardStateMachine != null)
            {
                // If the parent partition does not resolve as an IBOCardholder, nothing changes
                // and the page stays in deferred mode.
                var partition = this.Proxy.EntityManager.GetEntity<IBOCardholder>(addEntityWizardStateMachine.ParentPartition);
                if (partition != null)
                {
                    m_cbCardholder.SelectEntity(partition.EntityGuid);
                    // Set after SelectEntity, so when the change callback runs it finds a
                    // selection and does not replace it with the first entity.
                    IsAssignCredentialLaterOn = false;
                }
            }
        }

        private static void OnPropertyCardholderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The static callback receives a plain DependencyObject; the cast skips any object
            // that is not this page.
            var page = d as CredentialAssignmentPage;
            if (page != null)
            {
                page.OnCardholderChanged();
            }
        }

        private static void OnPropertyIsAssignCredentialLaterOnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var page = d as CredentialAssignmentPage;
            if (page != null)
            {
                page.OnIsAssignCredentialLaterOnChanged();
            }
        }
    }
}
