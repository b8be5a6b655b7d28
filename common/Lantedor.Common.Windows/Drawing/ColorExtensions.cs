// Written from its callers (047's map objects, which save their brushes' colours as numbers, and its map
// canvas): a colour to and from its 32-bit ARGB number.
using System.Windows.Media;

namespace Lantedor.Drawing
{
    public static class ColorExtensions
    {
        /// <summary>The colour of an ARGB number (alpha in the highest byte, blue in the lowest).</summary>
        public static Color FromArgb(int argb)
        {
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }

        public static int ToArgb(this Color color)
        {
            return (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
        }

        /// <summary>A colour that shows nothing but is not transparent (the lowest alpha above none), so that a brush of it is hit by the mouse (054's PTZ control).</summary>
        public static Color GetAlmostTransparent()
        {
            return Color.FromArgb(1, 0, 0, 0);
        }
    }
}
