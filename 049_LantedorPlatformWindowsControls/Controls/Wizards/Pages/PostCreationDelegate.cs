// Written from its callers in 039 and 043 (the state machine's PostCreation(ref AddEntityOutcome) handed to the outcome page).
namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
    /// <summary>Creates the wizard's entity, adding to the outcome what went right or wrong.</summary>
    public delegate void PostCreationDelegate(ref AddEntityOutcome outcome);
}
