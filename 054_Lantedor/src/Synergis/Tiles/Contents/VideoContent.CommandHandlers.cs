using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Epsilon.ModuleVideo.Helpers;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Synergis.Common.Interfaces.Incident;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.IncidentPlugins;
using Lantedor.VideoSurveillance.Interfaces.Contents;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Options;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;


namespace Lantedor.Synergis.Tiles.Contents
{
    #region VideoContent (SERIALIZABLE)

    public partial class VideoContent : EntityContent, IVideoContent
    {
        #region Private implementation of commands

        /// <summary>
        /// Called when [block video command executed].
        /// After all the commands have been evaluated, this method is called.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnBlockVideoCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Block video command executed");

            IVideoService videoService = Workspace.Services.Get<IVideoService>();
            if (videoService != null)
            {
                // In live mode the block starts now and runs open-ended (duration zero); in replay
                // it starts at the current video time with a default duration of one hour. Both
                // are overridden below by a loop selection or an existing block range.
                var startTime = VideoMode == VideoMode.Live ? DateTime.UtcNow : VideoTime;
                var endTime = DateTime.MaxValue;
                var duration = VideoMode == VideoMode.Live ? TimeSpan.Zero : TimeSpan.FromHours(1);
                var blockLevel = videoService.GetUserBlockingSecurityLevel(Camera);

                // A looping selection takes precedence over everything else: the block covers
                // exactly the selected range and ignores any existing block ranges.
                if (IsLooping)
                {
                    startTime = SelectionStart;
                    endTime = SelectionEnd;
                    duration = TimeSpan.Zero;
                }
                else
                {
                    // Look for an existing block range containing the current time; if one is
                    // found, the new block reuses its end and its level instead of the user's own
                    // blocking level.
                    DateTime videoTime = (VideoMode == VideoMode.Live ? DateTime.UtcNow : VideoTime);
                    foreach (Sentinel.Common.Interfaces.Video.CameraBlockingRange blockRange in BlockCameraRanges)
                    {
                        if (videoTime >= blockRange.Start && videoTime <= blockRange.End)
                        {
                            // In live mode the block is restarted from now rather than from the
                            // range start, so the part of the range already in the past is not
                            // re-blocked.
                            startTime = (VideoMode == VideoMode.Live ? videoTime : blockRange.Start);
                            endTime = blockRange.End;
                            duration = TimeSpan.Zero;
                            blockLevel = blockRange.BlockLevel;
                            // Only the first matching range is used; later overlapping ranges are
                            // ignored.
                            break;
                        }
                    }
                }

                videoService.BlockVideo(new List<Guid>() { Camera }, startTime, endTime, duration, blockLevel);
            }

            // Marked handled even when the video service is unavailable, so no other handler
            // processes the command.
            args.Handled = true;
        }

