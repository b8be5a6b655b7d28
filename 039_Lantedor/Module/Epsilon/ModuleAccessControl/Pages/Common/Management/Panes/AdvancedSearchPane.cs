using System;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management.Panes
{
    /// <summary>
    /// The left pane of the cardholder, credential and visitor management pages, written from those pages: it works on
    /// the page's presenter (its search) in the page's workspace.
    /// </summary>
    public class AdvancedSearchPane : UserControl, IDisposable
    {
        public IWorkspace Workspace { get; private set; }

        public EntityPagePresenter Presenter { get; private set; }

        public void Initialize(IWorkspace workspace, EntityPagePresenter presenter)
        {
            Workspace = workspace;
            Presenter = presenter;
            DataContext = presenter;
        }

        public void Dispose()
        {
            DataContext = null;
            Presenter = null;
            Workspace = null;
        }
    }
}
