// Written from its subclasses (Door, Sequence, the field-of-view items, units, shapes) and callers
// (MapHost, the diagnostic control): a map item that stands for a Directory entity.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Shapes;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.Items
{
    public abstract class EntityMapItem : MapItem, IIdentityItem
    {
        protected Guid m_entityId;

        /// <summary>The custom icon the item shows; empty for its type's.</summary>
        protected Guid m_customIconId;

        /// <summary>The icon the item shows.</summary>
        public ImageSource Icon { get; set; }

        /// <summary>The ring drawn around the item when its tile is open.</summary>
        public Ellipse EllipseSelection { get; set; }

        /// <summary>Whether the entity is online (not deleted).</summary>
        public bool IsOnline => Proxy?.EntityManager.GetEntity<IBOEntity>(m_entityId) is IBOEntity entity && !entity.Deleted;

        /// <summary>Called when the entity goes online or offline; the item greys itself while offline.</summary>
        protected virtual void OnIsOnlineChanged(bool isOnline)
        {
            Opacity = isOnline ? 1.0 : 0.5;
        }

        /// <summary>Shows the entity in a tile of the monitoring task.</summary>
        protected void Display()
        {
            MapHost?.DisplayEntity(m_entityId);
        }

        protected EntityMapItem()
        {
        }

        protected EntityMapItem(Guid entityId)
        {
            m_entityId = entityId;
        }

        protected EntityMapItem(IMapObject mapObject, bool signalReadyOnLoad = true)
            : base(mapObject, signalReadyOnLoad)
        {
            m_entityId = mapObject?.Link ?? Guid.Empty;
        }

        public Guid EntityId
        {
            get { return m_entityId; }
            set
            {
                if (m_entityId != value)
                {
                    m_entityId = value;
                    OnEntityIdChanged();
                }
            }
        }

        /// <summary>The entities whose events this item shows beside its own.</summary>
        public virtual IList<Guid> LinkedEntities => new List<Guid>();

        /// <summary>The entity types the item can stand for, the first one its own.</summary>
        public virtual IList<EntityType> SupportedEntityTypes => new List<EntityType>();

        protected virtual void OnEntityIdChanged()
        {
        }
    }
}
