using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser
{
    /// <summary>
    /// An entity listed by the access-control page's entity browser (a unit, a door, a cardholder): what it shows
    /// (name, status, offline), the configuration it asks the fetcher for and receives, and the changes and removals
    /// of entities the browser hands on to it. Written from its three subclasses and the browser's presenter.
    /// </summary>
    public abstract class EntityConfigItem : EntityItem
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(EntityConfigItem), new PropertyMetadata(false));

        public static readonly DependencyProperty CanDeleteProperty =
            DependencyProperty.Register(nameof(CanDelete), typeof(bool), typeof(EntityConfigItem), new PropertyMetadata(false));

        public static readonly DependencyProperty IsOfflineProperty =
            DependencyProperty.Register(nameof(IsOffline), typeof(bool), typeof(EntityConfigItem), new PropertyMetadata(false));

        protected EntityConfigItem(IDatastoreProxy proxy, Guid entity, IWorkspace workspace, EntityConfigFetcher fetcher, EntityDeleter deleter)
            : base(proxy, entity)
        {
            Workspace = workspace;
            ConfigFetcher = fetcher;
            EntityDeleter = deleter;
        }

        public IWorkspace Workspace { get; }

        /// <summary>Fetches the configuration of the entities the item shows and hands it back through <see cref="ConfigResponseReceived"/>.</summary>
        protected EntityConfigFetcher ConfigFetcher { get; }

        public EntityDeleter EntityDeleter { get; }

        /// <summary>The item's entity as the directory holds it; null when it is not loaded.</summary>
        public IBOEntity Entity => Proxy?.EntityManager?.GetEntity<IBOEntity>(Guid);

        /// <summary>The item's entity, under the name the items read it by.</summary>
        protected IBOEntity m_boEntity => Entity;

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsOffline
        {
            get { return (bool)GetValue(IsOfflineProperty); }
            set { SetValue(IsOfflineProperty, value); }
        }

        /// <summary>Another text the browser's search matches besides the name; null for none.</summary>
        public virtual string AdditionalSearchField => null;

        /// <summary>Whether the item's entity may be deleted (its commands menu offers it); see <see cref="RefreshCanDelete"/>.</summary>
        public bool CanDelete
        {
            get { return (bool)GetValue(CanDeleteProperty); }
            set { SetValue(CanDeleteProperty, value); }
        }

        /// <summary>The types of the other entities whose changes the item follows, once it has loaded them; null for none.</summary>
        protected Lantedor.Synergis.Common.Config.EntityTypeCollection MonitoredEntityTypes { get; set; }

        /// <summary>Works out again whether the item's entity may be deleted, as the browser's deleter rules.</summary>
        public void RefreshCanDelete()
        {
            CanDelete = EntityDeleter != null && EntityDeleter.CanDeleteEntities(new System.Collections.Generic.List<EntityItem> { this }, false);
        }

        /// <summary>Hands on a change of an entity in the flags given (called by the browser for every item): a change of
        /// the item's own entity, or of an entity of a type it follows.</summary>
        public void RaiseInvalidated(Guid entity, EntityType type, ValidFlags flags)
        {
            if (entity == Guid || (MonitoredEntityTypes != null && MonitoredEntityTypes.Contains(type)))
                OnInvalidated(entity, type, flags);
        }

        /// <summary>Hands on the removal of an entity (called by the browser for every item).</summary>
        public void RaiseRemoved(Guid entityGuid, EntityType entityType)
        {
            OnRemoved(entityGuid, entityType);
        }

        /// <summary>Called with the configuration the fetcher loaded for a request of this item.</summary>
        public virtual void ConfigResponseReceived(EntityConfigRequest request)
        {
        }

        /// <summary>Loads what the item shows.</summary>
        public virtual void Update()
        {
            UpdateStatus();
        }

        /// <summary>Works out again which commands the item offers.</summary>
        public virtual void RefreshCommands()
        {
        }

        protected virtual void OnInvalidated(Guid entity, EntityType type, ValidFlags flags)
        {
            if (entity == Guid && (flags & ValidFlags.Name) != 0)
                UpdateStatus();
        }

        protected virtual void OnRemoved(Guid entityGuid, EntityType entityType)
        {
        }
    }
}
