// Written from its caller (BubbleManager) and the members map items have for it: a view told when its
// tile opens and closes, which may refuse the closing.
using System.ComponentModel;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface ITileMapObjectViewCallback
    {
        void OnTileOpened();

        void OnTileClosing(CancelEventArgs e);

        void OnTileClosed();
    }
}
