// Written from its subclass (ShapeItem): a map item whose links name the entities it shows.
using System;
using System.Collections.Generic;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Maps.Items
{
    public abstract class LinksItem : EntityMapItem
    {
        protected LinksItem(MOLink mapObject)
            : base(mapObject)
        {
            if (mapObject != null && mapObject.Links != null && mapObject.Links.Count > 0 && !mapObject.Link.HasValue)
            {
                m_entityId = MOLink.ExtractEntityGuid(mapObject.Links[0]);
            }
        }

        /// <summary>The addresses the item links to (entities, maps, web pages).</summary>
        public IList<Uri> Links => (MapObject as MOLink)?.Links ?? (IList<Uri>)new List<Uri>();

        /// <summary>The type of the entity the item stands for: the polygon's own, else the linked entity's.</summary>
        public EntityType GetEntityType()
        {
            var polygon = MapObject as MOPolygon;
            if (polygon != null)
            {
                return polygon.GetEntityType();
            }
            IBOEntity entity = Proxy?.EntityManager.GetEntity<IBOEntity>(m_entityId);
            return entity != null ? entity.Type : EntityType.Unknown;
        }
    }
}
