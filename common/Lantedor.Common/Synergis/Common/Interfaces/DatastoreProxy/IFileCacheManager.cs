using System;
using System.Drawing;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    /// <summary>The directory proxy's store of files kept with entities (cardholder pictures, ...).</summary>
    public interface IFileCacheManager : Lantedor.Synergis.Common.Interfaces.FileChache.IWFFileCache
    {
        /// <summary>Stores the cardholder's picture; the image may be replaced by the one kept.</summary>
        void SetCardholderPicture(Guid cardholderGuid, ref Image picture);

        // Called by 039's cardholder picture tab.
        /// <summary>Stores the cardholder's picture as the file's bytes, unconverted.</summary>
        void SetCardholderPicture(Guid cardholderGuid, byte[] picture);

        /// <summary>Removes the cardholder's picture.</summary>
        void RemoveCardholderPicture(Guid cardholderGuid);
        /// <summary>The cardholder's picture of that id in the cache (039's people count on a map); null when the cache has none.</summary>
        Image GetCardholderPicture(Guid cardholderGuid, Guid pictureGuid);
        /// <summary>The visitor's picture of that id in the cache (039's visitor tile); null when the cache has none.</summary>
        Image GetVisitorPicture(Guid visitorGuid, Guid pictureGuid);
    }
}
