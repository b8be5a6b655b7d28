// Written from its caller (MapCruncher): the renderer of a map's background file (an image or a
// document), handed to the cruncher by its caller; no renderer is here.
using System;
using System.Windows.Media.Imaging;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapBackgroundProvider
    {
        IAsyncResult BeginLoadFile(string filePath, AsyncCallback callback, object state);

        void EndLoadFile(IAsyncResult asyncResult);

        /// <summary>Renders one page at a resolution, reporting progress (0..1) when given.</summary>
        IAsyncResult BeginGenerateImage(DocumentPage page, int dpi, Action<double> progress, AsyncCallback callback, object state);

        BitmapSource EndGenerateImage(IAsyncResult asyncResult);
    }
}
