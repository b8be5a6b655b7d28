/*
 * Turns mouse drags on an overview image into digital PTZ positions and draws the current view
 * back onto that image. On mouse down the control captures the mouse on either the crosshairs or
 * the zone element, depending on the drawing mode, and records the pointer on m_canvas. Each later
 * move sends that point to the presenter as a ratio of the control's width and height.
 * UpdatePosition goes the other way and places the crosshairs from the presenter's normalized
 * position. UpdateNativeDewarpedZoneScale rescales the zoomed-zone geometry and the dewarpable
 * ellipse to the control's current size. m_ptMoving is the shared drag state: it is non-null from
 * mouse down until mouse up or leave.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Module.Components.TileView.DigitalPtz
{
    /// <summary>
    /// Interaction logic for DigitalPtzOverview.xaml
    /// </summary>
    public partial class DigitalPtzOverview : UserControl
    {
        /// <summary>
        /// The default value is null, but the constructor assigns a new presenter, so each instance
        /// starts with its own presenter rather than a shared default.
        /// </summary>
        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register("Presenter", typeof(DigitalPtzPresenter),
                typeof(DigitalPtzOverview), new UIPropertyMetadata(null));

        /// <summary>
        /// When true, UpdateDewarpableZone sizes and places m_ellipse; when false, the ellipse
        /// keeps whatever size and position it last had.
        /// </summary>
        public static readonly DependencyProperty ShowDewarpableZoneProperty =
            DependencyProperty.Register("ShowDewarpableZone", typeof(bool),
                typeof(DigitalPtzOverview), new UIPropertyMetadata(false));

        /// <summary>
        /// UpdateNativeDewarpedZoneScale replaces this geometry's Transform with a scale from
        /// presenter rendering size to control size.
        /// </summary>
        public static readonly DependencyProperty ZoomedZoneIndicatorProperty =
            DependencyProperty.Register("ZoomedZoneIndicator",
                typeof(Geometry), typeof(DigitalPtzOverview), new UIPropertyMetadata(null));

        /// <summary>
        /// Starts as Unknown; in that state the setter leaves visibility untouched, and the mouse
        /// handlers treat it like Cartesian by capturing on m_zone.
        /// </summary>
        private DewarpedZoneDrawingMode m_overviewMode = DewarpedZoneDrawingMode.Unknown;
        /// <summary>
        /// Last pointer position in m_canvas coordinates during a drag; null means no drag, so
        /// mouse moves do nothing.
        /// </summary>
        private Point? m_ptMoving;

        public DigitalPtzOverview()
        {
            // Set before InitializeComponent so the presenter already exists when the XAML content
            // is loaded.
            Presenter = new DigitalPtzPresenter();
            InitializeComponent();
            Cursor = Cursors.SizeAll;
        }

        public DewarpedZoneDrawingMode OverviewMode
        {
            get => m_overviewMode;
            set
            {
                m_overviewMode = value;

                // Cartesian shows the rectangular zone and hides the crosshairs, panoramic or
                // hemispheric does the reverse, and any other value returns with visibility as it
                // was.
                switch (m_overviewMode)
                {
                    case DewarpedZoneDrawingMode.Cartesian:
                        m_zone.Visibility = Visibility.Visible;
                        m_crosshairs.Visibility = Visibility.Hidden;
                        break;
                    case DewarpedZoneDrawingMode.PanoramicOrHemispheric:
                        m_zone.Visibility = Visibility.Hidden;
                        m_crosshairs.Visibility = Visibility.Visible;
                        break;
                    default:
                        return;
                }
            }
        }

        public DigitalPtzPresenter Presenter
        {
            get => (DigitalPtzPresenter)GetValue(PresenterProperty);
            set => SetValue(PresenterProperty, value);
        }

        public bool ShowDewarpableZone
        {
            get => (bool)GetValue(ShowDewarpableZoneProperty);
            set => SetValue(ShowDewarpableZoneProperty, value);
        }

        public Geometry ZoomedZoneIndicator
        {
            get => (Geometry)GetValue(ZoomedZoneIndicatorProperty);
            set => SetValue(ZoomedZoneIndicatorProperty, value);
        }

        public Canvas InternalCanvas => m_videoContainer;

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Routes mouse events from the whole control to the zone handlers, so a click anywhere
            // on the overview moves the view.
            OnZoneMouseDown(this, e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Clearing the drag point makes later moves no-ops until the next mouse down.
            m_ptMoving = null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            OnZoneMouseMove(this, e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            OnZoneMouseUp(this, e);
        }

        private void OnControlSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only the crosshairs are rescaled; in Cartesian mode the zone is left as it is.
            if (OverviewMode == DewarpedZoneDrawingMode.PanoramicOrHemispheric)
            {
                // Keeping the crosshairs images centered on its central point.
                if (!e.PreviousSize.IsEmpty && (int)e.PreviousSize.Width != 0 && (int)e.PreviousSize.Height != 0)
                {
                    // Scales the position by the resize ratio, e.g. left 100 at width 400 resized
                    // to 600 becomes 150; the guard skips sizes that truncate to 0, which would
                    // divide by zero.
                    m_crosshairs.SetValue(Canvas.LeftProperty, (double)m_crosshairs.GetValue(Canvas.LeftProperty) * e.NewSize.Width / e.PreviousSize.Width);
                    m_crosshairs.SetValue(Canvas.TopProperty, (double)m_crosshairs.GetValue(Canvas.TopProperty) * e.NewSize.Height / e.PreviousSize.Height);
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Replaces NaN (auto) sizes with an explicit zero so the zone starts with a numeric
            // size.
            if (double.IsNaN(m_zone.Width))
            {
                m_zone.Width = 0;
            }
            if (double.IsNaN(m_zone.Height))
            {
                m_zone.Height = 0;
            }
        }

        private void OnZoneMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_overviewMode == DewarpedZoneDrawingMode.PanoramicOrHemispheric)
            {
                // Capturing keeps moves and the release coming to this control even if the pointer
                // leaves the element during the drag.
                m_crosshairs.CaptureMouse();
            }
            else
            {
                m_zone.CaptureMouse();
            }

            m_ptMoving = e.GetPosition(m_canvas);
            // Marks the event handled so it does not bubble further up the tree.
            e.Handled = true;
            UpdateView();
        }

        private void OnZoneMouseMove(object sender, MouseEventArgs e)
        {
            if (m_ptMoving != null)
            {
                m_ptMoving = e.GetPosition(m_canvas);
                UpdateView();
            }
        }

        private void OnZoneMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_ptMoving = null;
            if (m_overviewMode == DewarpedZoneDrawingMode.PanoramicOrHemispheric)
            {
                m_crosshairs.ReleaseMouseCapture();
            }
            else
            {
                m_zone.ReleaseMouseCapture();
            }
        }

        public void UpdateNativeDewarpedZoneScale()
        {
            if (ZoomedZoneIndicator != null)
            {
                // Ratio of control size to presenter rendering size, e.g. 800 over 1600 gives 0.5;
                // the check below skips the transform when a ratio is NaN, as 0/0 gives.
                var ratioX = ActualWidth / Presenter.RenderingDimension.Width;
                var ratioY = ActualHeight / Presenter.RenderingDimension.Height;

                if (!double.IsNaN(ratioX) && !double.IsNaN(ratioY))
                {
                    ZoomedZoneIndicator.Transform = new ScaleTransform(ratioX, ratioY);
                }
            }

            // Runs whether or not an indicator exists.
            UpdateDewarpableZone();
        }

        private void UpdateDewarpableZone()
        {
            if (ShowDewarpableZone)
            {
                // Radii come from the presenter's radius ratios, e.g. width 800 and ratio 0.4 give
                // radius 320, an ellipse 640 wide, and with center ratio 0.5 a left of 400 − 320 =
                // 80.
                var fishey_width = ActualWidth * this.Presenter.FishEyeRadiusRatioX;
                var fishey_height = ActualHeight * this.Presenter.FishEyeRadiusRatioY;

                this.m_ellipse.Width = fishey_width * 2;
                this.m_ellipse.Height = fishey_height * 2;
                Canvas.SetLeft(this.m_ellipse, ActualWidth * this.Presenter.CenterPointRatio.X - fishey_width);
                Canvas.SetTop(this.m_ellipse, ActualHeight * this.Presenter.CenterPointRatio.Y - fishey_height);
            }
        }

        private void UpdateView()
        {
            if (m_ptMoving != null)
            {
                // Converts the pixel point to a ratio of the control size, e.g. (200,150) on a
                // 400×300 control becomes (0.5,0.5).
                Presenter.GotoPostion(new Point(
                    m_ptMoving.Value.X / ActualWidth,
                    m_ptMoving.Value.Y / ActualHeight));
            }
        }

        public void UpdatePosition()
        {
            // Inverse of UpdateView: the ratio becomes pixels, then half the crosshairs size is
            // subtracted to center the image, e.g. (0.25,0.5) on 400×300 with 20×20 crosshairs
            // gives left 90, top 140.
            var position = Presenter.GetPosition();

            var px = position.X * ActualWidth;
            var py = position.Y * ActualHeight;

            if (OverviewMode == DewarpedZoneDrawingMode.PanoramicOrHemispheric)
            {
                m_crosshairs.SetValue(Canvas.LeftProperty, px - m_crosshairs.ActualWidth / 2);
                m_crosshairs.SetValue(Canvas.TopProperty, py - m_crosshairs.ActualHeight / 2);
            }
        }
    }
}
