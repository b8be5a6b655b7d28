// Written from its callers (BubbleManager, MapHost): the moved tile bubbles of a map, kept to open them
// again where they were when the map is shown again.
using System;
using System.Collections.Generic;
using Lantedor.Platform.Interfaces.Maps;

namespace Lantedor.Platform.Maps.Controls
{
    public class BubbleKeeper
    {
        public Guid MapId { get; set; }

        public Dictionary<IMapObjectView, MapBubbleControl> PreviousBubbles { get; set; }
    }
}
