// Written from its callers in 054.

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>
    /// Members take the implicit values 0 to 9 in listed order, so inserting one shifts those after
    /// it.
    /// </summary>
    public enum TileViewPlacement
    {
        Background,
        BehindWindowChrome,
        Bottom,
        Center,
        Foreground,
        HostedInsideTile,
        InOverlay,
        Overlay,
        Resize,
        Viewer,
    }
}
