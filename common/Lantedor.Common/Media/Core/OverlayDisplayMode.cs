// The media engine's overlay display modes (moved from the engine's stand-in, so that the video content contract in
// common/ can name the mode a tile's content has). The names are the ones 054 uses; their order is not the product's.
namespace Lantedor.Media.Core
{
    public enum OverlayDisplayMode
    {
        // Named by 054's viewer.
        EventHighlight,
        FadeIn,
        FadeOut,
        Grid,
        // Named by 054's tile content and its controls.
        Disabled,
        Never,
        Overlay,
        TransactionOverlay,
    }
}
