// Written from its callers (040's visitor filter picks a visitor with it): in its plainest working form, a dialog
// listing the visitors of the Directory by name; OK takes the selected one.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Windows.Controls.Visitors
{
    public class VisitorSearchDlg : Window, IDisposable
    {
        private readonly ListBox m_visitors = new ListBox { DisplayMemberPath = "Name" };

        public VisitorSearchDlg()
        {
            Presenter = new VisitorSearchPresenter();
            Presenter.SearchLaunched += (sender, e) => ApplySearch();
            var ok = new Button { Content = "OK", IsDefault = true };
            ok.Click += (sender, e) =>
            {
                var visitor = m_visitors.SelectedItem as IBOEntity;
                if (visitor != null)
                {
                    Presenter.SelectedVisitor = visitor.EntityGuid;
                    DialogResult = true;
                }
            };
            var panel = new DockPanel();
            DockPanel.SetDock(ok, Dock.Bottom);
            panel.Children.Add(ok);
            panel.Children.Add(m_visitors);
            Content = panel;
        }

        public VisitorSearchPresenter Presenter { get; private set; }

        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
            foreach (var visitor in workspace.Proxy.EntityManager.GetEntityList(EntityType.Visitor).Select(id => workspace.Proxy.EntityManager.GetEntity<IBOEntity>(id)).Where(v => v != null))
            {
                m_visitors.Items.Add(visitor);
            }
        }

        public void Dispose()
        {
        }

        /// <summary>What the dialog chose.</summary>
        public class VisitorSearchPresenter
        {
            public Guid SelectedVisitor { get; set; }

            /// <summary>The start of the first and last names searched; empty matches any.</summary>
            public string FirstName { get; set; }
            public string LastName { get; set; }

            /// <summary>The visitors chosen (the one selected, as a list).</summary>
            public System.Collections.Generic.IList<Guid> SelectedVisitors =>
                SelectedVisitor == Guid.Empty ? new System.Collections.Generic.List<Guid>() : new System.Collections.Generic.List<Guid> { SelectedVisitor };

            /// <summary>Lists the visitors the names and the dialog's visitor state match.</summary>
            public void LaunchSearch()
            {
                SearchLaunched?.Invoke(this, EventArgs.Empty);
            }

            internal event EventHandler SearchLaunched;
        }

        private IWorkspace m_workspace;

        /// <summary>Whether the check-in and edit commands are offered (039's cardholder creator hides them when it
        /// matches a visitor with an archived one; this dialog offers only OK).</summary>
        public bool IsCheckinAndEditVisible { get; set; } = true;

        /// <summary>The visitors listed: all (NotSet), archived ones, or those not archived.</summary>
        public VisitorState VisitorState { get; set; }

        private void ApplySearch()
        {
            if (m_workspace == null)
                return;
            var manager = m_workspace.Proxy.EntityManager;
            m_visitors.Items.Clear();
            foreach (var visitor in manager.GetEntityList(EntityType.Visitor).Select(id => manager.GetEntity<IBOCardholder>(id)).Where(v => v != null))
            {
                if (!StartsWith(visitor.FirstName, Presenter.FirstName) || !StartsWith(visitor.LastName, Presenter.LastName))
                    continue;
                if (VisitorState != VisitorState.NotSet)
                {
                    var info = m_workspace.Proxy.VisitorManager?.GetVisitor(visitor.EntityGuid);
                    bool archived = info != null && info.IsArchived;
                    if (archived != (VisitorState == VisitorState.Archived))
                        continue;
                }
                m_visitors.Items.Add(visitor);
            }
        }

        private static bool StartsWith(string name, string start)
        {
            return string.IsNullOrEmpty(start) || (name ?? string.Empty).StartsWith(start, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
