// Written from its callers in 048 (Tile, TileLayout) and the contents of 039 and 054.

namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    /// <summary>A content that shows a web page, with its own navigation.</summary>
    public interface IWebContent : Lantedor.Synergis.Common.Interfaces.Tiles.ITileContent
    {
        bool HasUrl { get; }

        bool CanGoBackward { get; }

        bool CanGoForward { get; }

        void GoBackward();

        void GoForward();

        void Home();

        void Refresh();
    }
}
