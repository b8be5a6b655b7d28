// Written from its creator (MODevice.CreateView): the map item of a device (an input, an output, a reader).
using System;
using System.Collections.Generic;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.Items
{
    public class Device : EntityMapItem
    {
        public Device(MODevice mapObject)
            : base(mapObject)
        {
        }

        public override Guid Type => EntityTypeId.Device;

        public override IList<EntityType> SupportedEntityTypes => new List<EntityType> { EntityType.Device };

        public override Guid LayerId => MapObject != null ? MapObject.LayerId : base.LayerId;

        protected override IMapObject CreateMapObject()
        {
            return new MODevice();
        }
    }
}
