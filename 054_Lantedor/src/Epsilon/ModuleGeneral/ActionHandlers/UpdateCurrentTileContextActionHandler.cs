/*
 * Forwards the tile details carried by an UpdateCurrentTileContextAction to the CCTV keyboard
 * service in the workspace, if one is registered.
 */
using Lantedor.Epsilon.Common.Interfaces.ActionParameters.TileView.Video;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.Application;
using Lantedor.VideoSurveillance.Interfaces.Services;

namespace Lantedor.Epsilon.ModuleGeneral.ActionHandlers
{
    /// <summary>
    /// Handles the <see cref="UpdateCurrentTileContextAction"/>.
    /// </summary>
    public sealed class UpdateCurrentTileContextActionHandler : ActionHandler
    {
        /// <inheritdoc/>
        public override ActionType ActionType => ActionType.UpdateCurrentTileContextOnServerAdmin;

        /// <inheritdoc/>
        public override void Execute(Action action)
        {
            // Every field passed on below is read from this cast result, so the action given to
            // this handler is expected to be an UpdateCurrentTileContextAction.
            var updateCurrentTileContextAction = action as UpdateCurrentTileContextAction;

            var cctvKeyboardService = Workspace.Services.Get<ICctvKeyboardService>();

            // The null-conditional call skips the update when no keyboard service is registered.
            // The source application, monitor, tile, content, entity type, tile count and video
            // mode are passed through unchanged.
            cctvKeyboardService?.UpdateTileContext(
                updateCurrentTileContextAction.SourceApplication,
                updateCurrentTileContextAction.MonitorId,
                updateCurrentTileContextAction.TileId,
                updateCurrentTileContextAction.ContentId,
                updateCurrentTileContextAction.ContentEntityType,
                updateCurrentTileContextAction.NumberOfTiles,
                updateCurrentTileContextAction.VideoMode);
        }
    }
}
