/*
 * Opens the conversion settings for the video files shown in the active tile layout. Evaluate
 * enables the command only when the export service has formats and some tile other than the
 * selected one holds convertible file content; it uses the unpacked layout's states when one
 * exists. Execute collects the video file of every convertible tile and passes the list to
 * IVideoConversionService to show the dialog. Both methods need the active page to be a tile
 * layout host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Platform.Resources;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Represents the command to convert video on all tiles.
    /// </summary>
    [AllowOfflineExecution, SupportedApplicationType(Synergis.Common.Enumerations.ApplicationType.SynergisOrchid)]
    [FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
    public sealed class ConvertVideoAllTilesCommand : Lantedor.Epsilon.Common.Interfaces.Commands.WorkspaceCommand
    {
        //-----------------------------------------------------------------------------------
        #region Properties

        public override Lantedor.Workspace.Commands.ICommandInfoGroup Group
        {
            get
            {
                return Lantedor.Workspace.Commands.WorkspaceCommandGroups.Cameras;
            }
        }

        public override System.Windows.Media.ImageSource Icon
        {
            get
            {
                // The recursive icon is rendered again on every read of this property rather than
                // being cached.
                return Lantedor.Platform.Common.Core.EntityImage.RenderRecursiveImage((System.Windows.Media.Imaging.BitmapSource)ImageProvider.GetImageSource(Images.SmallImage.Save));
            }
        }

        public override Guid Id
        {
            get
            {
                return Lantedor.Epsilon.Common.Interfaces.Commands.WorkspaceCommands.ConvertVideoAllTiles;
            }
        }

        public override string Name
        {
            get
            {
                // The name is a fixed string rather than a TLanguage lookup like the bookmark
                // commands use.
                return "Save as... (all tiles)";
            }
        }

        public override CommandScope Scope
        {
            get
            {
                return CommandScope.Local;
            }
        }
        #endregion

        //-----------------------------------------------------------------------------------
        #region Constructor

        public ConvertVideoAllTilesCommand(IWorkspace workspace)
            : base(workspace)
        {
        }

        #endregion

        //-----------------------------------------------------------------------------------
        #region Public methods

        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // When the active page is not a tile layout host, args is left untouched, with neither
            // CanExecute nor Handled set.
            if (Workspace.ActiveMonitor.ActivePage is ITileLayoutHost activePage)
            {
                bool canExecute = false;

                var displayedLayout = activePage.DisplayedLayout;
                if (displayedLayout != null)
                {
                    if (Workspace != null)
                    {
                        var servideVideoExport = Workspace.Services.Get<IVideoExportService>();
                        if (servideVideoExport != null &&
                            servideVideoExport.HasExportFormats)
                        {
                            // The selected tile is left out of the search. For example, with two
                            // tiles where only the selected one holds convertible video, the
                            // command stays disabled.
                            var selectedTileState = GetCurrentTileState(displayedLayout, args, checkUnpackedLayout: true);
                            // When an unpacked layout exists, its states are searched, which
                            // matches the selection GetCurrentTileState returned for it.
                            var states = displayedLayout.UnpackedLayout != null ? displayedLayout.UnpackedLayout.States : displayedLayout.States;
                            foreach (var state in states)
                            {
                                if (state != selectedTileState && 
                                    state.Content != null)
                                {
                                    if (state.Content.Current is IVideoFileContent videoContent && videoContent.CanConvertVideo)
                                    {
                                        canExecute = true;
                                        // One convertible tile is enough to enable the command, so
                                        // the search stops at the first match.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // ARGUMENTS VALIDATION
                args.CanExecute = canExecute;
                // Handled is set whenever the page is a layout host, even when there is no layout,
                // no service or no export format.
                args.Handled = true;
            }
        }

        public override void Execute(ExecuteCommandEventArgs args)
        {
            if (Workspace.ActiveMonitor.ActivePage is ITileLayoutHost activePage)
            {
                var displayedLayout = activePage.DisplayedLayout;
                if (displayedLayout != null)
                {
                    var videoConversionServive = Workspace.Services.Get<IVideoConversionService>();
                    if (videoConversionServive != null)
                    {
                        var videoFiles = new List<IVideoFile>();

                        // Without an unpacked layout, only the first Pattern.Count states are
                        // used; a layout holding 16 states with a 4-tile pattern yields 4. The
                        // unpacked layout's states are used in full, and unlike in Evaluate the
                        // selected tile is included.
                        var states = displayedLayout.UnpackedLayout == null ? displayedLayout.States.Take(displayedLayout.Pattern.Count).ToList() : displayedLayout.UnpackedLayout.States;

                        foreach (var state in states)
                        {
                            // A state can be null, and content that is not an IVideoFileContent is
                            // skipped.
                            var videoContent = (state?.Content != null) ? (state.Content.Current as IVideoFileContent) : null;
                            if (videoContent != null && videoContent.CanConvertVideo)
                            {
                                var videoFile = videoContent.VideoFile;
                                if (videoFile != null)
                                {
                                    videoFiles.Add(videoFile);
                                }
                            }
                        }

                        // The service is called only when at least one file was found; otherwise
                        // no dialog appears.
                        if (videoFiles.Count > 0)
                        {
                            videoConversionServive.ShowConversionSettingsDialog(videoFiles);
                        }
                    }
                }
            }

            // Handled is set in every case, including when the page is not a tile layout host.
            args.Handled = true;
        }
        #endregion

        //-----------------------------------------------------------------------------------
        #region Private methods

        private ITileState GetCurrentTileState(ITileLayout tileLayout, EvaluateCommandEventArgs args, bool checkUnpackedLayout)
        {
            // An ITileState passed as the parameter takes precedence over the layout's selection.
            // When checkUnpackedLayout is true and an unpacked layout exists, that layout's
            // SelectedState overrides both.
            var state = args.Parameter as ITileState;
            if (state == null)
            {
                state = tileLayout.SelectedState;
            }

            if (checkUnpackedLayout && tileLayout.UnpackedLayout != null)
            {
                state = tileLayout.UnpackedLayout.SelectedState;
            }

            return state;
        }
        #endregion
    }
}
