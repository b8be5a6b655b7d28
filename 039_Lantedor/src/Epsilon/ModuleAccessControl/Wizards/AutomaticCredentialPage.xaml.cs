using Lantedor.Epsilon.ModuleAccessControl.Configurations;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls.Wizards;
using System;
using System.Collections.ObjectModel;

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards
{
	/// <summary>
	/// Logique d'interaction pour AutomaticCredentialPage.xaml
	/// </summary>
	public partial class AutomaticCredentialPage : WizardPageBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AutomaticCredentialPage"/> class.
		/// </summary>
		/// <param name="wizardStateMachine">Wizard state machine</param>
		/// <param name="backPage">Method to process backward navigation request</param>
		/// <param name="nextPage">Method to process forward navigation request</param>
		public AutomaticCredentialPage(WizardStateMachine wizardStateMachine, GetPageDelegate backPage, GetPageDelegate nextPage)
			: base(wizardStateMachine, backPage, nextPage)
		{
			InitializeComponent();
		}
        public override bool IsStateValid
		{
			// Validity is delegated entirely to the inner credential control.
			get { return m_credentialCtl.IsStateValid; }
		}

		/// <summary>
		/// The Selected Items to return.
		/// </summary>
		public Collection<AutomaticCredentialCtl.CredentialTagInfo> SelectedItems
        {
			get { return m_credentialCtl.SelectedItems; }
		}

        public override string StepTitle
        {
            get { return TLanguage.GetString(535); }
        }

        protected override void Dispose(bool disposing)
        {
            // The child is disposed once and then nulled, so a repeated Dispose does nothing.
            if (disposing && m_credentialCtl != null)
            {
                m_credentialCtl.Dispose(disposing);
                m_credentialCtl = null;
            }
        }

        private void OnCredentialsStateChanged(object sender, EventArgs e)
		{
			// Reports a state change of this page to the state machine, keyed by this page's
			// identifier.
			StateMachine.StateChanged(Identifier);
        }

        public override void BeforeShowing()
        {
            // Initialize runs on every show and is matched by Uninitialize in AfterHiding, so each
            // show and hide forms a pair.
            m_credentialCtl.Initialize(Workspace);
            StateMachine.WizardDialog.StepTitle = StepTitle;
            // The subtitle is cleared so text set by another page does not stay on screen.
            StateMachine.WizardDialog.StepSubtitle = "";
        }

        /// <summary>
        /// Called before hiding the page
        /// </summary>
        public override void AfterHiding()
        {
            // The control is released before the base hiding logic runs.
            m_credentialCtl.Uninitialize();

            // Let the base work
            base.AfterHiding();
        }
    }
}
