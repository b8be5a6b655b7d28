// Written from its creator (MOAlarm.CreateView): the map item of an alarm.
using System;
using System.Collections.Generic;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.Items
{
    public class Alarm : EntityMapItem
    {
        public Alarm(MOAlarm mapObject)
            : base(mapObject)
        {
        }

        /// <summary>
        /// The alarm entity type's id identifies this kind of item.
        /// </summary>
        public override Guid Type => EntityTypeId.Alarm;

        /// <summary>
        /// A new list is built on each read, so a caller that changes it leaves the item
        /// unaffected.
        /// </summary>
        public override IList<EntityType> SupportedEntityTypes => new List<EntityType> { EntityType.Alarm };

        /// <summary>
        /// This is the attached map object's layer, or the base item's layer when no object is
        /// attached.
        /// </summary>
        public override Guid LayerId => MapObject != null ? MapObject.LayerId : base.LayerId;

        protected override IMapObject CreateMapObject()
        {
            // Gives an empty MOAlarm when the base item needs a map object of this kind.
            return new MOAlarm();
        }
    }
}
