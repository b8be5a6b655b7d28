// Written from its creator (MOTilePlugin.CreateView): the map item of a tile plug-in.
using System;
using System.Collections.Generic;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.Items
{
    public class TilePlugin : EntityMapItem
    {
        public TilePlugin(MOTilePlugin mapObject)
            : base(mapObject)
        {
        }

        /// <summary>
        /// The tile plug-in entity type's id identifies this kind of item.
        /// </summary>
        public override Guid Type => EntityTypeId.TilePlugin;

        /// <summary>
        /// Each read returns a newly built list, so modifying it never alters what the item
        /// reports.
        /// </summary>
        public override IList<EntityType> SupportedEntityTypes => new List<EntityType> { EntityType.TilePlugin };

        /// <summary>
        /// Reads the layer from the attached map object, falling back to the base item's layer
        /// without one.
        /// </summary>
        public override Guid LayerId => MapObject != null ? MapObject.LayerId : base.LayerId;

        protected override IMapObject CreateMapObject()
        {
            // Creates a blank MOTilePlugin whenever the base item requires a map object of this
            // kind.
            return new MOTilePlugin();
        }
    }
}
