// Written from its callers in 048 (Tile, TileLayout) and the contents of 039, 043 and 054 (the content builders'
// kinds, which 039 combines: Default | ID).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Contents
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
