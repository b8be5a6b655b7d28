// Stand-in for the media engine's PTZ argument packing (044's engine, not in the checkout): this layout is the
// stand-in's own. The engine's PTZ commands take two numbers; a part of the picture is packed into them.
namespace Lantedor.Media.Ptz
{
    public static class PtzCoordinatesManagerHelpers
    {
        /// <summary>
        /// The two arguments of an image-relative positioning command for a part of the picture of the parent's size:
        /// the first holds the part's centre, the second its size, each as two 16-bit numbers (x high, y low) in
        /// ten-thousandths of the picture (a point has a size of 0).
        /// </summary>
        public static void ConvertPtzArgument(System.Windows.Rect zoomRect, System.Windows.Size parentSize, out int arg1, out int arg2)
        {
            int centreX = Scale(zoomRect.X + zoomRect.Width / 2, parentSize.Width);
            int centreY = Scale(zoomRect.Y + zoomRect.Height / 2, parentSize.Height);
            arg1 = (centreX << 16) | centreY;
            arg2 = (Scale(zoomRect.Width, parentSize.Width) << 16) | Scale(zoomRect.Height, parentSize.Height);
        }

        private static int Scale(double value, double whole)
        {
            double fraction = whole > 0 ? value / whole : 0;
            return (int)System.Math.Round(System.Math.Max(0, System.Math.Min(1, fraction)) * 10000);
        }
    }
}
