// Written from its caller in 054 (the panoramic window's approximated drawing of the zone a dewarped view shows): a
// fisheye lens of the equidistant model (the distance from the image's centre grows evenly with the angle from the
// lens's axis, up to the bounds' radius at the input field of view), as 054's digital PTZ overview also takes it. The
// zone is approximated by the circle the view's field of view covers around its look point.
using System;
using System.Windows;
using System.Windows.Media;

namespace Lantedor.Windows.Controls
{
    public class PanoramicFishEyeLens
    {
        /// <summary>The size of the fisheye picture, in the units the zone is drawn in.</summary>
        public System.Drawing.Size SourceImageSize { get; private set; }

        /// <summary>The size of the dewarped view.</summary>
        public System.Drawing.Size OutputImageSize { get; private set; }

        /// <summary>Whether the dewarped zone may be drawn over the picture.</summary>
        public bool CanAlterDewarpedZoneDisplay { get; set; }

        /// <summary>The centre of the fisheye circle in the picture.</summary>
        public Point CenterOfFishEyeImage { get; set; }

        /// <summary>The radius of the fisheye circle in the picture.</summary>
        public double FishEyeBoundsRadius { get; set; }

        /// <summary>The angle the whole fisheye circle covers, in degrees (a hemisphere).</summary>
        public double InputFieldOfView { get; set; } = 180;

        /// <summary>The angle the dewarped view covers, in degrees.</summary>
        public double FieldOfView { get; set; }

        /// <summary>Where the view looks, in fractions of the picture's width and height.</summary>
        public Point LookPointRatio { get; set; }

        public void ChangeSourceImageSize(System.Drawing.Size size)
        {
            SourceImageSize = size;
        }

        public void ChangeOutputImageSize(System.Drawing.Size size)
        {
            OutputImageSize = size;
        }

        /// <summary>The zone of the picture the view shows (empty when the lens has no bounds or input angle).</summary>
        public Geometry GetDewarpedZone()
        {
            if (FishEyeBoundsRadius <= 0 || InputFieldOfView <= 0)
                return Geometry.Empty;
            var center = new Point(LookPointRatio.X * SourceImageSize.Width, LookPointRatio.Y * SourceImageSize.Height);
            double radius = FishEyeBoundsRadius * Math.Max(0, FieldOfView) / InputFieldOfView;
            return new EllipseGeometry(center, radius, radius);
        }
    }
}
