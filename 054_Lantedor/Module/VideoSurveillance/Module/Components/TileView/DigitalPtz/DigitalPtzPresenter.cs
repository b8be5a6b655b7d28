// Written from its callers in 054 (the digital PTZ control, its overview and zoom box): the view a digital PTZ takes
// in a fisheye picture, as pan, tilt and zoom (zoom 0 is the whole picture, not zoomed), shared by the control's
// parts. The lens's own dewarping conversion is not in the checkout: positions on the overview are read with the
// equidistant fisheye model (pan is the angle around the circle's centre, in degrees; tilt goes from 90 at the
// centre to 0 at the rim). Continuous moves take their arguments as degrees (pan, tilt) and zoom steps a second.
using System;
using System.Windows;
using System.Windows.Threading;
using Lantedor.Codec.Dewarping.LensProperties;
using Lantedor.Media.Video.Decoding;

namespace Lantedor.VideoSurveillance.Module.Components.TileView.DigitalPtz
{
    public class DigitalPtzPresenter
    {
        private static readonly TimeSpan MoveInterval = TimeSpan.FromMilliseconds(100);
        private double m_pan, m_tilt, m_zoom;
        private double m_panSpeed, m_tiltSpeed, m_zoomSpeed;
        private DispatcherTimer m_moveTimer;
        private DateTime m_lastMove;

        /// <summary>Raised when pan, tilt or zoom changes.</summary>
        public event EventHandler<ViewChangeEventArgs> ViewChanged;

        public double Pan
        {
            get { return m_pan; }
            set { SetView(value, m_tilt, m_zoom); }
        }

        public double Tilt
        {
            get { return m_tilt; }
            set { SetView(m_pan, value, m_zoom); }
        }

        /// <summary>The zoom (0: the whole picture; never negative).</summary>
        public double Zoom
        {
            get { return m_zoom; }
            set { SetView(m_pan, m_tilt, value); }
        }

        public bool IsZoomed => m_zoom > 0;

        public Size RenderingDimension { get; set; } = Size.Empty;

        public Size TransformedDimension { get; set; } = Size.Empty;

        public Size CanvasSize { get; set; } = Size.Empty;

        /// <summary>The fisheye circle's centre, as a ratio of the picture's width and height.</summary>
        public Point CenterPointRatio { get; set; } = new Point(0.5, 0.5);

        public double FishEyeRadiusRatioX { get; set; } = 0.5;

        public double FishEyeRadiusRatioY { get; set; } = 0.5;

        /// <summary>How the lens's picture is viewed (the content's viewing mode).</summary>
        public ViewingMode ViewingMode { get; set; }

        /// <summary>The lens properties of the camera (the dewarper's), kept for the view.</summary>
        public object PtzCapabilities { get; private set; }

        public void SetPtzCapabilities(object lensProperties)
        {
            PtzCapabilities = lensProperties;
        }

        /// <summary>Looks at a point of the overview (ratios of its width and height).</summary>
        public void GotoPostion(Point position)
        {
            GotoPostion(position, m_zoom);
        }

        /// <summary>Looks at a point of the overview (ratios of its width and height) with the given zoom.</summary>
        public void GotoPostion(Point position, double zoom)
        {
            double dx = (position.X - CenterPointRatio.X) / FishEyeRadiusRatioX;
            double dy = (position.Y - CenterPointRatio.Y) / FishEyeRadiusRatioY;
            double distance = Math.Min(1, Math.Sqrt(dx * dx + dy * dy));
            double pan = distance == 0 ? m_pan : Math.Atan2(dy, dx) * 180 / Math.PI;
            SetView(pan, 90 * (1 - distance), zoom);
        }

        /// <summary>Where the view looks on the overview (ratios of its width and height).</summary>
        public Point GetPosition()
        {
            double distance = 1 - m_tilt / 90;
            double angle = m_pan * Math.PI / 180;
            return new Point(CenterPointRatio.X + distance * Math.Cos(angle) * FishEyeRadiusRatioX,
                             CenterPointRatio.Y + distance * Math.Sin(angle) * FishEyeRadiusRatioY);
        }

        public void StartPanTilt(double panSpeed, double tiltSpeed)
        {
            m_panSpeed = panSpeed;
            m_tiltSpeed = tiltSpeed;
            StartMoving();
        }

        public void StopPanTilt()
        {
            m_panSpeed = m_tiltSpeed = 0;
            StopMovingWhenStill();
        }

        public void StartZoom(double zoomSpeed)
        {
            m_zoomSpeed = zoomSpeed;
            StartMoving();
        }

        public void StopZoom()
        {
            m_zoomSpeed = 0;
            StopMovingWhenStill();
        }

        private void SetView(double pan, double tilt, double zoom)
        {
            pan = pan % 360;
            tilt = Math.Max(0, Math.Min(90, tilt));
            zoom = Math.Max(0, zoom);
            if (pan == m_pan && tilt == m_tilt && zoom == m_zoom)
                return;
            m_pan = pan;
            m_tilt = tilt;
            m_zoom = zoom;
            ViewChanged?.Invoke(this, new ViewChangeEventArgs(new DigitalPtzCoordinates(pan, tilt, zoom)));
        }

        private void StartMoving()
        {
            if (m_moveTimer == null)
            {
                m_moveTimer = new DispatcherTimer { Interval = MoveInterval };
                m_moveTimer.Tick += OnMoveTimerTick;
            }
            if (!m_moveTimer.IsEnabled)
            {
                m_lastMove = DateTime.UtcNow;
                m_moveTimer.Start();
            }
        }

        private void StopMovingWhenStill()
        {
            if (m_panSpeed == 0 && m_tiltSpeed == 0 && m_zoomSpeed == 0)
                m_moveTimer?.Stop();
        }

        private void OnMoveTimerTick(object sender, EventArgs e)
        {
            var now = DateTime.UtcNow;
            double seconds = (now - m_lastMove).TotalSeconds;
            m_lastMove = now;
            SetView(m_pan + m_panSpeed * seconds, m_tilt + m_tiltSpeed * seconds, m_zoom + m_zoomSpeed * seconds);
        }
    }
}
