using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A dialog window working on a workspace: Initialize gives it the workspace (and its proxy) before
    /// it is shown; Dispose releases what the dialog holds.
    /// </summary>
    public class WorkspaceWindow : Window, IDisposable
    {
        protected IWorkspace Workspace { get; private set; }

        protected IDatastoreProxy Proxy
        {
            get { return Workspace != null ? Workspace.Proxy : null; }
        }

        public virtual void Initialize(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "workspace");
            Workspace = workspace;
            SubscribeProxy();
        }

        /// <summary>True when the window closes as the user logs off.</summary>
        protected virtual bool AutoCloseOnLoggOff => true;

        /// <summary>Attaches the window to the proxy's events; called once the workspace is given.</summary>
        protected virtual void SubscribeProxy()
        {
        }

        /// <summary>Detaches the window from the proxy's events; called as the window is disposed.</summary>
        protected virtual void UnsubscribeProxy()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Workspace != null)
                {
                    UnsubscribeProxy();
                }
                Workspace = null;
            }
        }

        /// <summary>Initialize with the workspace as every extension sees it (054's transfer group dialog).</summary>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Initialize(workspace as IWorkspace);
        }
    }
}
