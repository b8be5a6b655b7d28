// Written from its callers in 039 and 043 (the add-entity wizards' summary before creation).
using System;
using System.Windows.Controls;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
    /// <summary>Shows what the wizard will create, as the tree its state machine builds.</summary>
    public class CreationSummaryPage : WizardPageBase
    {
        private readonly Func<TreeViewItem> m_buildSummary;
        private readonly TreeView m_tree = new TreeView();

        public CreationSummaryPage(WizardStateMachine stateMachine, Func<TreeViewItem> buildSummary, GetPageDelegate backPage, GetPageDelegate nextPage)
            : base(stateMachine, TLanguage.GetString(5314), backPage, nextPage)
        {
            m_buildSummary = buildSummary;
            Content = m_tree;
        }

        public override void BeforeShowing()
        {
            base.BeforeShowing();
            m_tree.Items.Clear();
            var root = m_buildSummary != null ? m_buildSummary() : null;
            if (root != null)
                m_tree.Items.Add(root);
        }
    }
}
