/*
 * Opens one bookmark dialog for every video tile in the workspace that is running and accepts
 * bookmarks. Evaluate and Execute use the same running test, so the command is enabled exactly
 * when Execute would collect at least one tile. Before the dialog opens, Execute freezes each
 * tile's bookmark time: playback tiles are paused and keep their current video time, and live
 * tiles share a single UTC timestamp and start recording if they were not already. After the
 * dialog closes, each tile is restored. Bookmarks are saved only when the dialog returns true. In
 * a non-local context the command is enabled but does nothing.
 */
using System;

using Lantedor.Platform.Resources;

using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Video;

using Lantedor.Sentinel.Resources;

using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.FeatureManager;

using Lantedor.VideoSurveillance.Windows.Controls.Bookmarks;

using Lantedor.Video;

using Lantedor.Workspace;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
using Lantedor.Workspace.Commands;

using Lantedor.Epsilon.ModuleVideo.Helpers;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Represents the add a bookmark command.
    /// </summary>
    [FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
    public sealed class AddBookmarkAllCommand : WorkspaceCommand
    {
        //-----------------------------------------------------------------------------------
        #region Fields

        #endregion

        //-----------------------------------------------------------------------------------
        #region Properties

        public override ICommandInfoGroup Group
        {
            get
            {
                return WorkspaceCommandGroups.Cameras;
            }
        }

        public override System.Windows.Media.ImageSource Icon
        {
            get
            {
                return ImageProvider.GetImageSource(Images.SmallImage.AddBookmark);
            }
        }

        public override System.Windows.Media.Geometry ShapeGeometry
        {
            get
            {
                return ShapeProvider.GetGeometry(Images.Shape.AddBookmark);
            }
        }

        public override Guid Id
        {
            get
            {
                return WorkspaceCommands.AddBookmarkAll;
            }
        }

        public override string Name
        {
            get
            {
                return TLanguage.GetString(11668);  // Add bookmark (all camera)
            }
        }

        public override int Priority
        {
            get
            {
                return 2;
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

        public AddBookmarkAllCommand(IWorkspace workspace)
            : base(workspace)
        {
            // Ctrl+Shift+B runs this command, so it does not clash with the plain B key that
            // AddBookmarkCommand binds.
            InputGestures.Add(new System.Windows.Input.KeyGesture(System.Windows.Input.Key.B, System.Windows.Input.ModifierKeys.Control | System.Windows.Input.ModifierKeys.Shift));
        }

        #endregion

        //-----------------------------------------------------------------------------------
        #region Public methods

        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // VALIDATE ARGUMENTS
            if (Workspace == null || Workspace.CommandManager == null)
            {
                // With no workspace or command manager, the command is marked handled and disabled
                // so nothing else evaluates it.
                args.CanExecute = false;
                args.Handled = true;
                return;
            }

            // ARGUMENTS VALIDATION
            if (Workspace.CommandManager.Context.IsLocal)
            {
                // The flag starts false and is OR-ed once per video tile, so one qualifying tile
                // is enough to enable the command; with no video tiles it stays disabled.
                bool canExecute = false;
                TileLayoutHelper.ForeachContent<IVideoContent>(Workspace, videoContent =>
                    {
                        // A live tile counts only while IsRunning is true, and a playback tile
                        // counts when VideoStateHelper.IsVideoStarted accepts its state. Execute
                        // repeats this test, and both copies must stay identical so the enabled
                        // state matches the tiles that actually get bookmarked.
                        bool isRunning = (videoContent.VideoMode == VideoMode.Live && videoContent.IsRunning) ||
                                         (videoContent.VideoMode == VideoMode.Playback && VideoStateHelper.IsVideoStarted(videoContent.State));

                        canExecute |= isRunning && videoContent.CanAddBookmark;
                });

                args.CanExecute = canExecute;
            }
            else 
            {
                // Outside a local context the tiles are not inspected and the command is always
                // enabled, although Execute does nothing in that case.
                args.CanExecute = true;
            }
            
            args.Handled = true;
        }

        public override void Execute(ExecuteCommandEventArgs args)
        {
            // VALIDATE ARGUMENTS
            if (Workspace == null || Workspace.CommandManager == null)
            {
                return;
            }

            if (Workspace.CommandManager.Context.IsLocal)
            {
                // One timestamp is taken before the loop and shared by all live tiles, so three
                // live cameras all get the same bookmark instant.
                var time = DateTime.Now.ToUniversalTime();
                // Each tuple holds the content, the bookmark time, whether this command paused
                // playback, and whether this command started recording. The last two values drive
                // the restore steps after the dialog.
                var videoContents = new System.Collections.Generic.List<System.Tuple<IVideoContent, DateTime, bool, bool>>();

                TileLayoutHelper.ForeachContent<IVideoContent>(Workspace, videoContent =>
                    {
                        bool isRunning = (videoContent.VideoMode == VideoMode.Live && videoContent.IsRunning) ||
                                         (videoContent.VideoMode == VideoMode.Playback && VideoStateHelper.IsVideoStarted(videoContent.State));

                        if (isRunning && videoContent.CanAddBookmark)
                        {
                            if (videoContent.VideoMode == VideoMode.Playback)
                            {
                                var isPlaying = false;
                                // Only playback that is not already paused gets paused and
                                // flagged. A tile that was already paused keeps false and stays
                                // paused afterwards.
                                if (videoContent.State != VideoState.Paused)
                                {
                                    isPlaying = true;
                                    videoContent.Pause();
                                }

                                // VideoTime is read after Pause, so the bookmark time is the
                                // position of the frame left on screen.
                                videoContents.Add(new Tuple<IVideoContent, DateTime, bool, bool>(videoContent, videoContent.VideoTime, isPlaying, false));
                            }
                            else
                            {
                                var isRecording = false;
                                // Recording starts only on tiles that are not recording. The flag
                                // keeps StartRecording's result, so a tile that was already
                                // recording, or whose start failed, is never stopped later.
                                if (videoContent.Recording == RecordingState.NotRecording)
                                {
                                    isRecording = videoContent.StartRecording();
                                }

                                videoContents.Add(new Tuple<IVideoContent, DateTime, bool, bool>(videoContent, time, false, isRecording));
                            }
                        }
                    });

                // The dialog receives the frozen times through Initialize before it is shown
                // modally, and it is disposed when the using block ends.
                using (var bookmarkDlg = new BookmarkDlg())
                {
                    bookmarkDlg.Initialize(Workspace, videoContents);
                    bookmarkDlg.Owner = Workspace.ActiveMonitor.Window;
                    bool? result = bookmarkDlg.ShowDialog();

                    foreach (var videoContent in videoContents)
                    {
                        // The camera entity is looked up through the proxy for each tile. If the
                        // proxy or entity manager is missing, the lookup gives null and that tile
                        // gets neither a bookmark nor the restore steps.
                        var cameraEntity = Workspace.Proxy != null && Workspace.Proxy.EntityManager != null ?
                            Workspace.Proxy.EntityManager.GetEntity<IBOCamera>(videoContent.Item1.Camera) : null;

                        if (cameraEntity != null)
                        {
                            var bookmarkTime = videoContent.Item2;
                            var isPlaying = videoContent.Item3;
                            var isRecording = videoContent.Item4;

                            // The result is nullable, so only an explicit true adds bookmarks;
                            // false or null adds none.
                            if (result == true)
                            {
                                // The third argument is true for playback tiles and false for live
                                // tiles, whose time is the shared UTC timestamp.
                                cameraEntity.AddBookmark(bookmarkDlg.Message, bookmarkTime, videoContent.Item1.VideoMode == VideoMode.Playback);
                            }

                            // resume if it was playing
                            if (isPlaying)
                            {
                                // Playback this command paused resumes whether or not the dialog
                                // was accepted.
                                videoContent.Item1.Resume();
                            }

                            // stop recording if it was not before
                            if (result != true && isRecording)
                            {
                                // A recording this command started is kept when the bookmark is
                                // saved and is stopped only when the dialog was not accepted.
                                videoContent.Item1.StopRecording();
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
