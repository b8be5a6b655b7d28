// Written from its callers in 039 and 043 (each page is handed how to find the page before and after it).
namespace Lantedor.Windows.Controls.Wizards
{
    /// <summary>Finds the next (or previous) page of a wizard from its state.</summary>
    public delegate IWizardPage GetPageDelegate();
}
