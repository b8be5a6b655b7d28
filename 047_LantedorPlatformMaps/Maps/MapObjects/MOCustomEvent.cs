// Written from its caller (CustomEvent): the map object of a custom event placed on a map, with its
// icon address and the action (TILE or URL) its item runs.
using System;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Items;

namespace Lantedor.Platform.Maps.MapObjects
{
    public class MOCustomEvent : MapObject
    {
        public override Guid Type => new Guid("{859BF9FB-7184-4453-935A-771AA17AFCE9}");

        /// <summary>The address of the icon shown.</summary>
        public string Icon { get; set; }

        /// <summary>TILE (show the content in a tile) or URL (open a web link).</summary>
        public string Action { get; set; }

        /// <summary>The entity or content of a TILE action, the address of a URL action.</summary>
        public string ActionData { get; set; }

        /// <summary>The tile content used when ActionData builds none.</summary>
        public string TileContent { get; set; }

        public override IMapObjectView CreateView()
        {
            return new CustomEvent(this);
        }
    }
}
