// Written from its callers in 049 (picture custom fields in search results) and 039 (the cardholder picture tab).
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

        /// <summary>Shrinks pictures to a file size (039's cardholder picture tab keeps them under the system's maximum).</summary>
        public static class ImageResizerEngine
        {
            /// <summary>
            /// The picture scaled down, its aspect ratio kept, until its encoded file (JPEG, else PNG) holds in
            /// <paramref name="maxFileSize"/> bytes; a picture that already does is returned as it is. Stops when it can shrink no more.
            /// </summary>
            public static System.Windows.Media.Imaging.BitmapSource ShrinkImage(System.Windows.Media.Imaging.BitmapSource image, long maxFileSize, bool asJpeg)
            {
                if (image == null || maxFileSize <= 0)
                {
                    return image;
                }

                System.Windows.Media.Imaging.BitmapSource result = image;
                long size = EncodedSize(result, asJpeg);
                while (size > maxFileSize && (result.PixelWidth > 1 || result.PixelHeight > 1))
                {
                    // The file size goes with the pixel count: the sides shrink by the root of the ratio, and a tenth more.
                    double scale = Math.Min(0.9, Math.Sqrt((double)maxFileSize / size) * 0.9);
                    var scaled = new System.Windows.Media.Imaging.TransformedBitmap(image, new System.Windows.Media.ScaleTransform(
                        Math.Max(1.0 / image.PixelWidth, result.PixelWidth * scale / image.PixelWidth),
                        Math.Max(1.0 / image.PixelHeight, result.PixelHeight * scale / image.PixelHeight)));
                    scaled.Freeze();
                    if (scaled.PixelWidth == result.PixelWidth && scaled.PixelHeight == result.PixelHeight)
                    {
                        break;
                    }

                    result = scaled;
                    size = EncodedSize(result, asJpeg);
                }

                return result;
            }

            private static long EncodedSize(System.Windows.Media.Imaging.BitmapSource image, bool asJpeg)
            {
                System.Windows.Media.Imaging.BitmapEncoder encoder = asJpeg
                    ? (System.Windows.Media.Imaging.BitmapEncoder)new System.Windows.Media.Imaging.JpegBitmapEncoder()
                    : new System.Windows.Media.Imaging.PngBitmapEncoder();
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(image));
                using (var stream = new System.IO.MemoryStream())
                {
                    encoder.Save(stream);
                    return stream.Length;
                }
            }
        }
    }
}
