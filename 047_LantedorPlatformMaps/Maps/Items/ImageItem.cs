// Written from its creator (MOImage.CreateView): the map item of an image placed on a map.
using System;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;

namespace Lantedor.Platform.Maps.Items
{
    public class ImageItem : LinksItem
    {
        public ImageItem(MOImage mapObject)
            : base(mapObject)
        {
        }

        public override Guid Type => EntityTypeId.Image;

        public override Guid LayerId => MapObject != null ? MapObject.LayerId : base.LayerId;

        protected override IMapObject CreateMapObject()
        {
            return new MOImage();
        }
    }
}
