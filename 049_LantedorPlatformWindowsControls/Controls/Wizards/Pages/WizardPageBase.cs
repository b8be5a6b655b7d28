using System.Collections.ObjectModel;
using System.Windows.Controls;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
    /// <summary>A page of a wizard, shown as one step of the wizard's step tree.</summary>
    public class WizardPageBase : UserControl, IWizardPage
    {
        private readonly GetPageDelegate m_backPage;
        private readonly GetPageDelegate m_nextPage;

        /// <summary>Gives the page before or after a page, as the wizard decides when it is asked.</summary>
        public delegate IWizardPage GetPageDelegate();

        /// <summary>For pages whose XAML creates them (054's initial configuration pages), outside a state machine.</summary>
        public WizardPageBase()
            : this(null, string.Empty)
        {
        }

        protected WizardPageBase(WizardStateMachine stateMachine, string title)
        {
            Step = new WizardStep(title);
        }

        /// <summary>A page of the state machine whose neighbours the delegates give.</summary>
        protected WizardPageBase(WizardStateMachine stateMachine, GetPageDelegate backPage, GetPageDelegate nextPage)
            : this(stateMachine, string.Empty)
        {
            m_backPage = backPage;
            m_nextPage = nextPage;
        }

        public IWizardStep Step { get; private set; }

        /// <summary>False when the user may not go back from this page.</summary>
        public bool AcceptPrevious { get; set; } = true;

        /// <summary>True for the page whose Next creates the entity.</summary>
        public bool IsCreationPage { get; set; }

        /// <summary>True for the last page, whose Next closes the wizard.</summary>
        public bool IsFinishPage { get; set; }

        /// <summary>The title of the page's step; the step's title unless the page says otherwise.</summary>
        public virtual string StepTitle
        {
            get { return Step.Title; }
        }

        /// <summary>False while the page's input cannot be taken (Next stays off).</summary>
        public virtual bool IsStateValid
        {
            get { return true; }
        }

        /// <summary>Fills the page from the wizard's state, before it is first shown.</summary>
        public virtual void Initialize()
        {
        }

        /// <summary>Puts the page's input into the wizard's state.</summary>
        public virtual void Save()
        {
        }

        /// <summary>Adds what the page set to the summary the wizard shows at its end.</summary>
        public virtual void BuildSummary(ref Collection<TreeViewItem> summary)
        {
        }

        /// <summary>Called each time before the page is shown.</summary>
        public virtual void BeforeShowing()
        {
        }

        /// <summary>Called on Next; false keeps the wizard on the page.</summary>
        public virtual bool BeforeProceeding()
        {
            return true;
        }

        public IWizardPage GetBackPage()
        {
            return m_backPage != null ? m_backPage() : null;
        }

        public IWizardPage GetNextPage()
        {
            return m_nextPage != null ? m_nextPage() : null;
        }
    }
}
