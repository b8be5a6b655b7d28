// Written from its callers in 039 and 043 (the pages of the add-entity wizards and their navigation).
namespace Lantedor.Windows.Controls.Wizards
{
    /// <summary>A page of a wizard: its title, whether it may be left forward, and the pages before and after it.</summary>
    public interface IWizardPage
    {
        string StepTitle { get; }

        bool IsStateValid { get; }

        /// <summary>Runs when the wizard is about to show the page.</summary>
        void BeforeShowing();

        /// <summary>The page the Back button leads to; null when there is none.</summary>
        IWizardPage GetPreviousPage();

        /// <summary>The page the Next button leads to; null when there is none.</summary>
        IWizardPage GetNextPage();
    }
}
