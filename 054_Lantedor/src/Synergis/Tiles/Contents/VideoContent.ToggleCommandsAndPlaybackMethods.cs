using System;
using System.Windows;
using Microsoft.Win32;
using Lantedor.Codec;
using Lantedor.Platform.UnitDiscovery;
using Lantedor.Platform.UnitDiscovery.Enumerations;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Data;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Sentinel.Common.Utilities;
using Lantedor.Sentinel.Controls.Commands;
using Lantedor.Sentinel.Entities;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Tiles.Debug;
using Lantedor.Sentinel.Tiles.Debug.Timeline;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Options;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Workspace.Diagnostic;
using Lantedor.Workspace.Tools.Timeline;
using Lantedor.VideoSurveillance.UnitDiscovery;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using System.Windows.Controls;
using Lantedor.Windows.Controls;
using Lantedor.Utils;
using Lantedor.Sentinel.Common.Tools.AccessPoint;
using Lantedor.Synergis.Entities;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.VideoSurveillance.Positioning;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Epsilon.Common.Interfaces.Contents;
using Lantedor.Synergis.Windows.Controls;
using Lantedor.Workspace;
using Lantedor.VideoSurveillance.Windows.Controls.Commands;
using Lantedor.Sentinel.Tiles.Timeline;
using Lantedor.VideoSurveillance.Windows.Controls.Bookmarks;
using Lantedor.VideoSurveillance.Reporting;
using Lantedor.Epsilon.SecurityDesk.Contents;
using Lantedor.VideoSurveillance.Common.UnitDiscovery;
using Lantedor.Epsilon.ModuleVideo.Helpers;
using Lantedor.VideoSurveillance.Windows.Controls.MediaRepositories;
using Lantedor.Epsilon.Common.Interfaces.Serialization;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Implements the base functionality for a video content
    /// </summary>
    public partial class VideoContent : EntityContent, IVideoContent
    {
        #region Command handlers
        /// <summary>
        /// Event fired when the switch live video command is evaluated
        /// </summary>
        private void OnSwitchLiveVideoCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = (VideoMode != VideoMode.Live) && (!IsPartOfASequentialPlayback) && IsPlaybackAvailable;
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the switch live video command fires
        /// </summary>
        private void OnSwitchLiveVideoCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Switch to live video command executed");
            // Remembers the playback position so that switching back to playback resumes there.
            LastPlaybackTime = VideoTime;
            VideoMode = VideoMode.Live;
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the switch playback video command is evaluated
        /// </summary>
        private void OnSwitchPlaybackVideoCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = (VideoMode != VideoMode.Playback) && IsPlaybackAvailable;
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the switch playback video command fires
        /// </summary>
        private void OnSwitchPlaybackVideoCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Switch to playback video command executed");
            VideoMode = VideoMode.Playback;

            // DateTime's default is DateTime.MinValue, which here means no earlier playback time
            // was kept, so playback starts at the current video time.
            if (LastPlaybackTime.Equals(default(DateTime)))
            {
                LastPlaybackTime = VideoTime;
            }

            // The seek comes after the mode switch, so it applies to playback.
            Seek(LastPlaybackTime);
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle digital zoom command is evaluated
        /// </summary>
        private void OnToggleDigitalZoomCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            if (IsDigitalZoomActive && !IsFixedZoom)
            {
                // Shows the "on" icon only for a user-controlled zoom. A fixed zoom shows "off".
                args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallZoomOn);
            }
            else
            {
                args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallZoomOff);
            }

            // Digital zoom needs either a camera with the DigitalZoom privilege or a video file
            // content. The video must be started, unless zoom is already active so it can still be
            // turned off. It also needs a viewer that supports zoom, tailing off and no fixed
            // zoom.
            args.CanExecute =
                (
                    (Camera != Guid.Empty && Workspace.Privileges.HasPrivilege(Camera, Privilege.DigitalZoom))
                    ||
                    this is IVideoFileContent
                )
                &&
                (
                    VideoStateHelper.IsVideoStarted(State)
                    ||
                    IsDigitalZoomActive
                )
                &&
                VideoViewer != null
                &&
                VideoViewer.SupportsDigitalZoom
                &&
                !IsTailingActivated
                &&
                 !IsFixedZoom;

            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle digital zoom command when executed
        /// </summary>
        private void OnToggleDigitalZoomCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Toggle digital zoom command executed");

            ToggleDigitalZoom();
            // Called after the toggle so listeners see the new view window.
            OnViewWindowChanged();

            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle listen command flags have been update
        /// </summary>
        private void OnToggleListenCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // Listening is only offered at normal 1x speed.
            args.CanExecute = CanListen && PlaybackSpeed == 1.0;
            if (IsListening)
            {
                args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallMicrophoneSpeakerOn);
                args.OverridenName = TLanguage.GetString(ResourceStrings.ListenOn);
            }
            else
            {
                args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallMicrophoneSpeakerOff);
                args.OverridenName = TLanguage.GetString(ResourceStrings.ListenOff);
            }

            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle listen command has been executed
        /// </summary>
        private void OnToggleListenCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Toggle listen command executed");
            IsListening = !IsListening;

            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle listen all command flags have been update
        /// </summary>
        private void OnToggleListenAllCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = CanListen && PlaybackSpeed == 1.0;


            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle listen all command has been executed
        /// </summary>
        private void OnToggleListenAllCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // All tiles take the inverse of the selected tile's state, or this tile's state when
            // there is no parameter. This puts every tile in the same state instead of flipping
            // each one.
            bool listenEnabled = !(((args.Parameter as VideoContent) ?? this).IsListening);

            IsListening = listenEnabled;

            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle loop command fires the evaluate flag
        /// </summary>
        private void OnToggleLoopCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            //  We can never access live video via the toggle loop command so there is no need to test the VideoMode property
            args.CanExecute = IsPlaybackAvailable;
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle loop command has been executed
        /// </summary>
        private void OnToggleLoopCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Toggle loop command executed");
            if (IsLooping == false)
            {
                //
                // If we are doing keyframe only playback then playing doesn't make sense, raise the video up to 1X mode
                //
                if (PlaybackHelper.IsKeyFrameOnly(PlaybackSpeed))
                {
                    Workspace.CommandManager.ExecuteCommand(
                        WorkspaceCommands.SetPlaybackSpeed,
                        PlaybackHelper.ePlaybackSpeed.Play1X,
                        CommandScope.Active);
                }
                else
                {
                    //  From what we analyzed in the code, loops require initializing the selection start,
                    //  selection end and current time at the same time, otherwise their bindings will
                    //  override the values and the loop will loop on an invalid range.
                    //  So we must take a decision and update them all in one call by hand.

                    if (!HasVideo(SelectionStart))
                    {
                        DateTime nextSequenceStart = GetNextSequenceStart(SelectionStart);
                        if (nextSequenceStart >= BeginTime && nextSequenceStart <= EndTime)
                        {
                            SelectionStart = nextSequenceStart;
                        }
                    }

                    // Likewise, an end with no video moves back to the previous sequence end, if
                    // it is in range.
                    if (!HasVideo(SelectionEnd))
                    {
                        DateTime previousSequenceEnd = GetPreviousSequenceEnd(SelectionEnd);
                        if (previousSequenceEnd >= BeginTime && previousSequenceEnd <= EndTime)
                        {
                            SelectionEnd = previousSequenceEnd;
                        }
                    }

                    // Start, end and current time are applied together in one call. This keeps the
                    // bindings from overwriting one value with another.
                    SetLooping(SelectionStart, SelectionEnd);
                }
            }
            else
            {
                IsLooping = false;
            }

            args.Handled = true;
        }
        /// <summary>
        /// Event fired when the toggle recording command when the state needs to be evaluated
        /// </summary>
        private void OnToggleRecordingCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = Workspace.Privileges.HasPrivilege(Camera, Privilege.RecordManually);
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle recording command is executed
        /// </summary>
        private void OnToggleRecordingCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Toggle recording command executed, current recording state is {0}", Recording);
            ToggleRecording(args);
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle recording command apply to all are in the evaluate flag
        /// </summary>
        private void OnToggleRecordingAllCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = Workspace.Privileges.HasPrivilege(Camera, Privilege.RecordManually);
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle record command is executed
        /// </summary>
        private void OnToggleRecordingAllCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            var selectedVideoContent = args.Parameter as VideoContent;
            // Every video tile toggles. The selected tile is passed so each one can align with it
            // rather than flip on its own.
            TileLayoutHelper.ForeachContent<VideoContent>(Workspace, videoContent => videoContent.ToggleRecording(null, selectedVideoContent));

            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the video information command is evaluated
        /// </summary>
        private void OnVideoInformationCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = CanShowStreamStatistics;
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the video information command is executed
        /// </summary>
        private void OnVideoInformationCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Video information command executed");

            // The handler never sets Handled, so dispatch may continue to other handlers.
            ShowVideoInformationChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Event fired when the slow motion command needs to determine if it can be executed 
        /// </summary>
        private void OnToggleSlowMotionCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = IsPlaybackAvailable;
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the slow motion command is executed
        /// </summary>
        private void OnToggleSlowMotionCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Toggle slow motion command executed");

            // Outside playback the command does nothing, although it is evaluated as executable.
            if (VideoMode == VideoMode.Playback)
            {
                if (IsSlowMotion == false)
                {
                    // Slow motion is 0.5x forward or 0.1x in rewind. Leaving it restores 1x, or
                    // -1x in rewind.
                    if (IsRewind == false)
                    {
                        SetPlaybackSpeed((double)PlaybackHelper.ePlaybackSpeed.Play_0_5X);
                    }
                    else
                    {
                        SetPlaybackSpeed((double)PlaybackHelper.ePlaybackSpeed.Play_0_1X);
                    }
                }
                else
                {
                    if (IsRewind == false)
                    {
                        SetPlaybackSpeed((double)PlaybackHelper.ePlaybackSpeed.Play1X);
                    }
                    else
                    {
                        SetPlaybackSpeed((double)PlaybackHelper.ePlaybackSpeed.PlayM1X);
                    }

                }
            }

            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle slow motion all command is evaluated
        /// </summary>
        private void OnToggleSlowMotionAllCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = VideoMode == VideoMode.Playback && IsPlaybackAvailable;
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle slow motion all command is executed
        /// </summary>
        private void OnToggleSlowMotionAllCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            PlaybackHelper.ePlaybackSpeed slowMotionSpeed = GetSlowMotionSpeed(args.Parameter as VideoContent);

            // TrickPlay is the helper's "no change" answer, so the speed is left as it is.
            if (slowMotionSpeed != PlaybackHelper.ePlaybackSpeed.TrickPlay)
            {
                // This casts to int where the single-tile handler casts to double. Fractional
                // speeds depend on the enum's underlying values.
                SetPlaybackSpeed((int)slowMotionSpeed);
            }

            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle redirection status command is evaluated
        /// </summary>
        private void OnToggleRedirectionStatusCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = CanShowStreamStatus;
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle redirection status command is executed
        /// </summary>
        private void OnToggleRedirectionStatusCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Toggle redirection status command executed");
            ToggleRedirectionStatus();
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle status summary command is evaluated
        /// </summary>
        private void OnToggleStatusSummaryCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = true;
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle status summary command is executed
        /// </summary>
        private void OnToggleStatusSummaryCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Toggle status summary command executed");
            ToggleStatusSummary();
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle diagnostic timeline command is evaluated
        /// </summary>
        private void OnToggleDiagnosticTimelineCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = true;
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle diagnostic timeline command has been executed
        /// </summary>
        private void OnToggleDiagnosticTimelineCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Toggle diagnostic timeline command executed");

            ToggleDiagnosticTimeline();

            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle talk command flags have been updated
        /// </summary>
        private void OnToggleTalkCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // Talk is live only, unlike listen, which only checks speed.
            args.CanExecute = CanTalk && VideoMode == VideoMode.Live;
            if (IsTalking)
            {
                args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallTalkOn);
                args.OverridenName = TLanguage.GetString(ResourceStrings.TalkOn);
            }
            else
            {
                args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallTalkOff);
                args.OverridenName = TLanguage.GetString(ResourceStrings.TalkOff);
            }

            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle talk command is executed
        /// </summary>
        private void OnToggleTalkCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Toggle talk command executed");
            IsTalking = !IsTalking;
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle talk all command flags have been updated
        /// </summary>
        private void OnToggleTalkAllCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = CanTalk && VideoMode == VideoMode.Live;
            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the toggle talk all command is executed
        /// </summary>
        private void OnToggleTalkAllCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // Same rule as listen-all: tiles are aligned to the inverse of the selected tile's
            // talk state.
            bool talkEnabled = !(((args.Parameter as VideoContent) ?? this).IsTalking);

            IsTalking = talkEnabled;

            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the evaluate of the Unblock command happens.
        /// </summary>
        private void OnUnblockVideoCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            bool isEnabled = VideoViewer != null && VideoViewer.CanBlockUnblockCamera;
            bool isBlocked = false;

            // When looping, the video counts as blocked if the selection overlaps any blocked
            // range: either end inside it, or the selection spans it.
            if (IsLooping)
            {
                foreach (var selection in BlockCameraRanges)
                {
                    if ((SelectionStart >= selection.Start && SelectionStart <= selection.End)
                        || (SelectionEnd >= selection.Start && SelectionEnd <= selection.End)
                        || (SelectionStart < selection.Start && SelectionEnd > selection.End))
                    {
                        isBlocked = true;
                        break;
                    }
                }
            }
            else
            {
                //
                // Live video
                //
                if (VideoMode == VideoMode.Live && BlockCameraRanges.Count == 0)
                {
                    var camera = this.Proxy.EntityManager.GetEntity<IBOCamera>(Camera);

                    if (camera != null)
                    {
                        var info = camera.BlockCameraInfo;
                        isBlocked = info?.IsBlocked == true;
                    }
                }
                else
                {
                    //
                    // Playback video
                    //
                    DateTime dateToUse = VideoMode == VideoMode.Live ? DateTime.UtcNow : VideoTime;

                    foreach (var selection in BlockCameraRanges)
                    {
                        if (dateToUse >= selection.Start && dateToUse <= selection.End)
                        {
                            isBlocked = true;
                            break;
                        }
                    }
                }
            }

            // The privilege is checked on EntityGuid, not Camera.
            args.CanExecute = isEnabled && isBlocked && Workspace.Privileges.HasPrivilege(this.EntityGuid, Privilege.BlockUnblockVideo);

            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the execution of the Unblock command happens.
        /// </summary>
        private void OnUnblockVideoCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (Proxy == null || this.Proxy.EntityManager == null)
            {
                m_logger.TraceDebug("Unblock video command executed, but no proxy");
                return;
            }

            m_logger.TraceDebug("Unblock video command executed");
            var camera = this.Proxy.EntityManager.GetEntity<IBOCamera>(Camera);
            var service = Workspace.Services.Get<IVideoService>();

            if (camera != null && service != null)
            {
                bool shouldUnblock = false;
                DateTime blockStart = DateTime.MinValue;
                DateTime blockEnd = DateTime.MinValue;

                if (IsLooping)
                {
                    blockStart = SelectionStart;
                    // A loop selection that reaches past now unblocks open-ended, up to
                    // DateTime.MaxValue.
                    blockEnd = SelectionEnd > System.DateTime.UtcNow ? System.DateTime.MaxValue : SelectionEnd;
                    shouldUnblock = true;
                }
                else
                {
                    if (VideoMode == VideoMode.Live)
                    {
                        // Live unblock covers from now onward with no end.
                        blockStart = System.DateTime.UtcNow;
                        blockEnd = System.DateTime.MaxValue;
                        shouldUnblock = true;
                    }
                    else
                    {
                        DateTime videoTime = VideoTime;
                        // In playback only the first range that holds the current time is
                        // unblocked. If none does, nothing happens and no prompt is shown.
                        foreach (var selection in this.BlockCameraRanges)
                        {
                            if (videoTime >= selection.Start && videoTime <= selection.End)
                            {
                                blockStart = selection.Start;
                                blockEnd = selection.End;

                                shouldUnblock = true;
                                break;
                            }
                        }
                    }

                }

                if (shouldUnblock)
                {
                    var messageBoxResult = EmoMessageBox.Show(TLanguage.GetString(ResourceStrings.UnblockVideoTitle), string.Empty, TLanguage.GetString(ResourceStrings.UnblockVideoMessage), TLanguage.GetString(ResourceStrings.Yes), EmoMessageBoxImage.Question, EmoMessageBoxInput.Yes);
                    // The unblock is sent only after the user confirms.
                    if (messageBoxResult.Input == EmoMessageBoxInput.Yes)
                    {
                        camera.Unblock(blockStart, blockEnd, (int)service.GetUserBlockingSecurityLevel(this.Camera));
                    }
                }
            }


            args.Handled = true;
        }

        /// <summary>
        /// Event fired when the evaluate of the Ptz command happens.
        /// </summary>
        private void OnPtzControlCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {

            // Non-PTZ cameras leave the command unhandled so other handlers may evaluate it.
            if (IsPtz)
            {
                args.CanExecute = true;
                args.Handled = true;
            }
        }

        /// <summary>
        /// Event fire when the execution to the Ptz command happens.
        /// </summary>
        private void OnPtzControlCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // The parameter must be object[] {PtzCommandType, int, int}. Wrong element types throw
            // on the casts. Other parameters are ignored.
            object[] args1 = args.Parameter as object[];

            if (args1 != null)
            {
                var ptzCommand = (PtzCommandType)args1[0];
                ControlPTZ(ToPtzCommand(ptzCommand), (int)args1[1], (int)args1[2]);
            }
        }

        #endregion

        /// <summary>
        /// Maps by member name between the two enums. A name with no match returns the zero value.
        /// </summary>
        private Synergis.Common.Enumerations.VideoPTZCommand ToPtzCommand(Synergis.Common.Enumerations.PtzCommandType command)
        {
            Synergis.Common.Enumerations.VideoPTZCommand ptzCommand = 0;

            // Enum.GetName gives null for values with no named member, which skips the parse.
            string commandName = Enum.GetName(typeof(Synergis.Common.Enumerations.PtzCommandType), command);
            if (!string.IsNullOrEmpty(commandName))
            {
                try
                {
                    ptzCommand = (Synergis.Common.Enumerations.VideoPTZCommand)Enum.Parse(typeof(Synergis.Common.Enumerations.VideoPTZCommand), commandName);
                }
                catch (Exception)
                {

                    // Cannot Enum.TryParse because we must be able to compile with .NET framework 3.5.  And, .NET framework 3.5 doesn't support Enum.TryParse.
                }
            }

            return ptzCommand;
        }
         
        /// <summary>
        /// Add a bookmark/event
        /// </summary>
        /// <param name="timelineEvent">Event to add</param>
        public void AddBookmarkEvent(ITimelineEvent timelineEvent)
        {
            if (VideoFileBookmarkAddedEvent != null)
            {
                VideoFileBookmarkAddedEvent(timelineEvent, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Puts the content in playback around the given time
        /// </summary>
        public void ApplyPlayback(DateTime dt)
        {
            if (m_logger.IsDebugEnabled)
            {
                m_logger.TraceDebug("Apply playback at time {0}", Utils.Utilities.ToLogTime(dt));
            }

            if (Workspace != null)
            {
                IOptionsExtension options = Workspace.Options["Video"];
                if (options != null)
                {
                    // Both values are unboxed as int, so the option store must hold ints under
                    // these keys or the cast throws.
                    int duration = (int)options["EventPlaybackDuration"];
                    int delay = (int)options["EventPlaybackDelay"];

                    // Keeps the window at least 20 seconds longer than the delay. With delay 5 and
                    // a configured duration of 15, duration becomes 25.
                    if (duration < (delay + 20))
                    {
                        duration = delay + 20;
                    }

                    VideoMode = VideoMode.Playback;
                    // Zoom-out margin before the event: BeginTime sits duration/5 seconds before
                    // dt. With duration 60 and delay 5, BeginTime is dt-12s and VideoTime is
                    // dt-5s.
                    BeginTime = dt - new TimeSpan(0, 0, duration / 5);
                    VideoTime = dt - new TimeSpan(0, 0, delay);

                    //
                    // Ensure that the begin time is not part of the event, because if it
                    // is then the VideoViewer will always show the playing player and never
                    // show the paused player which has some important context-specific controls.
                    // Note that it couldn't have not been part of the event, since the VideoTime
                    // was not, aka BeginTime + (VideoTime-BeginTime) * ZoomLevel < VideoTime.
                    //
                    if ((VideoTime - BeginTime).TotalSeconds < 10)
                    {
                        BeginTime = VideoTime - TimeSpan.FromSeconds(10);
                    }
                    // EndTime is derived from the possibly moved BeginTime, so the window length
                    // stays exactly duration seconds.
                    EndTime = BeginTime + new TimeSpan(0, 0, duration);
                    //Check if we are not playing the future
                    TimeSpan span = EndTime - DateTime.UtcNow;
                    // If the window ends after now, both ends slide back by the overshoot, which
                    // keeps its length. VideoTime is not shifted here.
                    if (span.TotalSeconds > 0)
                    {
                        EndTime = EndTime.AddSeconds(-span.TotalSeconds);
                        BeginTime = BeginTime.AddSeconds(-span.TotalSeconds);
                    }
                }
            }
        }

        /// <summary>
        /// Apply the content for playback of archived video. Used by the investigation module major scenario. 
        /// The specified <paramref name="beginTime"/> and <paramref name="endTime"/> will be adjusted to allow for up to 4 hours of video
        /// only. This means that if beginTime and endTime are more that 4 hours apart, they will be adjusted so that the 4 hours of video 
        /// are shown in the video tile.
        /// </summary>
        /// <param name="beginTime">Start time</param>
        /// <param name="endTime">End time</param>
        public void ApplyPlayback(DateTime beginTime, DateTime endTime)
        {
            VideoMode = VideoMode.Playback;

            // By default we start the display from the beginning of the event
            var startTime = beginTime;
            var adjustedEndTime = endTime;

            // Move the current time to be within the event range event range if it already is, otherwise default to event begin time
            DateTime playbackTime = beginTime;
            // The current time is kept only if it is already inside the event. MinValue counts as
            // unset.
            if (VideoTime != DateTime.MinValue && VideoTime >= startTime && VideoTime <= adjustedEndTime)
            {
                playbackTime = VideoTime;
            }

            TimeSpan eventLength = endTime - startTime;
            // Short events are stretched backwards to the minimum length. The end stays fixed, and
            // playback still starts at the event begin or the kept time.
            if (eventLength < m_minSequenceLength)
            {
                // If the event length is smaller than the min sequence length, we need to adjust it,
                // Keep the end date fixed and adjust the start date to stretch the event to fit the desired length. 
                startTime -= m_minSequenceLength - eventLength;
            }
            else if (eventLength > m_maxSequenceLength)
            {
                // The event length is longer than max sequence length, we need to set the window for playing back on 
                // specific video relevant to this event. Check if the archive preview is available to give us the first 
                // archived chunk length. If it is not available, we will just play back the last max sequence length of the event.

                // Adjust the playback time to be within the last max sequence length range
                startTime = endTime - m_maxSequenceLength;
                playbackTime = startTime;

                if (this["ArchivePreview"] is ArchivePreviewData archivePreviewData && archivePreviewData.Sequences.Count > 0)
                {
                    // Play from the first known archive chunk for this event as indicated by the archive preview, this will adjust
                    // the start time to the earliest time known that has video.
                    startTime = archivePreviewData.Sequences[0].Key;
                    adjustedEndTime = startTime + m_maxSequenceLength;
                    playbackTime = startTime;
                }
            }

            // All three are set only at the end, so bindings see a consistent range.
            BeginTime = startTime;
            EndTime = adjustedEndTime;
            VideoTime = playbackTime; 
        }

        /// <summary>
        /// Creates a snapshot template from this content
        /// </summary>
        /// <returns></returns>
        public IVideoSnapshotContent CreateSnapshotContent()
        {
            m_logger.TraceDebug("Creating snapshot content");
            var snapShot = new VideoSnapshotContent(this);
            snapShot.Initialize(Workspace);

            return snapShot;
        }

        /// <summary>
        /// Forward one step
        /// </summary>
        public void Forward()
        {
            m_logger.TraceDebug("Forwarding");
            ForwardInternal();
        }

        /// <summary>
        /// Add a bookmark
        /// </summary>
        public virtual void AddBookmark()
        {
            m_logger.TraceDebug("Adding bookmark");
            if (!CanAddBookmark)
            {
                return;
            }

            var camera = (Proxy != null && Proxy.EntityManager != null) ?
                Proxy.EntityManager.GetEntity<IBOCamera>(Camera) : null;

            if (camera != null)
            {
                using (var dlg = new BookmarkDlg())
                {
                    // Defining a if/else here instead of using the inline ?:/types, as the bool? result from ShowDialog() generates null-ref warnings if ternary'd with others.
                    bool? dialogResult;
                    if (VideoMode == VideoMode.Playback)
                    {
                        // pause the video, to avoid shifting the VideoTime during the ShowDialog
                        bool resume = false;
                        // Pausing freezes VideoTime while the modal dialog is open, so the
                        // bookmark time matches what the user sees.
                        if (State != VideoState.Paused)
                        {
                            resume = true;
                            Pause();
                        }

                        dlg.Initialize(Workspace, Camera);
                        dlg.Time = VideoTime;
                        dlg.Owner = Workspace.ActiveMonitor.Window;
                        dialogResult = dlg.ShowDialog();

                        //resume the video if it was playing when the window was opened
                        if (resume)
                        {
                            Resume();
                        }
                    }
                    else // Live
                    {
                        // start recording if the video isn't already recording
                        bool stopRecording = false;
                        if (Recording == RecordingState.Inactive)
                        {
                            // StartRecording's result says whether this call started recording.
                            // Only then is it stopped again on cancel.
                            stopRecording = StartRecording();
                        }

                        dlg.Initialize(Workspace, Camera);
                        dlg.Owner = Workspace.ActiveMonitor.Window;
                        dialogResult = dlg.ShowDialog();

                        // A confirmed live bookmark leaves the recording running.
                        if ((dialogResult != true) && stopRecording)
                        {
                            StopRecording();
                        }
                    }

                    if (dialogResult == true)
                    {
                        // The last flag tells the camera whether the time comes from playback. In
                        // live mode dlg.Time is whatever the dialog set itself.
                        camera.AddBookmark(dlg.Message, dlg.Time, VideoMode == VideoMode.Playback);
                    }
                }
            }
        }

        /// <summary>
        /// Apply a value that was coming from the remote context
        /// </summary>
        /// <param name="propertyId">The id of the property to apply the value on</param>
        /// <param name="value">The new value</param>
        /// <returns></returns>
        public override bool ApplyRemoteValueOverride(Guid propertyId, object value)
        {
            m_logger.TraceDebug("Applying remote value override");
            if (propertyId == VideoTimePropertyId)
            {
                if (VideoMode == VideoMode.Playback && value is DateTime)
                {
                    DateTime dt = (DateTime)value;
                    // Remote times within 3 seconds are ignored. This avoids seek loops from small
                    // drift between synchronized tiles.
                    if (Math.Abs((VideoTime - dt).TotalMilliseconds) > 3000)
                    {
                        Seek(dt);
                    }
                    // A playback time value is reported as applied even when no seek was needed.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Controls the camera using a PTZ command
        /// </summary>
        /// <param name="command">command to send</param>
        /// <param name="arg1">first argument</param>
        /// <param name="arg2">second argument</param>
        public void ControlPTZ(Synergis.Common.Enumerations.VideoPTZCommand command, int arg1, int arg2)
        {
            // Real PTZ goes to the camera only in live mode, either when the camera is PTZ without
            // digital zoom or when the command is not basic. In every other case it falls through
            // to digital PTZ.
            if ((IsPtz && !IsDigitalZoomActive) || !IsBasicPtzCommand(command))
            {
                if (VideoMode == VideoMode.Live)
                {
                    PTZCommand?.Invoke(this, new PTZCommandEventArgs(command, arg1, arg2));
                    return;
                }
            }

            // Digital PTZ is ignored while tailing is active.
            if (DigitalPtzCommand != null && !IsTailingActivated)
            {
                DigitalPtzCommand(this, new PTZCommandEventArgs(command, arg1, arg2));
            }
        }

        /// <summary>
        /// Deserialize the content
        /// </summary>
        /// <param name="workspace">Workspace</param>
        /// <param name="obj">Deserialized object</param>
        /// <returns>Deserialized content</returns>
        public override object DeserializeSurrogate(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, object obj)
        {
            m_logger.TraceDebug("Deserializing surrogate");
            ApplySerializationData(obj as VideoContentSerializationData);
            return this;
        }

        /// <summary>
        /// Digital zoom to a precise region in the <see cref="VideoViewer"/>
        /// </summary>
        /// <param name="zoomedImagePercentageRect">Region to zoom to in percentage</param>
        public void DigitalZoomToRegion(Rect zoomedImagePercentageRect)
        {
            m_logger.TraceDebug("Digital zooming to region {0}", zoomedImagePercentageRect);
            DigitalZoomToRegionCommand?.Invoke(this, new Lantedor.EventArgs<Rect>(zoomedImagePercentageRect));
        }

        /// <summary>
        /// Evaluates the visibility of <see cref="IVideoContent.OverlayVisibility"/> regarding digital zoom
        /// </summary>
        /// <returns></returns>
        public virtual Visibility EvaluateDigitalZoomVisibility()
        {
            Visibility visibility = Visibility.Hidden;

            if (OverlayDisplayMode == OverlayDisplayMode.Overlay && !IsTailingActivated && !IsBlocked && !IsDigitalPtz)
            {
                // Digital zoom and digital PTZ overlays never show together. For a PTZ camera in
                // live mode they show only while digital zoom is active.
                if (IsDigitalZoomActive || !IsPtz || VideoMode == VideoMode.Playback)
                {
                    visibility = Visibility.Visible;
                }
            }

            return visibility;
        }

        /// <summary>
        /// Evaluates the visibility of <see cref="IVideoContent.OverlayVisibility"/> regarding digital PTZ
        /// </summary>
        /// <returns></returns>
        public virtual Visibility EvaluateDigitalPtzVisibility()
        {
            Visibility visibility = Visibility.Hidden;

            if (OverlayDisplayMode == OverlayDisplayMode.Overlay && !IsTailingActivated && !IsBlocked && IsDigitalPtz)
            {
                if (IsDigitalZoomActive || !IsPtz || VideoMode == VideoMode.Playback)
                {
                    visibility = Visibility.Visible;
                }
            }

            return visibility;
        }

        /// <summary>
        /// Evaluates the command parameters when the parameters are changed
        /// </summary>
        /// <param name="command">command being executed</param>
        /// <param name="args">Event based information to enable verification of the command handling</param>
        public override void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // Dispatch order: synchronized commands first, then the PTZ controller, then the base
            // class. The first one to set Handled stops the chain.
            EvaluateSynchronizedCommand(command, args);

            if (!args.Handled)
            {
                m_ptzController?.EvaluateCommand(command, args);

                if (!args.Handled)
                {
                    base.EvaluateCommand(command, args);
                }
            }
        }

        /// <summary>
        /// Executes the video content command
        /// </summary>
        /// <param name="command">command to execute</param>
        /// <param name="args">Event based information to enable verification of the command handling</param>
        public override void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // Execution follows the same order as evaluation, so the handler that enabled a
            // command is the one that runs it.
            ExecuteSynchronizedCommand(command, args);

            if (!args.Handled)
            {
                m_ptzController?.ExecuteCommand(command, args);

                if (!args.Handled)
                {
                    base.ExecuteCommand(command, args);
                }
            }
        }
    }
}
