// Written from its creator (MOMacro.CreateView): the map item of a macro.
using System;
using System.Collections.Generic;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.Items
{
    public class Macro : EntityMapItem
    {
        public Macro(MOMacro mapObject)
            : base(mapObject)
        {
        }

        public override Guid Type => EntityTypeId.Macro;

        public override IList<EntityType> SupportedEntityTypes => new List<EntityType> { EntityType.Macro };

        public override Guid LayerId => MapObject != null ? MapObject.LayerId : base.LayerId;

        /// <summary>Shows the macro's entity in a tile.</summary>
        public void ShowContent()
        {
            Display();
        }

        protected override IMapObject CreateMapObject()
        {
            return new MOMacro();
        }
    }
}
