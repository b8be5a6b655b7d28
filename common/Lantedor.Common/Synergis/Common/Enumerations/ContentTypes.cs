// Written from its callers in 048 (Tile, TileLayout) and the contents of 039, 043, 047 and 054 (all import this namespace).

namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>The kinds of content a tile content builder makes.</summary>
    public enum ContentTypes
    {
        Live = 0,
        Playback,
        Event,
        Intrusion,
    }
}
