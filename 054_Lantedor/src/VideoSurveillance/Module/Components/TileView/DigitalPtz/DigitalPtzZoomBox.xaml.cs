/*
 * Lets the user drag a rectangle over the video and turns it into a digital PTZ zoom. Mouse down
 * captures the mouse, resets m_gridRect and records a clamped start point. Each move stretches
 * m_gridRect between the start point and the current point. The size-change handler copies that
 * rectangle into m_zone, corrected to the control's aspect ratio when IsKeepAspectRatio is set and
 * then constrained. Mouse up ends sizing and sends the presenter the center of the drag plus a
 * zoom factor of control width over zone width. m_initialMouseDownPosition being non-null marks a
 * drag in progress, and IsSizingBox drives the canvas cursor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantedor.VideoSurveillance.Module.Components.TileView.DigitalPtz
{
    /// <summary>
    ///     Interaction logic for DigitalPtzZoomBox.xaml
    /// </summary>
    public partial class DigitalPtzZoomBox : UserControl
    {
        // Properties
        public static readonly DependencyProperty DisableBoxOnZoomAnimationProperty =
            DependencyProperty.Register("DisableBoxOnZoomAnimation", typeof(bool),
                typeof(DigitalPtzZoomBox), new UIPropertyMetadata(false));

        public static readonly DependencyProperty DisabledFillProperty =
            DependencyProperty.Register("DisabledFill", typeof(Brush),
                typeof(DigitalPtzZoomBox),
                new UIPropertyMetadata(
                    new SolidColorBrush(Color.FromArgb(128, 0, 0, 0))));

        public static readonly DependencyProperty DisabledStrokeProperty =
            DependencyProperty.Register("DisabledStroke", typeof(Brush),
                typeof(DigitalPtzZoomBox), new UIPropertyMetadata(
                    new SolidColorBrush(Colors.Red)));

        public static readonly DependencyProperty DisplayBoxWarningProperty =
            DependencyProperty.Register("DisplayBoxWarning", typeof(bool),
                typeof(DigitalPtzZoomBox), new UIPropertyMetadata(false));

        /// <summary>
        /// Default fill is a semi-transparent version of the stroke colour (alpha 96 of 255).
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush),
                typeof(DigitalPtzZoomBox),
                new PropertyMetadata(new SolidColorBrush(Color.FromArgb(96, 30, 144, 255))));

        public static readonly DependencyProperty IsKeepAspectRatioProperty =
            DependencyProperty.Register("IsKeepAspectRatio", typeof(bool),
                typeof(DigitalPtzZoomBox), new PropertyMetadata(true));

        public static readonly DependencyProperty IsRecursiveBoxingProperty =
            DependencyProperty.Register("IsRecursiveBoxing", typeof(bool),
                typeof(DigitalPtzZoomBox), new UIPropertyMetadata(false));

        /// <summary>
        /// Defaults to true, so a mouse up with no prior press still enters the release branch;
        /// CalculateCenterPositionRatio then does nothing because the start point is null.
        /// </summary>
        public static readonly DependencyProperty IsSizingBoxProperty =
            DependencyProperty.Register("IsSizingBox", typeof(bool),
                typeof(DigitalPtzZoomBox),
                new PropertyMetadata(true, OnIsSizingBoxPropertyChanged));

        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register("Presenter",
                typeof(DigitalPtzPresenter), typeof(DigitalPtzZoomBox),
                new UIPropertyMetadata(null));

        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush),
                typeof(DigitalPtzZoomBox),
                new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 30, 144, 255))));

        public static readonly DependencyProperty WarningFillProperty =
            DependencyProperty.Register("WarningFill", typeof(Brush),
                typeof(DigitalPtzZoomBox),
                new UIPropertyMetadata(
                    new SolidColorBrush(Color.FromArgb(96, 255, 255, 0))));

        public static readonly DependencyProperty WarningStrokeProperty =
            DependencyProperty.Register("WarningStroke", typeof(Brush),
                typeof(DigitalPtzZoomBox), new UIPropertyMetadata(
                    new SolidColorBrush(Colors.Yellow)));

        /// <summary>
        /// Latest pointer position during a drag, clamped to the control's bounds.
        /// </summary>
        public Point m_currentMouseDownPosition;
        /// <summary>
        /// Clamped start point of the current drag; null when no drag is in progress, which makes
        /// mouse moves no-ops.
        /// </summary>
        public Point? m_initialMouseDownPosition;

        public DigitalPtzZoomBox()
        {
            InitializeComponent();
            // Each instance gets its own presenter; it can be replaced through the dependency
            // property.
            Presenter = new DigitalPtzPresenter();
        }

        public Brush DisabledFill
        {
            get => (Brush)GetValue(DisabledFillProperty);
            set => SetValue(DisabledFillProperty, value);
        }

        public Brush Fill
        {
            get => (Brush)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        public bool IsKeepAspectRatio
        {
            get => (bool)GetValue(IsKeepAspectRatioProperty);
            set => SetValue(IsKeepAspectRatioProperty, value);
        }

        public bool IsSizingBox
        {
            get => (bool)GetValue(IsSizingBoxProperty);
            // The setter is private, so only the mouse handlers in this class change it.
            private set => SetValue(IsSizingBoxProperty, value);
        }

        public DigitalPtzPresenter Presenter
        {
            get => (DigitalPtzPresenter)GetValue(PresenterProperty);
            set => SetValue(PresenterProperty, value);
        }

        public Brush WarningFill
        {
            get => (Brush)GetValue(WarningFillProperty);
            set => SetValue(WarningFillProperty, value);
        }

        /// <summary>
        /// Rectangle currently shown by m_zone, built from its canvas offsets and explicit size;
        /// compared with new bounds to skip redundant updates.
        /// </summary>
        private Rect ThumbnailZoneBounds
        {
            get
            {
                var left = Canvas.GetLeft(m_zone);
                var top = Canvas.GetTop(m_zone);

                return new Rect(left, top, m_zone.Width, m_zone.Height);
            }
        }

        private static void OnIsSizingBoxPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Static callback that forwards to the instance method so the cursor tracks the
            // property.
            var z = d as DigitalPtzZoomBox;
            if (z != null)
            {
                z.OnIsSizingBoxPropertyChanged(e);
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // Only a single click starts a box; the second press of a double click has ClickCount
            // 2 and is ignored.
            if (e.ClickCount == 1)
            {
                CaptureMouse();
                // Resets the previous box to zero size at the origin so it does not stay visible
                // until the first move.
                Canvas.SetLeft(m_gridRect, 0);
                Canvas.SetTop(m_gridRect, 0);
                m_gridRect.Height = 0;
                m_gridRect.Width = 0;
                m_initialMouseDownPosition = Constrain(e.GetPosition(m_canvas));
                m_currentMouseDownPosition = m_initialMouseDownPosition.Value;
                IsSizingBox = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (m_initialMouseDownPosition != null)
            {
                m_currentMouseDownPosition = Constrain(e.GetPosition(m_canvas));

                // Taking min and max lets the drag go in any direction, e.g. start (300,200) and
                // current (100,50) give left 100, top 50 and a size of 200×150.
                var x = Math.Min(m_initialMouseDownPosition.Value.X, m_currentMouseDownPosition.X);
                var y = Math.Min(m_initialMouseDownPosition.Value.Y, m_currentMouseDownPosition.Y);
                var x2 = Math.Max(m_initialMouseDownPosition.Value.X, m_currentMouseDownPosition.X);
                var y2 = Math.Max(m_initialMouseDownPosition.Value.Y, m_currentMouseDownPosition.Y);

                Canvas.SetLeft(m_gridRect, x);
                Canvas.SetTop(m_gridRect, y);
                m_gridRect.Width = x2 - x;
                m_gridRect.Height = y2 - y;
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            if (IsSizingBox)
            {
                // Order matters: the center is computed before the start point is cleared, because
                // CalculateCenterPositionRatio needs it to be non-null.
                ReleaseMouseCapture();
                IsSizingBox = false;
                CalculateCenterPositionRatio();
                m_initialMouseDownPosition = null;
            }
        }

        private void OnIsSizingBoxPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Shows the move cursor on the canvas only while a box is being sized.
            m_canvas.Cursor = IsSizingBox ? Cursors.SizeAll : null;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (double.IsNaN(m_zone.Width))
            {
                m_zone.Width = 0;
            }
            if (double.IsNaN(m_zone.Height))
            {
                m_zone.Height = 0;
            }
        }

        private void OnSizingBoxSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The aspect ratio the zoom box is forced to match, e.g. 400/300 ≈ 1.333.
            var screenRatio = ActualWidth / ActualHeight;
            var bounds = new Rect(Canvas.GetLeft(m_gridRect), Canvas.GetTop(m_gridRect),
                m_gridRect.Width, m_gridRect.Height);
            var boxSizeRatio = m_gridRect.Width / m_gridRect.Height;

            if (IsKeepAspectRatio)
            {
                // Ratios are compared truncated to three decimals. A box wider than the screen
                // ratio gets a narrower width: 200×100 on 400×300 becomes 133.33 wide. On a
                // leftward drag it is shifted right by 66.67, so its right edge stays at the start
                // point.
                if ((int)(boxSizeRatio * 1000) >= (int)(screenRatio * 1000))
                {
                    var width = bounds.Height * screenRatio;

                    if (m_initialMouseDownPosition != null && m_initialMouseDownPosition.Value.X > m_currentMouseDownPosition.X)
                    {
                        bounds.Offset(m_gridRect.Width - width, 0);
                    }

                    bounds.Width = width;
                }
                else
                {
                    // A box taller than the screen ratio gets a shorter height: 100×200 on 400×300
                    // becomes 75 high. On an upward drag it is shifted down by 125, so its bottom
                    // edge stays at the start point.
                    var height = bounds.Width / screenRatio;

                    if (m_initialMouseDownPosition != null && m_initialMouseDownPosition.Value.Y > m_currentMouseDownPosition.Y)
                    {
                        bounds.Offset(0, m_gridRect.Height - height);
                    }

                    bounds.Height = height;
                }
            }

            // The rectangle overload of Constrain is applied after the aspect correction.
            bounds = Constrain(bounds);

            // m_zone is written only when the bounds actually change, avoiding redundant layout
            // updates.
            if (bounds != ThumbnailZoneBounds)
            {
                Canvas.SetLeft(m_zone, bounds.X);
                Canvas.SetTop(m_zone, bounds.Y);
                m_zone.Height = bounds.Height;
                m_zone.Width = bounds.Width;
            }
        }

        private void CalculateCenterPositionRatio()
        {
            // The center uses the raw drag end points, not the aspect-corrected zone, e.g. start
            // (100,100) and end (200,175) give (150,137.5), which is (0.375,0.458) on a 400×300
            // canvas.
            if (m_initialMouseDownPosition != null)
            {
                // The width check prevents a division by zero in the zoom factor, which is control
                // width over zone width, e.g. 400 / 100 gives 4.
                if (ThumbnailZoneBounds.Width > 0)
                {
                    var x = (m_initialMouseDownPosition.Value.X + m_currentMouseDownPosition.X) / 2;
                    var y = (m_initialMouseDownPosition.Value.Y + m_currentMouseDownPosition.Y) / 2;

                    Presenter.GotoPostion(
                        new Point(x / Presenter.CanvasSize.Width, y / Presenter.CanvasSize.Height),
                        ActualWidth / ThumbnailZoneBounds.Width);
                }
            }
        }

        /// <summary>
        /// Clamps a point into 0..ActualWidth by 0..ActualHeight, e.g. (−5,320) on 400×300 becomes
        /// (0,300).
        /// </summary>
        private Point Constrain(Point point)
        {
            var constrained = point;

            if (point.X < 0)
            {
                constrained.X = 0;
            }
            else if (point.X > ActualWidth)
            {
                constrained.X = ActualWidth;
            }

            if (point.Y < 0)
            {
                constrained.Y = 0;
            }
            else if (point.Y > ActualHeight)
            {
                constrained.Y = ActualHeight;
            }

            return constrained;
        }

        private Rect Constrain(Rect rect)
        {
            var constrained = rect;

            if (rect.Left < 0)
            {
                constrained.X = 0;
            }

            if (rect.Right > ActualWidth)
            {
                constrained.Width = ActualWidth;
            }

            if (rect.Top < 0)
            {
                constrained.Y = 0;
            }

            if (rect.Bottom > ActualHeight)
            {
                constrained.Height = ActualHeight;
            }

            return constrained;
        }
    }
}
