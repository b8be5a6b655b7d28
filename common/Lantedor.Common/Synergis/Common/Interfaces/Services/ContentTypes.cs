// Written from its callers in 048 (Tile, TileLayout) and the content builders of 039, 043, 047 and 054 (the kinds they
// make, which 039 combines: Default | ID). Every one of them imports this namespace, the tile content builder service's.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    /// <summary>The kinds of content a tile content builder makes.</summary>
    [Flags]
    public enum ContentTypes
    {
        Live = 0,
        Playback,
        Event,
        Default = 4,
        ID = 8,
        Source = 16,
        Tile = 32,
        TileContent = 64,
        Video = 128,
        VideoContent = 256,
        Device = 512,
        AnalogMonitor = 1024,
        Alarm = 2048,
        Intrusion = 4096,
    }
}
