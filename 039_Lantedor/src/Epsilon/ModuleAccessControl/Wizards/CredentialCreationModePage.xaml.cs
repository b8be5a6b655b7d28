/*
 * A wizard step whose only state is the boolean dependency property IsManuallyCreated, which
 * defaults to true. Any change to it, from a binding or from code, goes through the static change
 * callback to the page instance, and the page then asks the state machine to rebuild the wizard's
 * step tree. Before the page is shown it sets the shared dialog's step title from a localized
 * string and clears the subtitle.
 */
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls.Wizards;
using System.Windows;
using Ctls = Lantedor.Epsilon.ModuleAccessControl.Configurations;

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards
{
    /// <summary>
    /// Logique d'interaction pour CredentialCreationModePage.xaml
    /// </summary>
    public partial class CredentialCreationModePage : WizardPageBase
    {
        #region Properties

        /// <summary>
        /// IsManuallyCreated Dependancy Property
        /// </summary>
        public static readonly DependencyProperty IsManuallyCreatedProperty =
               DependencyProperty.Register("IsManuallyCreated", typeof(bool), typeof(CredentialCreationModePage),
                   new PropertyMetadata(true, OnPropertyIsManuallyCreatedChanged));

        /// <summary>
        /// Is Manually created.
        /// </summary>
        public bool IsManuallyCreated
        {
            // The value lives in the dependency property system, so a page that has never been set
            // reads the registered default, true.
            get { return (bool)GetValue(IsManuallyCreatedProperty); }
            set { SetValue(IsManuallyCreatedProperty, value); }
        }

        public override string StepTitle
        {
            get { return TLanguage.GetString(536); }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialCreationModePage"/> class.
        /// </summary>
        /// <param name="wizardStateMachine">Wizard state machine</param>
        /// <param name="backPage">Method to process backward navigation request</param>
        /// <param name="nextPage">Method to process forward navigation request</param>
        public CredentialCreationModePage(WizardStateMachine wizardStateMachine, GetPageDelegate backPage, GetPageDelegate nextPage)
            : base(wizardStateMachine, backPage, nextPage)
        {
            InitializeComponent();
        }
        #region Protected methods

        public override void BeforeShowing()
        {
            StateMachine.WizardDialog.StepTitle = StepTitle;
            // The subtitle belongs to the shared wizard dialog, so it is cleared here to keep text
            // set by an earlier page from staying on screen.
            StateMachine.WizardDialog.StepSubtitle = "";
        }
        #endregion

        #region Private methods
        private void OnIsManuallyCreatedChanged()
        {
            // This runs only after WPF has raised a change for the effective value, so writing the
            // same value again does not rebuild the tree.
            StateMachine.PopulateStepTree();
        }

        /// <summary>
        /// Must be static because it is passed to the metadata in the static property registration;
        /// it forwards the change to the instance.
        /// </summary>
        private static void OnPropertyIsManuallyCreatedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast skips any DependencyObject that is not this page type.
            var ctl = d as CredentialCreationModePage;
            if (ctl != null)
            {
                ctl.OnIsManuallyCreatedChanged();
            }
        } 
        #endregion
    }
}
