using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    /// <summary>Where recorded video came from.</summary>
    public enum OriginType
    {
        Undefined = 0,
        Device,
        UnitReplacement,
        ArchiveTransfer,
        ArchiveTransferFam,
        RestoredArchive,
        // Appended from 051's callers.
        Camera,
        Synthetic,
        Archiver,
        GxMediaRouter,
        Recorded,
        Unknown,
    }
}

namespace Lantedor.VideoSurveillance.Common
{
    /// <summary>Protocol versions at which the archiver and router contracts changed.</summary>
    public static class FeatureVersions
    {
        /// <summary>Several streams per camera; older peers speak the 5.2 contracts.</summary>
        public static readonly Version NStream = new Version(5, 3, 0, 0);

        /// <summary>The UnitReplacement origin type exists in source filters.</summary>
        public static readonly Version UnitReplacementOrigin = new Version(5, 7, 0, 0);

        /// <summary>Fusion stream URIs carry audio and overlay media types that need their own claims.</summary>
        public static readonly Version FusionStreamVersion = new Version(5, 8, 0, 0);

        /// <summary>Encrypted streams and their key streams.</summary>
        public static readonly Version StreamEncryption = new Version(5, 4, 0, 0);

        /// <summary>The version this platform speaks.</summary>
        public static readonly Version Current = new Version(5, 8, 0, 0);

        /// <summary>Archive transfer between archivers. The version that brought it is not in the checkout: this
        /// platform's own version, so only a server of this version takes part.</summary>
        public static readonly Version ArchiveTransfer = Current;

        /// <summary>Archive consolidation (an archive transfer group type), as above: this platform's own version.</summary>
        public static readonly Version ArchiveConsolidation = Current;
    }

    /// <summary>The identity of one recorded stream: collection, encoder, usage, origin, media type and origin type.</summary>
    [Serializable]
    public sealed class UniqueSource : IEquatable<UniqueSource>
    {
        public UniqueSource(Guid sourceGuid, Guid encoderGuid, Guid usageGuid, Guid originGuid, Guid mediaTypeGuid, OriginType originType)
        {
            SourceGuid = sourceGuid;
            EncoderGuid = encoderGuid;
            UsageGuid = usageGuid;
            OriginGuid = originGuid;
            MediaTypeGuid = mediaTypeGuid;
            OriginType = originType;
        }

        /// <summary>A source of the default origin type (what a G64x archive's sources and the restore's collection events are).</summary>
        public UniqueSource(Guid sourceGuid, Guid encoderGuid, Guid usageGuid, Guid originGuid, Guid mediaTypeGuid)
            : this(sourceGuid, encoderGuid, usageGuid, originGuid, mediaTypeGuid, default(OriginType))
        {
        }

        public Guid SourceGuid { get; private set; }
        public Guid EncoderGuid { get; private set; }
        public Guid UsageGuid { get; private set; }
        public Guid OriginGuid { get; private set; }
        public Guid MediaTypeGuid { get; private set; }
        public OriginType OriginType { get; private set; }

        /// <summary>The same values under the names 051's archive importers read.</summary>
        public Guid Collection { get { return SourceGuid; } }
        public Guid Encoder { get { return EncoderGuid; } }
        public Guid Usage { get { return UsageGuid; } }
        public Guid Origin { get { return OriginGuid; } }
        public Guid MediaType { get { return MediaTypeGuid; } }

        /// <summary>The name of the stream's encoder as the file keeps it (054 lists a file's overlays by it); not part of the identity.</summary>
        public string EncoderName { get; set; }

        public bool Equals(UniqueSource other)
        {
            return other != null && SourceGuid == other.SourceGuid && EncoderGuid == other.EncoderGuid && UsageGuid == other.UsageGuid
                   && OriginGuid == other.OriginGuid && MediaTypeGuid == other.MediaTypeGuid && OriginType == other.OriginType;
        }

        public override bool Equals(object obj) { return Equals(obj as UniqueSource); }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 29 + SourceGuid.GetHashCode();
                hash = hash * 29 + EncoderGuid.GetHashCode();
                hash = hash * 29 + UsageGuid.GetHashCode();
                hash = hash * 29 + OriginGuid.GetHashCode();
                hash = hash * 29 + MediaTypeGuid.GetHashCode();
                return hash * 29 + (int)OriginType;
            }
        }
    }
}
