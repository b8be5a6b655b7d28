using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Lantedor.Codec;
using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Epsilon.Media.Common.Interfaces;
using Lantedor.Epsilon.ModuleVideo.Helpers;
using Lantedor.GWT;
using Lantedor.Media.Video.Decoding;
using Lantedor.ServiceModel.Publishing;
using Lantedor.Synergis.Common.Core.ClientServerAgreement;
using Lantedor.Synergis.Common.Core.ClientServerAgreement.Security;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Archiver.Services;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Interfaces.Utility;
using Lantedor.Synergis.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Video;
using Lantedor.Video.Surveillance.Common.Interfaces.DataModel;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.DataModel;
using Lantedor.VideoSurveillance.Resources;
using Lantedor.Workspace.Commands;
using VideoMode = Lantedor.Sentinel.Common.Config.Enumerations.VideoMode;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Represents the content of a tile whose purpose is to display video.
    /// This includes live and playback.
    /// </summary>
    public partial class VideoContent : EntityContent, IVideoContent
    {
        #region Events

        /// <summary>
        /// Occurs when Lens discovered
        /// </summary>
        public event EventHandler LensDiscovered;
        /// <summary>
        /// Occurs when the dewarped zone is changed.
        /// </summary>
        public event EventHandler<Lantedor.EventArgs<PathGeometry>> DewarpedZoneChanged;

        /// <summary>
        /// Occurs when the dewarpable zone is changed.
        /// </summary>
        public event EventHandler<Lantedor.EventArgs<EllipseGeometry>> DewarpableZoneChanged;

        /// <summary>
        /// Occurs when the dewarped position is changed.
        /// </summary>
        public event EventHandler<DigitalPtzCoordinatesChangedEventArgs> DewarpedPositionChanged;

        /// <summary>
        /// Occurs when the specific range end is reached.
        /// </summary>
        public event EventHandler SpecificRangeEndReached;

        /// <summary>
        /// Event triggered when a bookmark is added.
        /// </summary>
        public event EventHandler VideoFileBookmarkAddedEvent;

        /// <summary>
        /// Event triggered when auxiliary archive context menu is requested.
        /// </summary>
        public event EventHandler AuxiliaryRecordingContextMenuRequested;

        #endregion Events



        #region Members

        protected bool m_defaultCanAddBookmark = true;
        /// <summary>
        /// Sequence length bounds: 24 hours at most and 30 seconds at least.
        /// </summary>
        private readonly TimeSpan m_maxSequenceLength = new TimeSpan(24, 0, 0);
        private readonly TimeSpan m_minSequenceLength = new TimeSpan(0, 0, 30);
        private bool m_canDisplayVideo = true;

        #endregion Members
        #region Constructors

        /// <summary>
        /// Creates a default instance of type <see cref="Lantedor.Synergis.Tiles.Contents.VideoContent"/>.
        /// </summary>
        /// <remarks>
        /// This constructor is necessary for the workspace to be able to instantiate
        /// a default instance of this type.
        /// This constructor is protected to prevent users from creating <see cref="Lantedor.Synergis.Tiles.Contents.VideoContent"/>
        /// instances with default/unusable parameter values.
        /// </remarks>
        protected internal VideoContent()
        {
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
        }

        /// <summary>
        /// Creates a new instance of type <see cref="Lantedor.Synergis.Tiles.Contents.VideoContent"/>.
        /// </summary>
        /// <remarks>
        /// Function in Live mode by default.
        /// </remarks>
        /// <param name="cameraId">GUID of the camera whose video will be displayed.</param>
        protected internal VideoContent(Guid cameraId)
            : this(cameraId, VideoMode.Live, DateTime.UtcNow)
        {
        }

        /// <summary>
        /// Creates a new instance of type <see cref="VideoContent"/>.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="videoMode">The video mode</param>
        /// <param name="videoTime">The video time to jump to.</param>
        protected internal VideoContent(Guid camera, VideoMode videoMode, DateTime videoTime)
        {
            m_logger = GlobalLogManager.CreateInstanceLogger(this);

            Camera = camera;
            VideoMode = videoMode;
            VideoTime = videoTime;
        }

        /// <summary>
        /// Constructor called by workspace content reader.
        /// </summary>
        /// <param name="data"> The fields collection </param>
        /// <seealso cref="DependencyObject"/>
        protected internal VideoContent(FieldsCollection data)
            : base(data)
        {
            m_logger = GlobalLogManager.CreateInstanceLogger(this);

            Camera = data.GetValueOrDefault("CameraGuid", Guid.Empty);

            m_archiveSourceId = data.GetValueOrDefault("ArchiveSourceGuid", Guid.Empty);

            var time = data.GetValueOrDefault("VideoStartTime", DateTime.MinValue);
            // A saved archive source or start time means the tile was in playback, so it reopens
            // in archive mode. Otherwise the default mode is kept.
            if (m_archiveSourceId != Guid.Empty || time != DateTime.MinValue)
            {
                VideoMode = VideoMode.Archive;
                VideoTime = time;
            }
        }

        /// <summary>
        /// Constructor called from menu command.
        /// </summary>
        /// <param name="camera"> The camera object </param>
        /// <seealso cref="DependencyObject"/>
        protected internal VideoContent(IBOCamera camera)
        {
            // The camera is checked before logger creation, so a null camera throws before any
            // other initialization.
            Guard.ArgumentNotNull(camera, "camera");

            m_logger = GlobalLogManager.CreateInstanceLogger(this);

            Camera = camera.EntityGuid;
        }
        #endregion Constructors

        #region Methods
        #region Dependency property methods

        private static void OnPropertyBeginTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Each static callback forwards to the instance handler; callbacks on other object
            // types are ignored.
            var item = d as VideoContent;
            item?.OnBeginTimeChanged();
        }

        private static void OnPropertyCanAddBookmarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnCanAddBookmarkChanged();
        }

        private static void OnPropertyCanListenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnCanListenChanged();
        }

        private static void OnPropertyCanSaveAndPrintSnapshotsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnCanSaveAndPrintSnapshotsChanged();
        }

        private static void OnPropertyCanTalkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnCanTalkChanged();
        }

        private static void OnPropertyCurrentTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnCurrentTimeChanged();
        }

        private static void OnPropertyEndTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnEndTimeChanged();
        }

        private static void OnPropertyIsBlockedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnIsBlockedChanged();
        }

        private static void OnPropertyIsListeningChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnIsListeningChanged();
        }

        private static void OnPropertyIsLoopingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnIsLoopingChanged();
        }

        private static void OnPropertyIsTalkingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnIsTalkingChanged();
        }

        private static void OnPropertyPlaybackSpeedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnPlaybackSpeedChanged();
        }

        private static void OnPropertyPlaybackSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnPlaybackSourceChanged();
        }

        private static void OnPropertyPtzLockOwnerChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var item = sender as VideoContent;
            item?.OnPtzLockOwnerChanged();
        }

        private static void OnPropertyRunningStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnRunningStateChanged();
        }

        private static void OnPropertySelectionEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnSelectionEndChanged();
        }

        private static void OnPropertySelectionStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnSelectionStartChanged();
        }

        private static void OnPropertyStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnStateChanged();
        }

        private static void OnPropertyStreamUsageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnStreamUsageChanged();
        }

        private static void OnPropertySynchronizeVideoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnSynchronizeVideoChanged();
        }

        private static void OnPropertyVideoModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnVideoModeChanged();
        }

        private static void OnPropertyDimensionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnVideoDimensionChanged();
        }

        private static void OnPropertyVideoTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnVideoTimeChanged();
        }

        private static void OnPropertyViewWindowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnViewWindowChanged();
        }

        private static void OnPropertyTailingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnTailingChanged();
        }

        private static void OnPropertyPtzChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnPtzChanged();
        }

        private static void OnPropertyOverlayDisplayModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnOverlayDisplayModeChanged();
        }

        private static void OnPropertyDigitalZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnDigitalZoomChanged();
        }


        private static void OnPropertyDigitalPtzChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnDigitalPtzChanged();
        }

        private static void OnPropertyViewingModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as VideoContent;
            item?.OnViewModeChanged();
        }

        #endregion Dependency property methods

        #region OnPropertyChanged

        /// <summary>
        /// Called when the property BeginTime has changed.
        /// </summary>
        protected void OnBeginTimeChanged()
        {
        }

        /// <summary>
        /// Called when the property CanAddBookmark has changed.
        /// </summary>
        protected virtual void OnCanAddBookmarkChanged()
        {
            m_logger.TraceDebug("Can add bookmark changed");
            Workspace?.CommandManager.InvalidateCommand(WorkspaceCommands.AddBookmark, this);
        }

        /// <summary>
        /// Occurs when the property CanSaveAndPrintSnapshots is changed.
        /// </summary>
        protected virtual void OnCanSaveAndPrintSnapshotsChanged()
        {
            m_logger.TraceDebug("Can save and print snapshots changed");
            Workspace?.CommandManager.InvalidateCommand(WorkspaceCommands.SaveSnapshot, this);
            Workspace?.CommandManager.InvalidateCommand(WorkspaceCommands.PrintSnapshot, this);
        }

        /// <summary>
        /// Called when CurrentTime is changed.
        /// </summary>
        protected void OnCurrentTimeChanged()
        {
            if (m_bSuspendEvents) //prevent anything to be done when data transmitted from master
                return;
            if (CurrentTimeChanged != null)
                CurrentTimeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the property EndTime has changed.
        /// </summary>
        protected void OnEndTimeChanged()
        {
        }

        /// <summary>
        /// Occurs when IsBlocked property is changed.
        /// </summary>
        protected void OnIsBlockedChanged()
        {
            m_logger.TraceDebug("Is blocked changed");
            if (IsBlockedChanged != null)
                IsBlockedChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the property IsListening has changed.
        /// </summary>
        protected void OnIsListeningChanged()
        {
            m_logger.TraceDebug("Is listening changed");
            Workspace?.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleListen, this);
            IsListeningChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the loop state has changed.
        /// </summary>
        protected void OnIsLoopingChanged()
        {
            if (m_bSuspendEvents) //prevent anything to be done when data transmitted from master
                return;

            m_logger.TraceDebug("Is looping changed to {0}", IsLooping);
            // Leaving loop mode clears the stored selection fields so a saved tile does not
            // restore a stale loop range.
            if (!IsLooping)
            {
                EnsureFieldValue("SelectionStartTime", DateTime.MinValue);
                EnsureFieldValue("SelectionEndTime", DateTime.MinValue);
            }

            IsLoopingChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the property IsTalking has changed.
        /// </summary>
        protected void OnIsTalkingChanged()
        {
            m_logger.TraceDebug("Is talking changed");
            // Workspace is dereferenced without a null check here, unlike the other handlers.
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleTalk, this);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.StartTalk, this);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.StopTalk, this);
            if (IsTalkingChanged != null)
                IsTalkingChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when PlaybackSpeedChanged is changed.
        /// </summary>
        protected void OnPlaybackSpeedChanged()
        {
            if (m_bSuspendEvents) //prevent anything to be done when data transmitted from master
                return;
            m_logger.TraceDebug("Playback speed changed");

            PlaybackSpeedChanged?.Invoke(this, EventArgs.Empty);

            Workspace?.CommandManager?.InvalidateCommand(WorkspaceCommands.ToggleListen, this);
            // Slow motion is allowed when smooth reverse is supported or playback is not
            // rewinding.
            IsSlowMotionAllowed = IsSmoothReverseSupported || !IsRewind;
        }

        /// <summary>
        /// Called when PlaybackSource is changed.
        /// </summary>
        protected void OnPlaybackSourceChanged()
        {
            m_logger.TraceDebug("Playback source changed");
            // The stored archive source is cleared to Guid.Empty when there is no playback source.
            EnsureFieldValue("ArchiveSourceGuid", PlaybackSource == null ? Guid.Empty : PlaybackSource.ArchiveSourceOwner);
            if (PlaybackSourceChanged != null)
                PlaybackSourceChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the running state has changed.
        /// </summary>
        protected virtual void OnRunningStateChanged()
        {
            m_logger.TraceDebug("Running state changed");
            RefreshActions();
            RunningStateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the selection has changed.
        /// </summary>
        protected void OnSelectionChanged()
        {
            m_logger.TraceDebug("Selection changed");
            if (m_bSuspendEvents) //prevent anything to be done when data transmitted from master
                return;

            // Loop availability depends on the selection, so the loop command is re-evaluated.
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleLoop, this);

            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the property SelectionEnd has changed.
        /// </summary>
        protected void OnSelectionEndChanged()
        {
            m_logger.TraceDebug("Selection end changed");
            if (m_bSuspendEvents) //Causes problem when loading favoriteStream, prevent anything to be done when data transmitted from master
                return;

            if (SelectionEndChanged != null)
                SelectionEndChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the property SelectionStart has changed.
        /// </summary>
        protected void OnSelectionStartChanged()
        {
            m_logger.TraceDebug("Selection start changed");
            if (m_bSuspendEvents) //prevent anything to be done when data transmitted from master
                return;

            if (SelectionStartChanged != null)
                SelectionStartChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the state has changed.
        /// </summary>
        protected void OnStateChanged()
        {
            m_logger.TraceDebug("State changed to {0}", State);

            // IsPaused is updated before the suspend check so it follows the state even while data
            // comes from the master. States not listed leave IsPaused unchanged.
            switch (State)
            {
                case VideoState.Paused:
                    IsPaused = true;
                    break;
                case VideoState.Connecting:
                case VideoState.WaitForTime:
                case VideoState.Closed:
                    IsPaused = false;
                    break;
            }

            // Events and action refresh are skipped while events are suspended, but the IsPaused
            // update above still happens.
            if (m_bSuspendEvents) //prevent anything to be done when data transmitted from master
                return;

            StateChanged?.Invoke(this, EventArgs.Empty);
            RefreshActions();
        }

        /// <summary>
        /// Occurs when the StreamUsage property is changed.
        /// </summary>
        protected void OnStreamUsageChanged()
        {
            m_logger.TraceDebug("Stream usage changed");
            StreamUsageChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the property SynchronizeVideo has changed.
        /// </summary>
        protected void OnSynchronizeVideoChanged()
        {
            m_logger.TraceDebug("Synchronize video changed");
            SynchronizeVideoChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the VideoMode property has changed.
        /// </summary>
        protected void OnVideoModeChanged()
        {
            m_logger.TraceDebug("Video mode changed");
            RefreshActions();
            if (Workspace != null)
            {
                var mgr = Workspace.CommandManager;
                mgr.InvalidateCommand(WorkspaceCommands.InstantReplay, this);
                mgr.InvalidateCommand(WorkspaceCommands.PtzGoToPreset, this);
                mgr.InvalidateCommand(WorkspaceCommands.PtzHome, this);
                mgr.InvalidateCommand(WorkspaceCommands.PtzFlip, this);
                mgr.InvalidateCommand(WorkspaceCommands.PtzLock, this);
                mgr.InvalidateCommand(WorkspaceCommands.PtzMenuOk, this);
                mgr.InvalidateCommand(WorkspaceCommands.PtzFocusNear, this);
                mgr.InvalidateCommand(WorkspaceCommands.PtzFocusFar, this);
                mgr.InvalidateCommand(WorkspaceCommands.PtzIrisOpen, this);
                mgr.InvalidateCommand(WorkspaceCommands.PtzIrisClose, this);
                mgr.InvalidateCommand(WorkspaceCommands.ToggleLoop, this);
                // Changing the video mode stops tile cycling and refreshes the page tile context.
                mgr.ExecuteCommand(WorkspaceCommands.StopCycling);

                var pageService = Workspace.Services.Get<IPageService>();
                pageService?.UpdateCurrentTileContext();
            }

            VideoModeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when the video dimension changes.
        /// </summary>
        protected void OnVideoDimensionChanged()
        {
            m_logger.TraceDebug("Video dimension changed");
            if (StreamDimensionChanged != null)
            {
                // The flag stays set only while StreamDimensionChanged handlers run, so a view
                // window change raised from inside them reports false to its listeners.
                m_isDuringStreamDimensionChanged = true;
                StreamDimensionChanged(this, EventArgs.Empty);
                m_isDuringStreamDimensionChanged = false;
            }
        }

        /// <summary>
        /// Called when the VideoTime property has changed.
        /// </summary>
        protected void OnVideoTimeChanged()
        {
            if (m_bSuspendEvents) //prevent anything to be done when data transmitted from master
                return;

            if (VideoTimeChanged != null)
                VideoTimeChanged(this, m_generationChanged);
        }

        /// <summary>
        /// Called when the ViewMode property has changed.
        /// </summary>
        public void OnViewModeChanged()
        {
            m_logger.TraceDebug("View mode changed");

            if (VideoLens?.Configuration != null)
            {
                // Both checks and the lens configuration check must pass; otherwise the zoom flags
                // keep their previous values.
                if (RenderingDimension.Width >= 0 && RenderingDimension.Height >= 0)
                {
                    var lensConfig = VideoLens.Configuration as LensConfiguration;
                    var lensProperties = VideoDewarperManager.Instance.GetLensProperties(VideoLens);
                    if (lensProperties != null && lensProperties.UseDigitalPtzView)
                    {
                        // DigitalPtzCoordinates is created on demand so the zoom can be set the
                        // first time a digital PTZ view is used.
                        if (DigitalPtzCoordinates == null)
                            DigitalPtzCoordinates = new DigitalPtzCoordinates();

                        // When the lens can zoom in this viewing mode the digital PTZ zoom is
                        // reset to 0, otherwise it is set to 1.
                        var reset = lensProperties.CanZoom(ViewingMode);
                        DigitalPtzCoordinates.Zoom = reset ? 0 : 1;
                    }
                    // We don't process the view window if no zoom box is available for this configuration.
                    else if (lensConfig != null && !lensConfig.IsFixedZoom(ViewingMode))
                        ViewWindow = ZeroRect;
                }
            }


            // OnViewWindowChanged is always called, even without a lens, so the digital zoom
            // state, command and event are refreshed after every view mode change.
            OnViewWindowChanged();
        }

        /// <summary>
        /// Occurs when the view window changes.
        /// </summary>
        public void OnViewWindowChanged()
        {
            m_logger.TraceDebug("View window changed");

            if (VideoLens?.Configuration != null)
            {
                if (RenderingDimension.Width >= 0 && RenderingDimension.Height >= 0)
                {
                    // A digital PTZ view takes its zoom rules from the dewarper lens properties,
                    // while other views use the lens configuration.
                    if (IsDigitalPtz)
                    {
                        var currentProps = VideoDewarperManager.Instance.GetLensProperties(VideoLens);
                        if (currentProps != null)
                        {
                            IsFixedZoom = !currentProps.CanZoom(ViewingMode);
                            IsFixedZoomManipulationAllowed = currentProps.CanMove(ViewingMode);
                        }

                    }
                    else
                    {
                        var lensConfig = VideoLens.Configuration as LensConfiguration;
                        if (lensConfig != null)
                        {
                            IsFixedZoom = lensConfig.IsFixedZoom(ViewingMode);
                            // Manipulation is always allowed when the zoom is not fixed; with a
                            // fixed zoom it depends on the hand-grip setting for the viewing mode.
                            IsFixedZoomManipulationAllowed = !IsFixedZoom || lensConfig.EnableHandGripInFixedZoom(ViewingMode);
                            if (IsFixedZoom)
                            {
                                var zoomFactor = IsFixedZoomManipulationAllowed ? lensConfig.GetFixedZoomFactor(ViewingMode) : 1.0;

                                // With a fixed zoom the view window is the rendered size divided
                                // by the zoom factor; at 1920x1080 and a factor of 2 it becomes
                                // 960x540 from the origin. When hand-grip manipulation is off, the
                                // factor is forced to 1.0 so the whole frame is shown.
                                var newViewWindow = new Rect(0, 0, RenderingDimension.Width / zoomFactor, RenderingDimension.Height / zoomFactor);
                                // A change of one pixel or less is ignored so rounding alone does
                                // not reassign ViewWindow and raise another view window change.
                                if (Math.Abs(newViewWindow.Width - ViewWindow.Width) > 1 || Math.Abs(newViewWindow.Height - ViewWindow.Height) > 1)
                                    ViewWindow = newViewWindow;
                            }
                        }
                    }
                }
            }

            // Digital zoom counts as active when a non-zero, non-empty view window is set or the
            // digital PTZ zoom is above zero, but a fixed-zoom view is never reported as active,
            // since the user cannot change that zoom.
            IsDigitalZoomActive = (!ViewWindow.Equals(ZeroRect) && !ViewWindow.Equals(Rect.Empty) || DigitalPtzCoordinates != null && DigitalPtzCoordinates.Zoom > 0) && !IsFixedZoom;
            if (Workspace != null && Workspace.CommandManager[WorkspaceCommands.ToggleDigitalZoom] != null)
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleDigitalZoom, this);


            // The argument is false only when this change was raised during a stream dimension
            // change.
            ViewWindowChanged?.Invoke(this, new ViewWindowChangedEventArgs(!m_isDuringStreamDimensionChanged));
        }

        /// <summary>
        /// Occurs when the Tailing property has changed.
        /// </summary>
        protected void OnTailingChanged()
        {
            m_logger.TraceDebug("Tailing changed");
            TailingChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when the PtzChanged property has changed.
        /// </summary>
        protected void OnPtzChanged()
        {
            m_logger.TraceDebug("Ptz changed");
            PtzChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when the OverlayDisplayMode property has changed.
        /// </summary>
        protected void OnOverlayDisplayModeChanged()
        {
            m_logger.TraceDebug("Overlay display mode changed");
            OverlayDisplayModeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when the DigitalZoom property has changed.
        /// </summary>
        protected void OnDigitalZoomChanged()
        {
            m_logger.TraceDebug("Digital zoom changed");
            DigitalZoomChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when DigitalPtz has changed
        /// </summary>
        protected void OnDigitalPtzChanged()
        {
            DigitalPtzChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when the zoom has changed.
        /// </summary>
        protected void OnZoomChanged()
        {
            m_logger.TraceDebug("Zoom changed");
            ZoomChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion OnPropertyChanged

        #endregion

        #region Commands


        private void OnAddBookmarkCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // In live mode a bookmark needs the video to be running. In archive mode it needs the
            // video state to count as started.
            var isVideoStarted = VideoMode == VideoMode.Live && IsRunning
                || VideoMode == VideoMode.Archive && VideoStateHelper.IsVideoStarted(State);

            // Bookmarks also depend on CanAddBookmark, whose changes invalidate this command.
            args.CanExecute = isVideoStarted && CanAddBookmark;
            args.Handled = true;
        }

        private void OnAddBookmarkCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Add bookmark command executed");
            AddBookmark();
            args.Handled = true;
        }


        private void OnBillonneMoiCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // The command is enabled only when CapsLock is on and NumLock is off. If that test
            // fails, the arguments are left unhandled so other handlers can evaluate the command.
            if (((WindowsAPI.GetKeyState(0x14) & 65535) != 0) && ((WindowsAPI.GetKeyState(0x90) & 65535) == 0))
            {
                // If the CapsLock is ON and the NumLOck is OFF we'll apply the command
                args.CanExecute = true;
                args.Handled = true;
            }
        }

        private void OnBillonneMoiCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_logger.TraceDebug("Billonne moi command executed");

            TriggerEasterEgg();
            args.Handled = true;
        }

        private void OnBlockVideoCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            var camera = Proxy.EntityManager.GetEntity<IBOCamera>(Camera);
            // Blocking requires a viewer that supports it and a native camera. A camera missing
            // from the entity manager disables the command.
            var isBlockIpCameraSupported = VideoViewer != null && VideoViewer.CanBlockUnblockCamera && camera != null && camera.IsNative;

            // The privilege is checked against this content's entity, not the camera entity.
            args.CanExecute = isBlockIpCameraSupported && Workspace.Privileges.HasPrivilege(EntityGuid, Privilege.BlockUnblockVideo);
            args.Handled = true;
        }

        #endregion
    }
}
