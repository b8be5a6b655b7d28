// Written from its callers in 048 (TileLayout).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public class PackedEventArgs : EventArgs
    {
    }
}
