// Written from its callers in 049 (EntityBrowserPopup, ConfigurationPage, BrowserItem) and 043 (the items of an
// intrusion area's inputs and of a unit's devices).
using System;
using System.Windows;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// An item shown for an entity (browser items, list items): the entity's id, type and name, read from the
    /// Directory when the item is made and again on UpdateStatus.
    /// </summary>
    public class EntityItem : DependencyObject, IEntityItem
    {
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(EntityItem), new PropertyMetadata(string.Empty, (d, e) => ((EntityItem)d).OnNameChanged()));

        private readonly Guid m_guid;
        private EntityType m_type;

        protected EntityItem()
        {
        }

        public EntityItem(IDatastoreProxy proxy, Guid entityGuid)
        {
            Proxy = proxy;
            m_guid = entityGuid;
            UpdateStatus();
        }

        public EntityItem(IDatastoreProxy proxy, IBOEntity entity)
            : this(proxy, entity == null ? Guid.Empty : entity.EntityGuid)
        {
        }

        protected IDatastoreProxy Proxy { get; private set; }

        /// <summary>Gets the id of the entity.</summary>
        public virtual Guid Guid { get { return m_guid; } }

        /// <summary>Gets the type of the entity.</summary>
        public virtual EntityType Type { get { return m_type; } }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>The number the user gives the entity; null when it has none.</summary>
        public virtual int? LogicalId { get; set; }

        /// <summary>Reads the entity's name and type again.</summary>
        public virtual void UpdateStatus()
        {
            var entity = Proxy != null && Proxy.EntityManager != null ? Proxy.EntityManager.GetEntity<IBOEntity>(m_guid) : null;
            if (entity != null)
            {
                m_type = entity.Type;
                Name = RetrieveName();
            }
        }

        /// <summary>The name the item shows for its entity.</summary>
        protected virtual string RetrieveName()
        {
            var entity = Proxy != null && Proxy.EntityManager != null ? Proxy.EntityManager.GetEntity<IBOEntity>(m_guid) : null;
            return entity != null ? entity.Name : string.Empty;
        }

        protected virtual void OnNameChanged()
        {
        }

        /// <summary>Shows the entity's image again (its state changed).</summary>
        public virtual void UpdateIcon()
        {
        }

        /// <summary>Called when the entity goes offline or comes back.</summary>
        protected virtual void OnIsOfflineChanged()
        {
        }

        /// <summary>An item that shows the entity's image in the size given (054's tiles and lists).</summary>
        public EntityItem(IDatastoreProxy proxy, Guid entityGuid, ImageSize imageSize)
            : this(proxy, entityGuid)
        {
            ImageSize = imageSize;
        }

        /// <summary>The size of the image the item shows.</summary>
        public ImageSize ImageSize { get; private set; }

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(System.Windows.Media.ImageSource), typeof(EntityItem));

        /// <summary>The image the item shows for its entity.</summary>
        public System.Windows.Media.ImageSource Icon
        {
            get { return (System.Windows.Media.ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>Reads the entity's name, type and image again.</summary>
        public virtual void Update()
        {
            UpdateStatus();
            UpdateIcon();
        }

        /// <summary>True when the entity is not running (its running state in the Directory).</summary>
        public bool IsOffline
        {
            get
            {
                var entity = Proxy != null && Proxy.EntityManager != null ? Proxy.EntityManager.GetEntity<IBOEntity>(m_guid) : null;
                return entity != null && entity.RunningState == RunningState.NotRunning;
            }
        }

        /// <summary>The entity from the Directory's cache; null when it is not found (039's lists leave such items out).</summary>
        public IBOEntity Entity => Proxy != null && Proxy.EntityManager != null ? Proxy.EntityManager.GetEntity<IBOEntity>(Guid) : null;

        /// <summary>The Directory connection the item reads its entity from (054's peripheral items).</summary>
        protected IDatastoreProxy m_proxy
        {
            get { return Proxy; }
        }

        /// <summary>Gets or sets whether the item's image shows its entity's state.</summary>
        public bool ShowStatus { get; set; }
    }
}
