// Written from its creator (MOText.CreateView): the map item of a text placed on a map.
using System;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;

namespace Lantedor.Platform.Maps.Items
{
    public class TextItem : LinksItem
    {
        public TextItem(MOText mapObject)
            : base(mapObject)
        {
        }

        public override Guid Type => EntityTypeId.Text;

        public override Guid LayerId => MapObject != null ? MapObject.LayerId : base.LayerId;

        protected override IMapObject CreateMapObject()
        {
            return new MOText();
        }
    }
}
