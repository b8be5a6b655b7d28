/*
 * A wizard page with one boolean dependency property that defaults to true. Each change to that
 * property makes the shared state machine rebuild its step tree. Each time the page is shown, it
 * writes its localized step title into the wizard dialog and clears the subtitle.
 */
using System.Windows;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.Cardholder
{
    /// <summary>
    /// A page for the cardholder step of the credential creation wizard.  Allows the user to select multiple cardholders.
    /// </summary>
    public partial class CardholderCredentialCreationPage : Lantedor.Platform.Windows.Controls.Wizards.Pages.WizardPageBase
    {
        /// <summary>
        /// The change callback is registered here. WPF calls it only when the effective value
        /// actually changes, so assigning the current value again does not rebuild the step tree.
        /// </summary>
        public static readonly DependencyProperty IsCreateCreadentialNowProperty = DependencyProperty.Register(
            "IsCreateCreadentialNow", typeof(bool), typeof(CardholderCredentialCreationPage),
            new PropertyMetadata(true, OnPropertyIsManuallyCreatedChanged));

        public bool IsCreateCreadentialNow
        {
            get { return (bool)GetValue(IsCreateCreadentialNowProperty); }
            set { SetValue(IsCreateCreadentialNowProperty, value); }
        }

        public override string StepTitle
        {
            get { return TLanguage.GetString(554); }
        }

        public CardholderCredentialCreationPage(WizardStateMachine wizardStateMachine, GetPageDelegate backPage, GetPageDelegate nextPage)
            : base(wizardStateMachine, backPage, nextPage)
        {
            InitializeComponent();
        }


        public override void BeforeShowing()
        {
            StateMachine.WizardDialog.StepTitle = StepTitle;
            StateMachine.WizardDialog.StepSubtitle = "";
        }

        private void OnIsCreateCreadentialNowChanged()
        {
            // The step tree is rebuilt on every change of the flag, while this page is still the
            // one in use.
            StateMachine.PopulateStepTree();
        }

        private static void OnPropertyIsManuallyCreatedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so the page instance is recovered from the sender. The "as"
            // cast yields null for any other object type, and that case is ignored.
            var page = d as CardholderCredentialCreationPage;

            if (page != null)
            {
                page.OnIsCreateCreadentialNowChanged();
            }
        }
    }

}
