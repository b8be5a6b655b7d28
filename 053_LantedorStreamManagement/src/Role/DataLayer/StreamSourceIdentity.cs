/*
 * Defines a value identity for a streaming source, made of streaming mode, source, element and
 * media type, so instances can act as dictionary or set keys. Equals and GetHashCode both use
 * these four fields. GetHashCodeFromSourcePath hashes a path's matching values through the same
 * private combiner, so a path and an identity with equal values get the same hash. IsStreamOutput
 * is true when the mode is Output or StreamingType classes the media type as an output.
 */
using Lantedor.Net.Streaming;
using Lantedor.Sentinel.Common.Config.Enumerations;
using System;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    /// <summary>
    /// Identifies a streaming source
    /// </summary>
    public class StreamSourceIdentity: IEquatable<StreamSourceIdentity>
    {
        /// <summary>Streaming mode</summary>
        public byte StreamingMode { get; set; }
        /// <summary>Source ID</summary>
        public Guid SourceId { get; set; }
        /// <summary>Source element ID</summary>
        public Guid ElementId { get; set; }
        /// <summary>Media type ID</summary>
        public Guid MediaType { get; set; }

        /// <summary>True if this instance identifies a stream output</summary>
        public bool IsStreamOutput => (StreamingMode == (int) NetworkStreamingMode.Output) || StreamingType.IsStreamOutput(MediaType);

        /// <summary>
        /// Create a hashcode from a source path
        /// </summary>
        /// <param name="path">Source path</param>
        /// <returns>Hashcode</returns>
        public static int GetHashCodeFromSourcePath(IFusionUriPath path)
        {
            // The byte cast matches the byte type of StreamingMode, so a path gives the same hash
            // as the instance hash over the same values.
            return GetHashCodeINternal(path.CollectionId, path.ElementaryId, path.MediaType, (byte) path.StreamingMode);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requiring the exact runtime type means a subclass instance never equals a base
            // instance, which keeps Equals symmetric.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((StreamSourceIdentity) obj);
        }

        /// <inheritdoc />
        public bool Equals(StreamSourceIdentity other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // These four fields are exactly the ones GetHashCode hashes, so equal instances always
            // produce equal hash codes.
            return SourceId.Equals(other.SourceId)
                   && ElementId == other.ElementId
                   && StreamingMode == other.StreamingMode
                   && MediaType.Equals(other.MediaType);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return GetHashCodeINternal(SourceId, ElementId, MediaType, StreamingMode);
        }

        private static int GetHashCodeINternal(Guid collectionId, Guid elementId, Guid mediaType, byte streamingMode)
        {
            // Each step multiplies by 397 and XORs in the next value, so order counts: swapping
            // collectionId and elementId usually changes the result. Overflow wraps in the default
            // unchecked context.
            return ((GuidHelpers.GetSCHashCode(collectionId) * 397 ^ GuidHelpers.GetSCHashCode(elementId)) * 397 ^
                    streamingMode.GetHashCode()) * 397 ^ GuidHelpers.GetSCHashCode(mediaType);
        }
    }
}
