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
        }
    }
}
