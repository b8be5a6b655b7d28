// Written from its callers in 049 (picture custom fields in search results).
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Lantedor.Drawing
{
    /// <summary>Image helpers.</summary>
    public static class DrawUtil
    {
        /// <summary>
        /// The image scaled to fit in the size with its aspect ratio kept (120x60 in 60x60 gives 60x30);
        /// an image that already fits is returned as it is.
        /// </summary>
        public static Image SizeImageWithConstantAspectRatio(Image image, Size size)
        {
            if (image == null)
            {
                return null;
            }

            if (image.Width <= size.Width && image.Height <= size.Height)
            {
                return image;
            }

            double ratio = Math.Min((double)size.Width / image.Width, (double)size.Height / image.Height);
            int width = Math.Max(1, (int)Math.Round(image.Width * ratio));
            int height = Math.Max(1, (int)Math.Round(image.Height * ratio));

            var result = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(image, 0, 0, width, height);
            }

            return result;
        }
    }
}
