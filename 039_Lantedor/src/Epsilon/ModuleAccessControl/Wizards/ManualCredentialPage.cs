/*
 * A wizard page whose credential data and validity all come from the embedded m_credentialCtl.
 * BeforeShowing initializes that control with the proxy and loads its user settings before setting
 * the step title. Each credential change re-evaluates whether Next is enabled.
 */
using System;
using System.Windows;
using Lantedor.Epsilon.ModuleAccessControl.Configurations;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards
{
    ///<summary>
    /// The wizard page allowing adding the card information.
    ///</summary>
    public partial class ManualCredentialPage
    {
        /// <summary>
        /// The same state machine passed to the base; it is kept so the credential-change handler
        /// can switch the Next button.
        /// </summary>
        private readonly WizardStateMachine m_wizardStateMachine;

        ///<summary>
        /// The name of the technology. Use it for display only.
        ///</summary>
        public string TextualCredentialType => m_credentialCtl.TextualCredentialType;

        public CredentialType CredentialType => m_credentialCtl.CredentialType;

        public string UniqueID => m_credentialCtl.UniqueID;

        public string XmlData => m_credentialCtl.XmlData;

        public override string StepTitle
        {
            get { return TLanguage.GetString(543); }
        }

        public ManualCredentialPage(WizardStateMachine wizardStateMachine, GetPageDelegate backPage, GetPageDelegate nextPage)
            : base(wizardStateMachine, backPage, nextPage)
        {
            InitializeComponent();
            m_wizardStateMachine = wizardStateMachine;
        }

        /// <summary>
        /// Keeps the Next button in step with the control's validity after each credential change.
        /// </summary>
        private void OnCredentialChanged(object sender, EventArgs e)
        {
            m_wizardStateMachine.WizardDialog.IsNextEnabled = IsStateValid;
        }

        /// <summary>
        /// Called before the page is shown, so the control is initialized and its saved settings
        /// reloaded each time.
        /// </summary>
        public override void BeforeShowing()
        {
            m_credentialCtl.Initialize(Proxy);
            m_credentialCtl.LoadUserSettings();

            StateMachine.WizardDialog.StepTitle = StepTitle;
            StateMachine.WizardDialog.StepSubtitle = string.Empty;
        }

        /// <summary>
        /// Validity is delegated entirely to the credential control, the same value that drives the
        /// Next button.
        /// </summary>
        public override bool IsStateValid => m_credentialCtl.IsStateValid;

        public void LoadUserSettings()
        {
            m_credentialCtl.LoadUserSettings();
        }

        public void SaveUserSettings()
        {
            m_credentialCtl.SaveUserSettings();
        }
    }
}
