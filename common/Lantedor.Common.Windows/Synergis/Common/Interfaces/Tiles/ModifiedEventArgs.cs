// Written from its callers in 048 (TileLayout tags a tile's modification with the tile's index).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>Raised when a tile or page changed in a way that makes its saved form stale.</summary>
    public class ModifiedEventArgs : EventArgs
    {
        /// <summary>Gets or sets the index of the tile the modification comes from.</summary>
        public int Index { get; set; }
    }
}
