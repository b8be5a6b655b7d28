// Written from its creator (MOArea.CreateView): the map item of an area drawn as its polygon.
using System;
using System.Collections.Generic;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.Items
{
    public class Area : ShapedEntityItem
    {
        public Area(MOArea mapObject)
            : base(mapObject)
        {
        }

        protected override IMapObject CreateMapObject()
        {
            return new MOArea();
        }
    }
}
