// Written from its callers in 039 (the cardholder picture page saves the picture shown as the bitmap the file cache
// keeps); in 039 itself, which alone declares this namespace (in 049 it would hide the image enumerations its files
// name as Images.*).
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace Lantedor.Platform.Windows.Controls.Images
{
    /// <summary>Converts a picture shown in a view to a bitmap of System.Drawing.</summary>
    public sealed class ImageConverterWithFeedback
    {
        /// <summary>The picture as a bitmap, encoded as JPEG when asked, else as PNG (lossless); null for no picture.</summary>
        public Image ConvertBitmapImageToBitmap(BitmapSource picture, bool asJpeg)
        {
            if (picture == null)
            {
                return null;
            }

            BitmapEncoder encoder = asJpeg ? (BitmapEncoder)new JpegBitmapEncoder() : new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(picture));
            var stream = new MemoryStream();
            encoder.Save(stream);
            stream.Position = 0;
            // The bitmap reads from the stream for as long as it lives: the stream is left open for it.
            return Image.FromStream(stream);
        }
    }
}
