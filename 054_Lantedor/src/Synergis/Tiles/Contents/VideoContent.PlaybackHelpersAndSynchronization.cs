/*
 * Backs a camera tile with helper logic for its actions, playback speed, recording and
 * synchronized commands. RefreshActions reads Proxy, State, VideoMode and the camera entity, sets
 * the action flags, then invalidates workspace commands so they are queried again. Rewind and
 * slow-motion steps are chosen as PlaybackHelper.ePlaybackSpeed values, and SetPlaybackSpeed
 * converts them into the real speed stored in PlaybackSpeed. Two dispatchers match a workspace
 * command's Id against the synchronized "All" commands and forward the evaluate or execute call to
 * the handler for that command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.XPath;
using Lantedor.Communications.StreamingClient.VSS;
using Lantedor.Datastore.Services;
using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Data.Datastore.Entities;
using Lantedor.Epsilon.Common.Interfaces.Security;
using Lantedor.Epsilon.Common.Interfaces.Services;
using Lantedor.Epsilon.Common.Interfaces.Tiles;
using Lantedor.Epsilon.Common.Resources.Strings;
using Lantedor.Epsilon.Common.Security;
using Lantedor.Epsilon.ModuleVideo.Events;
using Lantedor.Epsilon.ModuleVideo.Helpers;
using Lantedor.Epsilon.ModuleVideo.Resources.Images;
using Lantedor.Epsilon.ModuleVideo.Resources.Strings;
using Lantedor.Epsilon.ModuleVideo.Services;
using Lantedor.Epsilon.ModuleVideo.StreamManagement;
using Lantedor.Epsilon.ModuleVideo.Windows.Controls;
using Lantedor.Epsilon.ModuleVideo.Windows.Data;
using Lantedor.Epsilon.ModuleVideo.Windows.Tiles;
using Lantedor.Epsilon.Resources.Strings;
using Lantedor.Epsilon.Security.v1;
using Lantedor.Epsilon.Security.v2;
using Lantedor.Epsilon.ServiceClient;
using Lantedor.Epsilon.UnitDiscovery.StreamManagement;
using Lantedor.Epsilon.Windows.Controls;
using Lantedor.Platform.Tiles.Contents;
using Lantedor.Resources.Strings;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Extensions;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Remoting;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Interfaces.Virtualization.Snapshots;
using Lantedor.Synergis.Common.Services;
using Lantedor.Synergis.Common.Security;
using Lantedor.Synergis.Common.Tasks;
using Lantedor.Synergis.Tiles.Services;
using Lantedor.Synergis.Windows.Data;
using Lantedor.VideoSurveillance.StreamManagement;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// A tile content representing a camera.
    /// </summary>
    public partial class VideoContent : EntityContent, IVideoContent, IPlaybackContent, IAudioContent, IDegradableContent
    {
        private void RefreshActions()
        {
            m_logger.TraceDebug("Refreshing actions");

            // Without a proxy no camera entity can be looked up, so the flags keep their previous
            // values and no command is invalidated.
            if (Proxy == null)
            {
                return;
            }

            bool isStarted = VideoStateHelper.IsVideoStarted(State);

            // Snapshots need started video and a viewer that supports them; the result is computed
            // once and used by both the live and the playback branch.
            bool supportsSnaphots = isStarted && VideoViewer != null && VideoViewer.SupportsSnapshots;

            //we can always reverse if smooth reverse is supported, otherwise, if we are not currently playing in reverse
            IsSlowMotionAllowed = IsSmoothReverseSupported || !IsRewind;

            // In live mode a bookmark needs IsRunning and a resolved camera that is neither a
            // sequence nor a plugin camera; snapshots exclude sequences but allow plugin cameras.
            if (VideoMode == VideoMode.Live)
            {
                var cameraDefaultStream = Proxy.EntityManager.GetEntity<IBOCamera>(Camera);
                CanAddBookmark = IsRunning && cameraDefaultStream != null && !cameraDefaultStream.IsSequence && !cameraDefaultStream.IsPluginCamera;
                CanSaveAndPrintSnapshots = supportsSnaphots && IsRunning && cameraDefaultStream != null && !cameraDefaultStream.IsSequence;
            }
            else
            {
                var idVideoUnit = Proxy.EntityManager.GetEntity<IBOCamera>(Camera);
                // A camera that cannot be resolved counts as not a plugin device, so the bookmark
                // flag then rests only on isStarted and m_defaultCanAddBookmark.
                var isPluginDevice = idVideoUnit != null && idVideoUnit.IsPluginCamera;

                CanAddBookmark = isStarted && !isPluginDevice && m_defaultCanAddBookmark;

                CanSaveAndPrintSnapshots = supportsSnaphots && isStarted;
            }

            // The flags above have just changed, so the export and digital zoom commands are
            // invalidated to make the workspace ask again whether they can run for this content.
            if (Workspace != null)
            {
                // Refresh action that use this

                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ExportVideo, this);

                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleDigitalZoom, this);
            }
        }

       

        private void RewindInternal()
        {
            m_logger.TraceDebug("Rewinding internally");
            // While paused, rewinding steps back a single frame instead of changing speed.
            if (IsPaused)
            {
                PreviousFrame();
            }
            else
            {
                var speed = GetNextRewindSpeed(this);
                // Unknown means the sequence has no next step, for example slow motion that is
                // already at ReverseSmooth2; the current speed is then left unchanged.
                if (speed != PlaybackHelper.ePlaybackSpeed.Unknown)
                {
                    // The enum is passed as a number; SetPlaybackSpeed casts it back to the enum
                    // before converting it into a speed.
                    SetPlaybackSpeed((int)speed);
                }
            }
        }

        /// <summary>
        /// Gets the next rewind speed to use depending on the mode we are currently playing in.
        /// </summary>
        private PlaybackHelper.ePlaybackSpeed GetNextRewindSpeed(VideoContent videoContent)
        {
            // Stays Unknown when slow motion is playing backward at a speed outside the three
            // handled below.
            PlaybackHelper.ePlaybackSpeed nextSpeed = PlaybackHelper.ePlaybackSpeed.Unknown;

            // PlaybackSpeed holds a converted speed, not an enum value, so each step is compared
            // with ConvertEnumValueToSpeed of the enum. Slow-motion sequence: forward goes to
            // SlowMotion, then ReverseSmooth1, then ReverseSmooth3, then ReverseSmooth2, where it
            // stops.
            if (videoContent.IsSlowMotion)
            {
                if (videoContent.IsForward)
                {
                    nextSpeed = PlaybackHelper.ePlaybackSpeed.SlowMotion;
                }
                else if (videoContent.PlaybackSpeed == PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.SlowMotion))
                {
                    nextSpeed = PlaybackHelper.ePlaybackSpeed.ReverseSmooth1;
                }
                else if (videoContent.PlaybackSpeed == PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.ReverseSmooth1))
                {
                    nextSpeed = PlaybackHelper.ePlaybackSpeed.ReverseSmooth3;
                }
                else if (videoContent.PlaybackSpeed == PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.ReverseSmooth3))
                {
                    nextSpeed = PlaybackHelper.ePlaybackSpeed.ReverseSmooth2;
                }
            }
            else if (videoContent.IsForward)
            {
                // Normal forward playback enters reverse at PlayNormalFrameReverse.
                nextSpeed = PlaybackHelper.ePlaybackSpeed.PlayNormalFrameReverse;
            }
            else
            {
                // Already reversing at normal rate: PlaybackHelper chooses the next reverse speed
                // from the current one.
                nextSpeed = PlaybackHelper.GetNextReverseSpeed(videoContent.PlaybackSpeed);
            }

            return nextSpeed;
        }

        /// <summary>
        /// Gets the speed to use in slow motion mode depending on the current playback/player/video state.
        /// </summary>
        private PlaybackHelper.ePlaybackSpeed GetSlowMotionSpeed(VideoContent selectedContent)
        {
            VideoContent videoContent = selectedContent;
            // A missing selection, or one not in playback, falls back to this content. If this
            // content is also not in playback, Unknown is returned.
            if (videoContent == null || videoContent.VideoMode != VideoMode.Playback)
            {
                videoContent = this;
            }

            if (videoContent.VideoMode == VideoMode.Playback)
            {
                // Entering slow motion picks SlowMotion when rewinding and HighSlowMotion when
                // going forward.
                if (!videoContent.IsSlowMotion)
                {
                    return videoContent.IsRewind ? PlaybackHelper.ePlaybackSpeed.SlowMotion : PlaybackHelper.ePlaybackSpeed.HighSlowMotion;
                }

                // Leaving slow motion returns to the normal frame speed in the same direction.
                return videoContent.IsRewind ? PlaybackHelper.ePlaybackSpeed.PlayNormalFrameReverse : PlaybackHelper.ePlaybackSpeed.PlayNormalFrame;
            }

            return PlaybackHelper.ePlaybackSpeed.Unknown;
        }

        /// <summary>
        /// Sets the playback speed of the video content
        /// </summary>
        private void SetPlaybackSpeed(double enumvalue)
        {
            m_logger.TraceDebug("Setting playback speed to {0}", enumvalue);

            // The double is truncated to int before the enum cast, so 3.7 is treated as 3.
            var speed = PlaybackHelper.ConvertEnumValueToSpeed((PlaybackHelper.ePlaybackSpeed)(int)enumvalue);
            // The property is assigned only when the converted speed differs from the current one.
            if (speed != PlaybackSpeed)
            {
                PlaybackSpeed = speed;
            }
        }

        /// <summary>
        /// True only for the four directional moves and the two field-of-view changes; any other
        /// PTZ command is false.
        /// </summary>
        private bool IsBasicPtzCommand(VideoPTZCommand command)
        {
            switch (command)
            {
                case VideoPTZCommand.FieldOfViewIncrease:
                case VideoPTZCommand.FieldOfViewDecrease:
                case VideoPTZCommand.Left:
                case VideoPTZCommand.Right:
                case VideoPTZCommand.Up:
                case VideoPTZCommand.Down:
                    return true;
                default:
                    return false;
            }
        }

        private void ToggleRecording(ExecuteCommandEventArgs args, IVideoContent selectedVideoContent = null)
        {
            // Without a selected content, the recording state of this tile is used.
            selectedVideoContent = selectedVideoContent ?? this;

            var liveRecordingState = selectedVideoContent.Recording;

            // If the execution of the command is triggered from tile, then we need to get the state from the state of the tile.

            Guid applicationId = Guid.Empty;

            // A KeyValuePair parameter supplies the entity and its recording state from the tile;
            // the entity's master application id is then passed to start or stop. Otherwise
            // Guid.Empty is passed.
            if (args != null && args.Parameter != null && args.Parameter is KeyValuePair<Guid, RecordingState> pair)
            {
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(pair.Key);
                liveRecordingState = pair.Value;
                applicationId = entity.Owners.MasterApplication;
            }

            // The the current stream state is none or stopping then toggle to start
            switch (liveRecordingState)
            {
                // Don't know the recording state yet.
                case RecordingState.None:
                // Recording is currently stopping.
                case RecordingState.Stopping:
                    {
                        // An unknown or stopping recording is toggled to start.
                        StartRecording(applicationId);
                    }
                    break;

                // Recording is currently starting.
                case RecordingState.Starting:
                    // A start already under way is not issued again.
                    break;

                // Recording is currently running.
                case RecordingState.Started:
                    {
                        // Running recording is stopped. Any state not listed in this switch does
                        // nothing.
                        StopRecording(applicationId);
                    }
                    break;
            }
        }

        #region Synchronization

        /// <summary>
        /// Each synchronized "All" command id is checked in turn and forwarded to its evaluate
        /// handler; ids not listed are ignored.
        /// </summary>
        private void EvaluateSynchronizedCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            if (command.Id == WorkspaceCommands.PlayPauseAll)
                OnPlayPauseAllCommandEvaluated(command, args);

            if (command.Id == WorkspaceCommands.PreviousFrameAll)
                OnPreviousFrameAllCommandEvaluated(command, args);

            if (command.Id == WorkspaceCommands.NextFrameAll)
                OnNextFrameAllCommandEvaluated(command, args);

            if (command.Id == WorkspaceCommands.RewindAll)
                OnRewindAllCommandEvaluated(command, args);

            if (command.Id == WorkspaceCommands.ForwardAll)
                OnForwardAllCommandEvaluated(command, args);

            // Jump commands, playback speed, snapshot, talk and live video route to handlers whose
            // names lack "All", while the remaining commands use the "All" handlers.
            if (command.Id == WorkspaceCommands.JumpForwardAll)
                OnJumpForwardCommandEvaluated(command, args);

            if (command.Id == WorkspaceCommands.JumpBackwardAll)
                OnJumpBackwardCommandEvaluated(command, args);

            if (command.Id == WorkspaceCommands.SetPlaybackSpeedAll)
                OnSetPlaybackSpeedCommandEvaluated(command, args);

            if (command.Id == WorkspaceCommands.ToggleSlowMotionAll)
                OnToggleSlowMotionAllCommandEvaluated(command, args);

           if (command.Id == WorkspaceCommands.SaveSnapshotAll)
                OnSaveSnapshotCommandEvaluated(command, args);

            if (command.Id == WorkspaceCommands.ToggleRecordingAll)
                OnToggleRecordingAllCommandEvaluated(command, args);

            if (command.Id == WorkspaceCommands.StartTalkAll)
                OnStartTalkCommandEvaluated(command, args);

            if (command.Id == WorkspaceCommands.StopTalkAll)
                OnStopTalkCommandEvaluated(command, args);

            if (command.Id == WorkspaceCommands.ToggleListenAll)
                OnToggleListenAllCommandEvaluated(command, args);

            if (command.Id == WorkspaceCommands.ToggleTalkAll)
                OnToggleTalkAllCommandEvaluated(command, args);

            if (command.Id == WorkspaceCommands.SwitchLiveVideoAll)
                OnSwitchLiveVideoCommandEvaluated(command, args);
        }

        /// <summary>
        /// Uses the same command list and order as EvaluateSynchronizedCommand, so a synchronized
        /// command added to one dispatcher needs a matching entry in the other.
        /// </summary>
        private void ExecuteSynchronizedCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (command.Id == WorkspaceCommands.PlayPauseAll)
                OnPlayPauseAllCommandExecuted(command, args);

            if (command.Id == WorkspaceCommands.PreviousFrameAll)
                OnPreviousFrameAllCommandExecuted(command, args);

            if (command.Id == WorkspaceCommands.NextFrameAll)
                OnNextFrameAllCommandExecuted(command, args);

            if (command.Id == WorkspaceCommands.RewindAll)
                OnRewindAllCommandExecuted(command, args);

            if (command.Id == WorkspaceCommands.ForwardAll)
                OnForwardAllCommandExecuted(command, args);

            if (command.Id == WorkspaceCommands.JumpForwardAll)
                OnJumpForwardCommandExecuted(command, args);

            if (command.Id == WorkspaceCommands.JumpBackwardAll)
                OnJumpBackwardCommandExecuted(command, args);

            if (command.Id == WorkspaceCommands.SetPlaybackSpeedAll)
                OnSetPlaybackSpeedCommandExecuted(command, args);

            if (command.Id == WorkspaceCommands.ToggleSlowMotionAll)
                OnToggleSlowMotionAllCommandExecuted(command, args);

            if (command.Id == WorkspaceCommands.SaveSnapshotAll)
                OnSaveSnapshotCommandExecuted(command, args);

            if (command.Id == WorkspaceCommands.ToggleRecordingAll)
                OnToggleRecordingAllCommandExecuted(command, args);

            if (command.Id == WorkspaceCommands.StartTalkAll)
                OnStartTalkCommandExecuted(command, args);

            if (command.Id == WorkspaceCommands.StopTalkAll)
                OnStopTalkCommandExecuted(command, args);

            if (command.Id == WorkspaceCommands.ToggleListenAll)
                OnToggleListenAllCommandExecuted(command, args);

            if (command.Id == WorkspaceCommands.ToggleTalkAll)
                OnToggleTalkAllCommandExecuted(command, args);

            if (command.Id == WorkspaceCommands.SwitchLiveVideoAll)
                OnSwitchLiveVideoCommandExecuted(command, args);
        }

     
        #endregion

    }
}
