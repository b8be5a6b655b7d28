// Written from its subclasses (Zone, IntrusionArea, ParkingZone) and caller (MapHost): an entity
// drawn as the polygon of its points, its type and layer following the entity's type.
using System;
using Lantedor.Platform.Maps.MapObjects;

namespace Lantedor.Platform.Maps.Items
{
    public abstract class ShapedEntityItem : PolygonShapeItem
    {
        protected ShapedEntityItem()
        {
        }

        protected ShapedEntityItem(Guid entityId)
        {
            EntityId = entityId;
        }

        protected ShapedEntityItem(MOShapedEntity mapObject)
            : base(mapObject)
        {
        }
    }
}
