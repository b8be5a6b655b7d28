// Written from its callers in 054 (the panoramic window of the digital zoom): the state of a view box drawn
// over a fisheye picture. The view box and the rendering dimension are in the video's rendering units; the
// image bounds and the canvas size in the control's pixels; the fisheye's centre and radii are ratios of the
// picture.
using System;
using System.Windows;

namespace Lantedor.Epsilon.ModuleVideo.DigitalZoom
{
    public class ViewBoxPresenter
    {
        /// <summary>Raised when ChangeViewBox sets the view box.</summary>
        public event EventHandler ViewBoxChanged;

        /// <summary>The part of the video looked at, in rendering units.</summary>
        public Rect ViewBox { get; set; } = Rect.Empty;

        /// <summary>The size the video is rendered at.</summary>
        public Size RenderingDimension { get; set; } = Size.Empty;

        /// <summary>Where the picture lies in the control's canvas.</summary>
        public Rect ImageBoundsInCanvas { get; set; } = Rect.Empty;

        /// <summary>The size of the control's canvas.</summary>
        public Size CanvasSize { get; set; } = Size.Empty;

        /// <summary>The centre of the fisheye circle, as a ratio of the picture's width and height.</summary>
        public Point CenterPointRatio { get; set; } = new Point(0.5, 0.5);

        /// <summary>The fisheye circle's horizontal radius, as a ratio of the picture's width.</summary>
        public double FishEyeRadiusRatioX { get; set; } = 0.5;

        /// <summary>The fisheye circle's vertical radius, as a ratio of the picture's height.</summary>
        public double FishEyeRadiusRatioY { get; set; } = 0.5;

        /// <summary>True when the view box's centre must stay inside the fisheye circle.</summary>
        public bool ClipOnImage { get; set; }

        /// <summary>Sets the view box and tells the view.</summary>
        public void ChangeViewBox(Rect viewBox)
        {
            ViewBox = viewBox;
            ViewBoxChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Brings an offset from the fisheye's centre (in rendering units) inside the circle: an offset longer than
        /// the radius (the vertical radius ratio of the rendering height) keeps its direction and gets the radius's length.
        /// </summary>
        public Vector GetInBoundVector(Vector offset)
        {
            var radius = FishEyeRadiusRatioY * RenderingDimension.Height;
            if (RenderingDimension.IsEmpty || offset.Length <= radius || offset.Length == 0)
                return offset;
            return offset * (radius / offset.Length);
        }
    }
}
