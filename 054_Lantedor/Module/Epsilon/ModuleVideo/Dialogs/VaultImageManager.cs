// Written from its callers in 054 (the vault's item controls ask it for a snapshot's picture; the vault disposes it
// when it closes): reads each snapshot file once and keeps its picture until disposed.
using System;
using System.Collections.Generic;
using System.IO;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    public class VaultImageManager : IDisposable
    {
        private readonly Dictionary<string, System.Drawing.Image> m_images = new Dictionary<string, System.Drawing.Image>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Shows the snapshot file's picture in the item's control (none when the file cannot be read).</summary>
        public void GetImage(VaultItemCtl control, VaultItem item)
        {
            System.Drawing.Image image;
            if (!m_images.TryGetValue(item.FilePath, out image))
            {
                image = ReadImage(item.FilePath);
                if (image != null)
                    m_images[item.FilePath] = image;
            }
            control.Image = image;
        }

        /// <summary>The picture copied out of the file, so that the file stays free to be renamed or deleted.</summary>
        private static System.Drawing.Image ReadImage(string path)
        {
            try
            {
                using (var stream = new MemoryStream(File.ReadAllBytes(path)))
                using (var image = System.Drawing.Image.FromStream(stream))
                {
                    return new System.Drawing.Bitmap(image);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Dispose()
        {
            foreach (var image in m_images.Values)
                image.Dispose();
            m_images.Clear();
        }
    }
}
