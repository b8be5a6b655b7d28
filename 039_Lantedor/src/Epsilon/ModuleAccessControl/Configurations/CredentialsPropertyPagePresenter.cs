/*
 * Backs the credential configuration sub-page. It loads the credential named by EntityGuid and
 * mirrors its access status, activation and expiration settings, cardholder and Active Directory
 * override into dependency properties for the view. RefreshData fills those properties under the
 * m_isSettingState guard, raises StatusUpdated and Refreshed so the view updates its controls, and
 * then recomputes the privilege flags. After loading, each property's change callback writes the
 * new value to the credential and raises FireConfigurationChanged. SaveState checks the date range
 * through the view, warns when an Active Directory override is being removed, copies every value
 * to the credential and hands off to the base save.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows;
using System.Windows.Media;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Configurations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    [EntityConfigurationSubPage(EntityType.Credential)]
    public sealed class CredentialsPropertyPagePresenter : ConfigurationSubPagePresenter
    {
        #region Events

        /// <summary>
        /// Raised at the end of RefreshData whether or not a credential was found; the view
        /// refreshes its credential summary from it.
        /// </summary>
        public EventHandler Refreshed;
        /// <summary>
        /// Raised by RefreshData only when a credential was loaded; the view then copies the status
        /// and expiration values into its expiration control.
        /// </summary>
        public EventHandler StatusUpdated;

        #endregion

        #region Properties

        #region Dependency Properties

        // BO Properties

        public static readonly DependencyProperty AccessStatusProperty = DependencyProperty.Register(
            "AccessStatus", typeof (AccessStatus), typeof (CredentialsPropertyPagePresenter),
            new PropertyMetadata(AccessStatus.Active, OnPropertyAccessStatusChanged));

        /// <summary>
        /// Metadata defaults are evaluated once, when the class's static fields initialize, so
        /// DateTime.Today here and DateTime.Now below are fixed at that moment. RefreshData
        /// replaces them whenever a credential loads.
        /// </summary>
        public static readonly DependencyProperty ActivationDateProperty = DependencyProperty.Register(
            "ActivationDate", typeof (DateTime), typeof (CredentialsPropertyPagePresenter),
            new UIPropertyMetadata(DateTime.Today, OnPropertyActivationDateChanged));

        /// <summary>
        /// Unlike the other business properties, this value reaches the credential only in
        /// SaveState. Its callback only decides whether to report a change and recomputes the
        /// Active Directory control flags.
        /// </summary>
        public static readonly DependencyProperty ActiveDirectoryOverrideProperty = DependencyProperty.Register(
            "ActiveDirectoryOverride", typeof (bool), typeof (CredentialsPropertyPagePresenter),
            new UIPropertyMetadata(false, OnPropertyActiveDirectoryOverrideChanged));

        /// <summary>
        /// These Can… and IsActiveDirectoryOverride… flags have no callbacks. SetPrivileges and
        /// UpdateExpirationStatusControlState set them.
        /// </summary>
        public static readonly DependencyProperty CanChangeActivationDateProperty = DependencyProperty.Register(
            "CanChangeActivationDate", typeof (bool), typeof (CredentialsPropertyPagePresenter), new PropertyMetadata(false));

        public static readonly DependencyProperty CanModifyAssociationProperty = DependencyProperty.Register(
            "CanModifyAssociation", typeof (bool), typeof (CredentialsPropertyPagePresenter), new PropertyMetadata(false));

        public static readonly DependencyProperty CanModifyCardholderProperty = DependencyProperty.Register(
            "CanModifyCardholder", typeof (bool), typeof (CredentialsPropertyPagePresenter),
            new PropertyMetadata(false));

        public static readonly DependencyProperty CanModifyProfileProperty = DependencyProperty.Register(
            "CanModifyProfile", typeof (bool), typeof (CredentialsPropertyPagePresenter), new PropertyMetadata(false));

        public static readonly DependencyProperty CardholderProperty = DependencyProperty.Register(
            "Cardholder", typeof (Guid), typeof (CredentialsPropertyPagePresenter),
            new PropertyMetadata(Guid.Empty, OnPropertyCardholderChanged));

        public static readonly DependencyProperty ExpirationDateProperty = DependencyProperty.Register(
            "ExpirationDate", typeof (DateTime), typeof (CredentialsPropertyPagePresenter),
            new PropertyMetadata(DateTime.Now, OnPropertyExpirationDateChanged));

        public static readonly DependencyProperty ExpirationDurationProperty = DependencyProperty.Register(
            "ExpirationDuration", typeof (int), typeof (CredentialsPropertyPagePresenter),
            new PropertyMetadata(0,
                OnPropertyExpirationDurationChanged));

        public static readonly DependencyProperty ExpirationModeProperty = DependencyProperty.Register(
            "ExpirationMode", typeof (ExpirationMode), typeof (CredentialsPropertyPagePresenter),
            new PropertyMetadata(ExpirationMode.NoExpiration, OnPropertyExpirationModeChanged));

        public static readonly DependencyProperty IsActiveDirectoryOverrideEnabledProperty =
            DependencyProperty.Register("IsActiveDirectoryOverrideEnabled", typeof (bool),
                typeof (CredentialsPropertyPagePresenter), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsActiveDirectoryOverrideVisibleProperty =
            DependencyProperty.Register("IsActiveDirectoryOverrideVisible", typeof (bool),
                typeof (CredentialsPropertyPagePresenter), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsCardFormatEnabledProperty = DependencyProperty.Register(
            "IsCardFormatEnabled", typeof (bool), typeof (CredentialsPropertyPagePresenter),
            new PropertyMetadata(false));

        #endregion

        // Bo Wrapped properties

        public AccessStatus AccessStatus
        {
            get { return (AccessStatus) GetValue(AccessStatusProperty); }
            set { SetValue(AccessStatusProperty, value); }
        }

        public DateTime ActivationDate
        {
            get { return (DateTime) GetValue(ActivationDateProperty); }
            set { SetValue(ActivationDateProperty, value); }
        }

        public bool ActiveDirectoryOverride
        {
            get { return (bool) GetValue(ActiveDirectoryOverrideProperty); }
            set { SetValue(ActiveDirectoryOverrideProperty, value); }
        }

        public bool CanChangeActivationDate
        {
            get { return (bool) GetValue(CanChangeActivationDateProperty); }
            set { SetValue(CanChangeActivationDateProperty, value); }
        }

        public bool CanModifyAssociation
        {
            get { return (bool) GetValue(CanModifyAssociationProperty); }
            set { SetValue(CanModifyAssociationProperty, value); }
        }

        public bool CanModifyCardholder
        {
            get { return (bool) GetValue(CanModifyCardholderProperty); }
            set { SetValue(CanModifyCardholderProperty, value); }
        }

        public bool CanModifyProfile
        {
            get { return (bool) GetValue(CanModifyProfileProperty); }
            set { SetValue(CanModifyProfileProperty, value); }
        }

        public Guid Cardholder
        {
            get { return (Guid) GetValue(CardholderProperty); }
            set { SetValue(CardholderProperty, value); }
        }

        /// <summary>
        /// Builds a new list on each read, so a caller changing it does not affect later reads.
        /// </summary>
        public List<EntityType> CardholderEntityTypes
        {
            get
            {
                return new List<EntityType>()
                {
                    EntityType.Cardholder,
                    EntityType.Visitor
                };
            }
        }

        /// <summary>
        /// Assigned only by RefreshData. It is null when no credential matches EntityGuid, and in
        /// that case every change callback skips its write.
        /// </summary>
        public IBOCredential Credential { get; private set; }

        public DateTime ExpirationDate
        {
            get { return (DateTime) GetValue(ExpirationDateProperty); }
            set { SetValue(ExpirationDateProperty, value); }
        }

        public int ExpirationDuration
        {
            get { return (int) GetValue(ExpirationDurationProperty); }
            set { SetValue(ExpirationDurationProperty, value); }
        }

        public ExpirationMode ExpirationMode
        {
            get { return (ExpirationMode) GetValue(ExpirationModeProperty); }
            set { SetValue(ExpirationModeProperty, value); }
        }

        public bool IsActiveDirectoryOverrideEnabled
        {
            get { return (bool) GetValue(IsActiveDirectoryOverrideEnabledProperty); }
            set { SetValue(IsActiveDirectoryOverrideEnabledProperty, value); }
        }

        public bool IsActiveDirectoryOverrideVisible
        {
            get { return (bool) GetValue(IsActiveDirectoryOverrideVisibleProperty); }
            set { SetValue(IsActiveDirectoryOverrideVisibleProperty, value); }
        }

        public bool IsCardFormatEnabled
        {
            get { return (bool) GetValue(IsCardFormatEnabledProperty); }
            set { SetValue(IsCardFormatEnabledProperty, value); }
        }

        public override int Priority
        {
            get { return 100; }
        }

        public override ImageSource TabImage
        {
            get { return ImageProvider.GetImageSource(Images.SmallImage.Card); }
        }

        protected override ValidFlags MonitoredValidFlags
        {
            get { return ValidFlags.OnAddress; }
        }

        #endregion

        #region Construction/Destruction

        public CredentialsPropertyPagePresenter()
        {
            this.Name = TLanguage.GetString((int) eTL.Common);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// A static callback like this runs only when the effective value actually changes. The
        /// as-cast yields null for any other DependencyObject, and then nothing happens.
        /// </summary>
        private static void OnPropertyAccessStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CredentialsPropertyPagePresenter instance = d as CredentialsPropertyPagePresenter;

            if (instance != null)
                instance.OnAccessStatusChanged();
        }

        private static void OnPropertyActivationDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CredentialsPropertyPagePresenter instance = d as CredentialsPropertyPagePresenter;

            if (instance != null)
                instance.OnActivationDateChanged();
        }

        private static void OnPropertyActiveDirectoryOverrideChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CredentialsPropertyPagePresenter instance = d as CredentialsPropertyPagePresenter;

            if (instance != null)
                instance.OnActiveDirectoryOverrideChanged();
        }

        private static void OnPropertyCardholderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CredentialsPropertyPagePresenter instance = d as CredentialsPropertyPagePresenter;

            if (instance != null)
                instance.OnCardholderChanged();
        }

        private static void OnPropertyExpirationDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CredentialsPropertyPagePresenter instance = d as CredentialsPropertyPagePresenter;

            if (instance != null)
                instance.OnExpirationDateChanged();
        }

        private static void OnPropertyExpirationDurationChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            CredentialsPropertyPagePresenter instance = d as CredentialsPropertyPagePresenter;

            if (instance != null)
                instance.OnExpirationDurationChanged();
        }

        private static void OnPropertyExpirationModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CredentialsPropertyPagePresenter instance = d as CredentialsPropertyPagePresenter;

            if (instance != null)
                instance.OnExpirationModeChanged();
        }

        /// <summary>
        /// Only page queries are touched. The credential's current cardholder is added to
        /// ExcludedGuids unless it is Guid.Empty or already listed, so repeated launches add no
        /// duplicates.
        /// </summary>
        internal void OnCardholderBeforeQueryLaunched(EntityQuery oQuery)
        {
            // Add exclusions
            EntityPageQuery oPageQuery = oQuery as EntityPageQuery;

            // Exclude the credential's current cardholder
            if (Credential != null && oPageQuery != null)
            {
                if (!Credential.Cardholder.Equals(Guid.Empty))
                {
                    Guid oExcludedGuid = Credential.Cardholder;
                    if (!oPageQuery.ExcludedGuids.Contains(oExcludedGuid))
                    {
                        oPageQuery.ExcludedGuids.Add(oExcludedGuid);
                    }
                }
            }
        }

        private void OnAccessStatusChanged()
        {
            // m_isSettingState is true during RefreshData, so values loaded from the credential
            // are neither written back nor reported as configuration changes.
            if (Credential != null && !m_isSettingState)
            {
                Credential.AccessStatus = AccessStatus;

                FireConfigurationChanged();
            }
        }

        private void OnActivationDateChanged()
        {
            if (Credential != null && !m_isSettingState)
            {
                Credential.ActivationDate = ActivationDate;

                FireConfigurationChanged();
            }
        }

        private void OnActiveDirectoryOverrideChanged()
        {
            // This callback ignores m_isSettingState. It reports a change only once the model is
            // loaded and the new value differs from the stored one. For example, with stored true,
            // unchecking gives false != true and raises a change; checking again gives true ==
            // true and raises nothing.
            if (State == ModelState.Loaded)
            {
                if (Credential != null && Credential.ActiveDirectoryOverride != ActiveDirectoryOverride)
                    FireConfigurationChanged();
            }

            // Runs even while loading, so the dependent enable flags follow the override value at
            // once.
            UpdateExpirationStatusControlState();
        }

        private void OnCardholderChanged()
        {
            // The view refresh after this block runs even during RefreshData, so the cardholder
            // browser shows the loaded cardholder. The view's own guard keeps that refresh from
            // calling back here.
            if (Credential != null && !m_isSettingState)
            {
                Credential.Cardholder = Cardholder;

                FireConfigurationChanged();
            }

            ((CredentialsPropertyPage)SpecificPage).FillComboEntityBrowser(Cardholder);

            // During RefreshData, CanModifyAssociation still holds the previous credential's value
            // here; SetPrivileges recomputes this flag afterwards.
            CanModifyCardholder = Credential != null && CanModifyAssociation;
        }

        private void OnExpirationDateChanged()
        {
            if (Credential != null && !m_isSettingState)
            {
                Credential.ExpirationDate = ExpirationDate;

                FireConfigurationChanged();
            }
        }

        private void OnExpirationDurationChanged()
        {
            if (Credential != null && !m_isSettingState)
            {
                Credential.ExpirationDuration = ExpirationDuration;

                FireConfigurationChanged();
            }
        }

        private void OnExpirationModeChanged()
        {
            if (Credential != null && !m_isSettingState)
            {
                Credential.ExpirationMode = ExpirationMode;

                FireConfigurationChanged();
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// True only inside RefreshData's try block; the finally clears it even if loading throws.
        /// </summary>
        private bool m_isSettingState;

        #endregion

        #region Other Methods

        /// <summary>
        /// Each call builds a new view. SaveState and OnCardholderChanged cast SpecificPage to this
        /// type.
        /// </summary>
        public override IConfigurationSubPageView CreateView()
        {
            return new CredentialsPropertyPage();
        }

        public override void RefreshData()
        {
            try
            {
                m_isSettingState = true;

                // BO properties

                Credential = Proxy.EntityManager.GetEntity<IBOCredential>(EntityGuid);

                if (Credential != null)
                {
                    // Credential is already assigned at this point, which the override callback's
                    // call to UpdateExpirationStatusControlState reads.
                    ActiveDirectoryOverride = Credential.ActiveDirectoryOverride;
                    AccessStatus = Credential.AccessStatus;
                    ExpirationDuration = Credential.ExpirationDuration;
                    ExpirationMode = Credential.ExpirationMode;
                    // If the loaded cardholder equals the current value, no callback runs and the
                    // view's browser is not refreshed.
                    Cardholder = Credential.Cardholder;
                    ActivationDate = Credential.ActivationDate;
                    ExpirationDate = Credential.ExpirationDate;
                    // Raised after every value is assigned, so the view's expiration control
                    // receives one consistent set.
                    FireStatusUpdated();
                }

                if (Refreshed != null)
                    Refreshed(this, new EventArgs());

                // Runs last, so the flags reflect the loaded credential and override and replace
                // what the callbacks computed during loading.
                SetPrivileges();
            }
            finally
            {
                m_isSettingState = false;
            }
        }

        protected override void OnEntityGuidChanged()
        {
            base.OnEntityGuidChanged();

            // A different entity means a different credential, so every property is reloaded.
            RefreshData();
        }

        protected override bool ResetState(bool removeFromCache)
        {
            // The base reset runs first; RefreshData then re-reads the credential and reloads
            // every property and flag from it.
            var returnValue = base.ResetState(removeFromCache);

            RefreshData();

            return returnValue;
        }

        protected override bool SaveState(bool fDueToPrepareUnload)
        {
            // When the view reports an invalid date range, an error box joining the two date-rule
            // messages is shown and false is returned without calling the base save.
            if (!((CredentialsPropertyPage)SpecificPage).IsCredentialInfoCorrect)
            {
                var title = TLanguage.GetString((int) eTL.Error);
                var text =
                    TLanguage.GetString((int) eTL.ActivationDateMustBeLessThanExpirationDate) + ". " +
                    TLanguage.GetString((int) eTL.ActivationDateIsNowOrInPast);
                Windows.Controls.EmoMessageBox.Show(title, text, TLanguage.GetString((int) eTL.Ok),
                    Windows.Controls.EmoMessageBoxImage.Error, null);
                return false;
            }
            else
            {
                if (Credential != null)
                {
                    // The warning appears only when the override goes from true to false, and the
                    // save continues after it.
                    if (Credential.ActiveDirectoryOverride && !ActiveDirectoryOverride)
                    {
                        Windows.Controls.EmoMessageBox.Show(
                            TLanguage.GetString((int) eTL.ADCredentialOverrideWarning),
                            string.Empty,
                            TLanguage.GetString((int) eTL.Warning),
                            Windows.Controls.EmoMessageBoxImage.Warning, null);
                    }
                    // ActiveDirectoryOverride reaches the credential only here. The other values
                    // were already written by their callbacks and are assigned again from the
                    // current properties.
                    Credential.ActiveDirectoryOverride = ActiveDirectoryOverride;
                    Credential.AccessStatus = AccessStatus;
                    Credential.ExpirationDuration = ExpirationDuration;
                    Credential.ExpirationMode = ExpirationMode;
                    Credential.Cardholder = Cardholder;
                    Credential.ExpirationDate = ExpirationDate;
                    Credential.ActivationDate = ActivationDate;
                }
                // Reached even when no credential was loaded; in that case nothing is copied.
                return base.SaveState(fDueToPrepareUnload);
            }
        }

        private void FireStatusUpdated()
        {
            if (StatusUpdated != null)
                StatusUpdated(this, EventArgs.Empty);
        }

        /// <summary>
        /// Every flag is cleared first, so a missing credential, or one failing the check below,
        /// leaves all these flags false.
        /// </summary>
        private void SetPrivileges()
        {
            CanChangeActivationDate = false;
            CanModifyProfile = false;
            CanModifyAssociation = false;
            IsActiveDirectoryOverrideVisible = false;
            IsActiveDirectoryOverrideEnabled = false;
            if (Credential != null)
            {
                // Privileges are checked only for a credential that is not synchronised and is
                // either not shared or running. For example, a shared credential with Running
                // false keeps all three flags false.
                if (!Credential.Synchronised && (!Credential.Shared || Credential.Running))
                {
                    Guid credentialGuid = Credential.EntityGuid;
                    // The activation-date flag and the profile flag both come from the same
                    // ChangeCredentialStatus privilege.
                    CanChangeActivationDate = Workspace.Privileges.HasPrivilege(credentialGuid,
                        Privilege.ChangeCredentialStatus);
                    CanModifyProfile = Workspace.Privileges.HasPrivilege(credentialGuid,
                        Privilege.ChangeCredentialStatus);
                    CanModifyAssociation = Workspace.Privileges.HasPrivilege(credentialGuid,
                        Privilege.ModifyCredentialAssociationToCardholder);
                }

                // For Active Directory credentials this replaces the two flags just set, whatever
                // the synchronised and shared checks decided.
                UpdateExpirationStatusControlState();
            }

            // The cardholder can change only when a credential is loaded and the association
            // privilege was granted above.
            CanModifyCardholder = Credential != null && CanModifyAssociation;
        }

        private void UpdateExpirationStatusControlState()
        {
            // Only Active Directory credentials are affected; for others the flags from
            // SetPrivileges stand.
            if (Credential.IsActiveDirectoryEntity)
            {
                bool canChangeProfile = Workspace.Privileges.HasPrivilege(Credential.EntityGuid,
                    Privilege.ChangeCredentialStatus);
                bool canChangeActivationDate = Workspace.Privileges.HasPrivilege(Credential.EntityGuid,
                    Privilege.ChangeCredentialStatus);
                // Both flags need the privilege and the override. For example, with the privilege
                // granted and the override false, both are false; checking the override reruns
                // this through OnActiveDirectoryOverrideChanged and both become true. The override
                // checkbox is always visible for these credentials and is enabled by the privilege
                // alone.
                CanChangeActivationDate = canChangeProfile && ActiveDirectoryOverride;
                CanModifyProfile = canChangeActivationDate && ActiveDirectoryOverride;
                IsActiveDirectoryOverrideVisible = true;
                IsActiveDirectoryOverrideEnabled = canChangeActivationDate;
            }
        }

        #endregion
    }
}
