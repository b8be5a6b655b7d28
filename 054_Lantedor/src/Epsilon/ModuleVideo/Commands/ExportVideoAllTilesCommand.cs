/*
 * Enables and runs a video export covering every exportable tile on the active page of the active
 * monitor. Evaluate enables the command only when the page hosts a tile layout, a video export
 * service with export formats exists, and some tile other than the current one holds exportable
 * video. Execute builds one export sequence per exportable tile, tags each with its tile position,
 * and opens the export dialog with the collected list. Both methods read the unpacked layout's
 * states instead of the layout's own states whenever an unpacked layout exists.
 */
namespace Lantedor.Epsilon.ModuleVideo.Commands;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Workspace.Commands;

/// <summary>
/// Represents a command to export video coming from all tiles of a playercontent
/// </summary>
[SupportedApplicationType(ApplicationType.Monitoring)]
[FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
public sealed class ExportVideoAllTilesCommand : WorkspaceCommand
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ExportVideoAllTilesCommand"/> class.
    /// </summary>
    /// <param name="workspace">Containing workspace</param>
    public ExportVideoAllTilesCommand(IWorkspace workspace)
        : base(workspace)
    {
        // Ctrl+Shift+E triggers the command.
        this.InputGestures.Add(new KeyGesture(Key.E, ModifierKeys.Control | ModifierKeys.Shift));
    }

    /// <summary>
    /// Gets the command group.
    /// </summary>
    public override ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;

    /// <summary>
    /// Gets the icon.
    /// </summary>
    public override ImageSource Icon => EntityImage.RenderRecursiveImage(ImageProvider.GetImageSource(Images.SmallImage.IconExport));

    /// <summary>
    /// Gets the command id.
    /// </summary>
    public override Guid Id => WorkspaceCommands.ExportVideoAllTiles;

    /// <summary>
    /// Gets the command name.
    /// </summary>
    public override string Name => TLanguage.GetString(7462);

    /// <summary>
    /// Gets the command scopes.
    /// </summary>
    public override CommandScope Scope => CommandScope.Global;

    /// <summary>
    /// Evaluates the command.
    /// </summary>
    /// <param name="args">The <see cref="EvaluateCommandEventArgs"/> instance containing the event data.</param>
    public override void Evaluate(EvaluateCommandEventArgs args)
    {
        // When the active page is not a tile layout host, args is left untouched, so neither
        // CanExecute nor Handled is set here.
        if (this.Workspace.ActiveMonitor.ActivePage is ITileLayoutHost host)
        {
            // Stays false when the layout, the service or its export formats are missing.
            var canExecute = false;
            var tileLayout = host.DisplayedLayout;
            if (tileLayout != null && this.Workspace != null)
            {
                var exportService = this.Workspace.Services.Get<IVideoExportService>();
                if (exportService != null && exportService.HasExportFormats)
                {
                    // Passing true lets the unpacked layout's selection replace any tile given as
                    // the command parameter.
                    var currentTile = this.GetCurrentTileState(tileLayout, args, true);

                    // Go through all tiles, and look for an exportable player other than the currently selected tile
                    foreach (var tile in tileLayout.UnpackedLayout != null ? tileLayout.UnpackedLayout.States : tileLayout.States)
                    {
                        // The current tile is skipped, so a layout whose only exportable video is
                        // in the selected tile disables the command, while two exportable tiles
                        // enable it whichever is selected.
                        if (tile != currentTile && tile.Content != null && tile.Content.Current is IVideoContent content && content.CanExportVideo)
                        {
                            canExecute = true;
                            break;
                        }
                    }
                }
            }

            args.CanExecute = canExecute;
            // Marked handled even when disabled.
            args.Handled = true;
        }
    }

    /// <summary>
    /// Executes the command.
    /// </summary>
    /// <param name="args">The <see cref="ExecuteCommandEventArgs"/> instance containing the event data.</param>
    public override void Execute(ExecuteCommandEventArgs args)
    {
        if (this.Workspace.ActiveMonitor.ActivePage is ITileLayoutHost host)
        {
            var tileLayout = host.DisplayedLayout;
            if (tileLayout != null)
            {
                var exportService = this.Workspace.Services.Get<IVideoExportService>();
                if (exportService != null)
                {
                    var tileId = 0;
                    var tileStates = new List<IVideoExportSequence>();

                    // Go through all tiles, and export video
                    var tileStateList = tileLayout.UnpackedLayout == null ? tileLayout.States.Take(tileLayout.Pattern.Count).ToList() : tileLayout.UnpackedLayout.States;
                    // Without an unpacked layout, only the first Pattern.Count states are walked,
                    // whereas Evaluate walks all of them.
                    foreach (var tileState in tileStateList)
                    {
                        // Null states and tiles with no exportable video are skipped, but the tile
                        // index still advances.
                        if (tileState != null && tileState.Content is { Current: IVideoContent { CanExportVideo: true } videoContent })
                        {
                            var snapshot = videoContent.GetSnapshot(false, false);
                            var tileExport = exportService.BuildVideoExportSequence(videoContent, snapshot);
                            // A null sequence from the service is dropped without stopping the
                            // loop.
                            if (tileExport != null)
                            {
                                tileExport.TileId = tileId;
                                tileStates.Add(tileExport);
                            }
                        }

                        // Counting every position keeps TileId equal to the tile's place in the
                        // list; for tiles [empty, video, video] the sequences get IDs 1 and 2.
                        ++tileId;
                    }

                    // No dialog opens when no tile produced a sequence, yet the command is still
                    // marked handled.
                    if (tileStates.Count > 0)
                    {
                        exportService.ShowVideoExportDialog(tileStates, TLanguage.GetString(11504));
                    }
                }
            }
        }

        args.Handled = true;
    }

    /// <summary>
    /// Resolves the tile treated as current: the command parameter if it is a tile state, otherwise
    /// the layout's selected state, and when checkUnpackedLayout is true and an unpacked layout
    /// exists, that layout's selected state overrides both.
    /// </summary>
    private ITileState GetCurrentTileState(ITileLayout tileLayout, EvaluateCommandEventArgs args, bool checkUnpackedLayout)
    {
        var currentTileState = args.Parameter as ITileState;
        if (currentTileState == null)
        {
            currentTileState = tileLayout.SelectedState;
        }

        if (checkUnpackedLayout && tileLayout.UnpackedLayout != null)
        {
            currentTileState = tileLayout.UnpackedLayout.SelectedState;
        }

        return currentTileState;
    }
}
