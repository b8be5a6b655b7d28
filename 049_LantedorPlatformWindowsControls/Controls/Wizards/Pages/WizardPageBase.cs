using System.Windows.Controls;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
    /// <summary>A page of a wizard, shown as one step of the wizard's step tree.</summary>
    public class WizardPageBase : UserControl
    {
        /// <summary>For pages whose XAML creates them (054's initial configuration pages), outside a state machine.</summary>
        public WizardPageBase()
            : this(null, string.Empty)
        {
        }

        protected WizardPageBase(WizardStateMachine stateMachine, string title)
        {
            Step = new WizardStep(title);
        }

        public IWizardStep Step { get; private set; }
    }
}
