// Wizard base types, written from their callers in 049 (the add-entity wizard).
using System.Collections.ObjectModel;

namespace Lantedor.Windows.Controls.Wizards
{
    /// <summary>One step of a wizard, as listed in the dialog's step tree.</summary>
    public interface IWizardStep
    {
        string Title { get; }
    }

    /// <summary>A step known by its title.</summary>
    public class WizardStep : IWizardStep
    {
        public WizardStep(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }
    }

    /// <summary>The dialog that runs a wizard and lists its steps.</summary>
    public interface IWizard
    {
        Collection<IWizardStep> WizardSteps { get; set; }

        string Caption { get; set; }

        System.Windows.Media.ImageSource Thumbnail { get; set; }

        string StepTitle { get; set; }

        string StepSubtitle { get; set; }

        bool IsNextEnabled { get; set; }

        /// <summary>Whether the dialog lists the wizard's steps (054's restore wizard hides them).</summary>
        bool AreStepsVisible { get; set; }
    }

    /// <summary>
    /// The flow of a wizard: the dialog showing it, the input it starts from, and the creation it ends
    /// with. Without the dialog (ShowWizardDialog false) the creation runs with default values.
    /// </summary>
    public abstract class WizardStateMachine
    {
        protected WizardStateMachine()
        {
            ShowWizardDialog = true;
        }

        public virtual IWizard WizardDialog { get; set; }

        public virtual bool ShowWizardDialog { get; set; }

        /// <summary>What the wizard was started with (e.g. the selected entity); may be null.</summary>
        public virtual object InputState { get; set; }

        /// <summary>What the wizard produced; null until the creation has run.</summary>
        public object Output { get; protected set; }

        /// <summary>Creates what the wizard collected; true on success. A wizard that creates nothing (a restore) creates nothing.</summary>
        public virtual bool CreateEntity() => false;

        /// <summary>Fills the dialog's step tree; the base has no steps of its own.</summary>
        public virtual void PopulateStepTree()
        {
        }

        /// <summary>The pages of the wizard, in the order their steps are listed.</summary>
        public Collection<IWizardPage> WizardPages { get; } = new Collection<IWizardPage>();

        /// <summary>The page the wizard starts on.</summary>
        protected virtual IWizardPage InitialWizardPage
        {
            get { return WizardPages.Count > 0 ? WizardPages[0] : null; }
        }

        /// <summary>The page shown; null before Start.</summary>
        public IWizardPage CurrentPage { get; private set; }

        /// <summary>Shows the initial page.</summary>
        public void Start()
        {
            Show(InitialWizardPage);
        }

        /// <summary>Leaves the current page forward when its state is valid; false when it stays.</summary>
        public bool MoveNext()
        {
            if (CurrentPage == null || !CurrentPage.IsStateValid)
                return false;
            return Show(CurrentPage.GetNextPage());
        }

        /// <summary>Goes back to the page before the current one; false when there is none.</summary>
        public bool MovePrevious()
        {
            return CurrentPage != null && Show(CurrentPage.GetPreviousPage());
        }

        private bool Show(IWizardPage page)
        {
            if (page == null)
                return false;
            CurrentPage = page;
            page.BeforeShowing();
            return true;
        }
    }
}
