// Written from its subclasses in 054 (the Config Tool tabs marked [EntityConfigurationSubPage]) and their views.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Lantedor.Diagnostics.Logging;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>
    /// One tab of an entity's configuration page: it follows the entity the page shows (EntityGuid), reads it
    /// into its view (RefreshData), writes the view's changes back (SaveState) or drops them (ResetState), and
    /// reloads when the Directory says the entity changed in one of the flags it watches (MonitoredValidFlags).
    /// </summary>
    public abstract class ConfigurationSubPagePresenter : DependencyObject, IDisposable
    {
        public enum ModelState
        {
            Loading,
            Loaded,
            Ready,
            Populating,
            Refreshing,
            Refreshed,
            Error,
            // Named by 039 (the I/O zone page checks its sub-pages are refreshed): the state above.
            IsRefreshed = Refreshed,
            // Named by 054.
            Done,
            Faulted,
            LastError,
            LoadingError,
            LoadingFailed,
            NeedsLoading,
            Normal,
            // Named by 039's pages, each setting and checking its own states (the base sets none): distinct members,
            // the compiler's values.
            Changing,
            Configuring,
            Failed,
            Idle,
            InSync,
            Initializing,
            Invalid,
            LOADING,
            LoadedKo,
            LoadedOk,
            NotAvailable,
            NotLoaded,
            READY,
            READ_ONLY,
            ReadIssues,
            ReadOnlyMode,
            ReadSuccess,
            ReadWrite,
            Saving,
            UnLoaded,
            Uninitialized,
            Unloaded,
            Unmodified,
            UpdateInProgress,
            Updating,
            ValidState,
            // Named by 039's elevator access page (set once its values are written); a distinct member.
            Up2Date,
        }

        public static readonly DependencyProperty EntityGuidProperty =
            DependencyProperty.Register("EntityGuid", typeof(Guid), typeof(ConfigurationSubPagePresenter),
                new PropertyMetadata(Guid.Empty, (d, e) => ((ConfigurationSubPagePresenter)d).OnEntityGuidChanged()));

        private IInstanceLogger m_logger;
        private bool m_isActive;
        private bool m_isTabVisible = true;
        private IEntityManager m_subscribedManager;

        public Guid EntityGuid
        {
            get { return (Guid)GetValue(EntityGuidProperty); }
            set { SetValue(EntityGuidProperty, value); }
        }

        /// <summary>Gets the entity the page shows, from the proxy's cache.</summary>
        public IBOEntity Entity
        {
            get
            {
                if (Proxy == null || EntityGuid == Guid.Empty || Proxy.EntityManager == null)
                    return null;
                return Proxy.EntityManager.GetEntity<IBOEntity>(EntityGuid);
            }
        }

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        public IDatastoreProxy Proxy => Workspace?.Proxy;

        public string Name { get; set; }

        public ImageSource Icon { get; set; }

        public virtual ImageSource TabImage => Icon;

        public virtual string TabText => Name;

        /// <summary>Lower priorities come first among the tabs.</summary>
        public virtual int Priority => 0;

        public bool IsReadOnly { get; private set; }

        public ModelState State { get; set; }

        /// <summary>Gets the view this presenter created.</summary>
        public IConfigurationSubPageView SpecificPage { get; private set; }

        public bool IsTabVisible
        {
            get { return m_isTabVisible; }
            set
            {
                if (m_isTabVisible == value)
                    return;
                m_isTabVisible = value;
                IsTabVisibleChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        public bool IsActive
        {
            get { return m_isActive; }
            set
            {
                if (m_isActive == value)
                    return;
                m_isActive = value;
                if (m_isActive)
                    OnActivated();
                else
                    OnDeactivated();
                IsActiveChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        protected IInstanceLogger Logger => m_logger ?? (m_logger = GlobalLogManager.CreateInstanceLogger(this));

        /// <summary>The entity changes this tab reloads for.</summary>
        protected virtual ValidFlags MonitoredValidFlags => ValidFlags.None;

        public event System.EventHandler IsActiveChanged;

        public event System.EventHandler IsTabVisibleChanged;

        /// <summary>Raised when another entity is shown, or the one shown changed.</summary>
        public event System.EventHandler EntityChanged;

        /// <summary>Raised when the view's values differ from the entity's (the page's Apply is enabled).</summary>
        public event System.EventHandler ConfigurationChanged;

        public virtual void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Initialize(workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace);
        }

        /// <summary>Sets the workspace (the pages of 043 override this form).</summary>
        public virtual void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            UnsubscribeProxy();
            Workspace = workspace;
            SubscribeProxy();
        }

        /// <summary>Creates the view; the page calls this once and shows the view in the tab.</summary>
        public abstract IConfigurationSubPageView CreateView();

        /// <summary>Creates the view and hands it this presenter.</summary>
        public IConfigurationSubPageView GetView()
        {
            if (SpecificPage == null)
            {
                SpecificPage = CreateView();
                SpecificPage?.SetPresenter(this);
            }
            return SpecificPage;
        }

        /// <summary>Reads the entity into the view.</summary>
        public virtual void RefreshData()
        {
        }

        /// <summary>Writes the view's changes to the entity and the Directory; false when they were not written.</summary>
        public bool Save()
        {
            bool saved = SaveState(false);
            if (saved)
                HasConfigurationChanged = false;
            return saved;
        }

        /// <summary>Drops the view's changes.</summary>
        public bool Reset()
        {
            HasConfigurationChanged = false;
            return ResetState(false);
        }

        /// <summary>The subclass has put its values on the entity: the proxy sends them to the Directory.</summary>
        protected virtual bool SaveState(bool beforeUnloading)
        {
            if (Proxy == null || !Proxy.IsLoggedOn || Proxy.EntityManager == null)
                return false;
            return Proxy.EntityManager.UpdateDS();
        }

        protected virtual bool ResetState(bool removeFromCache)
        {
            return true;
        }

        public void FireConfigurationChanged()
        {
            HasConfigurationChanged = true;
            ConfigurationChanged?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>True once the view's values changed, until they are saved or dropped.</summary>
        public bool HasConfigurationChanged { get; private set; }

        protected virtual void SetReadOnly(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
        }

        protected virtual void OnActivated()
        {
        }

        protected virtual void OnDeactivated()
        {
        }

        protected virtual void OnEntityGuidChanged()
        {
            EntityChanged?.Invoke(this, System.EventArgs.Empty);
            if (Proxy != null && Proxy.IsLoggedOn)
                RefreshData();
        }

        protected virtual void SubscribeProxy()
        {
            m_subscribedManager = Proxy?.EntityManager;
            if (m_subscribedManager != null)
                m_subscribedManager.EntityInvalidated += OnProxyEntityInvalidated;
        }

        protected virtual void UnsubscribeProxy()
        {
            if (m_subscribedManager != null)
                m_subscribedManager.EntityInvalidated -= OnProxyEntityInvalidated;
            m_subscribedManager = null;
        }

        /// <summary>Whether a change of the entity means the view's pending values must be dropped.</summary>
        protected virtual bool IsRollbackNeeded(EntityInvalidatedEventArgs e)
        {
            return !e.IsLocalUpdate && e.Updates.Any(u => u.EntityGuid == EntityGuid && (u.ValidFlag & MonitoredValidFlags) != 0);
        }

        /// <summary>Sends each change in a watched flag to OnCurrentEntityInvalidated or OnOtherEntityInvalidated.</summary>
        protected virtual void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            var watched = e.Updates.Where(u => (u.ValidFlag & MonitoredValidFlags) != 0).ToList();
            for (int i = 0; i < watched.Count; i++)
            {
                if (watched[i].EntityGuid == EntityGuid)
                    OnCurrentEntityInvalidated(watched[i], e.IsLocalUpdate);
                else
                    OnOtherEntityInvalidated(watched[i], e.IsLocalUpdate, i == watched.Count - 1);
            }
        }

        protected virtual void OnCurrentEntityInvalidated(EventUpdateData update, bool isLocalUpdate)
        {
            if (!isLocalUpdate)
            {
                RefreshData();
                EntityChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        protected virtual void OnOtherEntityInvalidated(EventUpdateData update, bool isLocalUpdate, bool isLast)
        {
        }

        protected virtual void OnSystemConfigurationInvalidated()
        {
        }

        /// <summary>Called with the change of the system configuration that the page watches.</summary>
        protected virtual void OnSystemConfigurationInvalidated(Lantedor.Synergis.Routables.Events.EventUpdateData update, bool isLocalUpdate)
        {
            OnSystemConfigurationInvalidated();
        }

        /// <summary>True for a tab that belongs to access control (shown only where access control is licensed and used).</summary>
        public virtual bool IsAccessControlRelated => false;

        /// <summary>Shows or hides the view's parts that depend on the entity.</summary>
        protected virtual void RefreshVisibility()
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
                UnsubscribeProxy();
        }

        /// <summary>Whether the page shows its entity read-only (054's tailing page).</summary>
        protected bool GetReadOnly()
        {
            return IsReadOnly;
        }

        /// <summary>Records that an update of the entity's data (of these flags) was read again by the page: the page is
        /// refreshed when the update came from another client (039's and 054's pages, on the proxy's invalidations).</summary>
        protected void SetState(ValidFlags flags, bool isLocalUpdate)
        {
            if (!isLocalUpdate && (flags & MonitoredValidFlags) != 0)
            {
                State = ModelState.Refreshed;
            }
        }

        /// <summary>Drops the view's changes (the entity's values are read again).</summary>
        protected void RollbackConfiguration()
        {
            Reset();
        }

        /// <summary>Reads the entity into the view again.</summary>
        protected void RefreshPage()
        {
            RefreshData();
        }

        /// <summary>Drops the view's changes, the entity also dropped from the proxy's cache when asked (039's area page, on
        /// another client's change), so that it is read again.</summary>
        protected void RollbackConfiguration(bool removeFromCache)
        {
            HasConfigurationChanged = false;
            ResetState(removeFromCache);
        }

        /// <summary>Coerces a page's "is enabled" value to false while the page is read-only (039's I/O zone page).</summary>
        protected static object CoerceIsEnabled(DependencyObject d, object baseValue)
        {
            var presenter = d as ConfigurationSubPagePresenter;
            return presenter != null && presenter.IsReadOnly ? false : baseValue;
        }
    }
}
