using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Lantedor.Sentinel.Resources
{
    /// <summary>
    /// Finds the platform's catalogue images (Images.SmallImage, LargeImage, MediumImage, BrandImage) in the
    /// resource assembly Lantedor.Sentinel.Resources, folder Images/&lt;size&gt;/&lt;name&gt;.png.
    /// </summary>
    public static class ImageProvider
    {
        public const string ResourceAssembly = "Lantedor.Sentinel.Resources";

        /// <summary>The pack URI of the image, or null for no image (null or the None value).</summary>
        public static string GetImageUriString(Enum image)
        {
            if (image == null || Convert.ToInt64(image) == 0)
                return null;
            string size = image.GetType().Name;
            if (size.EndsWith("Image", StringComparison.Ordinal))
                size = size.Substring(0, size.Length - "Image".Length);
            return string.Format("pack://application:,,,/{0};component/Images/{1}/{2}.png", ResourceAssembly, size, image);
        }

        /// <summary>An image element showing the image (a menu item's icon).</summary>
        public static System.Windows.Controls.Image GetImageWPF(Enum image)
        {
            return new System.Windows.Controls.Image { Source = GetImageSource(image), Width = 16, Height = 16 };
        }

        /// <summary>The image, or null when there is none or the resource assembly does not hold it.</summary>
        public static BitmapImage GetImageSource(Enum image)
        {
            string uri = GetImageUriString(image);
            if (uri == null)
                return null;
            try
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(uri, UriKind.Absolute);
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>The image as a WPF image source (as GetImageSource).</summary>
        public static BitmapSource GetImageSourceWPF(Enum image)
        {
            return GetImageSource(image);
        }

        /// <summary>The image as a drawing image (the vault's item pictures), or null when there is none.</summary>
        public static System.Drawing.Image GetImage(Enum image)
        {
            string uri = GetImageUriString(image);
            if (uri == null)
                return null;
            try
            {
                var resource = System.Windows.Application.GetResourceStream(new Uri(uri, UriKind.Absolute));
                return resource == null ? null : new System.Drawing.Bitmap(resource.Stream);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
