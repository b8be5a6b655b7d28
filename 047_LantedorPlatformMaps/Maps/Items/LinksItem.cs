// Written from its subclass (ShapeItem): a map item whose links name the entities it shows.
using System;
using Lantedor.Platform.Maps.MapObjects;

namespace Lantedor.Platform.Maps.Items
{
    public abstract class LinksItem : EntityMapItem
    {
        protected LinksItem(MOLink mapObject)
            : base(mapObject)
        {
            if (mapObject != null && mapObject.Links != null && mapObject.Links.Count > 0)
            {
                m_entityId = MOLink.ExtractEntityGuid(mapObject.Links[0]);
            }
        }
    }
}
