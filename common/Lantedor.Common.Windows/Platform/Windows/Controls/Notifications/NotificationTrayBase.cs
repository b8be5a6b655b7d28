// Written from its subclasses in 054: a notification of the workspace's tray, with the view it shows.
using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Workspace;

namespace Lantedor.Platform.Windows.Controls.Notifications
{
    public abstract class NotificationTrayBase : DependencyObject, IDisposable
    {
        /// <summary>True when the tray has something to show.</summary>
        public virtual bool HasNotifications => false;

        public virtual string Name => null;

        /// <summary>True when the tray shows before anyone has logged on.</summary>
        public virtual bool ShowIfUserNotLoggedOn => false;

        public virtual Guid UniqueId => Guid.Empty;

        /// <summary>What the tray supports beside its icon; nothing by default.</summary>
        public virtual IList<NotificationTrayBehavior> SupportedBehaviors => new List<NotificationTrayBehavior>();

        public virtual void Dispose()
        {
        }

        /// <summary>Called once the workspace has loaded its modules and services.</summary>
        protected virtual void OnWorkspaceInitialized(InitializedEventArgs e)
        {
        }

        /// <summary>The view the tray shows.</summary>
        protected virtual UIElement CreateView() => null;

        /// <summary>The workspace the tray belongs to; null until Initialize.</summary>
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>The number of notifications the tray counts.</summary>
        public int NotificationsCount { get; protected set; }

        /// <summary>Takes the workspace; OnWorkspaceInitialized runs once the workspace has loaded (at once when it has).</summary>
        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
            if (workspace == null)
                return;
            if (workspace.IsInitialized)
                OnWorkspaceInitialized(null);
            else
                workspace.Initialized += (sender, e) => OnWorkspaceInitialized(e);
        }

        /// <summary>Raised when the tray's notifications or count changed, so that the tray shows or hides as HasNotifications says.</summary>
        public event EventHandler VisibilityChanged;

        /// <summary>Tells the tray's host that HasNotifications and the count are to be read again.</summary>
        protected void RefreshVisibility()
        {
            VisibilityChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The workspace's Directory connection (039's card requests tray follows its entity changes); null before Initialize.</summary>
        protected Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy
        {
            get { return Workspace == null ? null : Workspace.Proxy; }
        }
    }
}
