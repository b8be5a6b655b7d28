using System;

namespace Lantedor.Synergis.Common.Interfaces.FileChache
{
    /// <summary>The Directory's file cache: files kept for an owner (a role, a unit) by id.</summary>
    public interface IWFFileCache
    {
        /// <summary>The file; null when the cache has none of that id.</summary>
        FileCacheInfo GetFile(Guid owner, Guid fileId, FileCacheCategories category);
        /// <summary>Stores the file; null contents remove it.</summary>
        void SetFile(Guid owner, Guid fileId, byte[] contents, FileCacheCategories category);
    }
}
