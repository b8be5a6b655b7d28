// Written from its callers in 048 (TileLayout).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public class UnpackedEventArgs : EventArgs
    {
        public UnpackedEventArgs(ITileState state)
        {
            State = state;
        }

        public ITileState State { get; private set; }
    }
}
