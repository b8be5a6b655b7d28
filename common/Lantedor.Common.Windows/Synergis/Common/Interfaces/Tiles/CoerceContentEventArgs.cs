// Written from its callers in 048 (TileLayout, which passes a tile's request on to its own listeners).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>Raised before a content is set in a tile; a listener may replace it.</summary>
    public class CoerceContentEventArgs : EventArgs
    {
        public CoerceContentEventArgs(ITileContentGroup content)
        {
            Content = content;
        }

        /// <summary>Gets or sets the content the tile will show.</summary>
        public ITileContentGroup Content { get; set; }
    }
}
