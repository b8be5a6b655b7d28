// One range of a thumbnail query (missing from the first commit; written from
// ThumbnailQueryDispatcher.BeginQuery, which slices each item's range into its thumbnails).
using System;

namespace Lantedor.StreamManagement.Provider.Interfaces
{
    public class ThumbnailQueryItem
    {
        /// <summary>The caller's tag, handed back with each thumbnail of this item.</summary>
        public Guid Context { get; set; }
        public DateTimeRange TimestampRange { get; set; }
        public int ThumbnailCount { get; set; }
        public int Width { get; set; }
        public bool IsHighPrecision { get; set; }
    }
}
