using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// Narrows a playback query to some streams: the origin-type list, when not empty, keeps only
    /// the sources of those origins. Public list so the criteria serialize to XML.
    /// </summary>
    [Serializable]
    public class StreamSourceFilter : IEquatable<StreamSourceFilter>
    {
        public StreamSourceFilter()
        {
            OriginTypes = new List<OriginType>();
        }

        /// <summary>A copy whose list is its own.</summary>
        public StreamSourceFilter(StreamSourceFilter copy)
            : this()
        {
            if (copy?.OriginTypes != null)
            {
                OriginTypes.AddRange(copy.OriginTypes);
            }
            if (copy != null)
            {
                Encoder = copy.Encoder;
                Usage = copy.Usage;
                Origin = copy.Origin;
                MediaType = copy.MediaType;
            }
        }

        /// <summary>
        /// The filter of one stream of the query's collection (051's archive indexer): its encoder,
        /// usage, origin and media type; an undefined or unknown origin type keeps all origins.
        /// </summary>
        public StreamSourceFilter(Guid encoder, Guid usage, Guid origin, Guid mediaType, OriginType originType)
            : this()
        {
            Encoder = encoder;
            Usage = usage;
            Origin = origin;
            MediaType = mediaType;
            if (originType != OriginType.Undefined && originType != OriginType.Unknown)
            {
                OriginTypes.Add(originType);
            }
        }

        public Guid Encoder { get; set; }
        public Guid Usage { get; set; }
        public Guid Origin { get; set; }
        public Guid MediaType { get; set; }

        /// <summary>Origin types to keep; empty keeps all.</summary>
        public List<OriginType> OriginTypes { get; set; }

        public bool Accepts(OriginType originType)
        {
            return OriginTypes == null || OriginTypes.Count == 0 || OriginTypes.Contains(originType);
        }

        public bool Equals(StreamSourceFilter other)
        {
            var mine = (OriginTypes ?? new List<OriginType>()).Distinct().OrderBy(o => o);
            var theirs = (other?.OriginTypes ?? new List<OriginType>()).Distinct().OrderBy(o => o);
            return other != null && mine.SequenceEqual(theirs);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as StreamSourceFilter);
        }

        public override int GetHashCode()
        {
            return (OriginTypes ?? new List<OriginType>()).Distinct().Aggregate(17, (hash, o) => hash ^ (((int)o + 1) * 397));
        }
    }

    /// <summary>Which sequences a sequence search returns by encryption.</summary>
    [Flags]
    public enum SequenceSearchEncryptionFlags
    {
        None = 0,
        NotEncrypted = 1,
        Encrypted = 2,
        All = NotEncrypted | Encrypted,
    }
}

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>How a time criterion compares: the value itself, from it on (>=), or up to it (&lt;=).</summary>
    public enum SearchComparison
    {
        Invalid = 0,
        Equal,
        Greater,
        Less,
    }
}

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>Who holds a playback sequence: an archiver, or the unit's own storage.</summary>
    public enum SequenceSourceType
    {
        Archiver = 0,
        Unit,
    }
}
