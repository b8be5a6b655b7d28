// Written from its callers in 054 (ThumbnailService caches and queries thumbnails by it; the event extender, the
// simple camera list and the permission dialog ask for them).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    /// <summary>A thumbnail of a source (a camera) at a time, or its latest one.</summary>
    public struct ThumbnailKey : IEquatable<ThumbnailKey>
    {
        public ThumbnailKey(Guid source, DateTime timestamp)
            : this()
        {
            Source = source;
            Timestamp = timestamp;
        }

        public ThumbnailKey(Guid source, bool useLatest)
            : this()
        {
            Source = source;
            UseLatest = useLatest;
        }

        public Guid Source { get; private set; }

        public DateTime Timestamp { get; private set; }

        /// <summary>Gets whether the latest thumbnail of the source is asked for, whatever its time.</summary>
        public bool UseLatest { get; private set; }

        /// <summary>Gets or sets what the thumbnail is asked for (passed on with the query), or empty.</summary>
        public Guid Context { get; set; }

        public bool Equals(ThumbnailKey other)
        {
            return Source == other.Source && UseLatest == other.UseLatest && (UseLatest || Timestamp == other.Timestamp);
        }

        public override bool Equals(object obj)
        {
            return obj is ThumbnailKey && Equals((ThumbnailKey)obj);
        }

        public override int GetHashCode()
        {
            return UseLatest ? Source.GetHashCode() ^ 1 : Source.GetHashCode() ^ Timestamp.GetHashCode();
        }
    }
}
