// Written from its callers in 048 (Tile, TileLayout) and the contents of 039 and 054.
using System.Windows;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>A content that shows a camera's video.</summary>
    public interface IVideoContent : ITileContent
    {
        /// <summary>Gets the size of the video's frames (empty until known).</summary>
        Size RenderingDimension { get; }

        /// <summary>Gets or sets whether the video plays in step with the page's other videos.</summary>
        bool SynchronizeVideo { get; set; }

        bool IsPartOfALiveSequence { get; }

        bool IsPartOfASequentialPlayback { get; }
    }
}
