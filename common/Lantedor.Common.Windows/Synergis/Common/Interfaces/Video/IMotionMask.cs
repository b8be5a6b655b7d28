// Written from its callers in 054: a grid of motion blocks (see MotionMap) used as a detection mask.
using System.Collections;

namespace Lantedor.Synergis.Common.Interfaces.Video
{
    public interface IMotionMask
    {
        int Width { get; }

        int Height { get; }

        BitArray Values { get; }
    }
}
