// Written from its callers in 048 (TileLayout).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public class SwapTileEventArgs : EventArgs
    {
        /// <summary>
        /// Stores both values as given, with no range check; equal source and destination are
        /// accepted, and neither can change afterwards.
        /// </summary>
        public SwapTileEventArgs(int source, int destination)
        {
            Source = source;
            Destination = destination;
        }

        public int Source { get; private set; }

        public int Destination { get; private set; }
    }
}
