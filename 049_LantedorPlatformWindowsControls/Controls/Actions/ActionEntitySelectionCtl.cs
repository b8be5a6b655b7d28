// Written from its callers in 043 (the editors of actions whose only setting is the recipient entity).
using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Action = Lantedor.Synergis.Routables.Actions.Action;

namespace Lantedor.Platform.Windows.Controls.Actions
{
    /// <summary>Edits an action by choosing its recipient among the entities of the supported types.</summary>
    public class ActionEntitySelectionCtl : ActionConfigCtlBase
    {
        /// <summary>
        /// The combo box is the control's whole content, and its selection becomes the action's
        /// recipient.
        /// </summary>
        private readonly ComboEntityBrowser m_browser = new ComboEntityBrowser();

        public ActionEntitySelectionCtl()
        {
            Content = m_browser;
            // The handler stays subscribed for the control's lifetime; Dispose unsubscribes it.
            m_browser.SelectionChanged += OnSelectionChanged;
        }

        /// <summary>The entity types the recipient may be of; null: any.</summary>
        protected virtual IEntityTypeCollection SupportedEntityTypes
        {
            // Derived editors override this to limit the browser; null leaves the browser's own
            // entity types untouched.
            get { return null; }
        }

        public override bool IsStateValid
        {
            // Valid when a recipient is chosen, or whenever wildcards are supported, in which case
            // the empty Guid is accepted.
            get { return (Action != null && Action.Recipient != Guid.Empty) || SupportsWildcard; }
        }

        public override void Initialize(IWorkspace workspace, Action action, ActionUsage actionUsage)
        {
            base.Initialize(workspace, action, actionUsage);
            m_browser.Initialize(workspace);
            // With wildcard support the browser may select nothing, which leaves the recipient as
            // the empty Guid.
            m_browser.IsEmptyGuidAllowed = SupportsWildcard;
            var types = SupportedEntityTypes;
            if (types != null)
            {
                // Both lists are cleared so that only the given types remain. A type whose value
                // is null is stored with an empty byte array.
                m_browser.EntityTypes.Clear();
                m_browser.SelectableEntityTypes.Clear();
                foreach (var type in types)
                {
                    m_browser.EntityTypes.Add(type, types[type] ?? new byte[0]);
                    m_browser.SelectableEntityTypes.Add(type);
                }
            }
            // Refresh runs after the types are set so the list shows them. The current recipient
            // is selected last so it is found among them.
            m_browser.Refresh();
            m_browser.SelectEntity(action.Recipient);
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // The comparison keeps a selection that matches the current recipient, such as the one
            // made in Initialize, from reporting a modification.
            if (Action != null && Action.Recipient != m_browser.SelectedEntity)
            {
                Action.Recipient = m_browser.SelectedEntity;
                OnModified();
            }
        }

        public override void Dispose()
        {
            m_browser.SelectionChanged -= OnSelectionChanged;
            m_browser.Dispose();
            base.Dispose();
        }
    }
}
