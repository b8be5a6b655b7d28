// Written from its callers in 048 (TileLayout.GetCurrentTileContext) and 054.
namespace Lantedor.Synergis.Routables.Actions.Application
{
    /// <summary>Tells which tile of a monitoring page is selected; ActionBuilder makes it for ActionType.UpdateCurrentTileContext.</summary>
    public class UpdateCurrentTileContextAction : Action
    {
        /// <summary>Gets or sets the number of the selected tile, null when none is.</summary>
        public int? TileId { get; set; }
    }
}
