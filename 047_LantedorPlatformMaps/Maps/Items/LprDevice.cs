// Written from its creator (MOLprDevice.CreateView): the map item of a licence plate reader's camera.
using System;
using System.Collections.Generic;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.Items
{
    public class LprDevice : FieldOfViewMapItem
    {
        public LprDevice(MOLprDevice mapObject)
            : base(mapObject, false)
        {
        }

        public override Guid Type => EntityTypeId.LPRDevice;

        public override IList<EntityType> SupportedEntityTypes => new List<EntityType> { EntityType.LPRCamera };

        public override Guid LayerId => MapObject != null ? MapObject.LayerId : base.LayerId;

        /// <summary>A licence plate reader's field of view does not move.</summary>
        public override bool IsFixed => true;

        protected override IMapObject CreateMapObject()
        {
            return new MOLprDevice();
        }
    }
}
