using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Codec.Dewarping.LensProperties;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Media.Video.Decoding;
using Lantedor.Platform.Tiles.Overlay;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Video.Common.VideoSurveillance;
using Lantedor.Video.Enumerations.VideoSurveillance;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Options;

namespace Lantedor.VideoSurveillance.Module.Components.TileView.DigitalPtz
{
    /// <summary>
    /// Class used to add PTZ DP features to a standard tile.
    /// </summary>
    public partial class DigitalPtzCtl : UserControl
    {
        #region Events
        /// <summary>
        /// Occurs when [force update view window changed].
        /// </summary>
        public event EventHandler ForceUpdateViewWindowChanged;
        /// <summary>
        /// Registers additiionnal rendering surface.
        /// </summary>
        public event EventHandler<EventArgs> RegisterAdditionnalRenderingSurface;

        /// <summary>
        /// The subscribe digital PTZ event.
        /// </summary>
        public event EventHandler SubscribeDigitalPtz;

        /// <summary>
        /// Event raised when the function to unsubscribe PTZ is called.
        /// </summary>
        public event EventHandler UnsubscribeDigitalPtz;

        /// <summary>
        /// Event raised when the view of the DP PTZ changes. 
        /// It notifies others tiles (tailing) and the server about the new DP coordinates.
        /// </summary>
        public event EventHandler<ViewChangeEventArgs> ViewChanged;
        #endregion

        #region Dependency properties

