// Written from its callers (BubbleManager, MapHost): the bubble showing a tile on a map.

namespace Lantedor.Platform.Maps.Controls
{
    public sealed class TileBubbleHost : BubbleHost
    {
    }
}
