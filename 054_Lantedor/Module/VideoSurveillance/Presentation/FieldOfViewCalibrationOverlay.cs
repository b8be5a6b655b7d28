// Written from its caller in 054 (the PTZ calibration's field-of-view step): the overlay laid over the camera's video
// while the user clicks the same point of the scene at several PTZ positions. A click gives its position in fractions
// of the picture (the calibration divides the PTZ angles moved by the picture fractions clicked); the corner the user
// is asked to aim at is kept for the step. In 054 (not common/), since it holds 054's PTZ presenter.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Epsilon.ModuleVideo.PTZ;

namespace Lantedor.VideoSurveillance.Presentation
{
    public class FieldOfViewCalibrationOverlay : UserControl, IDisposable
    {
        public static readonly DependencyProperty CalibrationCornerProperty =
            DependencyProperty.Register("CalibrationCorner", typeof(RectangleCorner), typeof(FieldOfViewCalibrationOverlay), new PropertyMetadata(RectangleCorner.TopLeft));

        public FieldOfViewCalibrationOverlay()
        {
            // A transparent background, so that clicks anywhere on the picture reach the overlay.
            Background = Brushes.Transparent;
        }

        /// <summary>A click on the picture, in fractions of its width and height.</summary>
        public event EventHandler<EventArgs<Point>> PointOnImageClicked;

        /// <summary>The PTZ control of the camera being calibrated (its current position goes with each click).</summary>
        public PtzControlPresenter Presenter { get; private set; }

        /// <summary>The corner of the picture the user aims the scene's point at.</summary>
        public RectangleCorner CalibrationCorner
        {
            get { return (RectangleCorner)GetValue(CalibrationCornerProperty); }
            set { SetValue(CalibrationCornerProperty, value); }
        }

        public void Initialize(PtzControlPresenter presenter)
        {
            Presenter = presenter;
        }

        public void Dispose()
        {
            PointOnImageClicked = null;
            Presenter = null;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (ActualWidth <= 0 || ActualHeight <= 0)
                return;
            var position = e.GetPosition(this);
            PointOnImageClicked?.Invoke(this, new EventArgs<Point>(new Point(position.X / ActualWidth, position.Y / ActualHeight)));
            e.Handled = true;
        }
    }
}
