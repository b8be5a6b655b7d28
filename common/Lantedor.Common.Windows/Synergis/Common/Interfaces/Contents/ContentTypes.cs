// Written from its callers in 048 (Tile, TileLayout) and the contents of 039 and 054.

namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    /// <summary>The kinds of content a tile content builder makes.</summary>
    public enum ContentTypes
    {
        Live = 0,
        Playback,
        Event,
    }
}
