namespace Lantedor.Epsilon.ModuleVideo.PTZ
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Media3D;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Epsilon.ModuleVideo.Contents;
    using Lantedor.Platform.Interfaces.Connections;
    using Lantedor.Platform.Interfaces.Options;
    using Lantedor.Sentinel.Common.Config.Enumerations;
    using Lantedor.Sentinel.Common.XmlBusinessObjects;
    using Lantedor.StreamManagement;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Common.Interfaces.Options;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
    using Lantedor.Windows.Controls;
    using Lantedor.Media;
    using Lantedor.Media.Events;
    using Lantedor.Media.Ptz;

    /// <summary>
    /// This class encapsulate all the PTZ logic off a <see cref="IVideoContent">content</see>
    /// </summary>
    [CLSCompliant(false)]
    public partial class PtzControlPresenter : DependencyObject, IDisposable
    {
        /// <summary>
        /// Reference to Content property
        /// </summary>
        public static readonly DependencyProperty VideoContentProperty = DependencyProperty.Register("VideoContent", typeof(IVideoContent), typeof(PtzControlPresenter), new PropertyMetadata(null, OnPropertyVideoContentChanged));

        /// <summary>
        /// Reference to Data property
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(ITileContentGroup), typeof(PtzControlPresenter), new PropertyMetadata(null, OnPropertyDataChanged));

        /// <summary>
        /// Property to specify the pan/tilt capabilities
        /// </summary>
        public static readonly DependencyProperty SupportPanTiltProperty =
            DependencyProperty.Register("SupportPanTilt", typeof(bool), typeof(PtzControlPresenter), new UIPropertyMetadata(false));

        /// <summary>
        /// Property to specify the zoom capabilities
        /// </summary>
        public static readonly DependencyProperty SupportZoomProperty =
            DependencyProperty.Register("SupportZoom", typeof(bool), typeof(PtzControlPresenter), new UIPropertyMetadata(false));

        /// <summary>
        /// Property to specify the zoom boxing capabilities
        /// </summary>
        public static readonly DependencyProperty SupportZoomBoxingProperty =
            DependencyProperty.Register("SupportZoomBoxing", typeof(bool), typeof(PtzControlPresenter), new UIPropertyMetadata(false));

        /// <summary>
        /// Property to specify the absolute zoom capability
        /// </summary>
        public static readonly DependencyProperty SupportAbsoluteZoomProperty =
            DependencyProperty.Register("SupportAbsoluteZoom", typeof(bool), typeof(PtzControlPresenter), new UIPropertyMetadata(false));

        /// <summary>
        /// Property to specify the center on click capability
        /// </summary>
        public static readonly DependencyProperty SupportCenterOnClickProperty =
            DependencyProperty.Register("SupportCenterOnClick", typeof(bool), typeof(PtzControlPresenter), new UIPropertyMetadata(false));

        /// <summary>
        /// Property to specify the image relative positioning capability
        /// </summary>
        public static readonly DependencyProperty SupportImageRelativePositioningProperty =
            DependencyProperty.Register("SupportImageRelativePositioning", typeof(bool), typeof(PtzControlPresenter), new PropertyMetadata(false));

        /// <summary>
        /// Property to specify if the tile that videoContent is associated with is unpacked to another tile
        /// </summary>
        public static readonly DependencyProperty IsContentUnpackedProperty =
            DependencyProperty.Register("IsContentUnpacked", typeof(bool), typeof(PtzControlPresenter), new PropertyMetadata(false, OnPropertyIsContentUnpackedChanged));

        /// <summary>
        /// Property to determine absolute coordinates is validated
        /// </summary>
        public static readonly DependencyProperty IsAbsoluteCoordinateValidatedProperty =
            DependencyProperty.Register("IsAbsoluteCoordinateValidated", typeof(bool), typeof(PtzControlPresenter), new UIPropertyMetadata(false));

        /// <summary>
        /// Property to specify the vertical field of view
        /// </summary>
        public static readonly DependencyProperty VerticalFieldOfViewProperty =
            DependencyProperty.Register("VerticalFieldOfView", typeof(double), typeof(PtzControlPresenter), new UIPropertyMetadata(0.0, OnUpdateAbsoluteCoordinateSupport));

        /// <summary>
        /// Property to specify the horizontal field of view
        /// </summary>
        public static readonly DependencyProperty HorizontalFieldOfViewProperty =
            DependencyProperty.Register("HorizontalFieldOfView", typeof(double), typeof(PtzControlPresenter), new UIPropertyMetadata(0.0, OnUpdateAbsoluteCoordinateSupport));

        /// <summary>
        /// Property to specify the minimum pan angle
        /// </summary>
        public static readonly DependencyProperty MinimumPanAngleProperty =
            DependencyProperty.Register("MinimumPanAngle", typeof(double), typeof(PtzControlPresenter), new UIPropertyMetadata(0.0, OnUpdateAbsoluteCoordinateSupport));

        /// <summary>
        /// Property to specify the maximum pan angle
        /// </summary>
        public static readonly DependencyProperty MaximumPanAngleProperty =
            DependencyProperty.Register("MaximumPanAngle", typeof(double), typeof(PtzControlPresenter), new UIPropertyMetadata(0.0, OnUpdateAbsoluteCoordinateSupport));

        /// <summary>
        /// Property to specify the minimum tilt angle
        /// </summary>
        public static readonly DependencyProperty MinimumTiltAngleProperty =
            DependencyProperty.Register("MinimumTiltAngle", typeof(double), typeof(PtzControlPresenter), new UIPropertyMetadata(0.0, OnUpdateAbsoluteCoordinateSupport));

        /// <summary>
        /// Property to specify the maximum tilt angle
        /// </summary>
        public static readonly DependencyProperty MaximumTiltAngleProperty =
            DependencyProperty.Register("MaximumTiltAngle", typeof(double), typeof(PtzControlPresenter), new UIPropertyMetadata(0.0, OnUpdateAbsoluteCoordinateSupport));

        /// <summary>
        /// Property to specify the invert tilt axis
        /// </summary>
        public static readonly DependencyProperty InvertTiltAxisProperty =
            DependencyProperty.Register("InvertTiltAxis", typeof(bool), typeof(PtzControlPresenter), new UIPropertyMetadata(false));

        /// <summary>
        /// Property to specify the invert pan axis
        /// </summary>
        public static readonly DependencyProperty InvertPanAxisProperty =
            DependencyProperty.Register("InvertPanAxis", typeof(bool), typeof(PtzControlPresenter), new UIPropertyMetadata(false));

        /// <summary>
        /// Property to specify the tilt flip mode
        /// </summary>
        public static readonly DependencyProperty TiltFlipModeProperty =
            DependencyProperty.Register("TiltFlipMode", typeof(FlipMode), typeof(PtzControlPresenter), new UIPropertyMetadata(FlipMode.Never));

        /// <summary>
        /// Property to notify control if they should use absolute coordinate or not
        /// </summary>
        public static readonly DependencyProperty UseCoordinatesControlsProperty =
            DependencyProperty.Register("UseCoordinatesControls", typeof(bool), typeof(PtzControlPresenter), new UIPropertyMetadata(false));

        /// <summary>
        /// Property to specify the current PTZ position of the PTZ camera
        /// </summary>
        public static readonly DependencyProperty CurrentPTZPositionProperty =
            DependencyProperty.Register("CurrentPTZPosition", typeof(Point3D), typeof(PtzControlPresenter), new UIPropertyMetadata(new Point3D(0, 0, 0), OnCurrentCoordinatesChanged));

        /// <summary>
        /// Property to specify the maximum zoom factor of the PTZ camera
        /// </summary>
        public static readonly DependencyProperty MaximumZoomFactorProperty =
            DependencyProperty.Register("MaximumZoomFactor", typeof(double), typeof(PtzControlPresenter), new UIPropertyMetadata(1.0, OnMaximumZoomFactorChanged));

        /// <summary>
        /// Property to specify if the PTZ camera is moving
        /// </summary>
        public static readonly DependencyProperty IsPtzMovingProperty =
            DependencyProperty.Register("IsPtzMoving", typeof(bool), typeof(PtzControlPresenter), new UIPropertyMetadata(false, OnPtzMovingChanged));

        /// <summary>
        /// Property to specify if the PTZ Control doesn't supports IDOW but supports PTZ Relative commands
        /// </summary>
        public static readonly DependencyProperty IsDoingUncalculableMovementsProperty =
            DependencyProperty.Register("IsDoingUncalculableMovements", typeof(bool), typeof(PtzControlPresenter), new UIPropertyMetadata(false));

        /// <summary>
        /// Event raised when content is changed
        /// </summary>
        public event DependencyPropertyChangedEventHandler VideoContentChanged;

        /// <summary>
        /// Event indicating that the camera's current pan/tilt/zoom coordinates have changed.
        /// </summary>
        public event EventHandler<EventArgs<Point3D>> CurrentCoordinatesChanged;

        /// <summary>
        /// Event indicating that the camera's maximum zoom factor has changed.
        /// </summary>
        public event EventHandler<EventArgs<double>> MaximumZoomFactorChanged;

        /// <summary>
        /// Event indicating that the camera's pan/tilt/zoom movement has changed.
        /// </summary>
        public event EventHandler<EventArgs<bool>> PtzMovingChanged;

        /// <summary>
        /// Event indicating that a PTZ command was sent to the camera
        /// </summary>
        public event EventHandler<EventArgs<PtzCoordinateType>> CommandSent;

        /// <summary>
        /// Event raised when content's underlying camera stream dimension change
        /// </summary>
        public event EventHandler VideoContentStreamDimensionChanged;

        /// <summary>
        /// Event raised when underlying camera overlay display mode have changed
        /// </summary>
        /// <remarks>
        /// This property is not used with MediaPlayer playback
        /// </remarks>
        public event EventHandler VideoContentOverlayDisplayModeChanged;

        /// <summary>
        /// Event raised when underlying camera digital zoom factor have changed
        /// </summary>
        /// <remarks>
        /// This property work only with MediaPlayer Playback (No Legacy)
        /// </remarks>
        public event EventHandler VideoContentDigitalZoomChanged;

        /// <summary>
        /// Current workspace
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Proxy to communication.
        /// </summary>
        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Video content controlled by the presenter
        /// </summary>
        public IVideoContent VideoContent
        {
            get { return (IVideoContent)GetValue(VideoContentProperty); }
            set { SetValue(VideoContentProperty, value); }
        }

        /// <summary>
        /// Reference to video content container.
        /// </summary>
        public ITileContentGroup Data
        {
            get { return (ITileContentGroup)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Get or set if the PTZ control support PanTilt
        /// </summary>
        public bool SupportPanTilt
        {
            get { return (bool)GetValue(SupportPanTiltProperty); }
            set { SetValue(SupportPanTiltProperty, value); }
        }

        /// <summary>
        /// Get or set if the PTZ control support Zoom
        /// </summary>
        public bool SupportZoom
        {
            get { return (bool)GetValue(SupportZoomProperty); }
            set { SetValue(SupportZoomProperty, value); }
        }

        /// <summary>
        /// Get or set if the PTZ control support ZoomBoxing
        /// </summary>
        public bool SupportZoomBoxing
        {
            get { return (bool)GetValue(SupportZoomBoxingProperty); }
            set { SetValue(SupportZoomBoxingProperty, value); }
        }

        /// <summary>
        /// Get or set if the PTZ control support AbsoluteZoom
        /// </summary>
        public bool SupportAbsoluteZoom
        {
            get { return (bool)GetValue(SupportAbsoluteZoomProperty); }
            set { SetValue(SupportAbsoluteZoomProperty, value); }
        }

        /// <summary>
        /// Get or set if the PTZ control support CenterOnClick
        /// </summary>
        public bool SupportCenterOnClick
        {
            get { return (bool)GetValue(SupportCenterOnClickProperty); }
            set { SetValue(SupportCenterOnClickProperty, value); }
        }

        /// <summary>
        /// Get or set if the PTZ control support ImageRelativePositioning
        /// </summary>
        public bool SupportImageRelativePositioning
        {
            get { return (bool)GetValue(SupportImageRelativePositioningProperty); }
            set { SetValue(SupportImageRelativePositioningProperty, value); }
        }

        /// <summary>
        /// Get or set the IsContentUnpacked value
        /// </summary>
        public bool IsContentUnpacked
        {
            get { return (bool)GetValue(IsContentUnpackedProperty); }
            set { SetValue(IsContentUnpackedProperty, value); }
        }

        /// <summary>
        /// Get or set the IsAbsoluteCoordinateValidated value
        /// </summary>
        public bool IsAbsoluteCoordinateValidated
        {
            get { return (bool)GetValue(IsAbsoluteCoordinateValidatedProperty); }
            set { SetValue(IsAbsoluteCoordinateValidatedProperty, value); }
        }

        /// <summary>
        /// Get or set the value for HorizontalFieldOfView
        /// </summary>
        public double HorizontalFieldOfView
        {
            get { return (double)GetValue(HorizontalFieldOfViewProperty); }
            set { SetValue(HorizontalFieldOfViewProperty, value); }
        }

        /// <summary>
        /// Get or set the value for MinimumPanAngle
        /// </summary>
        public double MinimumPanAngle
        {
            get { return (double)GetValue(MinimumPanAngleProperty); }
            set { SetValue(MinimumPanAngleProperty, value); }
        }

        /// <summary>
        /// Get or set the value for MaximumPanAngle
        /// </summary>
        public double MaximumPanAngle
        {
            get { return (double)GetValue(MaximumPanAngleProperty); }
            set { SetValue(MaximumPanAngleProperty, value); }
        }

        /// <summary>
        /// Get or set the value for MinimumTiltAngle
        /// </summary>
        public double MinimumTiltAngle
        {
            get { return (double)GetValue(MinimumTiltAngleProperty); }
            set { SetValue(MinimumTiltAngleProperty, value); }
        }

        /// <summary>
        /// Get or set the value for MaximumTiltAngle
        /// </summary>
        public double MaximumTiltAngle
        {
            get { return (double)GetValue(MaximumTiltAngleProperty); }
            set { SetValue(MaximumTiltAngleProperty, value); }
        }

        /// <summary>
        /// Get or set the value for InvertTiltAxis
        /// </summary>
        public bool InvertTiltAxis
        {
            get { return (bool)GetValue(InvertTiltAxisProperty); }
            set { SetValue(InvertTiltAxisProperty, value); }
        }

        /// <summary>
        /// Get or set the value for InvertPanAxis
        /// </summary>
        public bool InvertPanAxis
        {
            get { return (bool)GetValue(InvertPanAxisProperty); }
            set { SetValue(InvertPanAxisProperty, value); }
        }

        /// <summary>
        /// Get or set the value for TiltFlipMode
        /// </summary>
        public FlipMode TiltFlipMode
        {
            get { return (FlipMode)GetValue(TiltFlipModeProperty); }
            set { SetValue(TiltFlipModeProperty, value); }
        }

        /// <summary>
        /// Get or set the value for UseCoordinatesControls
        /// </summary>
        public bool UseCoordinatesControls
        {
            get { return (bool)GetValue(UseCoordinatesControlsProperty); }
            set { SetValue(UseCoordinatesControlsProperty, value); }
        }

        /// <summary>
        /// Get or set the value for VerticalFieldOfView
        /// </summary>
        public double VerticalFieldOfView
        {
            get { return (double)GetValue(VerticalFieldOfViewProperty); }
            set { SetValue(VerticalFieldOfViewProperty, value); }
        }

        /// <summary>
        /// Get or returns the camera's current pan/tilt/zoom coordinates.
        /// </summary>
        public Point3D CurrentPTZPosition
        {
            get { return (Point3D)GetValue(CurrentPTZPositionProperty); }
            set { SetValue(CurrentPTZPositionProperty, value); }
        }

        /// <summary>
        /// Get or returns the camera's maximum zoom factor.
        /// </summary>
        public double MaximumZoomFactor
        {
            get { return (double)GetValue(MaximumZoomFactorProperty); }
            set { SetValue(MaximumZoomFactorProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the camera's pan/tilt/zoom movement is moving.
        /// </summary>
        public bool IsPtzMoving
        {
            get { return (bool)GetValue(IsPtzMovingProperty); }
            set { SetValue(IsPtzMovingProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the camera will do uncalculable movements or not.
        /// </summary>
        public bool IsDoingUncalculableMovements
        {
            get { return (bool)GetValue(IsDoingUncalculableMovementsProperty); }
            set { SetValue(IsDoingUncalculableMovementsProperty, value); }
        }

        /// <summary>
        /// Gets the theorical zoom of the ptz camera.
        /// Depending of the stream sources, the real TheoricalCurrentZoom may be delayed compared to
        /// <see cref="CurrentPTZPosition"/>.Z.
        /// </summary>
        public double TheoricalCurrentZoom { get; set; }
        private PtzCoordinatesManager m_coordinatesManager;
        private IBOCamera m_boCamera;
        private ITileState m_tileState;
        private ITileLayout m_tileLayout;
        private bool m_isZoomingPtz;
        private double m_theoricalCurrentPan;
        private double m_theoricalCurrentTilt;
        private bool m_isAbsoluteCoordinatesInitialized;
        private bool m_isDisposed;

        /// <summary>
        /// Create new instance of the <see cref="PtzControlPresenter"/>.
        /// </summary>
        public PtzControlPresenter()
        {
            m_coordinatesManager = new PtzCoordinatesManager(Dispatcher);
        }

        /// <summary>
        /// Initialize PTZ adapter
        /// </summary>
        /// <param name="workspace">Reference to workspace</param>
        public void Initialize(IWorkspace workspace)
        {
            // Calling this twice subscribes the proxy handlers twice. Dispose removes them once.
            if (workspace == null)
            {
                throw new ArgumentNullException("Workspace", "Workspace cannot be null");
            }
            if (workspace.Proxy == null)
            {
                throw new ArgumentException("Proxy cannot be null");
            }
            Workspace = workspace;
            Proxy = workspace.Proxy;
            Proxy.RoutableReceived += OnProxyEventReceived;
            Proxy.EntityManager.EntityAdded += OnProxyEntityAdded;
            Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
        }

        /// <summary>
        /// Set current data to <paramref name="currentData"/>.
        /// </summary>
        /// <param name="currentData">Video content.</param>
        public void SetCurrentData(IVideoContent currentData)
        {
            VideoContent = currentData;
            // Setting VideoContent already ran OnVideoContentChanged, but with m_boCamera still
            // belonging to the previous content. Update loads the camera for the new content and
            // recomputes capabilities and the coordinates manager.
            Update();
        }

        /// <summary>
        /// Start video cell content pan/tilt.
        /// </summary>
        /// <param name="deltaX">Horizontal movement of the pan/tilt command</param>
        /// <param name="deltaY">Vertical movement of the pan/tilt command</param>
        public void StartPanTilt(int deltaX, int deltaY)
        {
            if (VideoContent != null)
            {
                IsDoingUncalculableMovements = true;
                PtzCommandsThrottler.EnqueueCommand(new PtzCommandItem(VideoContent, VideoPTZCommand.StartRelativePanTilt, deltaX, deltaY));
                if (CommandSent != null)
                {
                    CommandSent(this, new EventArgs<PtzCoordinateType>(PtzCoordinateType.Unpredictable));
                }
            }
        }

        /// <summary>
        /// Send the *ControlPTZ method
        /// </summary>
        public void ControlPTZ(VideoPTZCommand command, int arg1, int arg2)
        {
            if (VideoContent != null)
            {
                // Marked as uncalculable before enqueueing, then reset. Only AbsolutePanTiltZoom
                // counts as a predictable move, and CommandSent reports Absolute only for it.
                IsDoingUncalculableMovements = true;
                PtzCommandsThrottler.EnqueueCommand(new PtzCommandItem(VideoContent, command, arg1, arg2));
                IsDoingUncalculableMovements = (command != VideoPTZCommand.AbsolutePanTiltZoom);

                if (CommandSent != null)
                {
                    CommandSent(this, IsDoingUncalculableMovements ? new EventArgs<PtzCoordinateType>(PtzCoordinateType.Unpredictable) : new EventArgs<PtzCoordinateType>(PtzCoordinateType.Absolute));
                }
            }
        }

        /// <summary>
        /// Stop video cell content pan/tilt.
        /// </summary>
        public void StopPanTilt()
        {
            // No check of VideoContent or state is made, so a stop is enqueued on every call.
            PtzCommandsThrottler.EnqueueCommand(new PtzCommandItem(VideoContent, VideoPTZCommand.StopPanTilt, 0, 0));
        }

        /// <summary>
        /// Start video cell content zoomStart horizontal movement of the pan/tilt command.
        /// </summary>
        /// <param name="value">Zoom value.</param>
        public void StartZoom(int value)
        {
            // Speed is the magnitude capped at MaximumPtzSpeed, and direction is 0 for positive
            // values, 1 for zero or negative. For example, -150 sends direction 1 at speed 100.
            // The value must be above int.MinValue, for which Math.Abs throws OverflowException.
            int zoomValue = Math.Abs(value);
            if (zoomValue > MaximumPtzSpeed)
            {
                zoomValue = MaximumPtzSpeed;
            }
            if (VideoContent != null)
            {
                IsDoingUncalculableMovements = true;
                m_isZoomingPtz = true;
                PtzCommandsThrottler.EnqueueCommand(new PtzCommandItem(VideoContent, VideoPTZCommand.StartRelativeZoom, (value > 0) ? 0 : 1, zoomValue));
                if (CommandSent != null)
                {
                    CommandSent(this, new EventArgs<PtzCoordinateType>(PtzCoordinateType.Unpredictable));
                }
            }
        }

        /// <summary>
        /// Stop video cell content zoom.
        /// </summary>
        public void StopZoom()
        {
            // Stop is sent only after a StartZoom from this presenter, so repeated stops send one
            // command.
            if (VideoContent != null && m_isZoomingPtz)
            {
                PtzCommandsThrottler.EnqueueCommand(new PtzCommandItem(VideoContent, VideoPTZCommand.StopZoom, 0, 0));
                m_isZoomingPtz = false;
            }
        }

        /// <summary>
        /// Move ptz to clicked point
        /// </summary>
        /// <param name="centerPoint">Point clicked</param>
        /// <param name="parentSize">Size of parent holding the point</param>
        public void MovePtzToPoint(Point centerPoint, Size parentSize)
        {
            // A click has zero width and height, hence isPoint, which bypasses the size checks in
            // the move methods. Empty or zero-sized parents are ignored.
            if (parentSize.IsEmpty == false && parentSize.Width > 0 && parentSize.Height > 0)
            {
                if (SupportImageRelativePositioning)
                {
                    MoveToImageRelativeCoordinate(new Rect(centerPoint, centerPoint), parentSize, true);
                }
                else
                {
                    MoveToAbsoluteCoordinate(new Rect(centerPoint, centerPoint), parentSize, true);
                }
            }
        }

        /// <summary>
        /// Move ptz to clicked point
        /// </summary>
        /// <param name="rect">Rect clicked</param>
        /// <param name="parentSize">Size of parent holding the point</param>
        public void MovePtzToDrawedBox(Rect rect, Size parentSize)
        {
            if (SupportImageRelativePositioning)
            {
                MoveToImageRelativeCoordinate(rect, parentSize, false);
            }
            else
            {
                MoveToAbsoluteCoordinate(rect, parentSize, false);
            }
        }

        /// <summary>
        /// Set the PTZ value of pan, tilt and zoomFactor.
        /// </summary>
        /// <param name="zoomFactor">Zoom factor.</param>
        public void ZoomTo(double zoomFactor)
        {
            // Pan and tilt are kept and only the zoom changes. The base is the confirmed position
            // when available, otherwise the last target.
            double newPan = m_theoricalCurrentPan;
            double newTilt = m_theoricalCurrentTilt;
            if (IsAbsoluteCoordinateValidated)
            {
                newPan = CurrentPTZPosition.X;
                newTilt = CurrentPTZPosition.Y;
            }

            m_theoricalCurrentPan = newPan;
            m_theoricalCurrentTilt = newTilt;
            TheoricalCurrentZoom = zoomFactor;

            try
            {
                // Cleared so following moves chain from these targets. When there is no
                // coordinates manager, nothing is sent and no event is raised, but the targets are
                // still updated.
                IsAbsoluteCoordinateValidated = false;
                if (m_coordinatesManager != null)
                {
                    m_coordinatesManager.SetCoordinates(PtzCoordinatesType.Absolute, newPan, newTilt, zoomFactor);
                    if (CommandSent != null)
                    {
                        CommandSent(this, new EventArgs<PtzCoordinateType>(PtzCoordinateType.Absolute));
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                return;
            }
        }

        /// <summary>
        /// Update PTZ video content adapter
        /// </summary>
        public void Update()
        {
            try
            {
                // All flags are cleared first, so null content or a thrown exception leaves every
                // feature off.
                SupportPanTilt = false;
                SupportZoom = false;
                SupportAbsoluteZoom = false;
                SupportZoomBoxing = false;
                SupportCenterOnClick = false;
                SupportImageRelativePositioning = false;

                IVideoContent currentData = VideoContent;
                if (currentData != null)
                {
                    // A missing "CameraGuid" yields Guid.Empty. Initialize must have run first;
                    // otherwise Proxy is null and the failure is caught and shown below.
                    Guid cameraGuid = currentData.GetValueOrDefault<Guid>("CameraGuid");
                    Guid previousCameraGuid = m_boCamera != null ? m_boCamera.EntityGuid : Guid.Empty;
                    m_boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(cameraGuid);
                    UpdatePtzCapabilities();
                    if ((m_boCamera != null ? m_boCamera.EntityGuid : Guid.Empty) != previousCameraGuid)
                    {
                        ResetCoordinatesManager();
                    }
                    else
                    {
                        UpdateCoordinateManager();
                    }
                }
                else
                {
                    m_boCamera = null;
                }
            }
            catch (Exception ex)
            {
                EmoMessageBox.ShowException(ex);
            }
        }

        /// <summary>
        /// DisposeCoordinatesManager - Helper to dispose coordinates manager
        /// </summary>
        private void DisposeCoordinatesManager()
        {
            if (m_coordinatesManager != null)
            {
                m_coordinatesManager.CoordinatesReceived -= OnCoordinatesManagerCoordinatesReceived;
                m_coordinatesManager.PtzStarted -= OnCoordinatesManagerPtzStarted;
                m_coordinatesManager.PtzStopped -= OnCoordinatesManagerPtzStopped;
                m_coordinatesManager.Dispose();
                m_coordinatesManager = null;
            }
        }

        /// <summary>
        /// Subscribe to content changed event.
        /// </summary>
        /// <param name="content">Video content to subscribe</param>
        private void SubscribeContent(IVideoContent content)
        {
            if (content != null)
            {
                content.VideoModeChanged += OnVideoContentVideoModeChanged;
                content.StreamDimensionChanged += OnVideoContentStreamDimensionChanged;
                content.OverlayDisplayModeChanged += OnVideoContentOverlayDisplayModeChanged;
                content.DigitalZoomChanged += OnVideoContentDigitalZoomChanged;
            }
        }

        /// <summary>
        /// Unsubscribe content changed event.
        /// </summary>
        /// <param name="content">Video content to unsubscribe</param>
        private void UnsubscribeContent(IVideoContent content)
        {
            if (content != null)
            {
                content.VideoModeChanged -= OnVideoContentVideoModeChanged;
                content.StreamDimensionChanged -= OnVideoContentStreamDimensionChanged;
                content.OverlayDisplayModeChanged -= OnVideoContentOverlayDisplayModeChanged;
                content.DigitalZoomChanged -= OnVideoContentDigitalZoomChanged;
            }
        }

        /// <summary>
        /// Update PTZ capabilities
        /// </summary>
        private void UpdatePtzCapabilities()
        {
            if (m_boCamera != null && VideoContent != null)
            {
                // The other flags below require this privilege. All of them require Legacy video
                // mode, so other modes show no PTZ controls.
                bool hasPan = (Workspace.Privileges.HasPrivilege(m_boCamera.EntityGuid, Privilege.BasicPtzOperations));

                bool supportPanTilt = false;
                bool supportZoom = false;
                bool supportAbsoluteCoordinatesCommand = false;
                bool supportPhysicalLocationCommand = false;

                var capabilities = m_boCamera.PTZCapabilities;
                if (capabilities != null)
                {
                    supportPanTilt = capabilities.IsSupportedCommand(PtzCommandType.AbsolutePanTilt);
                    supportZoom = capabilities.IsSupportedCommand(PtzCommandType.AbsoluteZoom);
                    supportAbsoluteCoordinatesCommand = capabilities.IsSupportedCommand(PtzCommandType.AbsoluteCoordinates);
                    supportPhysicalLocationCommand = capabilities.IsSupportedCommand(PtzCommandType.PhysicalLocation);
                }

                SupportPanTilt =
                    hasPan &&
                    m_boCamera.IsPtz &&
                    m_boCamera.Running &&
                    supportPanTilt &&
                    VideoContent.VideoMode == VideoMode.Legacy;

                SupportZoom =
                    hasPan &&
                    m_boCamera.IsPtz &&
                    m_boCamera.Running &&
                    supportZoom &&
                    VideoContent.VideoMode == VideoMode.Legacy;

                SupportImageRelativePositioning =
                    m_boCamera.IsPtz &&
                    m_boCamera.Running &&
                    supportPhysicalLocationCommand &&
                    VideoContent.VideoMode == VideoMode.Legacy;

                var supportAbsoluteCoordinates =
                    hasPan &&
                    m_boCamera.IsPtz &&
                    m_boCamera.Running &&
                    supportAbsoluteCoordinatesCommand &&
                    VideoContent.VideoMode == VideoMode.Legacy;

                // This runs after SupportImageRelativePositioning is set above. When absolute
                // coordinates are not supported, it clears that flag again, so image-relative
                // positioning survives only together with absolute coordinates.
                UpdateAbsoluteCoordinatesCapabilities(supportAbsoluteCoordinates);
            }
        }

        /// <summary>
        /// Update absolute coordinates capabilities
        /// </summary>
        /// <param name="supportAbsoluteCoordinates"></param>
        private void UpdateAbsoluteCoordinatesCapabilities(bool supportAbsoluteCoordinates)
        {
            if (supportAbsoluteCoordinates)
            {
                // If PtzSpecificConfig does not deserialise to XmlPtzCoordinates, all limits fall
                // back to zero. A MaximumZoomFactor of 0 then turns zoom boxing and absolute zoom
                // off.
                var ptzCoordinate = XmlBusinessObjectBase.Deserialize(m_boCamera.PtzSpecificConfig, typeof(XmlPtzCoordinates)) as XmlPtzCoordinates;
                if (ptzCoordinate != null)
                {
                    // Each of these setters fires OnUpdateAbsoluteCoordinateSupport, so features
                    // are recomputed several times with partly updated values. The call after the
                    // block gives the final result.
                    MaximumZoomFactor = ptzCoordinate.MaxZoomFactor;
                    HorizontalFieldOfView = ptzCoordinate.HorizontalFieldOfView;
                    VerticalFieldOfView = ptzCoordinate.VerticalFieldOfView;
                    MinimumPanAngle = ptzCoordinate.MinimumPanAngle;
                    MaximumPanAngle = ptzCoordinate.MaximumPanAngle;
                    MinimumTiltAngle = ptzCoordinate.MinimumTiltAngle;
                    MaximumTiltAngle = ptzCoordinate.MaximumTiltAngle;
                    InvertTiltAxis = ptzCoordinate.InvertTiltAxis;
                    InvertPanAxis = ptzCoordinate.InvertPanAxis;
                    TiltFlipMode = ptzCoordinate.TiltFlipMode;
                    UseCoordinatesControls = ptzCoordinate.UseCoordinatesControls;
                }
                else
                {
                    MaximumZoomFactor = 0.0;
                    HorizontalFieldOfView = 0.0;
                    VerticalFieldOfView = 0.0;
                    MinimumPanAngle = 0.0;
                    MaximumPanAngle = 0.0;
                    MinimumTiltAngle = 0.0;
                    MaximumTiltAngle = 0.0;
                    InvertTiltAxis = false;
                    InvertPanAxis = false;
                    TiltFlipMode = FlipMode.Never;
                    UseCoordinatesControls = false;
                }

                UpdateSupportedManipulationFeatures();
            }
            else
            {
                MaximumZoomFactor = 0.0;
                HorizontalFieldOfView = 0.0;
                VerticalFieldOfView = 0.0;
                MinimumPanAngle = 0.0;
                MaximumPanAngle = 0.0;
                MinimumTiltAngle = 0.0;
                MaximumTiltAngle = 0.0;
                InvertTiltAxis = false;
                InvertPanAxis = false;
                TiltFlipMode = FlipMode.Never;
                UseCoordinatesControls = false;

                SupportZoomBoxing = false;
                SupportCenterOnClick = false;
                SupportImageRelativePositioning = false;
                SupportAbsoluteZoom = false;
            }
        }

        /// <summary>
        /// Update current coordinates manager
        /// </summary>
        private void UpdateCoordinateManager()
        {
            // A manager that is still tracking movement is kept as is. The decision to keep or
            // drop it is deferred to the stop report.
            if (m_coordinatesManager != null && m_coordinatesManager.IsPtzStopped == false)
            {
                // Do nothing if coordinates manager already exists and ptz isn't stopped
                return;
            }

            if (m_boCamera == null)
            {
                DisposeCoordinatesManager();
            }
            else
            {
                // Coordinates are tracked for a tile only when it is selected, has one
                // coordinate-based feature, and the camera config asks for coordinate controls.
                bool isSelected = m_tileState != null && m_tileState.IsSelected && (SupportZoomBoxing || SupportAbsoluteZoom || SupportCenterOnClick) && UseCoordinatesControls;
                // When no tile layout was found, the manager is created regardless of selection.
                if (m_boCamera.IsPtz && (m_tileLayout == null || isSelected))
                {
                    // An existing manager that is stopped but still wanted is reused rather than
                    // rebuilt.
                    if (m_coordinatesManager != null)
                    {
                        return;
                    }

                    // Select the correct application guid and network
                    Guid currentNetwork = Guid.Empty;
                    var networkOption = OptionsHelper.GetCurrentNetworkOptions(this.Workspace);
                    if (networkOption != null)
                    {
                        currentNetwork = networkOption.ClientNetwork;
                    }

                    Guid applicationGuid = Proxy.CurrentUserGuid;
                    Guid userApplicationGuid = Proxy.ApplicationGuid;
                    bool isFederated = false;
                    // A federated camera is addressed with its federation user and master role
                    // instead of the local user and application.
                    if (m_boCamera != null && m_boCamera.IsFederated)
                    {
                        isFederated = true;
                        applicationGuid = m_boCamera.FederationUserId;
                        userApplicationGuid = m_boCamera.Owners.MasterRole;
                    }

                    // The first PTZ stream of type DirectOptimized for the client network is used.
                    // It is null when none exists and is passed on as such.
                    var stream = m_boCamera.GetStreams(currentNetwork).Get(StreamingType.Ptz, StreamingMode.DirectOptimized).FirstOrDefault();
                    m_coordinatesManager = new PtzCoordinatesManager(this.Dispatcher);
                    m_coordinatesManager.Initialize(m_boCamera.EntityGuid, stream, ReceivingMode.ViaProbe, m_boCamera.Name, Proxy);
                    m_coordinatesManager.ConfigureAdditionalParameter("IsFederationUser", isFederated);
                    m_coordinatesManager.ConfigureAdditionalParameter("ApplicationGuid", applicationGuid);
                    m_coordinatesManager.ConfigureAdditionalParameter("UserApplicationGuid", userApplicationGuid);

                    m_coordinatesManager.CoordinatesReceived += OnCoordinatesManagerCoordinatesReceived;
                    m_coordinatesManager.PtzStarted += OnCoordinatesManagerPtzStarted;
                    m_coordinatesManager.PtzStopped += OnCoordinatesManagerPtzStopped;
                }
                else
                {
                    DisposeCoordinatesManager();
                }
            }
        }

        /// <summary>
        /// Update supported manipulation features
        /// </summary>
        private void UpdateSupportedManipulationFeatures()
        {
            // Is Rect has 0.01 degrees difference, we consider is like no difference to avoid floating point imprecisions
            SupportZoomBoxing = SupportPanTilt
                                    && SupportZoom
                                    && HorizontalFieldOfView > 0
                                    && VerticalFieldOfView > 0
                                    && Math.Abs((MinimumPanAngle - MaximumPanAngle) - 0) > 0.01
                                    && Math.Abs((MinimumTiltAngle - MaximumTiltAngle) - 0) > 0.01
                                    && MaximumZoomFactor > 1.000001;
            // Centre-on-click needs pan/tilt, positive fields of view and non-degenerate pan and
            // tilt ranges, but no zoom. A range of 0 to 0 turns it off.
            SupportCenterOnClick = SupportPanTilt
                                    && HorizontalFieldOfView > 0
                                    && VerticalFieldOfView > 0
                                    && Math.Abs((MinimumPanAngle - MaximumPanAngle) - 0) > 0.01
                                    && Math.Abs((MinimumTiltAngle - MaximumTiltAngle) - 0) > 0.01;
            // A MaximumZoomFactor of 1 means no optical zoom, so absolute zoom is offered only
            // above it. The small margin absorbs rounding.
            SupportAbsoluteZoom = SupportZoom && MaximumZoomFactor > 1.000001;
        }

        /// <summary>
        /// Reset coordinates manager
        /// </summary>
        private void ResetCoordinatesManager()
        {
            DisposeCoordinatesManager();
            UpdateCoordinateManager();
        }

        private void MoveToImageRelativeCoordinate(Rect zoomRect, Size parentSize, bool isPoint)
        {
            // Unlike the absolute path, this also requires a positive parent size. The position is
            // converted to two command arguments and no theoretical targets are updated; those
            // follow from coordinate reports.
            if (zoomRect.IsEmpty == false && (zoomRect.Width > 0 || isPoint) && (zoomRect.Height > 0 || isPoint) && parentSize.Width > 0 && parentSize.Height > 0)
            {
                if (SupportImageRelativePositioning)
                {
                    PtzCoordinatesManagerHelpers.ConvertPtzArgument(zoomRect, parentSize, out int arg1, out int arg2);
                    PtzCommandsThrottler.EnqueueCommand(new PtzCommandItem(VideoContent, VideoPTZCommand.ImageRelativePositioning, arg1, arg2));
                    if (CommandSent != null)
                    {
                        CommandSent(this, new EventArgs<PtzCoordinateType>(PtzCoordinateType.Absolute));
                    }
                }
            }
        }

        private void MoveToAbsoluteCoordinate(Rect zoomRect, Size parentSize, bool isPoint)
        {
            if (zoomRect.IsEmpty == false && (zoomRect.Width > 0 || isPoint) && (zoomRect.Height > 0 || isPoint))
            {
                // The box is scaled to 0..1 of the parent, then shifted so the image centre is
                // 0,0. On an 800x600 parent, a click at 600,150 becomes 0.75,0.25 and then
                // 0.25,-0.25.
                var position = new Rect(
                    new Point(zoomRect.Left / parentSize.Width, zoomRect.Top / parentSize.Height),
                    new Point(zoomRect.Right / parentSize.Width, zoomRect.Bottom / parentSize.Height));
                position.Offset(-.5, -.5);

                // Nothing is sent until the camera has reported coordinates at least once, with a
                // non-zero zoom and both fields of view configured. After ResetCoordinates this
                // holds until the next report.
                if (CurrentPTZPosition.Z != 0 && m_isAbsoluteCoordinatesInitialized
                    && HorizontalFieldOfView > 0 && VerticalFieldOfView > 0
                    && m_coordinatesManager != null)
                {
                    Point positionCenter = new Point(position.Left + (position.Width / 2), position.Top + (position.Height / 2));
                    double newPan = m_theoricalCurrentPan;
                    double newTilt = m_theoricalCurrentTilt;
                    double newZoom = TheoricalCurrentZoom;
                    // A position confirmed by a stop report is used as the base. Otherwise the
                    // last target sent is used, so clicks made while the camera is still moving
                    // chain from where it was sent, not from a stale report.
                    if (IsAbsoluteCoordinateValidated)
                    {
                        newPan = CurrentPTZPosition.X;
                        newTilt = CurrentPTZPosition.Y;
                        newZoom = CurrentPTZPosition.Z;
                    }

                    // The visible angle shrinks with zoom. With HorizontalFieldOfView 60 and zoom
                    // 2, 30 degrees are visible, so a click at 0.25 from centre gives deltaPan
                    // 7.5.
                    var panAngle = (HorizontalFieldOfView / newZoom);
                    var tiltAngle = (VerticalFieldOfView / newZoom);

                    // When point is clicked, we keep the same zoom
                    double zoomFactor = 1.0 / position.Width;

                    double deltaPan = panAngle * positionCenter.X;
                    double deltaTilt = tiltAngle * positionCenter.Y;
                    deltaTilt = InvertTiltAxis ? -deltaTilt : deltaTilt;
                    deltaPan = InvertPanAxis ? -deltaPan : deltaPan;

                    double moveToPan = newPan + deltaPan;
                    double moveToTilt = newTilt + deltaTilt;
                    double moveToZoom = newZoom;

                    if (isPoint == false)
                    {
                        moveToZoom = (newZoom * zoomFactor);

                        if (moveToZoom > MaximumZoomFactor)
                        {
                            moveToZoom = MaximumZoomFactor;
                        }
                    }

                    try
                    {
                        // Cleared before sending, so following moves use the theoretical values
                        // until OnCoordinatesManagerPtzStopped sets it again.
                        IsAbsoluteCoordinateValidated = false;

                        // Tilt is passed first, because a tilt flip changes pan before pan is
                        // wrapped.
                        RestrictedPanTilt(ref moveToTilt, ref moveToPan);

                        // The targets are stored before SetCoordinates. If it throws
                        // ArgumentOutOfRangeException, they stay updated but CommandSent is not
                        // raised.
                        m_theoricalCurrentTilt = moveToTilt;
                        m_theoricalCurrentPan = moveToPan;
                        TheoricalCurrentZoom = moveToZoom;

                        m_coordinatesManager.SetCoordinates(PtzCoordinatesType.Absolute, moveToPan, moveToTilt, moveToZoom);

                        if (CommandSent != null)
                        {
                            CommandSent(this, new EventArgs<PtzCoordinateType>(PtzCoordinateType.Absolute));
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Restricted pan tilt new values to the field of view
        /// </summary>
        /// <param name="newTilt">New tilt</param>
        /// <param name="newPan">New pan</param>
        private void RestrictedPanTilt(ref double newTilt, ref double newPan)
        {
            // In North mode, tilt below the minimum is taken as passing over the pole. Pan turns
            // 180 degrees and tilt is mirrored back inside. With tilt range -90..90, newTilt -100
            // becomes -80. With pan range -180..180, pan -10 is nearer the minimum, so it becomes
            // 170 and stays within range. Tilt above the maximum is only clamped.
            if (TiltFlipMode == FlipMode.North)
            {
                if (newTilt < MinimumTiltAngle)
                {
                    if (Math.Abs(newPan - MinimumPanAngle) < Math.Abs(newPan - MaximumPanAngle))
                    {
                        newPan += 180;
                    }
                    else
                    {
                        newPan -= 180;
                    }

                    newTilt = newTilt < MinimumTiltAngle
                                  ? MinimumTiltAngle + (MinimumTiltAngle - newTilt)
                                  : newTilt;
                }
                else if (newTilt > MaximumTiltAngle)
                {
                    newTilt = MaximumTiltAngle;
                }
            }
            else if (TiltFlipMode == FlipMode.South)
            {
                if (newTilt > MaximumTiltAngle)
                {
                    if (Math.Abs(newPan - MinimumPanAngle) < Math.Abs(newPan - MaximumPanAngle))
                    {
                        newPan += 180;
                    }
                    else
                    {
                        newPan -= 180;
                    }

                    newTilt = newTilt > MaximumTiltAngle
                                 ? MaximumTiltAngle + (MaximumTiltAngle - newTilt)
                                 : newTilt;
                }
                else if (newTilt < MinimumTiltAngle)
                {
                    newTilt = MinimumTiltAngle;
                }
            }
            else
            {
                if (newTilt > MaximumTiltAngle)
                {
                    newTilt = MaximumTiltAngle;
                }
                else if (newTilt < MinimumTiltAngle)
                {
                    newTilt = MinimumTiltAngle;
                }
            }

            // video explorer page or workspace is not loaded yet!
            if ((int)(MaximumPanAngle - MinimumPanAngle) <= 0)
            {
                newPan = MinimumPanAngle;
                return;
            }

            // Pan past the range is first wrapped by 360 degrees, since the tilt flip above can
            // push it out. With range 0 to 350 and newPan 365, tmpPan is 5, which is inside. With
            // range -170 to 170, newPan 185, HorizontalFieldOfView 60 and zoom 2, tmpPan is -175,
            // but -175 + 15 > -170. Because half the visible width still reaches the range, pan
            // snaps to the minimum. Otherwise it is clamped to the maximum.
            if (newPan > MaximumPanAngle)
            {
                var tmpPan = newPan - 360;
                if (tmpPan > MinimumPanAngle)
                {
                    newPan = tmpPan;
                    return;
                }
                else if ((tmpPan + ((HorizontalFieldOfView / CurrentPTZPosition.Z) / 2)) > MinimumPanAngle)
                {
                    newPan = MinimumPanAngle;
                    return;
                }

                newPan = MaximumPanAngle;
            }
            else if (newPan < MinimumPanAngle)
            {
                var tmpPan = newPan + 360;
                if (tmpPan < MaximumPanAngle)
                {
                    newPan = tmpPan;
                    return;
                }
                else if ((tmpPan - ((HorizontalFieldOfView / CurrentPTZPosition.Z) / 2)) < MaximumPanAngle)
                {
                    newPan = MaximumPanAngle;
                    return;
                }

                newPan = MinimumPanAngle;
            }
        }

        /// <summary>
        /// Call when coordinates were invalidated
        /// </summary>
        private void ResetCoordinates()
        {
            // m_isAbsoluteCoordinatesInitialized is reset together with the zero position, so the
            // first report after this again seeds the theoretical targets.
            CurrentPTZPosition = new Point3D(0.0, 0.0, 0.0);
            m_theoricalCurrentPan = 0.0;
            m_theoricalCurrentTilt = 0.0;
            TheoricalCurrentZoom = 0.0;
            m_isAbsoluteCoordinatesInitialized = false;
        }

        #region Event Handlers

        /// <summary>
        /// Called when video content changed
        /// </summary>
        /// <param name="d">Instance reference</param>
        /// <param name="e">Property change event argument</param>
        private static void OnPropertyVideoContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PtzControlPresenter instance = d as PtzControlPresenter;
            if (instance != null)
            {
                instance.OnVideoContentChanged(e);
            }
        }

        /// <summary>
        /// Called when Data changed
        /// </summary>
        /// <param name="d">Instance reference</param>
        /// <param name="e">Property change event argument</param>
        private static void OnPropertyDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PtzControlPresenter tileControl = d as PtzControlPresenter;
            if (tileControl != null)
            {
                tileControl.OnDataChanged();
            }
        }

        /// <summary>
        /// Called when IsContentUnpacked changed
        /// </summary>
        /// <param name="d">Instance reference</param>
        /// <param name="e">Property change event argument</param>
        private static void OnPropertyIsContentUnpackedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PtzControlPresenter instance = d as PtzControlPresenter;
            if (instance != null)
            {
                instance.OnIsContentUnpackedChanged();
            }
        }

        /// <summary>
        /// Method used to trigger the CurrentCoordinatesChanged when the event changed
        /// </summary>
        /// <param name="d">Instance reference</param>
        /// <param name="e">Property change event argument</param>
        private static void OnCurrentCoordinatesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PtzControlPresenter instance = d as PtzControlPresenter;
            if (instance != null)
            {
                instance.OnCurrentCoordinatesChanged();
            }
        }

        /// <summary>
        /// Method used to trigger the MaximumZoomFactorChanged when the event changed
        /// </summary>
        /// <param name="d">Instance reference</param>
        /// <param name="e">Property change event argument</param>
        private static void OnMaximumZoomFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PtzControlPresenter instance = d as PtzControlPresenter;
            if (instance != null)
            {
                instance.OnMaximumZoomFactorChanged(e);
            }
        }

        /// <summary>
        /// Method used to trigger the IsPtzMoving when the event changed
        /// </summary>
        /// <param name="d">Instance reference</param>
        /// <param name="e">Property change event argument</param>
        private static void OnPtzMovingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PtzControlPresenter instance = d as PtzControlPresenter;
            if (instance != null)
            {
                instance.OnPtzMovingChanged(e);
            }
        }

        /// <summary>
        /// Called when the video content is changed
        /// </summary>
        /// <param name="e"></param>
        private void OnVideoContentChanged(DependencyPropertyChangedEventArgs e)
        {
            if (VideoContentChanged != null)
            {
                VideoContentChanged(this, e);
            }

            var oldContent = (e.OldValue as IVideoContent);
            UnsubscribeContent(oldContent);
            var newContent = (e.NewValue as IVideoContent);
            SubscribeContent(newContent);

            // Capabilities and the tile state are refreshed before the manager is rebuilt, because
            // UpdateCoordinateManager reads the Support flags, UseCoordinatesControls and
            // m_tileState.
            UpdatePtzCapabilities();
            UpdateTileState();
            // Zeroing the position blocks absolute moves until the new camera reports coordinates.
            ResetCoordinates();
            ResetCoordinatesManager();
        }

        /// <summary>
        /// Called when data changed
        /// </summary>
        private void OnDataChanged()
        {
            UpdateTileState();
            ResetCoordinatesManager();
        }

        /// <summary>
        /// Called when tile state changed
        /// </summary>
        private void UpdateTileState()
        {
            if (m_tileState != null)
            {
                // The same tile still holds this content, so its subscriptions and the layout are
                // kept.
                if (m_tileState.Content == Data)
                {
                    return;
                }

                m_tileState.IsContentCyclingChanged -= OnTileStateIsContentCyclingChanged;
                m_tileState.IsSelectedChanged -= OnTileIsSelectedChanged;
                m_tileState = null;
            }

            if (Workspace != null && Workspace.ActiveMonitor != null && Workspace.ActiveMonitor.ActivePage != null)
            {
                var tileLayoutHost = Workspace.ActiveMonitor.ActivePage as ITileLayoutHost;
                if (tileLayoutHost != null)
                {
                    m_tileLayout = tileLayoutHost.DisplayedLayout;
                    if (m_tileLayout != null)
                    {
                        // When the tile is unpacked, its state lives in the unpacked layout.
                        if (m_tileLayout.UnpackedLayout != null)
                        {
                            m_tileLayout = m_tileLayout.UnpackedLayout;
                        }

                        foreach (ITileState tileState in m_tileLayout.States)
                        {
                            // Only the first tile showing this content is tracked.
                            if (tileState != null && tileState.Content == Data)
                            {
                                m_tileState = tileState;
                                UpdatePtzCapabilities();
                                break;
                            }
                        }
                    }
                }
            }

            if (m_tileState != null)
            {
                m_tileState.IsContentCyclingChanged += OnTileStateIsContentCyclingChanged;
                m_tileState.IsSelectedChanged += OnTileIsSelectedChanged;
            }
        }

        /// <summary>
        /// Called when IsContentUnpacked changed
        /// </summary>
        private void OnIsContentUnpackedChanged()
        {
            UpdatePtzCapabilities();
        }

        /// <summary>
        /// Events sent when the camera's coordinates change
        /// </summary>
        private void OnCurrentCoordinatesChanged()
        {
            if (CurrentCoordinatesChanged != null)
            {
                // Raised from the dependency property callback, which WPF runs only when the value
                // changes, so identical reports raise nothing.
                CurrentCoordinatesChanged(this, new EventArgs<Point3D>(CurrentPTZPosition));
            }
        }

        /// <summary>
        /// Called when MaximumZoomFactor changed
        /// </summary>
        /// <param name="e">event argss</param>
        private void OnMaximumZoomFactorChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateSupportedManipulationFeatures();
            if (MaximumZoomFactorChanged != null)
            {
                MaximumZoomFactorChanged(this, new EventArgs<double>(MaximumZoomFactor));
            }
        }

        /// <summary>
        /// Called when VerticalFieldOfView or HorizontalFieldOfView changed
        /// </summary>
        private static void OnUpdateAbsoluteCoordinateSupport(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PtzControlPresenter instance = d as PtzControlPresenter;
            if (instance != null)
            {
                instance.OnUpdateAbsoluteCoordinateSupport(e);
            }
        }

        /// <summary>
        /// Called when VerticalFieldOfView changed
        /// </summary>
        private void OnUpdateAbsoluteCoordinateSupport(DependencyPropertyChangedEventArgs e)
        {
            UpdateSupportedManipulationFeatures();
        }

        /// <summary>
        /// Called when IsPtzMoving changed
        /// </summary>
        /// <param name="e">Events args</param>
        private void OnPtzMovingChanged(DependencyPropertyChangedEventArgs e)
        {
            if (PtzMovingChanged != null)
            {
                // As with position, this is raised only when IsPtzMoving actually flips.
                PtzMovingChanged(this, new EventArgs<bool>((bool)e.NewValue));
            }
        }

        /// <summary>
        /// Called when current coordinates received
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Events args</param>
        private void OnCoordinatesManagerCoordinatesReceived(object sender, PtzCoordinatesEventArgs e)
        {
            CurrentPTZPosition = new Point3D(e.Coordinates.Pan, e.Coordinates.Tilt, e.Coordinates.Zoom);

            // Reports overwrite the theoretical targets only on the first report, or when the
            // camera positions itself through image-relative commands. Otherwise, a report
            // arriving mid-move would pull chained targets back to an intermediate position.
            if (m_isAbsoluteCoordinatesInitialized == false || SupportImageRelativePositioning)
            {
                // Set position only if its the first time we receive information or if position is set from other source like motion or digital
                m_theoricalCurrentPan = CurrentPTZPosition.X;
                m_theoricalCurrentTilt = CurrentPTZPosition.Y;
                TheoricalCurrentZoom = CurrentPTZPosition.Z;
            }

            m_isAbsoluteCoordinatesInitialized = true;
        }

        /// <summary>
        /// Called when PTZ started
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        private void OnCoordinatesManagerPtzStarted(object sender, PtzCoordinatesEventArgs e)
        {
            IsPtzMoving = true;
        }

        /// <summary>
        /// Called when PTZ stopped
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCoordinatesManagerPtzStopped(object sender, PtzCoordinatesEventArgs e)
        {
            // A stop report is taken as the camera's true position, so the next absolute move
            // starts from it. Start and relative commands set IsDoingUncalculableMovements, and
            // only this handler clears it.
            IsDoingUncalculableMovements = false;
            IsPtzMoving = false;

            CurrentPTZPosition = new Point3D(e.Coordinates.Pan, e.Coordinates.Tilt, e.Coordinates.Zoom);
            IsAbsoluteCoordinateValidated = true;
            m_isAbsoluteCoordinatesInitialized = true;
            // Re-evaluated once a stop arrives, because UpdateCoordinateManager returns early
            // while its IsPtzStopped is false.
            UpdateCoordinateManager();
        }

        /// <summary>
        /// Called when IsSelected changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnTileIsSelectedChanged(object sender, EventArgs eventArgs)
        {
            UpdateCoordinateManager();
        }

        /// <summary>
        /// Called when <see cref="VideoContent"/>VideoMode changed
        /// </summary>
        private void OnVideoContentVideoModeChanged(object sender, EventArgs e)
        {
            if (VideoContent != null)
            {
                // Any mode change while content is set also notifies listeners of a digital zoom
                // change, before capabilities are recomputed.
                OnVideoContentDigitalZoomChanged(sender, e);
            }
            Update();
        }

        /// <summary>
        /// Called when <see cref="VideoContent"/>StreamDimension changed
        /// </summary>
        private void OnVideoContentStreamDimensionChanged(object sender, EventArgs e)
        {
            if (VideoContentStreamDimensionChanged != null)
            {
                VideoContentStreamDimensionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when <see cref="VideoContent"/> OverlayDisplayMode changed
        /// </summary>
        private void OnVideoContentOverlayDisplayModeChanged(object sender, EventArgs e)
        {
            if (VideoContentOverlayDisplayModeChanged != null)
            {
                VideoContentOverlayDisplayModeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when <see cref="VideoContent"/> DigitalZoom changed
        /// </summary>
        private void OnVideoContentDigitalZoomChanged(object sender, EventArgs e)
        {
            if (VideoContentDigitalZoomChanged != null)
            {
                VideoContentDigitalZoomChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when <see cref="m_tileState"/>IsContentCyclingChanged
        /// </summary>
        private void OnTileStateIsContentCyclingChanged(object sender, EventArgs e)
        {
            UpdatePtzCapabilities();
        }

        /// <summary>
        /// Called when entity invalidated
        /// </summary>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            if (VideoContent != null)
            {
                // Invalidate Ptz capabilities if the source ptz invalidated
                foreach (var eventData in e.Updates)
                {
                    // Only invalidations that carry the PTZ capabilities flag for this content's
                    // camera trigger a recompute.
                    if (eventData.ValidFlag.HasFlag(ValidFlags.PTZCapabilities) &&
                        eventData.EntityGuid == VideoContent.Camera)
                    {
                        UpdatePtzCapabilities();
                    }
                }
            }
        }

        /// <summary>
        /// Called when a new entity is added.
        /// </summary>
        private void OnProxyEntityAdded(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityAddedEventArgs e)
        {
            if (VideoContent != null)
            {
                foreach (var eventData in e.Updates)
                {
                    // A camera added after Update is picked up here and its coordinates manager
                    // rebuilt. The Support flags are not recomputed in this handler.
                    if (eventData.EntityGuid == VideoContent.Camera)
                    {
                        m_boCamera = Workspace.Proxy.EntityManager.GetEntity<IBOCamera>(VideoContent.Camera);
                        ResetCoordinatesManager();
                        break;
                    }
                }
            }
        }

        #endregion

        #region Dispose
        /// <summary>
        /// Dispose pattern implementation
        /// </summary>
        /// <param name="disposing">Indicate if object is disposing.</param>
        public virtual void Dispose(bool disposing)
        {
            // Handlers are removed only when disposing. m_isDisposed is set in both paths, so a
            // later call does nothing.
            if (disposing && !m_isDisposed)
            {
                DisposeCoordinatesManager();

                if (Proxy != null)
                {
                    Proxy.RoutableReceived -= OnProxyEventReceived;
                    Proxy.EntityManager.EntityAdded -= OnProxyEntityAdded;
                    Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
                }

                if (m_tileState != null)
                {
                    m_tileState.IsContentCyclingChanged -= OnTileStateIsContentCyclingChanged;
                    m_tileState.IsSelectedChanged -= OnTileIsSelectedChanged;
                }
            }
            m_isDisposed = true;
        }

        /// <summary>
        /// Dispose pattern implementation
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~PtzControlPresenter()
        {
            Dispose(false);
        }

        #endregion

        #region Enums

        /// <summary>
        /// important: will be used to log with id, do not change the order. You can append at the end
        /// </summary>
        public enum PtzCoordinateType
        {
            Absolute,
            Unpredictable
        }

        #endregion

        #region Constants

        /// <summary>
        /// The maximum ptz speed
        /// </summary>
        public const int MaximumPtzSpeed = 100;

        #endregion
    }
}
