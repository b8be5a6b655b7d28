/*
 * Edits one credential through a presenter: cardholder and status/expiration values go from the
 * controls to the presenter, and the presenter's loaded values come back to the controls. The
 * constructor hooks the expiration control's ValueChanged, and SubscribePresenter hooks the
 * presenter's Refreshed and StatusUpdated. A cardholder pick is forwarded as Presenter.Cardholder.
 * An expiration edit copies all five status fields to the presenter. The m_isSettingState flag
 * tells selection events caused by the page's own browser refreshes apart from user selections, so
 * those refreshes are not echoed back to the presenter.
 */
using System;
using System.Windows.Controls;
using Lantedor.AccessControl.Windows.Controls.Credentials.StatusExpiration;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Controls;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Interaction logic for CredentialsPropertyPage.xaml
    /// </summary>
    public sealed partial class CredentialsPropertyPage : ConfigurationSubPageView<CredentialsPropertyPagePresenter>
    {
        #region Fields

        /// <summary>
        /// True only while the page itself refreshes or sets up the cardholder browser. The
        /// selection-changed event raised then is not sent to the presenter as a user edit.
        /// </summary>
        private bool m_isSettingState;
        #endregion

        #region Properties

        /// <summary>
        /// Read by the presenter's SaveState, which refuses to save and shows an error when this is
        /// false.
        /// </summary>
        public bool IsCredentialInfoCorrect
        {
            get { return !m_expirationControl.IsDateRangeInvalid; }
        }

        #endregion

        #region Construction/Destruction

        public CredentialsPropertyPage()
        {
            this.InitializeComponent();

            // Hooked before any presenter is attached; the handler skips its work while Presenter
            // is null.
            SubscribeStatusExpirationControl();

            m_lblCardholder.Content = TLanguage.GetString((int) eTL.UiCardholder);
            m_gbCredentialInfo.Header = TLanguage.GetString((int) eTL.ID_CardInformation);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooked on dispose so the expiration control stops calling into this page.
                UnsubscribeStatusExpirationControl();

                if (m_cardholderComboBrowser != null)
                {
                    m_cardholderComboBrowser.Dispose();
                    m_cardholderComboBrowser = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Event Handlers

        private void OnCardholderSelectionChanged(object sender, EventArgs e)
        {
            // Skips selections caused by FillComboEntityBrowser or Initialize, which set
            // m_isSettingState.
            if (!m_isSettingState && Presenter != null)
                Presenter.Cardholder = m_cardholderComboBrowser.SelectedEntity;
        }

        private void OnExpirationControlValueChanged(object sender, EventArgs e)
        {
            if(m_expirationControl != null && Presenter != null)
            {
                // All five values are copied on any change. Each assignment runs the presenter's
                // matching change callback, which writes that value to the credential.
                Presenter.AccessStatus = m_expirationControl.Status;
                Presenter.ExpirationMode = m_expirationControl.ExpirationMode;
                Presenter.ActivationDate = m_expirationControl.ActivationDate;
                Presenter.ExpirationDate = m_expirationControl.ExpirationDate;
                Presenter.ExpirationDuration = m_expirationControl.ExpirationDuration;
            }
        }

        private void OnPresenterRefreshed(object sender, EventArgs e)
        {
            // Raised by the presenter at the end of every RefreshData, so the summary shows the
            // credential just loaded.
            m_credentialSummaryCtl.Credential = Presenter.Credential;
            m_credentialSummaryCtl.Refresh();
        }

        private void OnPresenterStatusUpdated(object sender, EventArgs e)
        {
            if (m_expirationControl != null && Presenter != null)
            {
                // The presenter raises StatusUpdated only after loading a non-null credential, so
                // Presenter.Credential is set when this runs.
                m_expirationControl.SetStatusExpirationValues(Presenter.AccessStatus, Presenter.ExpirationMode, Presenter.ActivationDate, Presenter.ExpirationDate, Presenter.ExpirationDuration, Presenter.Credential.CredentialType);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called by the presenter whenever its Cardholder value changes, including while it loads
        /// a credential. The finally block clears the guard even if Refresh throws.
        /// </summary>
        public void FillComboEntityBrowser(Guid cardholder)
        {
            try
            {
                m_isSettingState = true;

                m_cardholderComboBrowser.Refresh(cardholder);
            }
            finally
            {
                m_isSettingState = false;
            }
        }

        #endregion

        #region Other Methods

        protected override void Initialize()
        {
            base.Initialize();

            try
            {
                // Guard held while the browser is configured, so selection events raised by this
                // setup are ignored.
                m_isSettingState = true;

                m_credentialSummaryCtl.Initialize(Workspace);
                m_cardholderComboBrowser.Initialize(Workspace);
                m_cardholderComboBrowser.EntityTypes.Clear();
                m_cardholderComboBrowser.SelectableEntityTypes.Clear();

                // Partitions and cardholder groups are listed so the user can browse through them,
                // but only cardholders and visitors can be selected.
                m_cardholderComboBrowser.EntityTypes.Add(EntityType.Partition);
                m_cardholderComboBrowser.EntityTypes.Add(EntityType.CardholderGroup);
                m_cardholderComboBrowser.EntityTypes.Add(EntityType.Cardholder);
                m_cardholderComboBrowser.EntityTypes.Add(EntityType.Visitor);

                m_cardholderComboBrowser.SelectableEntityTypes.Add(EntityType.Cardholder);
                m_cardholderComboBrowser.SelectableEntityTypes.Add(EntityType.Visitor);
            }
            finally
            {
                m_isSettingState = false;
            }
        }

        protected override void SubscribePresenter()
        {
            base.SubscribePresenter();

            if (Presenter != null)
            {
                // Refreshed feeds the summary control; StatusUpdated feeds the expiration control.
                Presenter.Refreshed += OnPresenterRefreshed;
                Presenter.StatusUpdated += OnPresenterStatusUpdated;
            }
        }

        private void SubscribeStatusExpirationControl()
        {
            if (m_expirationControl != null)
                m_expirationControl.ValueChanged += OnExpirationControlValueChanged;
        }

        protected override void UnsubscribePresenter()
        {
            base.UnsubscribePresenter();

            if (Presenter != null)
            {
                Presenter.Refreshed -= OnPresenterRefreshed;
                Presenter.StatusUpdated -= OnPresenterStatusUpdated;
            }
        }

        private void UnsubscribeStatusExpirationControl()
        {
            if (m_expirationControl != null)
                m_expirationControl.ValueChanged -= OnExpirationControlValueChanged;
        }

        #endregion
    }
}
