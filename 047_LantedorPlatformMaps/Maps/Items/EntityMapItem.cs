// Written from its subclasses (Door, Sequence, the field-of-view items, units, shapes) and callers
// (MapHost, the diagnostic control): a map item that stands for a Directory entity.
using System;
using System.Collections.Generic;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.Items
{
    public abstract class EntityMapItem : MapItem, IIdentityItem
    {
        protected Guid m_entityId;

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
