// Written from its creator (MOLine.CreateView): the map item of a line drawn on a map.
using System;
using System.Windows.Shapes;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;

namespace Lantedor.Platform.Maps.Items
{
    public class LineShapeItem : ShapeItem
    {
        public LineShapeItem(MOLine mapObject)
            : base(mapObject, new Polyline())
        {
        }

        public override Guid Type => EntityTypeId.Line;

        public override Guid LayerId => MapObject != null ? MapObject.LayerId : base.LayerId;

        protected override IMapObject CreateMapObject()
        {
            return new MOLine();
        }
    }
}
