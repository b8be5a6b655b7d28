// Written from its callers in 054 (the PTZ video control): the box drawn over the video to zoom in on. The user drags
// a rubber band with the left button; on release the band, taken to the picture's pixels, becomes the presenter's
// view box and ViewBoxChanged is raised.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantedor.Windows.Controls
{
    public class ZoomBox : Control
    {
        private Point? m_start;
        private Rect m_band = Rect.Empty;

        public ZoomBox()
        {
            // A background, even a transparent one, makes the whole control take the mouse.
            Background = Brushes.Transparent;
        }

        /// <summary>Raised when the drawn box changed.</summary>
        public event EventHandler ViewBoxChanged;

        public ZoomBoxPresenter Presenter { get; } = new ZoomBoxPresenter();

        /// <summary>True when a box can be drawn: the size of the picture is known.</summary>
        public bool CanBox => !Presenter.RenderingDimension.IsEmpty && Presenter.RenderingDimension.Width > 0 && Presenter.RenderingDimension.Height > 0;

        /// <summary>Drops the band being drawn.</summary>
        public void Clear()
        {
            m_start = null;
            m_band = Rect.Empty;
            InvalidateVisual();
        }

        /// <summary>Draws the elements again after the picture's size or the view box changed.</summary>
        public void UpdateElements()
        {
            InvalidateVisual();
        }

        protected virtual void OnViewBoxChanged() => ViewBoxChanged?.Invoke(this, EventArgs.Empty);

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (CanBox)
                m_start = e.GetPosition(this);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_start.HasValue && e.LeftButton == MouseButtonState.Pressed)
            {
                m_band = new Rect(m_start.Value, e.GetPosition(this));
                InvalidateVisual();
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Rect band = m_band;
            Clear();
            if (band.IsEmpty || band.Width < 1 || band.Height < 1 || ActualWidth <= 0 || ActualHeight <= 0 || !CanBox)
                return;
            double scaleX = Presenter.RenderingDimension.Width / ActualWidth;
            double scaleY = Presenter.RenderingDimension.Height / ActualHeight;
            Presenter.ViewBox = new Rect(band.X * scaleX, band.Y * scaleY, band.Width * scaleX, band.Height * scaleY);
            OnViewBoxChanged();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            drawingContext.DrawRectangle(Background, null, new Rect(0, 0, ActualWidth, ActualHeight));
            if (!m_band.IsEmpty)
                drawingContext.DrawRectangle(null, new Pen(Foreground ?? Brushes.White, 1), m_band);
        }
    }
}
