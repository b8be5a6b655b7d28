// Written from its callers in 039 and 043 (the add-entity wizards' last page: the entity is created as it shows).
using System.Windows.Controls;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
    /// <summary>Creates the entity through the state machine when shown, and lists the outcome.</summary>
    public class CreationOutcomePage : WizardPageBase
    {
        private readonly PostCreationDelegate m_postCreation;
        private readonly ListBox m_list = new ListBox { DisplayMemberPath = "Description" };

        public CreationOutcomePage(WizardStateMachine stateMachine, PostCreationDelegate postCreation, GetPageDelegate backPage, GetPageDelegate nextPage)
            : base(stateMachine, TLanguage.GetString(518), backPage, nextPage)
        {
            m_postCreation = postCreation;
            Content = m_list;
        }

        /// <summary>What the creation gave; null until the page was shown.</summary>
        public AddEntityOutcome Outcome { get; private set; }

        public override void BeforeShowing()
        {
            base.BeforeShowing();
            var outcome = new AddEntityOutcome();
            if (m_postCreation != null)
                m_postCreation(ref outcome);
            Outcome = outcome;
            m_list.ItemsSource = outcome.AtomicOutcomes;
        }
    }
}
