// Written from its callers in 054 (the video motion view gives the blocks drawn; the zone configuration compares them
// with the zone's).
using System.Collections;

namespace Lantedor.Synergis.Common.Interfaces.Video
{
    /// <summary>The blocks drawn on the motion view, row by row.</summary>
    public interface IMotionMask
    {
        int Width { get; }
        int Height { get; }
        BitArray Values { get; }
    }
}
