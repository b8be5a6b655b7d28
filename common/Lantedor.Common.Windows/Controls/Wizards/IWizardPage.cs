// Written from its callers: the wizards of 039 and 054 build their pages with the delegates that give the page
// before and after each one, and start on their initial page.
namespace Lantedor.Windows.Controls.Wizards
{
    /// <summary>A page of a wizard: its step in the step tree, and the pages before and after it.</summary>
    public interface IWizardPage
    {
        IWizardStep Step { get; }

        /// <summary>The page Back goes to, or null when there is none.</summary>
        IWizardPage GetBackPage();

        /// <summary>The page Next goes to, or null when this page ends the wizard.</summary>
        IWizardPage GetNextPage();
    }
}
