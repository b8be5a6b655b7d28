using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
    /// <summary>
    /// A page of a wizard (written from its callers in 049, 039 and 043): its step, the state machine it belongs to,
    /// and the pages before and after it.
    /// </summary>
    public class WizardPageBase : UserControl, IWizardPage
    {
        private readonly GetPageDelegate m_backPage;
        private readonly GetPageDelegate m_nextPage;

        public WizardPageBase()
            : this(null, string.Empty)
        {
        }

        protected WizardPageBase(WizardStateMachine stateMachine, string title)
            : this(stateMachine, title, null, null)
        {
        }

        protected WizardPageBase(WizardStateMachine stateMachine, GetPageDelegate backPage, GetPageDelegate nextPage)
            : this(stateMachine, string.Empty, backPage, nextPage)
        {
        }

        protected WizardPageBase(WizardStateMachine stateMachine, string title, GetPageDelegate backPage, GetPageDelegate nextPage)
        {
            StateMachine = stateMachine;
            Step = new WizardStep(title);
            m_backPage = backPage;
            m_nextPage = nextPage;
            AcceptPrevious = true;
        }

        public IWizardStep Step { get; private set; }

        /// <summary>The page's identity, which it reports its state changes under (039's wizard pages).</summary>
        public Guid Identifier { get; } = Guid.NewGuid();

        public WizardStateMachine StateMachine { get; private set; }

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace
        {
            get { return (StateMachine as WorkspaceDependantWizardStateMachine)?.Workspace; }
        }

        public IDatastoreProxy Proxy
        {
            get { return Workspace?.Proxy; }
        }

        /// <summary>The step's title; setting it renames the step (039's cardholder wizard names its second custom field page).</summary>
        public virtual string StepTitle
        {
            get { return Step.Title; }
            set { Step = new WizardStep(value); }
        }

        public static readonly System.Windows.DependencyProperty SpecificParentProperty =
            System.Windows.DependencyProperty.Register(nameof(SpecificParent), typeof(Guid), typeof(WizardPageBase), new System.Windows.PropertyMetadata(Guid.Empty));

        /// <summary>The item the page works on (a door being defined); null when the page works on none.</summary>
        public virtual IFlyweight Flyweight { get; set; }

        /// <summary>The entity the page's new entity goes under (a partition); empty for the default one.</summary>
        public Guid SpecificParent
        {
            get { return (Guid)GetValue(SpecificParentProperty); }
            set { SetValue(SpecificParentProperty, value); }
        }

        public virtual bool IsStateValid
        {
            get { return true; }
        }

        /// <summary>False on a page the user may not go back from.</summary>
        public bool AcceptPrevious { get; set; }

        /// <summary>True on the page whose Next creates the entity.</summary>
        public bool IsCreationPage { get; set; }

        /// <summary>True on the last page.</summary>
        public bool IsFinishPage { get; set; }

        /// <summary>Raised when what the page holds changes, so the wizard asks IsStateValid again.</summary>
        public event EventHandler StateChanged;

        public virtual void BeforeShowing()
        {
            if (StateMachine != null && StateMachine.WizardDialog != null)
            {
                StateMachine.WizardDialog.StepTitle = StepTitle;
                StateMachine.WizardDialog.StepSubtitle = string.Empty;
            }
        }

        /// <summary>Fills the page from the wizard's state, before it is first shown (054's initial configuration pages).</summary>
        /// <summary>Called when the wizard leaves the page.</summary>
        public virtual void AfterHiding()
        {
        }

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

        /// <summary>Called on Next; false keeps the wizard on the page.</summary>
        public virtual bool BeforeProceeding()
        {
            return true;
        }

        public IWizardPage GetPreviousPage()
        {
            return AcceptPrevious && m_backPage != null ? m_backPage() : null;
        }

        public IWizardPage GetNextPage()
        {
            return m_nextPage != null ? m_nextPage() : null;
        }

        protected void RaiseStateChanged()
        {
            if (StateMachine != null && StateMachine.WizardDialog != null)
                StateMachine.WizardDialog.IsNextEnabled = IsStateValid;
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Releases what the page holds.</summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>The text of the Next button on this page; null for the wizard's own.</summary>
        public string NextCaption { get; set; }
    }
}
