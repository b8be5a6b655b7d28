using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Lantedor.Codec.Dewarping.DewarpingInformation;
using Lantedor.Codec.Dewarping.LensProperties;
using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.Components.TileViewers;
using Lantedor.Epsilon.ModuleVideo.Components.Viewers;
using Lantedor.Epsilon.Video;
using Lantedor.Media.Video.Decoding;
using Lantedor.Platform.Common.Backends.Datastore;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Bases;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents.Content;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Remoting;
using Lantedor.Synergis.Common.Tiles.Contents;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Remoting;
using Lantedor.Utils;
using Lantedor.Video.Common;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.Common.Resource;
using Lantedor.VideoSurveillance.Tiles.Contents.ContentData;
using Lantedor.Workspace;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
using Lantedor.Workspace.Commands;
using Lantedor.VideoSurveillance.Bll;
using Lantedor.Synergis.Common.Interfaces;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// The video content is responsible for displaying video from a camera or a video's file.
    /// </summary>
    /// <remarks>
    /// The image can be an IP camera or an analog video input card. In the Workspace both are
    /// abstracted and serialized as identical information.
    /// </remarks>
    public partial class VideoContent : EntityContent, IVideoContent
    {
        #region Methods

        /// <summary>
        /// Plays back the video at a normal rate (1x), looping the selection.
        /// </summary>
        /// <param name="dtSelectionStart">Start of the selection.</param>
        /// <param name="dtSelectionEnd">End of the selection.</param>
        [RemoteCommand("{CEC1BF5E-CF95-412B-908D-95107125D08C}")]
        public void SetLooping(DateTime dtSelectionStart, DateTime dtSelectionEnd)
        {
            if (m_logger.IsDebugEnabled)
            {
                m_logger.TraceDebug("Setting loop from {0} to {1}", dtSelectionStart.ToLogTime(), dtSelectionEnd.ToLogTime());
            }
            try
            {
                // Suppress events while both bounds are assigned; otherwise setting SelectionStart
                // alone would announce a half-updated range to listeners such as the playback
                // speed control.
                m_bSuspendEvents = true;

                // We don't want to trigger synchronization from PlaybackSpeedControl.
                SelectionStart = dtSelectionStart;
                SelectionEnd = dtSelectionEnd;
            }
            finally
            {
                // Cleared in finally so a throwing setter cannot leave events suppressed for the
                // rest of the tile's life.
                m_bSuspendEvents = false;
            }
            // Raised once, after both bounds are in place, in place of the two notifications
            // suppressed above.
            OnSelectionChanged();

            // Looping is turned on only after the selection is final, so the loop starts from the
            // new range rather than the old one.
            IsLooping = true;
            // The Guid must match the RemoteCommand attribute on this method; the command and both
            // bounds are replayed in the current and synchronized sessions.
            OnCommandExecuted(this, new CommandExecutedEventArgs(this, new Guid("{CEC1BF5E-CF95-412B-908D-95107125D08C}"),
                new object[] { dtSelectionStart, dtSelectionEnd }, RemotingScope.CurrentAndSynchronizedSessions));
        }

        /// <summary>
        /// Sets the current frame time.
        /// </summary>
        /// <param name="frameTime"> The time of the new frame.</param>
        /// <param name="generation">The generation of the frame.</param>
        public void SetVideoTime(DateTime frameTime, Generation generation)
        {
            // Flag a generation change only for the duration of the VideoTime assignment, so
            // whatever reacts to that setter can tell a jump to a new generation from a normal
            // frame advance. The flag is cleared right after, so it is never true outside this
            // call.
            m_generationChanged = generation != m_previousGeneration;
            m_previousGeneration = generation;
            VideoTime = frameTime;
            m_generationChanged = false;
        }

        #endregion

        #region Dependents

        /// <summary>
        /// Notifies when the block state of a camera has been updated.
        /// </summary>
        public void NotifyBlockCameraUpdated()
        {
            m_logger.TraceDebug("Notifying block camera updated");
            BlockCameraUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Notifies when a lens has been detected/changed for a camera.
        /// </summary>
        public void NotifyLensDiscovered()
        {
            m_logger.TraceDebug("Notifying lens discovered");
            ILensProperties lensProps = VideoDewarperManager.Instance.GetLensProperties(VideoLens);
            // With no lens properties, digital PTZ is turned off. It is set before the event is
            // raised so handlers see the updated value.
            IsDigitalPtz = lensProps != null && lensProps.UseDigitalPtzView;
            LensDiscovered?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Notifies when the dewarped zone has changed for a camera
        /// </summary>
        public void NotifyDewarpedZoneChanged(PathGeometry dewarpedZone)
        {
            m_logger.TraceDebug("Notifying dewarped zone changed");
            DewarpedZoneChanged?.Invoke(this, new EventArgs<PathGeometry>(dewarpedZone));
        }

        /// <summary>
        /// Notifies when the dewarpable zone has changed for a camera
        /// </summary>
        /// <param name="dewarpableZoneRatio">The new dewarpable zone ratio</param>
        public void NotifyDewarpableZoneChanged(EllipseGeometry dewarpableZoneRatio)
        {
            m_logger.TraceDebug("Notifying dewarpable zone changed");
            DewarpableZoneChanged?.Invoke(this, new EventArgs<EllipseGeometry>(dewarpableZoneRatio));
        }

        /// <summary>
        /// Notifies when the dewarped position has changed for a camera
        /// </summary>
        public void NotifyDewarpedPositionChanged(DigitalPtzCoordinatesChangedEventArgs panTiltZoom)
        {
            m_logger.TraceDebug("Notifying dewarped position changed");
            DewarpedPositionChanged?.Invoke(this, panTiltZoom);
        }

        /// <summary>
        /// Notifies when the playback buffer is ready for the video
        /// </summary>
        public void NotifyPlaybackBufferReady()
        {
            m_logger.TraceDebug("Notifying playback buffer ready");
            PlaybackBufferReady?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Notify the subscriber(s) that the range end has been reached
        /// </summary>
        public void NotifySpecificRangeEndReached()
        {
            m_logger.TraceDebug("Notifying specific range end reached");
            SpecificRangeEndReached.Raise(this, EventArgs.Empty);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Finishes the setup of the video content to take into account the camera being queued.
        /// </summary>
        public override void SetupSequencing()
        {
            m_logger.TraceDebug("Setting up sequencing");
            if (SequenceData is ISequenceChild)
            {
                // Only a camera that is a child of a sequence switches to live with tailing; any
                // other camera keeps its mode.
                VideoMode = VideoMode.LiveWithTailing;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Shows the diagnostic information for the camera contained in this tile.
        /// </summary>
        public void ShowDiagnosticInformation()
        {
            m_logger.TraceDebug("Showing diagnostic information");
            // Without a viewer, the request is ignored.
            if (VideoViewer != null)
            {
                VideoViewer.ShowStatusOverlay();
            }
        }

        /// <summary>
        /// Begins recording for the content.
        /// </summary>
        /// <returns>True, if recording has been started, otherwise false.</returns>
        public bool StartRecording()
        {
            // Guid.Empty stands for "no specific user or device".
            return StartRecording(Guid.Empty);
        }

        /// <summary>
        /// Begins recording for the content.
        /// </summary>
        /// <param name="target">The guid of the user or device that is trying to start the recording</param>
        /// <returns>True, if recording has been started, otherwise false.</returns>
        public bool StartRecording(Guid target)
        {
            m_logger.TraceDebug("Starting recording");

            bool recordingStarted = false;
            // A missing Proxy or EntityManager gives a null camera, and the method then returns
            // false.
            IBOCamera camera = (Proxy != null) && (Proxy.EntityManager != null) ? Proxy.EntityManager.GetEntity<IBOCamera>(Camera) : null;

            if (camera != null && CanRecordManually)
            {
                // With no target, recording is requested only when Recording is not NotRecording.
                // A call with Guid.Empty while Recording is NotRecording returns false without
                // contacting the camera.
                if (Recording != RecordingState.NotRecording || target != Guid.Empty)
                {
                    // start it manually
                    recordingStarted = camera.StartRecording(TimeSpan.Zero, RecordingInitiator.UIManual, target);
                }
            }

            return recordingStarted;
        }

        /// <summary>
        /// Stops recording for the content.
        /// </summary>
        public void StopRecording()
        {
            // Guid.Empty stands for "no specific user or device".
            StopRecording(Guid.Empty);
        }

        /// <summary>
        /// Stops recording for the content.
        /// </summary>
        /// <param name="target">The Guid of the user or device that started the recording.</param>
        public void StopRecording(Guid target)
        {
            m_logger.TraceDebug("Stopping recording");
            // Nothing happens when the camera cannot be resolved.
            IBOCamera camera = (Proxy != null) && (Proxy.EntityManager != null) ? Proxy.EntityManager.GetEntity<IBOCamera>(Camera) : null;
            camera?.StopRecording(target);
        }

        /// <summary>
        /// Stores the current view window for later restoring windows.
        /// </summary>
        public void StoreViewWindow()
        {
            // Stores the view window.
            if (!ViewWindow.IsEmpty && (ViewWindow.Width > 0) && (ViewWindow.Height > 0)
                && !RenderingDimension.IsEmpty && (RenderingDimension.Height > 0) && (RenderingDimension.Width > 0))
            {
                // The view window is stored as fractions of the rendering size so it can be
                // restored at another size. For example, a 320x180 window at (160, 90) on a
                // 640x360 rendering becomes (0.25, 0.25, 0.5, 0.5).
                m_savedViewWindow = new Rect(ViewWindow.X / RenderingDimension.Width, ViewWindow.Y / RenderingDimension.Height,
                    ViewWindow.Width / RenderingDimension.Width, ViewWindow.Height / RenderingDimension.Height);
                m_logger.TraceDebug("Storing view window {0}", m_savedViewWindow);
            }

            // Stores the digital ptz coordinates.
            if (DigitalPtzCoordinates != null)
            {
                // When there are no current coordinates, the previously saved ones are left
                // untouched rather than cleared.
                m_savedDigitalPtzCoordinates = DigitalPtzCoordinates;
            }
        }

        /// <summary>
        /// Toggles digital zoom for the camera contained in the tile.
        /// </summary>
        public void ToggleDigitalZoom()
        {
            m_logger.TraceDebug("Toggling digital zoom");
            // While tailing is active, digital zoom is always forced off; otherwise the flag
            // flips. The toggle event is raised in both cases.
            IsDigitalZoomActive = !IsTailingActivated && !IsDigitalZoomActive;
            ToggleDigitalZoomCommand?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Toggles the display of the status summary component.
        /// </summary>
        public void ToggleStatusSummary()
        {
            m_logger.TraceDebug("Toggling status summary");
            VideoViewer?.ToggleStatusOverlay();
        }

        /// <summary>
        /// Toggles the display of the diagnostic timeline component.
        /// </summary>
        public void ToggleDiagnosticTimeline()
        {
            m_logger.TraceDebug("Toggling diagnostic timeline");
            VideoViewer?.ToggleDiagnosticTimeline();
        }

        /// <summary>
        /// Toggles the display of the redirection status component.
        /// </summary>
        public void ToggleRedirectionStatus()
        {
            m_logger.TraceDebug("Toggling redirection status");
            VideoViewer?.ToggleRedirectionStatusOverlay();
        }

        /// <summary>
        /// Triggers easter egg message if valid conditions are met.
        /// </summary>
        public void TriggerEasterEgg()
        {
            m_logger.TraceDebug("Triggering easter egg");
            VideoViewer?.TriggerEasterEgg();
        }

        /// <summary>
        /// Triggers zoom info if valid conditions are met.
        /// </summary>
        public void TriggerZoomChanged()
        {
            m_logger.TraceDebug("Triggering zoom changed");
            OnZoomChanged();
        }

        /// <summary>
        /// Shows an exception in the UI
        /// </summary>
        public void ShowException(Exception exception)
        {
            m_logger.TraceInformation(exception, "Showing exception...");
            VideoViewer?.ShowException(exception);
        }

        /// <summary>
        /// Builds a context menu item and adds it to <paramref name="auxRecordingMenuItem"/>.
        /// </summary>
        /// <param name="auxRecordingMenuItem">The auxiliary recording menu item.</param>
        /// <returns>The auxiliary recording menu item with the newly added context menu item.</returns>
        public MenuItem BuildAuxiliaryRecordingMenuItemsFromContent(MenuItem auxRecordingMenuItem)
        {
            IBOCamera camera = (Proxy != null) && (Proxy.EntityManager != null) ? Proxy.EntityManager.GetEntity<IBOCamera>(Camera) : null;

            if (camera != null)
            {
                // There is one menu item per owner, labelled with the owner entity's name and
                // carrying its recording state and id.
                foreach (var owner in camera.OwnersRecordingStates)
                {
                    var auxRecMenuItem = new TileVideoViewer.AuxiliaryRecordingMenuItem(Proxy.EntityManager.GetEntity<IBOEntity>(owner.Key).Name, owner.Value, owner.Key);
                    auxRecordingMenuItem.Items.Add(auxRecMenuItem);
                }
                // Items are sorted by ArchiverName, so the order does not depend on the order of
                // OwnersRecordingStates.
                auxRecordingMenuItem.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("ArchiverName", System.ComponentModel.ListSortDirection.Ascending));
            }

            return auxRecordingMenuItem;
        }

        /// <summary>
        /// Adds command handlers to the list of handled WPF commands.
        /// </summary>
        protected override void AddCommandHandlers()
        {
            m_logger.TraceDebug("Adding command handlers");
            // The base handlers are registered before the video-specific ones.
            base.AddCommandHandlers();

            AddCommandHandler(WorkspaceCommands.AddBookmark, OnAddBookmarkCommandEvaluated, OnAddBookmarkCommandExecuted);
            AddCommandHandler(WorkspaceCommands.BillonneMoi, OnBillonneMoiCommandEvaluated, OnBillonneMoiCommandExecuted);
            AddCommandHandler(WorkspaceCommands.BlockVideo, OnBlockVideoCommandEvaluated, OnBlockVideoCommandExecuted);
            AddCommandHandler(WorkspaceCommands.DigitalZoomToRegion, OnDigitalZoomToRegionCommandEvaluated, OnDigitalZoomToRegionCommandExecuted);
            AddCommandHandler(WorkspaceCommands.ExportVideo, OnExportVideoCommandEvaluated, OnExportVideoCommandExecuted);
            AddCommandHandler(WorkspaceCommands.Forward, OnForwardCommandEvaluated, OnForwardCommandExecuted);
            AddCommandHandler(WorkspaceCommands.GrantVideoPermission, OnGrandVideoPermissionCommandEvaluated, OnGrandVideoPermissionCommandExecuted);
            AddCommandHandler(WorkspaceCommands.InstantReplay, OnInstantReplayCommandEvaluated, OnInstantReplayCommandExecuted);
            AddCommandHandler(WorkspaceCommands.JumpBackward, OnJumpBackwardCommandEvaluated, OnJumpBackwardCommandExecuted);
            AddCommandHandler(WorkspaceCommands.JumpForward, OnJumpForwardCommandEvaluated, OnJumpForwardCommandExecuted);
            AddCommandHandler(WorkspaceCommands.NextFrame, OnNextFrameCommandEvaluated, OnNextFrameCommandExecuted);
            AddCommandHandler(WorkspaceCommands.PlayPause, OnPlayPauseCommandEvaluated, OnPlayPauseCommandExecuted);
            AddCommandHandler(WorkspaceCommands.PreviousFrame, OnPreviousFrameCommandEvaluated, OnPreviousFrameCommandExecuted);
            AddCommandHandler(WorkspaceCommands.PrintSnapshot, OnPrintSnapshotCommandEvaluated, OnPrintSnapshotCommandExecuted);
            AddCommandHandler(WorkspaceCommands.ProtectVideoFile, OnProtectVideoFileCommandEvaluated, OnProtectVideoFileCommandExecuted);
            AddCommandHandler(WorkspaceCommands.Rewind, OnRewindCommandEvaluated, OnRewindCommandExecuted);
            AddCommandHandler(WorkspaceCommands.SaveSnapshot, OnSaveSnapshotCommandEvaluated, OnSaveSnapshotCommandExecuted);
            AddCommandHandler(WorkspaceCommands.SetPlaybackSpeed, OnSetPlaybackSpeedCommandEvaluated, OnSetPlaybackSpeedCommandExecuted);
            AddCommandHandler(WorkspaceCommands.StartTalk, OnStartTalkCommandEvaluated, OnStartTalkCommandExecuted);
            AddCommandHandler(WorkspaceCommands.StopTalk, OnStopTalkCommandEvaluated, OnStopTalkCommandExecuted);
            AddCommandHandler(WorkspaceCommands.SwitchLiveVideo, OnSwitchLiveVideoCommandEvaluated, OnSwitchLiveVideoCommandExecuted);
            AddCommandHandler(WorkspaceCommands.SwitchPlaybackVideo, OnSwitchPlaybackVideoCommandEvaluated, OnSwitchPlaybackVideoCommandExecuted);
            AddCommandHandler(WorkspaceCommands.ToggleDiagnosticTimeline, OnToggleDiagnosticTimelineCommandEvaluated, OnToggleDiagnosticTimelineCommandExecuted);
            AddCommandHandler(WorkspaceCommands.ToggleDigitalZoom, OnToggleDigitalZoomCommandEvaluated, OnToggleDigitalZoomCommandExecuted);
            AddCommandHandler(WorkspaceCommands.ToggleListen, OnToggleListenCommandEvaluated, OnToggleListenCommandExecuted);
            AddCommandHandler(WorkspaceCommands.ToggleLoop, OnToggleLoopCommandEvaluated, OnToggleLoopCommandExecuted);
            AddCommandHandler(WorkspaceCommands.ToggleRecording, OnToggleRecordingCommandEvaluated, OnToggleRecordingCommandExecuted);
            AddCommandHandler(WorkspaceCommands.ToggleRedirectionStatus, OnToggleRedirectionStatusCommandEvaluated, OnToggleRedirectionStatusCommandExecuted);
            AddCommandHandler(WorkspaceCommands.ToggleSlowMotion, OnToggleSlowMotionCommandEvaluated, OnToggleSlowMotionCommandExecuted);
            AddCommandHandler(WorkspaceCommands.ToggleStatusSummary, OnToggleStatusSummaryCommandEvaluated, OnToggleStatusSummaryCommandExecuted);
            AddCommandHandler(WorkspaceCommands.ToggleTalk, OnToggleTalkCommandEvaluated, OnToggleTalkCommandExecuted);
            AddCommandHandler(WorkspaceCommands.UnblockVideo, OnUnblockVideoCommandEvaluated, OnUnblockVideoCommandExecuted);
            AddCommandHandler(WorkspaceCommands.VideoInformation, OnVideoInformationCommandEvaluated, OnVideoInformationCommandExecuted);
            AddCommandHandler(WorkspaceCommands.PtzControlCommand, OnPtzControlCommandEvaluated, OnPtzControlCommandExecuted);
            AddCommandHandler(WorkspaceCommands.RecordingAuxiliary, OnRecordingAuxiliaryEvaluated, OnRecordingAuxiliaryExecuted);
        }

        private void OnRecordingAuxiliaryExecuted(IWorkspaceCommand arg1, ExecuteCommandEventArgs arg2)
        {
            // The menu itself is built by the subscriber, which can call
            // BuildAuxiliaryRecordingMenuItemsFromContent.
            AuxiliaryRecordingContextMenuRequested?.Invoke(this, EventArgs.Empty);
        }

        private void OnRecordingAuxiliaryEvaluated(IWorkspaceCommand arg1, EvaluateCommandEventArgs arg2)
        {
            // Auxiliary recording is always available; the execute handler only asks for the
            // context menu.
            arg2.CanExecute = true;
        }

        /// <summary>
        /// Applies the drag and drop serialization data to this object.
        /// </summary>
        /// <param name="workspace">The workspace containing the object being dropped.</param>
        /// <param name="data">The serialization data.</param>
        protected override void ApplyDragDropSerializationData(IWorkspace workspace, ContentSerializationDragDropData data)
        {
            // The base data is applied first so the video-specific values below override it.
            base.ApplyDragDropSerializationData(workspace, data);

            VideoContentSerializationDragDropData videoData = data as VideoContentSerializationDragDropData;
            if (videoData != null)
            {
                Camera = videoData.CameraGuid;
                VideoMode = videoData.VideoMode;
                IsPaused = videoData.IsPaused;
                m_logger.TraceDebug("Applying drag and drop serialization data for camera {0}", Camera);

                // Only playback with tailing rebuilds a time window; other modes keep just the
                // camera, mode and pause state.
                if (VideoMode == VideoMode.PlaybackWithTailing)
                {
                    // CurrentTime holds ticks. Playback resumes at that instant inside a
                    // ten-minute window; for example, a drop at 12:00 gives 11:55 to 12:05.
                    DateTime currentTime = new DateTime(videoData.CurrentTime);
                    BeginTime = currentTime.AddMinutes(-5);
                    EndTime = currentTime.AddMinutes(5);
                    VideoTime = currentTime;
                }
            }
        }

        /// <summary>
        /// Applies the serialization data to this builder object.
        /// </summary>
        /// <param name="data">The serialization data.</param>
        protected override void ApplySerializationData(ContentSerializationData data)
        {
            // The base data is applied first so the video-specific values below override it.
            base.ApplySerializationData(data);

            var videoData = data as VideoContentSerializationData;
            if (videoData != null)
            {
                Camera = videoData.Camera;
                VideoMode = videoData.VideoMode;
                VideoTime = videoData.VideoTime;
                BeginTime = videoData.BeginTime;
                EndTime = videoData.EndTime;
                IsListening = videoData.IsListening;
                IsLooping = videoData.IsLooping;
                IsPaused = videoData.IsPaused;
                DwellTime = videoData.DwellTime;
                SelectionStart = videoData.SelectionStart;
                SelectionEnd = videoData.SelectionEnd;
                SequenceData = videoData.SequenceData;
                PtzAuxiliaryId = videoData.AuxiliaryId;
                PtzPresetId = videoData.PresetId;
                PtzPatternId = videoData.PatternId;
                PtzPresetTourId = videoData.PresetTourId;
                ViewingMode = videoData.ViewingMode;

                // An empty or zero-sized window means nothing was saved, so null is stored and no
                // window is restored.
                m_savedViewWindow = videoData.ViewWindow.IsEmpty || videoData.ViewWindow.Width == 0 || videoData.ViewWindow.Height == 0 ? null : (Rect?)videoData.ViewWindow;
                // A zoom of zero or less means no digital PTZ state was saved.
                m_savedDigitalPtzCoordinates = videoData.Zoom > 0 ? new DigitalPtzCoordinates(videoData.Pan, videoData.Tilt, videoData.Zoom) : null;
            }
        }

        #endregion
    }
}
