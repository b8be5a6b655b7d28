// Written from its callers in 048 (TileLayout.GetCurrentTileContext) and 054 (the CCTV keyboard service's
// UpdateTileContext, which the action handler hands these values to).
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions.Application
{
    /// <summary>Tells which tile of a monitoring page is selected and what it shows; ActionBuilder makes it for
    /// ActionType.UpdateCurrentTileContext and UpdateCurrentTileContextOnServerAdmin.</summary>
    public class UpdateCurrentTileContextAction : Action
    {
        /// <summary>Gets or sets the logical id of the monitor.</summary>
        public int MonitorId { get; set; }

        /// <summary>Gets or sets the number of the selected tile.</summary>
        public int TileId { get; set; }

        /// <summary>Gets or sets the logical id of the entity the tile shows.</summary>
        public int ContentId { get; set; }

        public EntityType ContentEntityType { get; set; }

        /// <summary>Gets or sets the number of tiles of the page.</summary>
        public int NumberOfTiles { get; set; }

        public VideoMode VideoMode { get; set; }
    }
}
