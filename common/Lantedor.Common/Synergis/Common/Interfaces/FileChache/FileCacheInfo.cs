using System;

namespace Lantedor.Synergis.Common.Interfaces.FileChache
{
    /// <summary>A file of the Directory's file cache: whose it is, its id, category and contents.</summary>
    public class FileCacheInfo
    {
        public Guid Owner { get; set; }
        public Guid FileId { get; set; }
        public FileCacheCategories Category { get; set; }
        public byte[] FileContents { get; set; }
    }
}
