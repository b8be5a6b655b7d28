// Written from its creator (MOMap.CreateView): the map item of a link to another map.
using System;
using System.Collections.Generic;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.Items
{
    public class Map : EntityMapItem
    {
        public Map(MOMap mapObject)
            : base(mapObject)
        {
        }

        /// <summary>
        /// The map entity type's id identifies this kind of item.
        /// </summary>
        public override Guid Type => EntityTypeId.Map;

        /// <summary>
        /// A new list on every read, so callers may change it freely without touching the item.
        /// </summary>
        public override IList<EntityType> SupportedEntityTypes => new List<EntityType> { EntityType.Map };

        /// <summary>
        /// Uses the map object's layer when an object is attached, otherwise the base item's layer.
        /// </summary>
        public override Guid LayerId => MapObject != null ? MapObject.LayerId : base.LayerId;

        protected override IMapObject CreateMapObject()
        {
            // Supplies an empty MOMap when the base item needs a map object.
            return new MOMap();
        }
    }
}
