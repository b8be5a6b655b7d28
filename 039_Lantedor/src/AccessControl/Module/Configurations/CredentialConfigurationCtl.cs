/*
 * Keeps a presenter's credential fields in step with the XAML credential controls and shows the
 * presenter's entity in a summary control. Once a presenter is subscribed, UpdatePresenter copies
 * validity, type, unique ID and XML data from either the automatic or the manual sub-control, but
 * only in creation mode. Each state change repeats that copy and then fires the presenter's
 * configuration-changed notification. Refreshed events push the entity, cast to IBOCredential,
 * into the summary control.
 */
using System;
using System.Linq;
using Lantedor.Epsilon.ModuleAccessControl.Configurations;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Module.Configurations
{
    /// <summary>
    /// Interaction logic for CredentialConfigurationCtl.xaml
    /// </summary>
    public partial class CredentialConfigurationCtl
    {
        #region Members

        /// <summary>
        /// Typed view of the base Presenter, set in SubscribePresenter; while it is null,
        /// OnStateChanged and UpdatePresenter do nothing.
        /// </summary>
        private CredentialConfigurationCtlPresenter m_presenter;

        #endregion

        #region Creator

        /// <summary>
        /// Constructor.
        /// </summary>
        public CredentialConfigurationCtl()
        {
            InitializeComponent();
        }
       
        #endregion

        #region Public Methods

        protected override void Dispose(bool disposing)
        {
            // Only the automatic control is disposed here; setting it to null keeps a second
            // Dispose call from disposing it again.
            if (disposing && m_credentialAutomaticCtl != null)
            {
                m_credentialAutomaticCtl.Dispose();
                m_credentialAutomaticCtl = null;
            }
            base.Dispose(disposing);
        }

        #endregion

        void OnPresenterRefreshed(object sender, EventArgs e)
        {
            // The as-cast yields null when the entity is not an IBOCredential, so the summary then
            // receives a null credential.
            m_credentialSummaryCtl.Credential = Presenter.Entity as IBOCredential;
            m_credentialSummaryCtl.Refresh();
        }

        /// <summary>
        /// Triggered when the switch checked state changes
        /// </summary>
        void OnStateChanged()
        {
            if (m_presenter != null)
            {
                UpdatePresenter();
                // Runs after UpdatePresenter so listeners see the freshly copied credential
                // values.
                m_presenter.FireConfigurationChanged();
            }
        }

        void OnStateChanged(object sender, EventArgs e)
        {
            OnStateChanged();
        }

        #region Overrides

        protected override void Initialize()
        {
            m_credentialAutomaticCtl.Initialize(Workspace);
            m_credentialSummaryCtl.Initialize(Workspace);
        }

        protected override void SubscribePresenter()
        {
            base.SubscribePresenter();
            // The direct cast throws if the presenter is another type; a null Presenter leaves
            // m_presenter null.
            m_presenter = (CredentialConfigurationCtlPresenter)Presenter;
            UpdatePresenter();
            if (m_presenter != null)
            {
                m_presenter.Refreshed += OnPresenterRefreshed;
            }
        }

        protected override void UnsubscribePresenter()
        {
            if (m_presenter != null)
            {
                // Matches the subscription so a detached presenter no longer drives the summary
                // control.
                m_presenter.Refreshed -= OnPresenterRefreshed;
            }
            base.UnsubscribePresenter();
        }

        private void UpdatePresenter()
        {
            // Outside creation mode the presenter's credential fields are left untouched.
            if (m_presenter == null || !m_presenter.IsCreationMode)
            {
                return;
            }

            if (m_presenter.IsAutomaticCreation)
            {
                m_presenter.IsCredentialValid = m_credentialAutomaticCtl.IsStateValid;

                var selectedCredential = m_credentialAutomaticCtl.SelectedItems.FirstOrDefault();
                // With no selection, only validity is updated and the previous type, ID and XML
                // data remain.
                if (selectedCredential != null)
                {
                    m_presenter.CredentialType = selectedCredential.CredentialType;
                    m_presenter.UniqueID = selectedCredential.UniqueID;
                    m_presenter.XmlData = selectedCredential.XmlData;
                }
            }
            else
            {
                m_presenter.IsCredentialValid = m_credentialManualCtl.IsStateValid;
                m_presenter.CredentialType = m_credentialManualCtl.CredentialType;
                m_presenter.UniqueID = m_credentialManualCtl.UniqueID;
                m_presenter.XmlData = m_credentialManualCtl.XmlData;
            }
        }
        #endregion Overrides
    }
}
