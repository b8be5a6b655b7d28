// Stand-in for the media engine's helper on the addresses of recorded files (see MediaPlayerProxy.cs): the collection
// (camera) of a multi-camera file an address names. The product's address layout is not in the checkout: here a
// collection is the last part of the address (a path segment or a query value) that reads as an id.
using System;

namespace Lantedor.Media
{
    public static class MediaFileHelper
    {
        /// <summary>The collection the address names; null when it names none (or there is no address).</summary>
        public static Guid? GetCollectionId(string sourceUri)
        {
            if (string.IsNullOrEmpty(sourceUri))
                return null;
            string[] parts = sourceUri.Split(new[] { '/', '\\', '?', '&', '=', '#' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                Guid id;
                if (Guid.TryParse(Uri.UnescapeDataString(parts[i]), out id))
                    return id;
            }
            return null;
        }
    }
}