        /// <summary>
        /// Called when [can listen changed].
        /// </summary>
        private void OnCanListenChanged()
        {
            m_logger.TraceDebug("Can listen changed");
            // Refresh the listen toggle so its enabled state follows the new CanListen value.
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleListen, this);
        }

        /// <summary>
        /// Called when [can talk changed].
        /// </summary>
        private void OnCanTalkChanged()
        {
            m_logger.TraceDebug("Can talk changed");
            // All three talk commands depend on CanTalk, so each is refreshed.
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleTalk, this);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.StartTalk, this);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.StopTalk, this);
        }

        /// <summary>
        /// Called when [digital zoom to region command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnDigitalZoomToRegionCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            bool isValidState = VideoStateHelper.IsVideoStarted(State) && VideoViewer != null
                && VideoViewer.SupportsDigitalZoom && !IsFixedZoom;

            // An empty camera guid or a video file content skips the privilege check; the preset
            // parameter must also be a DigitalZoomPreset, matching the cast in the executed
            // handler.
            args.CanExecute = (Camera == Guid.Empty || Workspace.Privileges.HasPrivilege(Camera, Privilege.DigitalZoom)
                || (this is IVideoFileContent)) && isValidState && args.Parameter is DigitalZoomPreset;

            args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.CameraDigitalPtzZoom);
            args.OverridenName = TLanguage.GetString(4124);
            args.Handled = true;
        }

        /// <summary>
        /// Called when [digital zoom to region command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnDigitalZoomToRegionCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Digital zoom to region command executed");

            DigitalZoomPreset preset = args.Parameter as DigitalZoomPreset;
            if (preset != null)
            {
                Rect relativeViewBox = preset.RelativeViewBox;
                // The preset's view box is relative (fractions of the image), not in pixels.
                DigitalZoomToRegion(relativeViewBox);
                // Raised after the zoom so listeners see the updated view window.
                OnViewWindowChanged();
            }

            args.Handled = true;
        }

        /// <summary>
        /// Called when [export video command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnExportVideoCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            bool isCommandEnabled = false;

            if (Workspace != null)
            {
                IVideoExportService exportService = Workspace.Services.Get<IVideoExportService>();
                if (exportService != null && exportService.HasExportFormats)
                {
                    isCommandEnabled = CanExportVideo;
                }
            }

            args.CanExecute = isCommandEnabled;

            args.Handled = true;
        }

        /// <summary>
        /// Called when [export video command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnExportVideoCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Export video command executed");

            bool handled = false;

            if (Workspace != null)
            {
                IVideoExportService exportService = Workspace.Services.Get<IVideoExportService>();
                if (exportService != null)
                {
                    List<IVideoExportSequence> exportSequences = new List<IVideoExportSequence>();

                    if (CanExportVideo)
                    {
                        // With an attached incident, the export is built from the incident's
                        // recordings rather than from this tile.
                        if (AttachedIncident != Guid.Empty)
                        {
                            // Ask the export service to link the export with an incident report first.
                            IIncident incident = Proxy.IncidentManager.GetIncident(AttachedIncident);
                            if (incident != null)
                            {
                                // Add all the attached recordings to the export.
                                List<IncidentDataEntry> tileRecordings = incident.GetAttachedData("tileRecording");
                                // Recordings are added only when exactly one tile recording entry
                                // is attached; with none or several, the dialog still opens with
                                // an empty sequence list.
                                if (tileRecordings != null && tileRecordings.Count == 1)
                                {
                                    foreach (TilePlayback tilePlayback in new Windows.Data.IncidentPlugins.TileRecording(tileRecordings[0].Data).Edit.Enumerate())
                                    {
                                        // Each playback entry is exported by its own source and
                                        // time range, not by this tile's camera.
                                        IVideoExportSequence exportSeq = exportService.BuildVideoExportSequence(tilePlayback.Source, Guid.Empty,
                                                tilePlayback.StartTime, tilePlayback.EndTime);
                                        if (exportSeq != null)
                                        {
                                            exportSequences.Add(exportSeq);
                                        }
                                    }
                                }

                                // Call the export dialog to allow edition (attachment
                                exportService.ShowVideoExportDialog(exportSequences, incident.Title, true, string.Empty);
                                // Handled is set even when no sequences were added, because the
                                // dialog is shown regardless.
                                handled = true;
                            }
                        }
                        else
                        {
                            // The snapshot is passed as the sequence's preview image.
                            BitmapSource snapshot = GetSnapshot(false, false);

                            // Get an item in order to show export dialog.
                            IVideoExportSequence item = exportService.BuildVideoExportSequence(this, snapshot);
                            if (item != null)
                            {
                                exportSequences.Add(item);
                            }

                            // If the items list is not empty, show export dialog.
                            if (exportSequences.Count > 0)
                            {
                                exportService.ShowVideoExportDialog(exportSequences);
                                handled = true;
                            }
                        }
                    }
                }
            }

            // Left unhandled when nothing was shown, so other handlers may still process the
            // command.
            args.Handled = handled;
        }

        /// <summary>
        /// Called when [entity guid changed].
        /// </summary>
        protected override void OnEntityGuidChanged()
        {
            base.OnEntityGuidChanged();

            // Re-evaluate stream info status.
            EvaluateCanShowStreamInfo();
        }

        /// <summary>
        /// Called when [forward command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnForwardCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // Forward is disabled while paused; frame stepping covers that state instead.
            args.CanExecute = (State != VideoState.NotStarted &&
                               State != VideoState.Paused &&
                               IsPlaybackAvailable);

            args.Handled = true;
        }

        /// <summary>
        /// Called when [forward command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnForwardCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Forward command executed");

            // Re-checked at execution because state can change after the command was evaluated.
            if (State == VideoState.NotStarted)
            {
                return;
            }

            ForwardInternal();

            args.Handled = true;
        }

        /// <summary>
        /// Called when [forward all command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnForwardAllCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = (VideoMode == VideoMode.Replay &&
                               State != VideoState.NotStarted &&
                               State != VideoState.Paused &&
                               IsPlaybackAvailable);

            args.Handled = true;
        }

        /// <summary>
        /// Called when [forward all command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnForwardAllCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // The parameter, when it is another video content, is the reference tile for the "all"
            // command, so every tile steps to the speed computed from that one.
            VideoContent videoContent = args.Parameter as VideoContent;
            if (VideoMode != VideoMode.Replay || State == VideoState.NotStarted || State == VideoState.Paused)
            {
                return;
            }

            PlaybackHelper.ePlaybackSpeed newSpeed;
            // The reference tile is only used when it is itself playing in replay; otherwise this
            // tile's own speed decides the next step.
            if (videoContent != null && videoContent.State != VideoState.NotStarted && videoContent.VideoMode == VideoMode.Replay &&
                videoContent.State != VideoState.Paused)
            {
                newSpeed = GetNextForwardSpeed(videoContent);
            }
            else
            {
                newSpeed = GetNextForwardSpeed(this);
            }

            // Invalid means no further speed step exists, so the current speed is kept.
            if (newSpeed != PlaybackHelper.ePlaybackSpeed.Invalid)
            {
                SetPlaybackSpeed((int)newSpeed);
            }

            args.Handled = true;
        }

        /// <summary>
        /// Called when [grand video permission command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnGrandVideoPermissionCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            bool isCommandEnabled = false;

            if (Workspace != null)
            {
                IVideoService videoService = Workspace.Services.Get<IVideoService>();
                if (videoService != null && videoService.IsGrantingVideoPermissionAvailable)
                {
                    isCommandEnabled = true;
                }
            }

            args.CanExecute = isCommandEnabled;

            args.Handled = true;
        }

        /// <summary>
        /// Called when [grand video permission command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnGrandVideoPermissionCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            bool handled = false;

            if (Workspace != null)
            {
                IVideoService videoService = Workspace.Services.Get<IVideoService>();
                if (videoService != null && videoService.IsGrantingVideoPermissionAvailable)
                {
                    List<IVideoContentSequence> videoSequences = new List<IVideoContentSequence>();

                    BitmapSource snapshot = GetSnapshot(false, false);

                    // Get an item in order to show grant video permission dialog
                    IVideoContentSequence item = videoService.BuildGrantingSequenceItem(this, snapshot);
                    if (item != null)
                    {
                        videoSequences.Add(item);
                    }

                    // If the items list is not empty, show grant video permission dialog
                    if (videoSequences.Count > 0)
                    {
                        videoService.ShowGrantVideoPermissionDlg(videoSequences);
                        handled = true;
                    }
                }
            }

            args.Handled = handled;
        }

        /// <summary>
        /// Called when [instant replay command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnInstantReplayCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // Instant replay is disabled for tiles that belong to a live sequence.
            args.CanExecute = (IsPartOfALiveSequence == false &&
                               IsPlaybackAvailable);

            args.Handled = true;
        }

        /// <summary>
        /// Called when [instant replay command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnInstantReplayCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Instant replay command executed");

            //If we are in playback mode, we want to apply the playback based of the current playback time.
            //If we are in live mode, we use the current UTC time.
            DateTime currentPlaybackTime = VideoMode == VideoMode.Live ? DateTime.UtcNow : VideoTime;
            // ApplyPlayback switches to replay from the given time; the seek then moves to
            // VideoTime as updated by that call.
            ApplyPlayback(currentPlaybackTime);

            Seek(VideoTime);

            args.Handled = true;
        }


        /// <summary>
        /// Called when [jump backward command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnJumpBackwardCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = IsPlaybackAvailable;
            args.Handled = true;
        }

        /// <summary>
        /// Called when [jump backward command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnJumpBackwardCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Jump backward command executed");

            var currentPlaybackTime = VideoMode == VideoMode.Live ? DateTime.UtcNow : VideoTime;
            var videoOptions = Workspace.Options["Video"];
            // A MinValue time means no valid playback position, so the jump is skipped.
            if (videoOptions != null && currentPlaybackTime != DateTime.MinValue)
            {
                // JumpTime is read as whole seconds, e.g. 15 gives a jump of 00:00:15.
                var jumpTime = new TimeSpan(0, 0, (int)videoOptions["JumpTime"]);
                Seek(currentPlaybackTime - jumpTime);
            }

            args.Handled = true;
        }

        /// <summary>
        /// Called when [jump forward command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnJumpForwardCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = IsPlaybackAvailable;
            args.Handled = true;
        }

        /// <summary>
        /// Called when [jump forward command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnJumpForwardCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Jump forward command executed");

            var currentPlaybackTime = VideoMode == VideoMode.Live ? DateTime.UtcNow : VideoTime;
            var videoOptions = Workspace.Options["Video"];

            if (videoOptions != null)
            {
                var jumpTime = new TimeSpan(0, 0, (int)videoOptions["JumpTime"]);
                // A jump that would pass the present switches to live instead of seeking into the
                // future.
                if (currentPlaybackTime + jumpTime > DateTime.UtcNow)
                {
                    VideoMode = VideoMode.Live;
                }
                else
                {
                    Seek(currentPlaybackTime + jumpTime);
                }
            }

            args.Handled = true;
        }

        /// <summary>
        /// Called when [next frame command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnNextFrameCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = (VideoMode == VideoMode.Replay &&
                               State == VideoState.Paused &&
                               IsPlaybackAvailable);

            args.Handled = true;
        }

        /// <summary>
        /// Called when [next frame command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnNextFrameCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Next frame command executed");

            if (State == VideoState.NotStarted)
            {
                return;
            }

            // Pause first so the frame step applies to a still picture.
            if (State != VideoState.Paused)
            {
                Pause();
            }

            NextFrame();

            args.Handled = true;
        }

        /// <summary>
        /// Called when [next frame all command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnNextFrameAllCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = (VideoMode == VideoMode.Replay &&
                               State == VideoState.Paused &&
                               IsPlaybackAvailable);

            args.Handled = true;
        }

        /// <summary>
        /// Called when [next frame all command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnNextFrameAllCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // Unlike the single-tile handler, the "all" variant does nothing unless already paused
            // in replay.
            if (VideoMode != VideoMode.Replay || State != VideoState.Paused)
            {
                return;
            }

            NextFrame();

            args.Handled = true;
        }

        /// <summary>
        /// Called when [play pause command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnPlayPauseCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = IsPlaybackAvailable;
            args.Handled = true;
        }

        /// <summary>
        /// Called when [play pause command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnPlayPauseCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Play/pause command executed");

            PlayPause();

            args.Handled = true;
        }

        /// <summary>
        /// Called when [play pause all command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnPlayPauseAllCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = IsPlaybackAvailable;
            args.Handled = true;
        }

        /// <summary>
        /// Called when [play pause all command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnPlayPauseAllCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // The parameter may be null, in which case PlayPause receives null.
            PlayPause(args.Parameter as VideoContent);

            args.Handled = true;
        }

        /// <summary>
        /// Called when [previous frame command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnPreviousFrameCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = (VideoMode == VideoMode.Replay &&
                               State == VideoState.Paused &&
                               IsPlaybackAvailable);

            args.Handled = true;
        }

        /// <summary>
        /// Called when [previous frame command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnPreviousFrameCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Previous frame command executed");

            if (State == VideoState.NotStarted)
            {
                return;
            }

            if (State != VideoState.Paused)
            {
                Pause();
            }

            PreviousFrame();

            args.Handled = true;
        }

        /// <summary>
        /// Called when [previous frame all command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnPreviousFrameAllCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = (VideoMode == VideoMode.Replay &&
                               State == VideoState.Paused &&
                               IsPlaybackAvailable);

            args.Handled = true;
        }

        /// <summary>
        /// Called when [previous frame all command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnPreviousFrameAllCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (VideoMode != VideoMode.Replay || State != VideoState.Paused)
            {
                return;
            }

            PreviousFrame();

            args.Handled = true;
        }

        /// <summary>
        /// Called when [print snapshot command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnPrintSnapshotCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = CanSaveAndPrintSnapshots;
            args.Handled = true;
        }

        /// <summary>
        /// Called when [print snapshot command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnPrintSnapshotCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Print snapshot command executed");

            PrintSnapshot();

            args.Handled = true;
        }

        /// <summary>
        /// Called when [protect video file command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnProtectVideoFileCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            var camera = Proxy != null && Proxy.EntityManager != null ? Proxy.EntityManager.GetEntity<IBOCamera>(Camera) : null;
            // Only native, non-plugin cameras can be protected; for others CanExecute keeps its
            // default.
            if (camera != null && camera.IsNative && !camera.IsPluginCamera)
            {
                args.CanExecute = Workspace.Privileges.HasPrivilege(EntityGuid, Privilege.ProtectVideoFile);
            }

            args.Handled = true;
        }

        /// <summary>
        /// Called when [protect video file command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnProtectVideoFileCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Protect video file command executed");

            ProtectVideoFile();

            args.Handled = true;
        }

        /// <summary>
        /// Called when [ptz lock owner changed].
        /// </summary>
        private void OnPtzLockOwnerChanged()
        {
            m_logger.TraceDebug("PTZ lock owner changed");

            // While events are suspended, neither the command is refreshed nor the event raised.
            if (m_bSuspendEvents) return;

            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.PtzLock, this);

            if (PtzLockOwnerChanged != null)
                PtzLockOwnerChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when [rewind command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnRewindCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = (State != VideoState.NotStarted &&
                               State != VideoState.Paused &&
                               IsPlaybackAvailable);

            args.Handled = true;
        }

        /// <summary>
        /// Called when [rewind command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnRewindCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Rewind command executed");

            if (State == VideoState.NotStarted)
            {
                return;
            }

            RewindInternal();

            args.Handled = true;
        }

        /// <summary>
        /// Called when [rewind all command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnRewindAllCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = (State != VideoState.NotStarted &&
                               State != VideoState.Paused &&
                               IsPlaybackAvailable);

            args.Handled = true;
        }

        /// <summary>
        /// Called when [rewind all command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnRewindAllCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            VideoContent videoContent = args.Parameter as VideoContent;

            // Unlike forward-all, this checks Stopped rather than Paused and does not require
            // replay mode.
            if (State == VideoState.NotStarted || State == VideoState.Stopped)
            {
                return;
            }

            PlaybackHelper.ePlaybackSpeed newSpeed;
            if (videoContent != null && videoContent.State != VideoState.NotStarted && videoContent.State != VideoState.Stopped)
            {
                newSpeed = GetNextRewindSpeed(videoContent);
            }
            else
            {
                newSpeed = GetNextRewindSpeed(this);
            }

            if (newSpeed != PlaybackHelper.ePlaybackSpeed.Invalid)
            {
                SetPlaybackSpeed((int)newSpeed);
            }

            args.Handled = true;
        }

        /// <summary>
        /// Called when [save snapshot command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnSaveSnapshotCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = CanSaveAndPrintSnapshots;
            args.Handled = true;
        }

        /// <summary>
        /// Called when [save snapshot command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnSaveSnapshotCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Save snapshot command executed");

            SaveSnapshot();

            args.Handled = true;
        }

        /// <summary>
        /// Called when [set playback speed command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnSetPlaybackSpeedCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = VideoMode == VideoMode.Replay && IsPlaybackAvailable;
            args.Handled = true;
        }

        /// <summary>
        /// Called when [set playback speed command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnSetPlaybackSpeedCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Set playback speed command executed");

            // A speed change resumes paused playback first so the new speed takes effect.
            if (IsPaused)
            {
                Resume();
            }

            if (args.Parameter is int)
            {
                int speed = (int)args.Parameter;

                if (PlaybackHelper.IsSupportedSpeed(speed))
                {
                    // Integer speeds are clamped to the range Backward2X to Forward32X; values at
                    // either bound are set through SetPlaybackSpeed.
                    if (speed <= PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.Backward2X))
                    {
                        SetPlaybackSpeed(PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.Backward2X));
                    }
                    else if (speed >= PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.Forward32X))
                    {
                        SetPlaybackSpeed(PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.Forward32X));
                    }
                    else if (speed != PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.Forward1X))
                    {
                        PlaybackSpeed = speed;
                    }
                }
            }
            else if (args.Parameter is PlaybackHelper.ePlaybackSpeed)
            {
                var speed = (PlaybackHelper.ePlaybackSpeed)args.Parameter;
                if (VideoMode == VideoMode.Live)
                {
                    // In live mode only backward speeds from Backward2X up to but not including
                    // Forward1X are accepted, since live video cannot go forward faster.
                    if (speed >= PlaybackHelper.ePlaybackSpeed.Backward2X && speed < PlaybackHelper.ePlaybackSpeed.Forward1X)
                    {
                        SetPlaybackSpeed((int)speed);
                    }
                }
                else
                {
                    SetPlaybackSpeed((int)speed);
                }
            }

            args.Handled = true;
        }

        /// <summary>
        /// Called when [start talk command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnStartTalkCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // Talk is only offered in live mode. The icon and name reflect the current talking
            // state.
            args.CanExecute = CanTalk && VideoMode == VideoMode.Live;

            if (IsTalking)
            {
                args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.Talk);
                args.OverridenName = TLanguage.GetString(1814);
            }
            else
            {
                args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.TalkOff);
                args.OverridenName = TLanguage.GetString(1817);
            }

            args.Handled = true;
        }

        /// <summary>
        /// Called when [start talk command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnStartTalkCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Start talk command executed");

            // Listening is turned off while talking and remembered so it can be restored when
            // talking stops.
            m_wasListening = IsListening;
            IsListening = false;
            IsTalking = true;
            args.Handled = true;
        }

        /// <summary>
        /// Called when [stop talk command evaluated].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnStopTalkCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = CanTalk && VideoMode == VideoMode.Live;

            if (IsTalking)
            {
                args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.Talk);
                args.OverridenName = TLanguage.GetString(1814);
            }
            else
            {
                args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.TalkOff);
                args.OverridenName = TLanguage.GetString(1817);
            }

            args.Handled = true;
        }

        /// <summary>
        /// Called when [stop talk command executed].
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="IWorkspaceCommand"/> instance containing the event data.</param>
        private void OnStopTalkCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Stop talk command executed");

            IsTalking = false;
            // Listening is restored only if it was on before talking and is still possible; the
            // flag is cleared so a later stop does not restore it again.
            if (m_wasListening && CanListen)
            {
                m_wasListening = false;
                IsListening = true;
            }

            args.Handled = true;
        }

        #endregion
    }

    #endregion
}
