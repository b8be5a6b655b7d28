using Lantedor.Epsilon.ModuleVideo.Services;
using Lantedor.Media.Events;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Video;
using Lantedor.Synergis.Common.Interfaces.Video.EventArgs;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Workspace;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using MotionMapEventArgs = Lantedor.Sentinel.Common.Interfaces.Video.MotionMapEventArgs;

namespace Lantedor.Epsilon.ModuleVideo.Video
{
    public partial class VideoMotion : System.Windows.Controls.UserControl, IVideoMotion, IWorkspaceExtension, IDisposable
    {
        /// <summary>
        /// Read-only view of a mask's grid size and bit values, handed out through the Mask
        /// property.
        /// </summary>
        private class MotionMask : IMotionMask
        {
            public int Height
            {
                get;
                private set;
            }

            public System.Collections.BitArray Values
            {
                get;
                private set;
            }

            public int Width
            {
                get;
                private set;
            }

            public MotionMask(int width, int height, System.Collections.BitArray values)
            {
                Width = width;
                Height = height;
                Values = values;
            }
        }

        #region Members

        /// <summary>
        /// The camera object
        /// </summary>
        private IBOCamera m_camera;

        /// <summary>
        /// The external mask
        /// </summary>
        private MotionMap m_externalMask;

        /// <summary>
        /// The internal mask
        /// </summary>
        private MotionMap m_internalMask;

        /// <summary>
        /// True if the mask fill is inverted (right button drag).
        /// </summary>
        private bool m_isInverted;

        /// <summary>
        /// Last index selected, used to complete drawing of previous index if mouse move is too fast
        /// </summary>
        private int m_lastIndexSelected;

        /// <summary>
        /// (MotionDetectionZone: MotionBlockCount)
        /// </summary>
        private IDictionary<IMotionDetectionZone, int> m_motionDetectionZones;

        /// <summary>
        /// Zones that have detected motion
        /// </summary>
        private IList<IMotionDetectionZone> m_motionOnZones;

        /// <summary>
        /// Last MotionDetection map
        /// </summary>
        private MotionMap m_previousMotionMap;

        /// <summary>
        /// Used to copy the right motion map
        /// </summary>
        private System.Collections.BitArray m_rectangleDrawing;

        /// <summary>
        /// Skip an iteration of motion map. Used to avoid multithreaded problem, while processing a motion map, ignore all the other ones
        /// </summary>
        private bool m_skipMotionMap;

        /// <summary>
        /// A grace delay to start the video after a seek command (on the timeline while in search mode)
        /// </summary>
        private DateTime m_startSeekTime;

        /// <summary>
        /// The video viewer state
        /// </summary>
        private VideoState m_videoState;

        /// <summary>
        /// The video viewer
        /// </summary>
        private IVideoViewer m_videoViewer;

        private bool m_alwaysHideMotionMask;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether to display the motion mask.
        /// </summary>
        public bool AlwaysHideMotionMask
        {
            get => m_alwaysHideMotionMask;
            set
            {
                m_alwaysHideMotionMask = value;
                UpdateMotionMaskVisibility();
            }
        }

        /// <summary>
        /// True if we support irregular shapes.
        /// </summary>
        public bool AreIrregularShapesSupported { get; set; }

        /// <summary>
        /// Represents the consecutive frames used for motion on/off on threshold
        /// </summary>
        public int ConsecutiveFrames { get; set; }

        /// <summary>
        /// Gets or sets the drawing mode value (Draw, Erase or none).
        /// </summary>
        public VideoMotionDrawingMode DrawingMode { get; set; }

        /// <summary>
        /// Gets or sets whether if we are editing the motion mask.
        /// </summary>
        public bool IsEditing { get; set; }

        /// <summary>
        /// Gets or sets whether we are in learning mode (fill motion mask on motion detection).
        /// </summary>
        public bool IsLearningMode { get; set; }

        /// <summary>
        /// Gets whether if we are detecting motion.
        /// </summary>
        public bool IsMotionDetectionEnabled =>
            this.m_videoViewer != null && this.m_videoViewer.IsMotionDetectionEnabled;

        /// <summary>
        /// Gets or sets whether if we are in test mode (highlight the real motion in the motion mask layer).
        /// </summary>
        public bool IsMotionTestMode { get; set; }

        /// <summary>
        /// Gets or sets whether if we are in motion view mode (no motion mask, only pure motion is shown).
        /// </summary>
        public bool IsMotionViewMode { get; set; }

        /// <summary>
        /// Gets or sets whether if the video is ready.
        /// </summary>
        public bool IsVideoReady { get; set; }

        /// <summary>
        /// Gets the mask associated with the video.
        /// </summary>
        public IMotionMask Mask => this.m_internalMask == null ? null : (IMotionMask)new MotionMask(this.m_internalMask.Width, this.m_internalMask.Height, this.m_internalMask.Values);

        /// <summary>
        /// Gets the video viewer.
        /// </summary>
        public IVideoViewer VideoViewer => this.m_videoViewer;

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        /// <value>
        /// The workspace.
        /// </value>
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>
        /// True if we can interact with the motion mask.
        /// </summary>
        public bool CanDraw => this.IsVideoReady && this.IsCreated;

