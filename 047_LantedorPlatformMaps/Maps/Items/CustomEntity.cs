// Written from its creator (MOCustomEntity.CreateView): the map item of a custom entity.
using System;
using System.Collections.Generic;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.Items
{
    public class CustomEntity : EntityMapItem
    {
        public CustomEntity(MOCustomEntity mapObject)
            : base(mapObject)
        {
        }

        /// <summary>
        /// The custom entity type's id identifies this kind of item.
        /// </summary>
        public override Guid Type => EntityTypeId.CustomEntity;

        /// <summary>
        /// Each read builds a fresh one-element list, so changes a caller makes to it are not kept.
        /// </summary>
        public override IList<EntityType> SupportedEntityTypes => new List<EntityType> { EntityType.CustomEntity };

        /// <summary>
        /// Prefers the attached map object's layer and falls back to the base item's layer when
        /// there is none.
        /// </summary>
        public override Guid LayerId => MapObject != null ? MapObject.LayerId : base.LayerId;

        protected override IMapObject CreateMapObject()
        {
            // A blank MOCustomEntity, made when the base item asks for a map object.
            return new MOCustomEntity();
        }
    }
}