        /// <summary>
        /// Identifies the <see cref="CanMove"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanMoveProperty =
            DependencyProperty.Register("CanMove", typeof(bool), typeof(DigitalPtzCtl), new UIPropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="CanZoom"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanZoomProperty =
            DependencyProperty.Register("CanZoom", typeof(bool), typeof(DigitalPtzCtl), new UIPropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="DigitalPtzCoordinates"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DigitalPtzCoordinatesProperty =
            DependencyProperty.Register("DigitalPtzCoordinates", typeof(DigitalPtzCoordinates), typeof(DigitalPtzCtl),
                                        new PropertyMetadata(null, OnDigitalPtzCoordinatesPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="HasDigitalZoomPrivileges"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HasDigitalZoomPrivilegesProperty =
            DependencyProperty.Register("HasDigitalZoomPrivileges", typeof(bool), typeof(DigitalPtzCtl), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="Host"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HostProperty =
            DependencyProperty.Register("Host", typeof(TileOverlayHost), typeof(DigitalPtzCtl),
                                        new PropertyMetadata(OnHostPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="IsBlocked"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsBlockedProperty =
            DependencyProperty.Register("IsBlocked", typeof(bool), typeof(DigitalPtzCtl), new PropertyMetadata(false, OnIsBlockedPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="IsInformationAvailable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsInformationAvailableProperty =
            DependencyProperty.Register("IsInformationAvailable", typeof(bool), typeof(DigitalPtzCtl), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="IsTailingActivated"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsTailingActivatedProperty =
            DependencyProperty.Register("IsTailingActivated", typeof(bool), typeof(DigitalPtzCtl), new PropertyMetadata(false, OnIsTailingActivatedPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Presenter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register("Presenter", typeof(DigitalPtzPresenter), typeof(DigitalPtzCtl), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ShowOverview"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowOverviewProperty =
            DependencyProperty.Register("ShowOverview", typeof(bool), typeof(DigitalPtzCtl), new UIPropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="TileCommandMenuActualHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TileCommandMenuActualHeightProperty =
            DependencyProperty.Register("TileCommandMenuActualHeight", typeof(double), typeof(DigitalPtzCtl), new UIPropertyMetadata(0.0));

        /// <summary>
        /// Identifies the <see cref="VideoLens"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VideoLensProperty =
            DependencyProperty.Register("VideoLens", typeof(ILens), typeof(DigitalPtzCtl), new PropertyMetadata(OnVideoLensPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="VideoOptions"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VideoOptionsProperty =
            DependencyProperty.Register("VideoOptions", typeof(IOptionsExtension), typeof(DigitalPtzCtl), new PropertyMetadata(null));

        #endregion

        #region Fields

        private IBOCamera m_camera;

        private bool m_isRenderingVideo;
        private Guid m_lastCameraPopUpErrorGuid;
        private bool m_updatingCoordinates;
        private IWorkspace m_workspace;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value that indicates if the camera can move during DP PTZ.
        /// </summary>
        /// <value><c>true</c> if this instance can move; otherwise, <c>false</c>.</value>
        public bool CanMove
        {
            get { return (bool)GetValue(CanMoveProperty); }
            set { SetValue(CanMoveProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates if the camera can zoom during DP PTZ.
        /// </summary>
        /// <value><c>true</c> if this instance can zoom; otherwise, <c>false</c>.</value>
        public bool CanZoom
        {
            get { return (bool)GetValue(CanZoomProperty); }
            set { SetValue(CanZoomProperty, value); }
        }

        /// <summary>
        /// Gets the dewarpable area.
        /// </summary>
        /// <value>The dewarpable area.</value>
        public EllipseGeometry DewarpableArea { get; set; }

        /// <summary>
        /// Gets or sets the DP PTZ coordinates of the current camera.
        /// </summary>
        /// <value>The digital PTZ coordinates.</value>
        public DigitalPtzCoordinates DigitalPtzCoordinates
        {
            get { return (DigitalPtzCoordinates)GetValue(DigitalPtzCoordinatesProperty); }
            set { SetValue(DigitalPtzCoordinatesProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has digital zoom privileges.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has digital zoom privileges; otherwise, <c>false</c>.
        /// </value>
        public bool HasDigitalZoomPrivileges
        {
            get { return (bool)GetValue(HasDigitalZoomPrivilegesProperty); }
            set { SetValue(HasDigitalZoomPrivilegesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the host.
        /// </summary>
        /// <value>
        /// The host.
        /// </value>
        public TileOverlayHost Host
        {
            get { return (TileOverlayHost)GetValue(HostProperty); }
            set { SetValue(HostProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is blocked.
        /// </summary>
        /// <value><c>true</c> if this instance is blocked; otherwise, <c>false</c>.</value>
        public bool IsBlocked
        {
            get { return (bool)GetValue(IsBlockedProperty); }
            set { SetValue(IsBlockedProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is currently getting information from 
        /// a camera or a «My maps ».
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is information available; otherwise, <c>false</c>.
        /// </value>
        public bool IsInformationAvailable
        {
            get { return (bool)GetValue(IsInformationAvailableProperty); }
            set { SetValue(IsInformationAvailableProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is currently tailing.
        /// </summary>
        /// <value>
        ///   <c>true</c> if tailing is activated; otherwise, <c>false</c>.
        /// </value>
        public bool IsTailingActivated
        {
            get { return (bool)GetValue(IsTailingActivatedProperty); }
            set { SetValue(IsTailingActivatedProperty, value); }
        }

        /// <summary>
        /// Gets the presenter.
        /// </summary>
        /// <value>The presenter.</value>
        public DigitalPtzPresenter Presenter
        {
            get { return (DigitalPtzPresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        /// <summary>
        /// Gets the rendering dimension.
        /// </summary>
        /// <value>The rendering dimension.</value>
        public Size RenderingDimension { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the camera overview is shown.
        /// </summary>
        public bool ShowOverview
        {
            get { return (bool)GetValue(ShowOverviewProperty); }
            set { SetValue(ShowOverviewProperty, value); }
        }

        /// <summary>
        /// Gets the stream dimension.
        /// </summary>
        /// <value>The stream dimension.</value>
        public Size StreamDimension { get; set; }

        /// <summary>
        /// Gets or sets the tile command menu actual height.
        /// </summary>
        /// <value>The tile command menu actual height.</value>
        public double TileCommandMenuActualHeight
        {
            get { return (double)GetValue(TileCommandMenuActualHeightProperty); }
            set { SetValue(TileCommandMenuActualHeightProperty, value); }
        }

        /// <summary>
        /// Gets the transformed dimension. This dimension specifies the cropping rectangle used by the dewarper. This rectangle is show (in an enlarged way in this tile by the DP PTZ mode)
        /// </summary>
        /// <value>The transformed dimension.</value>
        public Size TransformedDimension { get; set; }

        /// <summary>
        /// Gets or sets the video lens of the current lens.
        /// </summary>
        public ILens VideoLens
        {
            get { return (ILens)GetValue(VideoLensProperty); }
            set { SetValue(VideoLensProperty, value); }
        }

        /// <summary>
        /// Gets or sets the video options that should be defined in order to support stretch to fill.
        /// </summary>
        public IOptionsExtension VideoOptions
        {
            get { return (IOptionsExtension)GetValue(VideoOptionsProperty); }
            set { SetValue(VideoOptionsProperty, value); }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalPtzCtl"/> class.
        /// </summary>
        public DigitalPtzCtl()
        {
            InitializeComponent();

            // A nearly transparent brush, rather than none, keeps the whole control hit-testable
            // for mouse wheel and touch, while the video stays visible.
            Background = new SolidColorBrush(Color.FromArgb(1, 255, 255, 255));
            Presenter = new DigitalPtzPresenter();
            Presenter.ViewChanged += OnViewChanged;
            m_ptzHandGrip.Presenter = Presenter;
            m_overview.Presenter = Presenter;
            m_zoomBox.Presenter = Presenter;

            SizeChanged += OnSizeChanged;
        }

        #region Dependency property callbacks
        private static void OnDigitalPtzCoordinatesPropertyChanged(DependencyObject d,
                                                              DependencyPropertyChangedEventArgs e)
        {
            (d as DigitalPtzCtl)?.OnDigitalPtzCoordinatesPropertyChanged(e);
        }
        private static void OnHostPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DigitalPtzCtl)?.OnHostPropertyChanged(e);
        }
        private static void OnIsBlockedPropertyChanged(DependencyObject d,
                                                       DependencyPropertyChangedEventArgs e)
        {
            (d as DigitalPtzCtl)?.OnIsBlockedPropertyChanged(e);
        }

        private static void OnIsTailingActivatedPropertyChanged(DependencyObject d,
                                               DependencyPropertyChangedEventArgs e)
        {
            (d as DigitalPtzCtl)?.OnIsTailingActivatedPropertyChanged(e);
        }

        private static void OnVideoLensPropertyChanged(DependencyObject d,
                                                       DependencyPropertyChangedEventArgs e)
        {
            (d as DigitalPtzCtl)?.OnVideoLensPropertyChanged(e);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Called when [PTZ command].
        /// </summary>
        /// <param name="e">The <see cref="PTZCommandEventArgs"/> instance containing the event data.</param>
        public void OnPtzCommand(PTZCommandEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            switch (e.PTZCommand)
            {
                case VideoPTZCommand.ZoomStep:
                    {
                        // Zoom and pan/tilt starts are ignored without the matching capability.
                        // Stop commands always pass through, so a motion already started can still
                        // be stopped.
                        if (!CanZoom)
                        {
                            return;
                        }

                        // Arg1 selects the direction: 0 keeps Arg2 as is, and any other value
                        // negates it.
                        double zoom = e.Arg1 == 0 ? e.Arg2 : -e.Arg2;
                        Presenter.StartZoom(zoom);
                        break;
                    }
                case VideoPTZCommand.ZoomStop:
                    {
                        Presenter.StopZoom();
                        break;
                    }
                case VideoPTZCommand.PanTiltStart:
                    {
                        if (!CanMove)
                        {
                            return;
                        }

                        Presenter.StartPanTilt(e.Arg1, e.Arg2);
                        break;
                    }
                case VideoPTZCommand.PanTiltStop:
                    {
                        Presenter.StopPanTilt();
                        break;
                    }

            }
        }

        /// <summary>
        /// Sets DP information.
        /// </summary>
        /// <param name="streamDimension">Size of the stream.</param>
        /// <param name="renderingDimension">The rendering dimension.</param>
        /// <param name="transformedDimension">The transformed dimension.</param>
        public void OnStreamDimensionChanged(Size streamDimension, Size renderingDimension, Size transformedDimension)
        {
            TransformedDimension = transformedDimension;
            StreamDimension = streamDimension;
            RenderingDimension = renderingDimension;

            // Do not update the rendering dimension with an empty size while the camera is being moved.
            if (!RenderingDimension.IsEmpty)
            {
                Presenter.RenderingDimension = renderingDimension;
            }

            if (!TransformedDimension.IsEmpty)
            {
                Presenter.TransformedDimension = transformedDimension;
            }

            UpdateControlsToVideoSize();
            RefreshThumbnailRenderingSurface();
        }

        /// <summary>
        /// Called when gesture has completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ManipulationCompletedEventArgs"/> instance containing the event data.</param>
        protected void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Restores the cursor hidden when the manipulation started.
            Mouse.OverrideCursor = null;
            e.Handled = true;
        }

        /// <summary>
        /// Called when gesture has started.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ManipulationDeltaEventArgs"/> instance containing the event data.</param>
        protected void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.None;
            // Only handled when it comes from an element, so other sources keep routing.
            if (e.Source is FrameworkElement)
            {
                e.Handled = true;
            }

            base.OnManipulationDelta(e);
        }
        #endregion

        #region Private methods

        private void OnCancelDigitalPtzButtonClick(object sender, RoutedEventArgs e)
        {
            ExitZoom();
            SetDigitalPtzVisibility();
        }

        private void OnDigitalPtzCoordinatesPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // This flag makes OnViewChanged skip raising ViewChanged while coordinates arrive from
            // outside. Without it, externally pushed coordinates would be echoed back to the
            // server and tailing tiles. It must be cleared after all three presenter assignments.
            m_updatingCoordinates = true;
            // Coordinates are only applied once a rendering size is known. Null coordinates, or no
            // rendering size yet, reset the view to pan 0, tilt 0, zoom 0 (not zoomed).
            if (DigitalPtzCoordinates != null && !RenderingDimension.IsEmpty)
            {
                Presenter.Zoom = DigitalPtzCoordinates.Zoom;
                Presenter.Pan = DigitalPtzCoordinates.Pan;
                Presenter.Tilt = DigitalPtzCoordinates.Tilt;
            }
            else
            {
                Presenter.Pan = 0;
                Presenter.Tilt = 0;
                Presenter.Zoom = 0;
            }
            m_updatingCoordinates = false;
        }

        private void OnHostPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (Host != null)
            {
                // Follows the host's command-menu height while a host exists. The binding is
                // dropped when the host is removed.
                var binding = new Binding(TileOverlayHost.TileCommandMenuActualHeightProperty.Name)
                {
                    Source = Host
                };

                SetBinding(TileCommandMenuActualHeightProperty, binding);
            }
            else
            {
                BindingOperations.ClearBinding(this, TileCommandMenuActualHeightProperty);
            }
        }

        private void OnIsBlockedPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            SetDigitalPtzVisibility();
        }

        /// <summary>
        /// Turning tailing on leaves any local zoom, so this tile follows the tailed view.
        /// </summary>
        private void OnIsTailingActivatedPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (IsTailingActivated)
            {
                ExitZoom();
            }

            SetDigitalPtzVisibility();
        }

        private void OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            // This very low deceleration lets a flick keep panning for a long time after release.
            e.TranslationBehavior.DesiredDeceleration = 0.01;
        }

        private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.None;
            e.Handled = true;
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!CanZoom || Presenter.RenderingDimension.IsEmpty)
            {
                return;
            }

            // Zoom 0 means "not zoomed", so multiplying it would stay 0. The first wheel-up
            // therefore jumps straight to zoom 1, and a wheel-down at zoom 0 leaves it at 0.
            if (Presenter.Zoom == 0 && e.Delta > 0)
            {
                Presenter.Zoom = 1;
                return;
            }
            double zoom;
            double delta = -e.Delta;
            if (delta < 0)
            {
                // Wheel delta is negated so scrolling up gives a negative delta and zooms in. Each
                // 120-unit notch changes zoom by about 12%. Up: 1000/(-120+1000) ≈ 1.136. Down: 1
                // - 120/1000 = 0.88. A delta of exactly -1000 divides by zero and gives infinity,
                // not NaN. Only the NaN case is filtered below.
                zoom = 1000.0 / (delta + 1000.0);
            }
            else
            {
                // For wheel-down, a delta of 1000 or more makes the factor zero or negative. A
                // zoom of 0 then exits the zoomed view.
                zoom = 1 - delta / 1000.0;
            }

            if (!double.IsNaN(zoom))
            {
                Presenter.Zoom *= zoom;
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateCanvasSize();
            // The host is looked up again on each resize, because the control may be re-parented
            // into a different tile.
            Host = this.FindAncestor<TileOverlayHost>();
        }

        private void OnVideoLensPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateControlsToVideoSize();
            // The camera's own lens wins only when it has a type set (non-empty type id).
            // Otherwise the bound VideoLens is used.
            var lens = (m_camera != null && m_camera.Lens != null && (m_camera.Lens.Type.Id != Guid.Empty)) ? m_camera.Lens : VideoLens;

            if (lens != null)
            {
                var properties = VideoDewarperManager.Instance.GetLensProperties(lens);
                if ((properties != null) && properties.UseDigitalPtzView)
                {
                    Presenter.SetPtzCapabilities(properties);
                    var lensConfiguration = lens.Configuration as LensConfiguration;

                    // Warns only for lens configurations that support initialization data but have
                    // none stored.
                    if ( lensConfiguration != null && lensConfiguration.IsInitDataSupported() &&
                        String.IsNullOrEmpty(lensConfiguration.GetInitializationData()))
                    {
                        PopUpLensNotConfiguredMessage();
                    }

                    m_overview.OverviewMode = properties.OverviewMode;
                    ShowOverview = m_overview.OverviewMode != DewarpedZoneDrawingMode.None;
                }
            }
        }

        private void OnViewChanged(object sender, ViewChangeEventArgs e)
        {
            // The overview position is refreshed on every view change, including ones driven by
            // incoming coordinates.
            if (!m_updatingCoordinates)
                ViewChanged?.Invoke(sender, e);
            m_overview.UpdatePosition();
        }
        #endregion
        #region Other methods

        /// <summary>
        /// Goes to a specific PTZ position in the current camera.
        /// </summary>
        /// <param name="preset">The preset.</param>
        public void GoToPreset(Rect preset)
        {
            // A preset with positive height is a normalized rectangle (0..1 of the rendering
            // surface), converted to pixels and then to pan/tilt/zoom by the lens dewarper.
            // Example: X 0.25 on an 800-wide surface gives left 200. Otherwise the rectangle
            // carries raw values: X is pan, Y is tilt and Width is zoom.
            if (preset.Height > 0)
            {
                var canvasSize = Presenter.RenderingDimension;
                var rect = new Rect(preset.X * canvasSize.Width, preset.Y * canvasSize.Height,
                                preset.Width * canvasSize.Width,
                                preset.Height * canvasSize.Height);
                double pan;
                double tilt;
                double zoom;
                var dewarper = VideoDewarperManager.Instance.GetLensProperties(VideoLens);
                // Pixel values are truncated to int. If the lens has no properties or the
                // conversion fails, the view is left unchanged.
                if (dewarper != null &&
                    dewarper.ConvertDigitalZoomPreset((int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height,
                        (int)canvasSize.Width, (int)canvasSize.Height, out pan, out tilt, out zoom))
                {
                    Presenter.Zoom = zoom;
                    Presenter.Pan = pan;
                    Presenter.Tilt = tilt;
                }
            }
            else
            {
                Presenter.Zoom = preset.Width;
                Presenter.Pan = preset.X;
                Presenter.Tilt = preset.Y;
            }
        }

        /// <summary>
        /// Used to initialize the control.
        /// </summary>
        /// <param name="workspace"></param>
        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
        }
        /// <summary>
        /// Called when dewarpable zone ratio changed.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs<EllipseGeometry>"/> instance containing the event data.</param>
        public void OnDewarpableZoneRatioChanged(EventArgs<EllipseGeometry> e)
        {
            // Fisheye circle geometry is passed on as ratios, not as pixels.
            Presenter.CenterPointRatio = e.Data.Center;
            Presenter.FishEyeRadiusRatioX = e.Data.RadiusX;
            Presenter.FishEyeRadiusRatioY = e.Data.RadiusY;
        }

        /// <summary>
        /// Method called when dewarped zone changed
        /// </summary>
        /// <param name="eventArgs"></param>
        public void OnDewarpedZoneChanged(EventArgs<PathGeometry> eventArgs)
        {
            m_overview.ZoomedZoneIndicator = eventArgs.Data;
            m_overview.UpdateNativeDewarpedZoneScale();
        }

        /// <summary>
        /// Method called when dewarped position of the camera changed
        /// </summary>
        /// <param name="eventArgs">Event Args </param>
        public void OnDewarpedPositionChanged(DigitalPtzCoordinatesChangedEventArgs eventArgs)
        {
            // Only the components present in the event are updated.
            if (eventArgs.Pan.HasValue)
                Presenter.Pan = eventArgs.Pan.Value;
            if (eventArgs.Tilt.HasValue)
                Presenter.Tilt = eventArgs.Tilt.Value;
            if (eventArgs.Zoom.HasValue)
                Presenter.Zoom = eventArgs.Zoom.Value;
        }

        /// <summary>
        /// Sets the visibility of the digital PTZ element.
        /// </summary>
        public void SetDigitalPtzVisibility()
        {
            // This only ever hides the control. It is never made visible again here.
            if (!HasDigitalZoomPrivileges)
            {
                Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Starts the rendering of the the DP.
        /// </summary>
        public void StartRendering()
        {
            // The flag keeps subscribe and unsubscribe paired. Repeated start or stop calls do
            // nothing. The events are raised only when information is available.
            if (!m_isRenderingVideo)
            {
                m_isRenderingVideo = true;
                if (IsInformationAvailable)
                {
                    //Subscribe to the Digital Ptz
                    if (SubscribeDigitalPtz != null)
                    {
                        SubscribeDigitalPtz(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Stops the rendering of the DP.
        /// </summary>
        public void StopRendering()
        {
            if (m_isRenderingVideo)
            {
                m_isRenderingVideo = false;
                // Prevents unwanted calls to Clear Updated Handlers
                if (IsInformationAvailable)
                {
                    //Unsubscribe to the Digital Ptz
                    if (UnsubscribeDigitalPtz != null)
                    {
                        UnsubscribeDigitalPtz(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the digital zoom.
        /// </summary>
        public void ToggleDigitalZoom()
        {
            SetDigitalPtzVisibility();
            // Toggles between not zoomed (0) and the base zoom of 1.
            Presenter.Zoom = Presenter.IsZoomed ? 0 : 1;
        }

        /// <summary>
        /// Updates the specified camera.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="content">The content.</param>
        public void Update(IBOCamera camera, IVideoContent content)
        {
            try
            {
                m_camera = camera;
                if (m_camera != null)
                {
                    UpdateControlsToVideoSize();
                }

                if (content == null)
                {
                    // A null content resets all three sizes to empty, which keeps the presenter's
                    // previous sizes.
                    OnStreamDimensionChanged(Size.Empty, Size.Empty, Size.Empty);
                }
                else
                {
                    OnStreamDimensionChanged(content.StreamDimension, content.RenderingDimension,
                              content.TransformedDimension);
                }
                UpdateCanvasSize();

                ReleaseMouseCapture();
                Cursor = Cursors.Arrow;

                if (IsInformationAvailable)
                {
                    RefreshThumbnailRenderingSurface();
                    UpdateCanvasSize();
                }
            }
            catch (Exception ex)
            {
                EmoMessageBox.ShowException(ex);
            }
        }

        /// <summary>
        /// Updates the controls to video size.
        /// </summary>
        public void UpdateControlsToVideoSize()
        {
            // With a known rendering size, the subscription is cycled around the view-window
            // refresh. StopRendering must run first, because StartRendering does nothing while the
            // flag is still set. Without a size, only the view window is refreshed.
            if (!RenderingDimension.IsEmpty)
            {
                StopRendering();
                ForceUpdateViewWindow();
                StartRendering();
                UpdateCanvasSize();
                m_overview.UpdatePosition();
            }
            else
            {
                ForceUpdateViewWindow();
            }
        }

        private void ExitZoom()
        {
            if (Presenter.IsZoomed)
            {
                Presenter.Zoom = 0;
            }
        }

        private void ForceUpdateViewWindow()
        {
            ForceUpdateViewWindowChanged?.Invoke(this, null);
        }

        private void PopUpLensNotConfiguredMessage()
        {
            // Shows the warning at most once in a row per camera. An empty camera GUID never
            // suppresses it, so such cameras are asked every time. Nothing is shown until a
            // camera has been set through Update.
            if (m_camera == null)
                return;
            if (m_lastCameraPopUpErrorGuid == m_camera.EntityGuid && m_camera.EntityGuid != Guid.Empty )
                return;

            if (EmoMessageBox.Show(TLanguage.GetString(268435810), TLanguage.GetString(268435811), TLanguage.GetString(10455), TLanguage.GetString(19))
                .Input == EmoMessageBoxInput.Button1) 
            {
                // Button1 opens the configuration application on this camera's entity. This needs
                // Initialize to have supplied the workspace.
                IShellService shellService = m_workspace.Services.Get<IShellService>();
                if (shellService != null)
                {
                    var arg = "/entity " + m_camera.EntityGuid;
                    shellService.StartApplication(ApplicationType.WebClientConfiguration, arg);
                }
            }
            // Recorded whichever button was chosen, so declining also suppresses repeats for the
            // same camera.
            m_lastCameraPopUpErrorGuid = m_camera.EntityGuid;
        }

        private void RefreshThumbnailRenderingSurface()
        {
            if (m_overview?.InternalCanvas != null)
            {
                // An extra rendering surface for the overview is requested only while zoomed and
                // not blocked.
                if (Presenter.IsZoomed && !IsBlocked)
                {
                    RegisterAdditionnalRenderingSurface?.Invoke(this, EventArgs.Empty);

                }
            }
        }

        private void UpdateCanvasSize()
        {
            Presenter.CanvasSize = new Size(ActualWidth, ActualHeight);

            // Zero height or empty sizes give NaN or infinite ratios. The comparisons below are
            // then false, so the else branches are taken.
            var tileRatio = ActualWidth / ActualHeight;
            var renderingDimensionRatio = RenderingDimension.Width / RenderingDimension.Height;
            var dewarperDimensionRatio = TransformedDimension.Width / TransformedDimension.Height;

            // The overview is sized to one fifth of the tile, fitted on the limiting side.
            // Example: a 1000x500 tile (ratio 2) with 4:3 video gives an overview of 500*1.333/5 ≈
            // 133 by 100.
            if (tileRatio >= renderingDimensionRatio)
            {
                m_overviewContainer.Width = (ActualHeight * renderingDimensionRatio) / 5.0;
                m_overviewContainer.Height = ActualHeight / 5.0;
            }
            else
            {
                m_overviewContainer.Height = (ActualWidth / renderingDimensionRatio) / 5.0;
                m_overviewContainer.Width = ActualWidth / 5.0;
            }

            bool stretchDigitalPtzView = false;
            if (VideoOptions != null)
            {
                // The option value is cast directly. It must hold a bool when VideoOptions is set.
                stretchDigitalPtzView = (bool)VideoOptions["StretchVideoToTile"];
            }

            if (stretchDigitalPtzView)
            {
                m_ptzManipulationContainer.Width = ActualWidth;
                m_ptzManipulationContainer.Height = ActualHeight;
            }
            else
            {
                // Without stretch, the manipulation area is letterboxed to the dewarped image
                // aspect so gestures map onto the visible picture.
                if (tileRatio >= dewarperDimensionRatio)
                {
                    m_ptzManipulationContainer.Width = ActualHeight * dewarperDimensionRatio;
                    m_ptzManipulationContainer.Height = ActualHeight;
                }
                else
                {
                    m_ptzManipulationContainer.Width = ActualWidth;
                    m_ptzManipulationContainer.Height = ActualWidth / dewarperDimensionRatio;
                }
            }

            m_overview.UpdateNativeDewarpedZoneScale();
        }
        #endregion
    }

    /// <summary>
    /// Converter to adapt a double to a zoom factor representation.
    /// </summary>
    public class NumberToZoomFactorConverter : IValueConverter
    {
        /// <summary>
        /// Convert.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double number;
            // Any value whose text parses as a double is shown with two decimals and an "x".
            // Example: 2.5 becomes "2.50x". Other values are returned unchanged. A null value
            // throws.
            if (Double.TryParse(value.ToString(), out number))
            {
                return number.ToString("N2", System.Globalization.CultureInfo.InvariantCulture) + "x";
            }
            return value;
        }

        /// <summary>
        /// Convert to the opposite way. Not implemented.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Class used to contain the new DP coordinates when a change occurs.
    /// </summary>
    public class ViewChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the pan tilt zoom.
        /// </summary>
        /// <value>The pan tilt zoom.</value>
        public DigitalPtzCoordinates DigitalPtzCoordinates { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewChangeEventArgs"/> class.
        /// </summary>
        /// <param name="digitalPtz">The digital PTZ.</param>
        public ViewChangeEventArgs(DigitalPtzCoordinates digitalPtz)
        {
            DigitalPtzCoordinates = digitalPtz;
        }
    }
}
