// Written from its caller (047's smart-click): how a mapping page lays out its canvas.
namespace Lantedor.Epsilon.Common.Enumerations
{
    public enum CanvasMode
    {
        /// <summary>The map fills the page.</summary>
        Map,
        /// <summary>The page shows the cameras' channels (tiles) beside the map.</summary>
        Channel
    }
}