        /// <summary>
        /// True if the motion mask is created.
        /// </summary>
        private bool IsCreated { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a new video frame is received.
        /// </summary>
        public event EventHandler<EventArgs> FrameReceived;

        /// <summary>
        /// Occurs when a motion detection occurs.
        /// </summary>
        public event EventHandler<MotionDetectedEventArgs> MotionDetected;

        /// <summary>
        /// Occurs when the motion mask change.
        /// </summary>
        public event EventHandler<MotionMaskChangedEventArgs> MotionMaskChanged;

        /// <summary>
        /// Occurs when a the playback sequence list is retrieved from the archiver.
        /// </summary>
        public event EventHandler<EventArgs> PlaybackSequenceListRetreived;

        /// <summary>
        /// Occurs when the video is done or when the video stops.
        /// </summary>
        public event EventHandler<EventArgs> VideoPlaybackStateChanged;

        /// <summary>
        /// Occurs when the video ready state change.
        /// </summary>
        public event EventHandler<EventArgs> VideoReadyChanged;

        public VideoMotion()
        {
            this.InitializeComponent();
            this.LoadVideoPlugin();
            this.DrawingMode = VideoMotionDrawingMode.None;
            this.m_isDragging = false;

            IsCreated = IsVideoReady = false;

            this.SubscribeVideoViewerEvents();
            this.SubscribeVisualMotionMap();
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.UnsubscribeVisualMotionMap();
                if (this.m_visualMotionMap != null)
                {
                    this.m_visualMotionMap.Dispose();
                    this.m_visualMotionMap = null;
                }

                this.UnsubscribeVideoViewerEvents();
                if (this.m_videoViewer != null)
                {
                    m_videoViewer.Stop();
                    ((IDisposable)this.m_videoViewer).Dispose();
                    this.m_videoViewer = null;
                }

                if (m_motionDetectionZones != null)
                {
                    m_motionDetectionZones.Clear();
                    m_motionDetectionZones = null;
                }

                if (m_motionOnZones != null)
                {
                    m_motionOnZones.Clear();
                    m_motionOnZones = null;
                }

                m_externalMask = null;
                m_internalMask = null;
                m_previousMotionMap = null;
                m_rectangleDrawing = null;
            }
        }
        #endregion

        #region Events Handler

        /// <summary>
        /// Called when motion is detected.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Lantedor.Sentinel.Common.Interfaces.Video.MotionMapEventArgs"/> instance containing the event data.</param>
        private void OnMotionDetected(object sender, MotionMapEventArgs e)
        {
            //If previous iteration is still drawing, skip this one
            if (m_skipMotionMap || m_internalMask == null || !IsMotionDetectionEnabled)
            {
                return;
            }

            if (m_motionOnZones == null)
            {
                return;
            }
            var motionMap = e.MotionMap as MotionMap;
            if (motionMap == null)
            {
                return;
            }

            //Error? We skip the whole analysis
            if (motionMap.Error != MotionDetectionError.None)
            {
                return;
            }

            //Empty it out
            if (m_previousMotionMap != null &&              //We shoud have a motion map
                    motionMap.TotalMotionBlockCount == 0 && //It should not contain any motion
                    motionMap.Equals(m_previousMotionMap))  //It should be identical to the previous one
            {
                Action action = (Action)(() =>
                {
                    if (this.m_internalMask != null && this.MotionDetected != null)
                    {
                        this.MotionDetected(this, new MotionDetectedEventArgs(new System.Collections.BitArray(m_internalMask.Width * m_internalMask.Height), new Dictionary<IMotionDetectionZone, int>(), new List<IMotionDetectionZone>(), 0));
                    }
                });
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
            }

            // The flag is set before the try so that the finally block always clears it, even if
            // conversion or drawing throws. Without that, one failure would stop all later maps
            // from being processed.
            m_skipMotionMap = true;   //flag to avoid iteration

            try
            {
                // The detector's map is resampled to the mask grid so that block i refers to the
                // same cell in both. For example, on a 44x30 grid, i = 90 is x = 90 % 44 = 2 and y
                // = 90 / 44 = 2.
                MotionMap internalMotionMap = new MotionMap();
                internalMotionMap.SetMapDimensions(this.m_internalMask.Width, this.m_internalMask.Height);
                VideoService.ConverMotionMap(motionMap, ref internalMotionMap);

                int motionCount = 0;
                System.Collections.BitArray motionBlocks = new System.Collections.BitArray(internalMotionMap.TotalBlockCount);
                for (int i = 0; i < internalMotionMap.TotalBlockCount; i++)
                {
                    // Update motion mask based on motion detection
                    if (m_internalMask.Values.Get(i) || this.IsMotionViewMode == true)
                    {
                        if (internalMotionMap.IsMotion(i % internalMotionMap.Width, i / internalMotionMap.Width) == true)
                        {
                            // Learning mode removes moving blocks from the mask so that areas with
                            // constant motion end up excluded. Each removal lowers motionCount, so
                            // in this mode the count is zero or negative and no block is flagged
                            // in motionBlocks.
                            if (this.IsLearningMode == true)
                            {
                                // The for-loop variable is shared by every lambda created in the
                                // loop. Copying it here makes each posted action clear its own
                                // block and not whatever value i holds when the action runs.
                                int index = i;
                                Action action = (Action)(() =>
                                {
                                    if (this.m_internalMask != null)
                                    {
                                        // Dispose can null the mask between the null check and the
                                        // call. The exception is swallowed only in that case and
                                        // rethrown if the mask still exists.
                                        try
                                        {
                                            this.m_internalMask.SetMotion(index, false);
                                        }
                                        catch (NullReferenceException)
                                        {
                                            if (this.m_internalMask != null)
                                            {
                                                throw;
                                            }
                                        }
                                    }
                                });
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);

                                motionCount--;
                            }
                            else
                            {
                                motionBlocks.Set(i, true);
                                motionCount++;
                            }
                        }
                    }
                }

                // This stays empty unless test mode fills it. In the other modes, listeners
                // receive no per-zone counts.
                IDictionary<IMotionDetectionZone, int> zoneMotionBlockCount = new Dictionary<IMotionDetectionZone, int>();

                // Force motion mask update
                if (this.IsLearningMode == true && this.m_visualMotionMap != null)
                {
                    Action action = (Action)(() =>
                    {
                        if (this.m_internalMask != null)
                        {
                            try
                            {
                                this.OnMotionMaskChanged(this.m_internalMask.TotalMotionBlockCount);
                            }
                            catch (NullReferenceException)
                            {
                                if (this.m_internalMask != null)
                                {
                                    throw;
                                }
                            }
                        }
                    });
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
                }
                else if (this.IsMotionTestMode == true && this.m_visualMotionMap != null)
                {
                    // In test mode, zone hysteresis decides which blocks are shown as "motion on".
                    // GetMotionOnMap also updates the on/off state of each zone.
                    System.Collections.BitArray motionOnBlocks = new System.Collections.BitArray(motionBlocks.Length);
                    this.GetMotionOnMap(motionBlocks, ref motionOnBlocks, ref zoneMotionBlockCount);

                    this.DrawMotion(this.m_internalMask.Values, motionBlocks, motionOnBlocks);
                }
                else if (this.IsMotionViewMode == true && this.m_visualMotionMap != null)
                {
                    this.DrawMotion(motionBlocks, motionBlocks);
                }

                //Save last iteration
                m_previousMotionMap = motionMap;

                // No motion is reported while learning, because that mode edits the mask instead
                // of detecting.
                if (this.IsLearningMode == false && this.IsMotionDetectionEnabled == true)
                {
                    IList<IMotionDetectionZone> motionOnZones = this.m_motionOnZones == null ? null : new List<IMotionDetectionZone>(this.m_motionOnZones);
                    Action action = (Action)(() =>
                    {
                        if (this.MotionDetected != null)
                        {
                            try
                            {
                                // Notify that motion occurs
                                if (this.m_motionOnZones != null)
                                {
                                    // motionBlocks and zoneMotionBlockCount are new objects on
                                    // each call, so the queued action can pass them to listeners
                                    // without a later map overwriting them.
                                    this.MotionDetected(this, new MotionDetectedEventArgs(motionBlocks, zoneMotionBlockCount, motionOnZones, motionCount));
                                }
                            }
                            catch (NullReferenceException)
                            {
                                if (this.MotionDetected != null)
                                {
                                    throw;
                                }
                            }
                        }
                    });
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
                }
            }
            finally
            {
                m_skipMotionMap = false;   //Reset flag to allow iteration
            }
        }

