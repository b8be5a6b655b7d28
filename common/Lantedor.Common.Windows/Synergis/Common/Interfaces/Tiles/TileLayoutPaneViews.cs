// Written from its callers in 048 (TileLayout).
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>The panes a monitoring page shows: its tiles (the canvas), its report, or both.</summary>
    public enum TileLayoutPaneViews
    {
        CanvasOnly = 0,
        ReportOnly,
        ReportAndCanvas,
    }
}
