/*
 * A WPF view over a panoramic image in which the user drags to move the view box held by a
 * ViewBoxPresenter. The view box is shown as crosshairs, a rectangle zone or an approximated
 * dewarped zone. On mouse down the view captures the mouse and records the pointer in m_ptMoving,
 * and each move recenters the presenter's view box on that point. The presenter's ViewBoxChanged
 * comes back into UpdateZonePosition, which redraws the indicator, and is then forwarded to this
 * view's own ViewBoxChanged. Approximated mode needs PanoramicWindowMode to be set first so that
 * the lens exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;

using Lantedor.Windows.Controls;
using Lantedor.VideoSurveillance.Common.Enumerations;




namespace Lantedor.Epsilon.ModuleVideo.DigitalZoom
{
    /// <summary>
    /// Interaction logic for PanoramicWindowView.xaml
    /// </summary>
    public partial class PanoramicWindowView
    {
        #region Variables
        /// <summary>
        /// Defaults to null; the constructor gives each instance its own presenter.
        /// </summary>
        public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register("Presenter", typeof(ViewBoxPresenter), typeof(PanoramicWindowView), new UIPropertyMetadata(null));
        /// <summary>
        /// Alpha is 0, so the default fill is fully transparent.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(PanoramicWindowView), new PropertyMetadata(new SolidColorBrush(Color.FromArgb(0, 0, 0, 255))));
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(PanoramicWindowView));
        public static readonly DependencyProperty IsKeepAspectRatioProperty = DependencyProperty.Register("IsKeepAspectRatio", typeof(bool), typeof(PanoramicWindowView), new PropertyMetadata(true));
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(PanoramicWindowView), new PropertyMetadata(new SolidColorBrush(Colors.Red)));
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(PanoramicWindowView), new UIPropertyMetadata(true));
        /// <summary>
        /// Written by PositionApproximatedZone with the geometry computed by the lens.
        /// </summary>
        public static readonly DependencyProperty ZoomedZoneIndicatorProperty = DependencyProperty.Register("ZoomedZoneIndicator", typeof(Geometry), typeof(PanoramicWindowView), new UIPropertyMetadata(null));

        /// <summary>
        /// Raised after the presenter's view box has changed and the indicator has been
        /// repositioned.
        /// </summary>
        public event EventHandler ViewBoxChanged;

        #region Nullable Fields
        /// <summary>
        /// The initializer bypasses the PanoramicWindowMode setter, so it changes no element
        /// visibility and creates no lens.
        /// </summary>
        private DewarpedZoneDrawingMode m_panoramicMode = DewarpedZoneDrawingMode.CrossHairs;
        /// <summary>
        /// Pointer position in m_canvas coordinates while a drag is in progress. It is set on mouse
        /// down and cleared on mouse up or mouse leave.
        /// </summary>
        private Point? m_ptMoving;
        /// <summary>
        /// Created only when PanoramicWindowMode is set to Approximated and null before that.
        /// UpdateElements and PositionApproximatedZone dereference it in that mode.
        /// </summary>
        private Lantedor.Windows.Controls.PanoramicFishEyeLens m_lens;
        #endregion
        #endregion

        #region Constructor
        public PanoramicWindowView()
        {
            Presenter = new ViewBoxPresenter();
            // Presenter changes drive repositioning of the indicator and the forwarding of
            // ViewBoxChanged through OnPresenterViewBoxChanged.
            Presenter.ViewBoxChanged += OnPresenterViewBoxChanged;

            InitializeComponent();
            this.Cursor = System.Windows.Input.Cursors.SizeAll;
        }
        #endregion

        #region Public Methods
        public void Clear()
        {
            // new Rect() is a zero-size rectangle at the origin, not Rect.Empty.
            // PositionApproximatedZone's width and height checks still reject it.
            Presenter.ChangeViewBox(new Rect());
        }

        public void Reset()
        {
            // Collapses the rectangle zone before the view box is cleared.
            m_zone.Height = 0d;
            m_zone.Width = 0d;

            Clear();
        }

        public void UpdateElements()
        {
            // Only approximated mode uses the lens; in the other modes this method does nothing.
            if (PanoramicWindowMode == DewarpedZoneDrawingMode.Approximated)
            {
                // Size.Empty has negative-infinity dimensions, so a zero-size image bound still
                // passes this test.
                if (Presenter.ImageBoundsInCanvas.Size != Size.Empty)
                {

                    // The casts truncate to whole pixels, so a width of 640.7 becomes 640.
                    m_lens.ChangeSourceImageSize(new System.Drawing.Size((int)Presenter.ImageBoundsInCanvas.Width, (int)Presenter.ImageBoundsInCanvas.Height));
                    m_lens.ChangeOutputImageSize(new System.Drawing.Size(50, 50));
                    m_lens.CanAlterDewarpedZoneDisplay = true;

                    // Presenter ratios become canvas pixels here. A center ratio of 0.5 with an
                    // image width of 800 gives X = 400, and a radius ratio of 0.45 with a height
                    // of 600 gives a radius of 270.
                    m_lens.CenterOfFishEyeImage = new Point(Presenter.CenterPointRatio.X * Presenter.ImageBoundsInCanvas.Width, Presenter.CenterPointRatio.Y * Presenter.ImageBoundsInCanvas.Height);
                    m_lens.FishEyeBoundsRadius = Presenter.FishEyeRadiusRatioY * Presenter.ImageBoundsInCanvas.Height;
                }
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets/sets the value of the <see cref="Presenter" /> property.
        /// </summary>
        public ViewBoxPresenter Presenter
        {
            get { return (ViewBoxPresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of the "Fill" property. This property can be set in XAML.
        /// </summary>
        /// <value>The background value.</value>
        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Gets the canvas used to display video.
        /// </summary>
        public Canvas InternalCanvas
        {
            get { return m_videoContainer; }
        }

        /// <summary>
        /// Gets/sets the stroke of the "ViewBoxRenderer".
        /// </summary>
        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        /// <summary>
        /// Gets/sets the value of "IsEditable".
        /// </summary>
        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        /// <summary>
        /// Zone that represents what is being seen in this camera from the fish eye image.
        /// This corresponds to what is displayed on the PTZ camera when the user drags
        /// this zone.
        /// </summary>
        public Geometry ZoomedZoneIndicator
        {
            get { return (Geometry)GetValue(ZoomedZoneIndicatorProperty); }
            set { SetValue(ZoomedZoneIndicatorProperty, value); }
        }

        public DewarpedZoneDrawingMode PanoramicWindowMode
        {
            get
            {
                return m_panoramicMode;
            }
            set
            {
                m_panoramicMode = value;

                // Approximated mode builds a new lens on every assignment, discarding any earlier
                // lens settings. Rectangle and approximated modes both show the zone and hide the
                // crosshairs.
                switch (m_panoramicMode)
                {
                    case DewarpedZoneDrawingMode.Approximated:
                        m_zone.Visibility = Visibility.Visible;
                        m_crosshairs.Visibility = Visibility.Hidden;
                        m_lens = new PanoramicFishEyeLens();
                        break;

                    case DewarpedZoneDrawingMode.Rectangle:
                        m_zone.Visibility = Visibility.Visible;
                        m_crosshairs.Visibility = Visibility.Hidden;
                        break;

                    case DewarpedZoneDrawingMode.CrossHairs:
                        m_zone.Visibility = Visibility.Hidden;
                        m_crosshairs.Visibility = Visibility.Visible;
                        break;
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// WPF elements default Width and Height to NaN when unset. Setting them to zero keeps
        /// later size reads numeric.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (double.IsNaN(m_zone.Width))
            {
                m_zone.Width = 0d;
            }

            if (double.IsNaN(m_zone.Height))
            {
                m_zone.Height = 0d;
            }
        }

        private void OnPresenterViewBoxChanged(object sender, EventArgs e)
        {
            // The indicator is moved before subscribers are told, so their handlers see it already
            // updated.
            UpdateZonePosition();

            if (ViewBoxChanged != null)
            {
                ViewBoxChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Converts the drag point from canvas units into rendering units and recenters the view
        /// box there. The size of the view box is kept.
        /// </summary>
        private void UpdateViewBoxValue()
        {
            if (m_ptMoving != null)
            {
                // These are canvas units per rendering unit. An image 800 wide in the canvas with
                // a rendering width of 1600 gives 0.5, so canvas x 200 maps to rendering x 400.
                var zoneSize = new Size(Presenter.ImageBoundsInCanvas.Width / Presenter.RenderingDimension.Width, Presenter.ImageBoundsInCanvas.Height / Presenter.RenderingDimension.Height);
                var zonePosition = new Point(m_ptMoving.Value.X / zoneSize.Width, m_ptMoving.Value.Y / zoneSize.Height);


                // Clip the position in the image's bounds.
                if (Presenter.ClipOnImage)
                {
                    var centerPoint = new Point(Presenter.CenterPointRatio.X * Presenter.RenderingDimension.Width, Presenter.CenterPointRatio.Y * Presenter.RenderingDimension.Height);
                    // The point is clipped as an offset from the image center and the center is
                    // added back, so GetInBoundVector works on center-relative vectors.
                    var pos = Presenter.GetInBoundVector(new Vector(zonePosition.X - centerPoint.X, zonePosition.Y - centerPoint.Y));
                    zonePosition = new Point(pos.X + centerPoint.X, pos.Y + centerPoint.Y);
                }


                var viewBoxCenterPoint = new Point(Presenter.ViewBox.X + (Presenter.ViewBox.Width / 2), Presenter.ViewBox.Y + (Presenter.ViewBox.Height / 2));
                // For a view box (100,100,200,200), the center is (200,200). A target of (400,300)
                // gives a delta of (200,100) and a new box of (300,200,200,200).
                var delta = zonePosition - viewBoxCenterPoint;
                Presenter.ChangeViewBox(new Rect(Presenter.ViewBox.X + delta.X, Presenter.ViewBox.Y + delta.Y, Presenter.ViewBox.Width, Presenter.ViewBox.Height));
            }
        }

        public void UpdateZonePosition()
        {
            // Rectangle mode has no case, so nothing is repositioned for it here.
            switch (PanoramicWindowMode)
            {
                case DewarpedZoneDrawingMode.Approximated:
                    PositionApproximatedZone();
                    break;

                case DewarpedZoneDrawingMode.CrossHairs:
                    PositionCrossHairs();
                    break;
            }
        }

        private void PositionCrossHairs()
        {
            // These guards skip placement while the canvas has no size or a rendering dimension is
            // zero, which would divide by zero.
            if (!Presenter.CanvasSize.IsEmpty)
            {
                if (Presenter.RenderingDimension.Width != 0)
                {
                    if (Presenter.RenderingDimension.Height != 0)
                    {
                        // The view box center becomes a fraction of the rendering size, then
                        // canvas pixels, minus half the crosshair size so the crosshair is
                        // centered. A center x of 800 of 1600 on a 400-wide canvas gives 200, and
                        // a 20-wide crosshair gets a left of 190.
                        m_crosshairs.SetValue(Canvas.LeftProperty, (Presenter.ViewBox.X + Presenter.ViewBox.Width / 2) / Presenter.RenderingDimension.Width * Presenter.CanvasSize.Width - m_crosshairs.Width / 2);
                        m_crosshairs.SetValue(Canvas.TopProperty, (Presenter.ViewBox.Y + Presenter.ViewBox.Height / 2) / Presenter.RenderingDimension.Height * Presenter.CanvasSize.Height - m_crosshairs.Height / 2);
                    }
                }
            }
        }

        /// <summary>
        /// Reconfigures the lens from the presenter on every call, with a 30 by 30 output, then
        /// recomputes the indicator geometry.
        /// </summary>
        private void PositionApproximatedZone()
        {
            m_lens.ChangeSourceImageSize(new System.Drawing.Size((int)Presenter.ImageBoundsInCanvas.Width, (int)Presenter.ImageBoundsInCanvas.Height));
            m_lens.ChangeOutputImageSize(new System.Drawing.Size(30, 30));
            m_lens.CanAlterDewarpedZoneDisplay = true;

            m_lens.CenterOfFishEyeImage = new Point(Presenter.CenterPointRatio.X * Presenter.ImageBoundsInCanvas.Width, Presenter.CenterPointRatio.Y * Presenter.ImageBoundsInCanvas.Height);
            m_lens.FishEyeBoundsRadius = Presenter.FishEyeRadiusRatioY * Presenter.ImageBoundsInCanvas.Height;

            if (!Presenter.ViewBox.IsEmpty)
            {
                if (Presenter.RenderingDimension.Width > 0)
                {
                    if (Presenter.RenderingDimension.Height > 0)
                    {
                        if (Presenter.ViewBox.Width > 0)
                        {
                            if (Presenter.ViewBox.Height > 0)
                            {
                                // The look point is the view box center as a fraction of the
                                // rendering size, so a center of (800,500) in 1600 by 1000 gives
                                // (0.5,0.5).
                                m_lens.LookPointRatio = new Point((Presenter.ViewBox.X + Presenter.ViewBox.Width / 2) / Presenter.RenderingDimension.Width, (Presenter.ViewBox.Y + Presenter.ViewBox.Height / 2) / Presenter.RenderingDimension.Height);
                                // Scales the lens field of view by half the view box height over
                                // the fish-eye radius in rendering units. An input of 180 with a
                                // box height of 400 and a radius of 0.5 × 1000 gives 180 × 200/500
                                // = 72.
                                m_lens.FieldOfView = m_lens.InputFieldOfView * ((Presenter.ViewBox.Height / 2) / (Presenter.FishEyeRadiusRatioY * Presenter.RenderingDimension.Height));
                            }
                        }
                    }
                }
            }

            // Runs even when a guard above failed, in which case the look point and field of view
            // keep their previous values.
            ZoomedZoneIndicator = m_lens.GetDewarpedZone();
        }
        #endregion

        #region Events
        private void OnControlSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The canvas size must reach the presenter before repositioning, because
            // PositionCrossHairs reads CanvasSize.
            Presenter.CanvasSize = e.NewSize;

            UpdateZonePosition();
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            // With no drag position, later moves no longer change the view box.
            m_ptMoving = null;
        }

        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // Sends mouse events from anywhere on the control to the zone handlers, so a drag can
            // start outside the indicator.
            OnZoneMouseDown(this, e);
        }

        protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            OnZoneMouseUp(this, e);
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);

            OnZoneMouseMove(this, e);
        }

        #region ZoneMouseDown/Up/Move
        /// <summary>
        /// Ignored when not editable. Otherwise the crosshairs or the zone captures the mouse so
        /// moves keep arriving outside the control. The view box then jumps at once to the clicked
        /// point.
        /// </summary>
        private void OnZoneMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsEditable)
            {
                if (m_panoramicMode == DewarpedZoneDrawingMode.CrossHairs)
                {
                    m_crosshairs.CaptureMouse();
                }
                else
                {
                    m_zone.CaptureMouse();
                }

                m_ptMoving = e.GetPosition(m_canvas);
                e.Handled = true;
                UpdateViewBoxValue();
            }
        }

        private void OnZoneMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsEditable)
            {
                // Ends the drag; the mode decides which element releases capture, mirroring the
                // capture on mouse down.
                m_ptMoving = null;

                if (m_panoramicMode == DewarpedZoneDrawingMode.CrossHairs)
                {
                    m_crosshairs.ReleaseMouseCapture();
                }
                else
                {
                    m_zone.ReleaseMouseCapture();
                }

                UpdateViewBoxValue();
            }
        }

        private void OnZoneMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (IsEditable)
            {
                // Moves without a preceding mouse down are ignored.
                if (m_ptMoving != null)
                {
                    m_ptMoving = e.GetPosition(m_canvas);
                    UpdateViewBoxValue();
                }
            }
        }
        #endregion
        #endregion
    }
}
