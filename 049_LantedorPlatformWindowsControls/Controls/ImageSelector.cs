using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>A picture the user picks from a file (a cardholder's picture, a badge's background), shown as chosen.</summary>
    public class ImageSelector : UserControl, IDisposable
    {
        private readonly Image m_image = new Image();

        public ImageSelector()
        {
            Content = m_image;
        }

        public IWorkspace Workspace { get; private set; }

        /// <summary>The picture as stored (an encoded image); null for none.</summary>
        public byte[] Picture { get; private set; }

        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>Shows the encoded picture (null clears it).</summary>
        public void SetPicture(byte[] picture)
        {
            Picture = picture;
            if (picture == null || picture.Length == 0)
            {
                m_image.Source = null;
                return;
            }
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = new MemoryStream(picture);
            bitmap.EndInit();
            m_image.Source = bitmap;
        }

        public void Dispose()
        {
            m_image.Source = null;
            Workspace = null;
        }
    }
}
