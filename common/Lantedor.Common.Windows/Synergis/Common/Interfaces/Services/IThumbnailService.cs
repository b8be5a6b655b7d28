// Written from its implementation and callers in 054 (ThumbnailService; tiles, lists and dialogs show thumbnails).
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    /// <summary>Thumbnails of cameras, from the local cache or the archivers.</summary>
    public interface IThumbnailService
    {
        /// <summary>Raised when thumbnails of the cache were refreshed.</summary>
        event EventHandler ThumbnailsUpdated;

        IAsyncResult BeginRetrieve(ThumbnailKey key, AsyncCallback callback, object state);

        ImageSource EndRetrieve(IAsyncResult ar);

        ImageSource Retrieve(ThumbnailKey key);

        ImageSource Retrieve(ThumbnailKey key, bool localOnly);

        byte[] RetrieveBytes(ThumbnailKey key);

        byte[] RetrieveBytes(ThumbnailKey key, bool cacheOnly);

        IDictionary<ThumbnailKey, byte[]> RetrieveBytes(IEnumerable<ThumbnailKey> keys);

        IDictionary<ThumbnailKey, byte[]> RetrieveBytes(IEnumerable<ThumbnailKey> keys, bool cacheOnly);
    }
}
