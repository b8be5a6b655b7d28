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

        public bool ShowWizardDialog { get; set; }

        /// <summary>What the wizard was started with (e.g. the selected entity); may be null.</summary>
        public object InputState { get; set; }

        /// <summary>What the wizard produced; null until the creation has run.</summary>
        public object Output { get; protected set; }

        /// <summary>Creates what the wizard collected; true on success.</summary>
        public abstract bool CreateEntity();

        /// <summary>Fills the dialog's step tree; the base has no steps of its own.</summary>
        public virtual void PopulateStepTree()
        {
        }

        /// <summary>The wizard's pages, in the order of their steps.</summary>
        public Collection<IWizardPage> WizardPages { get; } = new Collection<IWizardPage>();

        /// <summary>The page the wizard opens on; the first of its pages unless the wizard says otherwise.</summary>
        protected virtual IWizardPage InitialWizardPage
        {
            get { return WizardPages.Count > 0 ? WizardPages[0] : null; }
        }
    }
}