        /// <summary>
        /// Handler called when the motion mask changes.
        /// </summary>
        /// <param name="blockCount">The block count.</param>
        private void OnMotionMaskChanged(int blockCount)
        {
            // Redraws the whole mask, then reports its new count of set blocks.
            if (this.m_visualMotionMap != null)
                this.m_visualMotionMap.DrawMotion(this.m_internalMask.Values);

            // Notify that the motion mask changed
            if (this.MotionMaskChanged != null)
            {
                this.MotionMaskChanged(this, new MotionMaskChangedEventArgs(blockCount));
            }
        }

        /// <summary>
        /// On Video MotionHost SizeChanged, update motion mask.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.SizeChangedEventArgs"/> instance containing the event data.</param>
        private void OnVideoMotionHostSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateMotionMask();
        }

        /// <summary>
        /// Called on new frame received.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnFrameReceived(object sender, EventArgs e)
        {
            if (this.FrameReceived != null)
            {
                this.FrameReceived(sender, e);
            }
        }

        /// <summary>
        /// On video viewer playback sequence list retrieved, seek.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnVideoViewerPlaybackSequenceListRetrieved(object sender, EventArgs e)
        {
            // Once the archiver has returned the sequence list, the viewer can seek to the start
            // time stored by OpenSequence.
            m_videoViewer.Seek(m_startSeekTime);
            if (this.PlaybackSequenceListRetreived != null)
            {
                this.PlaybackSequenceListRetreived(sender, e);
            }
        }

        /// <summary>
        /// Called when video viewer state changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnVideoViewerStateChanged(object sender, EventArgs e)
        {
            if (this.VideoPlaybackStateChanged != null)
            {
                this.VideoPlaybackStateChanged(sender, e);
            }
            // The ready state is computed first because the visibility rule below depends on it.
            this.UpdateVideoReadyState();
            this.UpdateMotionMaskVisibility();
        }

        /// <summary>
        /// Called when video viewer video dimension refreshed, update motion mask.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnVideoViewerVideoDimensionRefreshed(object sender, EventArgs e)
        {
            UpdateMotionMask();
        }

        /// <summary>
        /// On Visual Motion Map have left clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void OnVisualMotionMapMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Drawing needs a ready video, a created mask, edit mode and a drawing mode. If any
            // one is missing, the press is ignored and no drag starts.
            if (this.CanDraw == false || this.IsEditing == false || this.DrawingMode == VideoMotionDrawingMode.None)
            {
                return;
            }

            // Without irregular shape support, each new stroke replaces the previous shape, so the
            // mask is cleared first.
            if (this.AreIrregularShapesSupported == false)
            {
                this.ClearMask();
            }

            m_isDragging = true;
            // Left button draws set blocks. The right-button handler uses the same path with the
            // effect reversed.
            m_isInverted = false;

            int index = m_visualMotionMap.GetIndex(e) ;
            this.StartDrawing(index);
        }

        /// <summary>
        /// On Visual Motion Map left button released.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void OnVisualMotionMapMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            StopDrawing();
        }

        /// <summary>
        /// On Visual Motion Map mouse move, if on left button is down, it draws on the mask.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void OnVisualMotionMapMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_isDragging)
            {
                Point position = e.GetPosition(m_visualMotionMap);
                // Positions on or past the edge of the map are ignored, so GetIndex only sees
                // points inside the grid.
                if (position.X <= 0 || position.X >= m_visualMotionMap.ActualWidth || position.Y <= 0 || position.Y >= m_visualMotionMap.ActualHeight)
                {
                    // The mouse is outside the allowed range, we don't update
                    return;
                }

                int index = m_visualMotionMap.GetIndex(e);

                //we only update if we have a new position and the position is correct
                if (m_lastIndexSelected == index || index < 0)
                {
                    return;
                }
                m_lastIndexSelected = index;

                //update value according to drawing mode
                switch (DrawingMode)
                {
                case VideoMotionDrawingMode.Rectangle:
                    // The rectangle is rebuilt from the anchor cell to the current cell on every
                    // move. It is only a preview until the button is released.
                    SelectMotionBlocksBetweenPoints();
                    break;
                case VideoMotionDrawingMode.Draw:
                    SetMotionBlock(index);
                    break;
                case VideoMotionDrawingMode.Erase:
                    // Erase clears blocks, or sets them when the right button (m_isInverted) is in
                    // use.
                    ResetMotionBlock(index);
                    break;
                }
            }
        }

        /// <summary>
        /// On Visual Motion Map right buttun down, start draw.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void OnVisualMotionMapMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.CanDraw == false || this.IsEditing == false || this.DrawingMode == VideoMotionDrawingMode.None)
            {
                return;
            }

            if (this.AreIrregularShapesSupported == false)
            {
                this.ClearMask();
            }

            m_isDragging = true;
            // The right button inverts the action: Draw clears, Erase sets, and Rectangle clears
            // its area.
            m_isInverted = true;

            int index = m_visualMotionMap.GetIndex(e);
            this.StartDrawing(index);
        }

        /// <summary>
        /// On Visual Motion Map right button released.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void OnVisualMotionMapMouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            StopDrawing();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Clears the motion mask.
        /// </summary>
        public void ClearMask()
        {
            // Does nothing outside edit mode or before the mask exists, so playback cannot wipe
            // the mask.
            if (this.CanDraw == false || this.IsEditing == false)
            {
                return;
            }

            if (m_internalMask == null)
            {
                return;
            }

            this.m_internalMask.SetAll(false);
            this.OnMotionMaskChanged(this.m_internalMask.TotalMotionBlockCount);
        }

        /// <summary>
        /// Closes the sequence.
        /// </summary>
        public void CloseSequence()
        {
            ClearMask();
            if (this.m_videoViewer != null)
            {
                this.m_videoViewer.Stop();
            }
        }

        /// <summary>
        /// Fills the motion mask.
        /// </summary>
        public void FillMask()
        {
            if (this.CanDraw == false || this.IsEditing == false)
            {
                return;
            }

            // Sets every block and then notifies listeners.
            this.m_internalMask.SetAll(true);
            this.OnMotionMaskChanged(this.m_internalMask.TotalMotionBlockCount);
        }

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            this.Workspace = (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace;

            if (this.m_videoViewer != null)
            {
                ((IWorkspaceExtension)this.m_videoViewer).Initialize(workspace);
            }
        }

        /// <summary>
        /// Iniitalize the video sequence
        /// </summary>
        /// <param name="camera">The data camera object.</param>
        public void InitializeVideo(IBOCamera camera)
        {
            this.m_camera = camera;
            // Always opens the live stream. Playback is reached through OpenSequence.
            this.m_videoViewer.InitializeVideo(this.m_camera, StreamUsage.Live, false, false);
        }

        /// <summary>
        /// Inverts the motion mask.
        /// </summary>
        public void InvertMask()
        {
            if (this.CanDraw == false || this.IsEditing == false)
            {
                return;
            }

            // Flips every block one at a time, then raises a single change notification for the
            // whole inversion.
            for (int i = 0; i < this.m_internalMask.TotalBlockCount; i++)
            {
                this.m_internalMask.SetMotion(i, !this.m_internalMask.Values.Get(i));
            }

            this.OnMotionMaskChanged(this.m_internalMask.TotalMotionBlockCount);
        }

        /// <summary>
        /// Opens a sequence in playback mode.
        /// </summary>
        /// <param name="dateStartTime">The date start time.</param>
        /// <param name="dateStopTime">The date stop time.</param>
        public void OpenSequence(DateTime dateStartTime, DateTime dateStopTime)
        {
            if (m_videoViewer != null)
            {
                // The start time is kept so that OnVideoViewerPlaybackSequenceListRetrieved can
                // seek to it once the sequence list arrives.
                m_startSeekTime = dateStartTime;
                this.m_videoViewer.SetTimelineRange(dateStartTime, dateStopTime);
            }
        }

        /// <summary>
        /// Pauses the video.
        /// </summary>
        public void Pause()
        {
            m_videoViewer?.Pause();
        }

        /// <summary>
        /// Plays the video.
        /// </summary>
        public void Play()
        {
            // A frozen playback is left untouched. The player is initialised on demand so that
            // Play works after a Stop.
            if (this.m_camera != null && this.m_videoViewer != null &&
                this.m_videoViewer.State != VideoState.PlaybackModeFrozen)
            {
                if (this.m_videoViewer.IsPlayerInitialized == false)
                {
                    this.m_videoViewer.InitializeVideo(this.m_camera, StreamUsage.Live, false, false);
                }
                this.m_videoViewer.Resume();
            }
        }

        /// <summary>
        /// Plays the video on the live mode.
        /// </summary>
        public void PlayLive()
        {
            if (this.m_camera != null && this.m_videoViewer != null &&
                this.m_videoViewer.State != VideoState.PlaybackModeFrozen)
            {
                if (this.m_videoViewer.IsPlayerInitialized == false)
                {
                    this.m_videoViewer.InitializeVideo(this.m_camera, StreamUsage.Live, false, false);
                }
                this.m_videoViewer.SwitchToLive();
            }
        }

        /// <summary>
        /// Resets the motion mask.
        /// </summary>
        public void ResetMask()
        {
            // Unlike ClearMask, this ignores the edit and ready guards, and it raises no
            // MotionMaskChanged.
            if (this.m_internalMask != null)
            {
                this.m_internalMask.SetAll(false);
            }
        }

        /// <summary>
        /// Sets the h264 motion coefficient
        /// </summary>
        /// <param name="lumaWeight">The luminosity weight.</param>
        /// <param name="chromaWeight">The chromatic intensity weight.</param>
        /// <param name="vectorWeight">The vector weight.</param>
        ///<param name="intraWeight">The intra weight.</param>
        public void SetH264MotionCoefficient(uint lumaWeight, uint chromaWeight, uint vectorWeight, uint intraWeight)
        {
            if (this.m_videoViewer != null)
            {
                this.m_videoViewer.MotionH264LumaWeight = lumaWeight;
                this.m_videoViewer.MotionH264ChromaWeight = chromaWeight;
                this.m_videoViewer.MotionH264VectorWeight = vectorWeight;
                this.m_videoViewer.MotionH264IntraWeight = intraWeight;
            }
        }

        /// <summary>
        /// Sets the motion mask.
        /// </summary>
        /// <param name="width">The width of the motion mask.</param>
        /// <param name="height">The height of the motion mask.</param>
        /// <param name="values">The values.</param>
        public void SetMask(int width, int height, System.Collections.BitArray values)
        {
            // An explicit grid drops any zone list, so the grid size falls back to the defaults in
            // UpdateMotionMask.
            this.m_motionDetectionZones = null;

            // A value array of the wrong size is replaced by an empty mask of the requested size.
            // For example, a 44x30 grid needs exactly 1320 bits.
            if (values.Count != width * height)
            {
                values = new System.Collections.BitArray(width * height);
            }

            // The mask is stored as external until UpdateMotionMask knows the grid size. It is
            // then adopted as is or resampled.
            this.m_externalMask = new MotionMap(width, height, values);
            UpdateMotionMask();
        }

        /// <summary>
        /// Sets the specified MotionDetectionZone.
        /// </summary>
        /// <param name="zone">A MotionDetectionZone</param>
        public void SetMask(IMotionDetectionZone zone)
        {
            // With a single zone, the grid size comes from that zone, and its consecutive-frame
            // counter starts at 0.
            this.m_externalMask = new MotionMap((int)zone.MapWidth, (int)zone.MapHeight, zone.Map);
            this.m_motionDetectionZones = new Dictionary<IMotionDetectionZone, int>() { { zone, 0 } };
            UpdateMotionMask();
        }

        /// <summary>
        /// Sets the MotionDetectionZone list.
        /// </summary>
        /// <param name="zones">A list of motion detection zones.</param>
        public void SetMask(IList<IMotionDetectionZone> zones)
        {
            this.m_motionDetectionZones = null;

            // A null or empty list leaves no zones and keeps the previous external mask.
            if (zones == null || zones.Count == 0)
            {
                return;
            }

            this.m_motionDetectionZones = new Dictionary<IMotionDetectionZone, int>();
            // The displayed mask is the union of all zones whose map has the same length as the
            // first zone's map. Zones of any other length are still tracked but do not appear in
            // the mask. BitArray.Or changes fakeMask in place and returns it.
            System.Collections.BitArray fakeMask = new System.Collections.BitArray(zones[0].Map.Length);
            foreach (IMotionDetectionZone zone in zones)
            {
                this.m_motionDetectionZones.Add(zone, 0);
                if (fakeMask.Length == zone.Map.Length)
                {
                    fakeMask = fakeMask.Or(zone.Map);
                }
            }
            // The grid dimensions are taken from the first zone.
            this.m_externalMask = new MotionMap((int)zones[0].MapWidth, (int)zones[0].MapHeight, fakeMask);
            UpdateMotionMask();
        }

        /// <summary>
        /// Sets the motion mask.
        /// </summary>
        /// <param name="mask">The motion mask.</param>
        public void SetMask(IMotionMask mask)
        {
            this.m_motionDetectionZones = null;
            // The values are copied so that later changes to the caller's mask do not change this
            // one.
            System.Collections.BitArray values = new System.Collections.BitArray(mask.Values);
            this.SetMask(mask.Width, mask.Height, values);
        }

        /// <summary>
        /// Starts the motion detection.
        /// </summary>
        /// <param name="sensitivity">The sensitivity.</param>
        /// <param name="consecutiveFrames">The consecutive frames used for motion on/off on threshold</param>
        /// <param name="mode">The camera's motion detection mode (optmized for size (0), optimized for quality (1)).</param>
        public void StartMotionDetection(uint sensitivity, uint consecutiveFrames, CameraMotionDetectionMode mode)
        {
            // A fresh empty list of "on" zones is created each time, so a restart begins with
            // every zone off. OnMotionDetected ignores maps until this list exists.
            this.ConsecutiveFrames = (int)consecutiveFrames;
            if (this.m_videoViewer != null)
            {
                this.m_videoViewer.MotionSensitivity = sensitivity;
                this.m_videoViewer.MotionDetectionMode = mode;
                this.m_videoViewer.IsMotionDetectionEnabled = true;
            }
            m_motionOnZones = new List<IMotionDetectionZone>();
        }

        /// <summary>
        /// Stop the video playback, closing file locks.
        /// </summary>
        public void Stop()
        {
            // The Stop call is skipped while the viewer is already disconnecting.
            if (this.m_videoViewer != null && this.m_videoViewer.State != VideoState.Disconnecting)
            {
                this.m_videoViewer.Stop();
            }
        }

        /// <summary>
        /// Stops the motion detection.
        /// </summary>
        public void StopMotionDetection()
        {
            if (this.m_videoViewer != null)
            {
                this.m_videoViewer.IsMotionDetectionEnabled = false;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Draw motions on map.
        /// </summary>
        /// <param name="blocks">The blocks.</param>
        /// <param name="motionBlocks">The motion blocks.</param>
        /// <param name="motionOnBlocks">The motion blocks for zones.</param>
        private void DrawMotion(System.Collections.BitArray blocks, System.Collections.BitArray motionBlocks, System.Collections.BitArray motionOnBlocks = null)
        {
            // Drawing is posted to the UI thread. The null checks and the filtered catch allow for
            // Dispose clearing the map before the action runs.
            Action action = (Action)(() =>
            {
                if (this.m_visualMotionMap != null)
                {
                    try
                    {
                        this.m_visualMotionMap.DrawMotion(blocks, motionBlocks, motionOnBlocks);
                    }
                    catch (NullReferenceException)
                    {
                        if (this.m_visualMotionMap != null)
                        {
                            throw;
                        }
                    }
                }
            });
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }

        /// <summary>
        /// Gets the motion blocks for zones.
        /// </summary>
        /// <param name="motionMap">The motion map.</param>
        /// <param name="motionOnMap">The motion map for zones.</param>
        /// <param name="zoneBlockCount">The zone block count.</param>
        private void GetMotionOnMap(System.Collections.BitArray motionMap, ref System.Collections.BitArray motionOnMap, ref IDictionary<IMotionDetectionZone, int> zoneBlockCount)
        {
            if (this.m_motionDetectionZones == null)
            {
                return;
            }
            // The keys are copied because the loop writes dictionary values, and writing through
            // the indexer would invalidate a live enumerator over the dictionary.
            foreach (IMotionDetectionZone zone in new List<IMotionDetectionZone>(this.m_motionDetectionZones.Keys))
            {
                //We analyze the motion only if we have a zone with the same size
                if (motionMap.Length == zone.Map.Length)
                {
                    IList<int> motionOnPoint = new List<int>();
                    int totalBlockCount = 0;
                    for (int i = 0; i < zone.Map.Length; i++)
                    {
                        if (zone.Map.Get(i))
                        {
                            totalBlockCount++;
                            if (motionMap.Get(i))
                            {
                                motionOnPoint.Add(i);
                            }
                        }
                    }

                    //Zone was in an On State
                    if (this.m_motionOnZones.Contains(zone))
                    {
                        //If it's higher, refresh motion
                        if (motionOnPoint.Count > ((double)zone.MotionOffThreshold / 100) * totalBlockCount)
                        {
                            this.m_motionDetectionZones[zone]++;
                            foreach (int blockId in motionOnPoint)
                            {
                                motionOnMap.Set(blockId, true);
                            }
                        }
                        else//If its lower, turno off motion
                        {
                            this.m_motionDetectionZones[zone] = 0;
                            this.m_motionOnZones.Remove(zone);
                        }
                    }
                    else
                    {
                        //Zone is currently off, check on threshold
                        if (motionOnPoint.Count > ((double)zone.MotionOnThreshold / 100) * totalBlockCount)
                        {
                            this.m_motionDetectionZones[zone]++;

                            //Check for consecutive frames before declaring ON
                            if (this.m_motionDetectionZones[zone] >= ConsecutiveFrames)
                            {
                                //Set the motion blocks
                                foreach (int blockId in motionOnPoint)
                                {
                                    motionOnMap.Set(blockId, true);
                                }

                                //Raise motion On/Off
                                this.m_motionOnZones.Add(zone);
                            }
                        }
                        else
                        {
                            this.m_motionDetectionZones[zone] = 0;
                        }
                    }
                    // Each zone is a unique dictionary key, so Add cannot meet a duplicate here.
                    zoneBlockCount.Add(zone, motionOnPoint.Count);
                }
            }
        }

        /// <summary>
        /// Initializes the internal mask.
        /// </summary>
        /// <param name="nbBlocksWidth">Width of the nb blocks.</param>
        /// <param name="nbBlocksHeight">Height of the nb blocks.</param>
        private void InitializeInternalMask(int nbBlocksWidth, int nbBlocksHeight)
        {
            // The current mask is kept when the grid size is unchanged, so resizing the window
            // does not lose user edits.
            if (this.m_internalMask == null || this.m_internalMask.Height != nbBlocksHeight || this.m_internalMask.Width != nbBlocksWidth)
            {
                this.m_internalMask = new MotionMap();
                this.m_internalMask.SetMapDimensions(nbBlocksWidth, nbBlocksHeight);
                this.m_visualMotionMap.DrawMotion(this.m_internalMask.Values);
            }
        }

        /// <summary>
        /// Initializes the motion mask.
        /// </summary>
        /// <param name="nbBlocksWidth">Width of the nb blocks.</param>
        /// <param name="nbBlocksHeight">Height of the nb blocks.</param>
        private void InitializeMotionMask(int nbBlocksWidth, int nbBlocksHeight)
        {
            // IsCreated stays false while the mask is being rebuilt, so CanDraw blocks any edit in
            // between.
            IsCreated = false;
            this.InitializeInternalMask(nbBlocksWidth, nbBlocksHeight);

            if (this.m_externalMask != null)
            {
                // An external mask with the same grid is used directly. Otherwise it is resampled
                // to the new grid.
                if (this.m_externalMask.Height == this.m_internalMask.Height &&
                    this.m_externalMask.Width == this.m_internalMask.Width)
                {
                    this.m_internalMask = this.m_externalMask;
                    this.m_externalMask = null;
                    this.OnMotionMaskChanged(this.m_internalMask.TotalMotionBlockCount);
                }
                else
                {
                    MotionMap adaptedMask = new MotionMap();
                    adaptedMask.SetMapDimensions(this.m_internalMask.Width, this.m_internalMask.Height);

                    // If conversion fails, the external mask is kept and tried again on the next
                    // size change, and the empty internal mask stays.
                    if (VideoService.ConverMotionMap(this.m_externalMask, ref adaptedMask))
                    {
                        this.m_internalMask = adaptedMask;
                        this.m_externalMask = null;
                        this.OnMotionMaskChanged(this.m_internalMask.TotalMotionBlockCount);
                    }
                }
            }
            // The mask counts as created only with a non-empty grid.
            IsCreated = this.m_internalMask != null && this.m_internalMask.Width > 0 && this.m_internalMask.Height > 0;
        }

        private void LoadVideoPlugin()
        {
            // This must run after InitializeComponent, because the host element it fills is
            // created there.
            m_videoViewer = new VideoViewer();
            this.m_videoMotionHost.Content = m_videoViewer;
        }

        /// <summary>
        /// Resets a motion block.
        /// </summary>
        /// <param name="index">The index.</param>
        private void ResetMotionBlock(int index)
        {
            if (m_isInverted == false)
            {
                TurnOffMotionBlock(index);
            }
            else
            {
                TurnOnMotionBlock(index);
            }
        }

        /// <summary>
        /// Selects the motion blocks between the 2 selected points.
        /// </summary>
        private void SelectMotionBlocksBetweenPoints()
        {
            // Both corners are required. StopDrawing resets them to -1, so moves after a release
            // do nothing until a new press.
            if (m_firstIndexSelected > -1 && m_lastIndexSelected > -1)
            {
                int x1 = m_firstIndexSelected % this.m_internalMask.Width;
                int x2 = m_lastIndexSelected % this.m_internalMask.Width;
                int y1 = m_firstIndexSelected / this.m_internalMask.Width;
                int y2 = m_lastIndexSelected / this.m_internalMask.Width;

                //we search the right start point
                if (x2 < x1)
                {
                    int tmp = x1;
                    x1 = x2;
                    x2 = tmp;
                }
                if (y2 < y1)
                {
                    int tmp = y1;
                    y1 = y2;
                    y2 = tmp;
                }

                //We set all points between the 2 points
                bool blocksHasChanged = false;
                // The preview is drawn on a copy. m_internalMask changes only when StopDrawing
                // commits the rectangle.
                m_rectangleDrawing = new System.Collections.BitArray(this.m_internalMask.Values);

                for (int i = 0; i < m_rectangleDrawing.Length; i++)
                {
                    int x = i % this.m_internalMask.Width;
                    int y = i / this.m_internalMask.Width;

                    // Check if we need to update this block (inside defined rectangle).
                    if (x >= x1 && x <= x2 && y >= y1 && y <= y2)
                    {
                        // First block that change in the mask?
                        if (blocksHasChanged == false)
                        {
                            // A redraw is done only when the rectangle actually changes some
                            // block.
                            if (m_rectangleDrawing.Get(i) != !m_isInverted)
                            {
                                blocksHasChanged = true;
                            }
                        }
                        m_rectangleDrawing.Set(i, !m_isInverted);
                    }
                }

                if (blocksHasChanged)
                {
                    this.m_visualMotionMap.DrawMotion(this.m_rectangleDrawing);
                }
            }
        }

        /// <summary>
        /// Sets a motion block.
        /// </summary>
        /// <param name="index">The index.</param>
        private void SetMotionBlock(int index)
        {
            if (m_isInverted)
            {
                TurnOffMotionBlock(index);
            }
            else
            {
                TurnOnMotionBlock(index);
            }
        }

        private int m_firstIndexSelected;
        private bool m_isDragging;

        /// <summary>
        /// Starts the drawing.
        /// </summary>
        /// <param name="index">The index.</param>
        private void StartDrawing(int index)
        {
            // The mouse is captured so that move and button-up events keep arriving when the
            // pointer leaves the map. StopDrawing releases the capture.
            m_visualMotionMap.CaptureMouse();
            switch (DrawingMode)
            {
            case VideoMotionDrawingMode.Draw:
                this.SetMotionBlock(index);
                break;
            case VideoMotionDrawingMode.Erase:
                this.ResetMotionBlock(index);
                break;
            case VideoMotionDrawingMode.Rectangle:
                // Rectangle mode only records the anchor cell here. Blocks change on the following
                // moves.
                m_firstIndexSelected = index;
                break;
            }
        }

        /// <summary>
        /// Stops the drawing.
        /// </summary>
        private void StopDrawing()
        {
            // A pending rectangle preview is copied into the mask. The change event is raised
            // once, and only if a block differs.
            if (m_rectangleDrawing != null)
            {
                bool blocksHasChanged = false;
                for (int i = 0; i < this.m_internalMask.TotalBlockCount; i++)
                {
                    if (blocksHasChanged == false)
                    {
                        // First block that change in the mask?
                        if (m_rectangleDrawing.Get(i) != this.m_internalMask.Values.Get(i))
                        {
                            blocksHasChanged = true;
                        }
                    }
                    this.m_internalMask.SetMotion(i, m_rectangleDrawing.Get(i));
                }
                if (blocksHasChanged)
                {
                    this.OnMotionMaskChanged(this.m_internalMask.TotalMotionBlockCount);
                }
            }

            // Clearing all drag state makes the next stroke start fresh.
            m_rectangleDrawing = null;
            m_isDragging = false;
            m_isInverted = false;
            m_firstIndexSelected = -1;
            m_lastIndexSelected = -1;

            m_visualMotionMap.ReleaseMouseCapture();
        }

        /// <summary>
        /// Subscribe video viewer events.
        /// </summary>
        private void SubscribeVideoViewerEvents()
        {
            if (m_videoViewer != null)
            {
                m_videoViewer.PlaybackSequenceListRetrieved += OnVideoViewerPlaybackSequenceListRetrieved;
                m_videoViewer.StateChanged += OnVideoViewerStateChanged;
                m_videoViewer.VideoDimensionRefreshed += OnVideoViewerVideoDimensionRefreshed;
                m_videoViewer.MotionDetected += OnMotionDetected;

                // FrameReceived exists only on the concrete viewer type, not on the viewer
                // interface.
                VideoViewer videoViewer = m_videoViewer as VideoViewer;
                if (videoViewer != null)
                {
                    videoViewer.FrameReceived += OnFrameReceived;
                }
            }
        }

        /// <summary>
        /// Subscribe visual motion map events.
        /// </summary>
        private void SubscribeVisualMotionMap()
        {
            if (m_visualMotionMap != null)
            {
                m_visualMotionMap.MouseMove += OnVisualMotionMapMouseMove;
                m_visualMotionMap.MouseLeftButtonDown += OnVisualMotionMapMouseLeftButtonDown;
                m_visualMotionMap.MouseLeftButtonUp += OnVisualMotionMapMouseLeftButtonUp;

                m_visualMotionMap.MouseRightButtonDown += OnVisualMotionMapMouseRightButtonDown;
                m_visualMotionMap.MouseRightButtonUp += OnVisualMotionMapMouseRightButtonUp;
            }
        }

        /// <summary>
        /// Turns off motion block.
        /// </summary>
        /// <param name="index">The index.</param>
        private void TurnOffMotionBlock(int index)
        {
            // MotionMaskChanged is raised only when the block actually flips, so dragging over
            // cells already cleared stays quiet.
            if (this.m_internalMask.Values.Get(index) == true)
            {
                this.m_internalMask.SetMotion(index, false);
                this.OnMotionMaskChanged(this.m_internalMask.TotalMotionBlockCount);
            }
        }

        /// <summary>
        /// Turns on motion block.
        /// </summary>
        /// <param name="index">The index.</param>
        private void TurnOnMotionBlock(int index)
        {
            // MotionMaskChanged is raised only when the block actually flips, so dragging over
            // cells already set stays quiet.
            if (this.m_internalMask.Values.Get(index) == false)
            {
                this.m_internalMask.SetMotion(index, true);
                this.OnMotionMaskChanged(this.m_internalMask.TotalMotionBlockCount);
            }
        }

        /// <summary>
        /// Unsubscribe video viewer events.
        /// </summary>
        private void UnsubscribeVideoViewerEvents()
        {
            if (m_videoViewer != null)
            {
                m_videoViewer.PlaybackSequenceListRetrieved -= OnVideoViewerPlaybackSequenceListRetrieved;
                m_videoViewer.StateChanged -= OnVideoViewerStateChanged;
                m_videoViewer.VideoDimensionRefreshed -= OnVideoViewerVideoDimensionRefreshed;
                m_videoViewer.MotionDetected -= OnMotionDetected;

                VideoViewer videoViewer = m_videoViewer as VideoViewer;
                if (videoViewer != null)
                {
                    videoViewer.FrameReceived -= OnFrameReceived;
                }
            }
        }

        /// <summary>
        /// Unsubscribe visual motion map events.
        /// </summary>
        private void UnsubscribeVisualMotionMap()
        {
            if (m_visualMotionMap != null)
            {
                m_visualMotionMap.MouseMove -= OnVisualMotionMapMouseMove;
                m_visualMotionMap.MouseLeftButtonDown -= OnVisualMotionMapMouseLeftButtonDown;
                m_visualMotionMap.MouseLeftButtonUp -= OnVisualMotionMapMouseLeftButtonUp;

                m_visualMotionMap.MouseRightButtonDown -= OnVisualMotionMapMouseRightButtonDown;
                m_visualMotionMap.MouseRightButtonUp -= OnVisualMotionMapMouseRightButtonUp;
            }
        }

        /// <summary>
        /// Updates the motion mask.
        /// </summary>
        private void UpdateMotionMask()
        {
            if (m_videoViewer != null)
            {
                double videoWidth = this.m_videoViewer.RenderingDimension.Width;
                double videoHeight = this.m_videoViewer.RenderingDimension.Height;

                // Nothing is rebuilt until the viewer reports a non-zero rendering size, which
                // also avoids dividing by zero.
                if (videoWidth > 0 && videoHeight > 0)
                {
                    double ratio = videoWidth / videoHeight;

                    // The overlay is fitted to the video's aspect ratio inside the host. For
                    // example, 16:9 video (about 1.78) in an 800x600 host (1.33) gives an 800x450
                    // overlay.
                    if (ratio > (this.m_videoMotionHost.ActualWidth / this.m_videoMotionHost.ActualHeight))
                    {
                        this.m_visualMotionMap.Width = this.m_videoMotionHost.ActualWidth;
                        this.m_visualMotionMap.Height = this.m_visualMotionMap.Width / ratio;
                    }
                    else if (ratio < (this.m_videoMotionHost.ActualWidth / this.m_videoMotionHost.ActualHeight))
                    {
                        this.m_visualMotionMap.Height = this.m_videoMotionHost.ActualHeight;
                        this.m_visualMotionMap.Width = this.m_visualMotionMap.Height * ratio;
                    }
                    else
                    {
                        this.m_visualMotionMap.Width = this.m_videoMotionHost.ActualWidth;
                        this.m_visualMotionMap.Height = this.m_videoMotionHost.ActualHeight;
                    }

                    // Without a zone, the grid is 44 columns wide, with 30 rows when the video is
                    // wider than 44:36 and 36 rows otherwise. A zone's own map size replaces these
                    // values.
                    int nb_blocks_per_line = 44;
                    int nb_blocks_per_column = 0;
                    IMotionDetectionZone zoneToApply = this.m_motionDetectionZones?.Keys.FirstOrDefault();
                    if (zoneToApply != null)
                    {
                        nb_blocks_per_line = (int)zoneToApply.MapWidth;
                        nb_blocks_per_column = (int)zoneToApply.MapHeight;
                    }
                    else
                    {
                        nb_blocks_per_column = ratio > 44d / 36d ? 30 : 36;
                    }

                    // The visual grid has to be sized before the mask is rebuilt, because mask
                    // initialisation draws onto it.
                    this.m_visualMotionMap.Initialize(nb_blocks_per_line, nb_blocks_per_column);
                    this.InitializeMotionMask(nb_blocks_per_line, nb_blocks_per_column);

                    UpdateMotionMaskVisibility();
                }
            }
            else
            {
                IsCreated = false;
            }
        }

        /// <summary>
        /// Updates the motion mask visibility.
        /// </summary>
        private void UpdateMotionMaskVisibility()
        {
            if (this.m_visualMotionMap != null)
            {
                // Hidden keeps the overlay's layout space while it is not shown.
                this.m_visualMotionMap.Visibility = (this.IsVideoReady && this.IsCreated && !AlwaysHideMotionMask)
                    ? Visibility.Visible
                    : Visibility.Hidden;
            }

            // The host is only ever made visible here, once video and mask are both ready.
            if (this.m_videoMotionHost != null && this.IsVideoReady && this.IsCreated)
            {
                this.m_videoMotionHost.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Updates the state of the video ready.
        /// </summary>
        private void UpdateVideoReadyState()
        {
            bool isReady = this.IsVideoReady;
            // The video is ready only while it is playing or frozen on a playback frame.
            this.IsVideoReady = false;
            if (this.m_videoViewer != null)
            {
                if (this.m_videoViewer.State == VideoState.Playing ||
                    this.m_videoViewer.State == VideoState.PlaybackModeFrozen)
                {
                    //If the video was connecting, then update visibility
                    if (this.m_videoState == VideoState.Connecting)
                    {
                        this.m_videoMotionHost.Visibility = this.m_visualMotionMap.Visibility;
                    }

                    this.IsVideoReady = true;
                }

                this.m_videoState = this.m_videoViewer.State;
            }

            // VideoReadyChanged is raised only when the ready state actually changes.
            if (isReady != this.IsVideoReady)
            {
                if (this.VideoReadyChanged != null)
                {
                    this.VideoReadyChanged(this, new EventArgs());
                }
            }
        }
        #endregion
    }
}
