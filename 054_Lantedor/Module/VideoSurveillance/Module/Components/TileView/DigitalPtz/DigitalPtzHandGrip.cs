// Written from its callers in 054 (the digital PTZ control, whose XAML holds it: the grip dragged to move the view).
// Dragging it moves the point the view looks at by the drag, as ratios of the grip's size.
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantedor.VideoSurveillance.Module.Components.TileView.DigitalPtz
{
    public partial class DigitalPtzHandGrip : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register("Presenter", typeof(DigitalPtzPresenter), typeof(DigitalPtzHandGrip), new PropertyMetadata(null));

        private Point? m_lastPoint;

        public DigitalPtzHandGrip()
        {
            Background = Brushes.Transparent;
        }

        /// <summary>The view the grip moves.</summary>
        public DigitalPtzPresenter Presenter
        {
            get { return (DigitalPtzPresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            m_lastPoint = e.GetPosition(this);
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!m_lastPoint.HasValue || Presenter == null || ActualWidth <= 0 || ActualHeight <= 0)
                return;
            Point point = e.GetPosition(this);
            Point position = Presenter.GetPosition();
            Presenter.GotoPostion(new Point(position.X - (point.X - m_lastPoint.Value.X) / ActualWidth,
                                            position.Y - (point.Y - m_lastPoint.Value.Y) / ActualHeight));
            m_lastPoint = point;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            m_lastPoint = null;
            ReleaseMouseCapture();
        }
    }
}
