/*
 * Converts between the parts of a fusion stream path (streaming mode, collection, elementary
 * stream, media type, URI version) and its text. Reading always goes through the static string
 * Create, which the path constructor, TryParsePath and the Uri overload all reuse, so every parse
 * follows the same segment rules. Writing goes through Build, which hands the parts to
 * FusionStreamPath. A part that fails to parse keeps its default value and raises nothing.
 */
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Net.Streaming
{
    /// <summary>Builds and reads the path of a fusion stream URI (see <see cref="FusionStreamPath"/>).</summary>
    public sealed class UriPathBuilder
    {
        /// <summary>
        /// Starts in the version 1 form at version 0.0; the mode and the ids keep their type
        /// defaults until set.
        /// </summary>
        public UriPathBuilder()
        {
            UriVersion = UriVersions.V1;
            Version = new Version(0, 0);
        }

        /// <summary>A builder holding the parts of the path given.</summary>
        public UriPathBuilder(string path)
            : this()
        {
            // The result is ignored: a path that names no valid mode leaves this builder with the
            // parameterless constructor's defaults.
            TryParsePath(path);
        }

        public StreamingMode StreamingMode { get; set; }
        public Guid CollectionId { get; set; }
        public Guid ElementaryId { get; set; }
        public Guid MediaType { get; set; }
        public int UriVersion { get; set; }
        public Version Version { get; set; }

        public static UriPathBuilder Create(StreamingMode streamingMode, Guid collectionId, Guid elementaryId, Guid mediaType)
        {
            // Always uses the version 2 form, which carries the elementary id; Version stays at
            // the 0.0 the constructor set.
            return new UriPathBuilder { StreamingMode = streamingMode, CollectionId = collectionId, ElementaryId = elementaryId, MediaType = mediaType, UriVersion = UriVersions.V2 };
        }

        /// <summary>Reads a path (an absolute URI's path, or the path alone; a query is ignored).</summary>
        public static UriPathBuilder Create(string uri)
        {
            var builder = new UriPathBuilder();
            string path = uri ?? string.Empty;
            Uri absolute;
            // File URIs are excluded because a bare path starting with a slash can be accepted as
            // an absolute file URI; such text is then split as given instead of being replaced by
            // its AbsolutePath.
            if (Uri.TryCreate(path, UriKind.Absolute, out absolute) && absolute.Scheme != Uri.UriSchemeFile)
                path = absolute.AbsolutePath;
            int q = path.IndexOf('?');
            if (q >= 0)
                path = path.Substring(0, q);

            // Empty segments are dropped, so leading, trailing and doubled slashes do not shift
            // positions: "/{mode}//{c}/{t}/" gives three segments.
            var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            StreamingMode mode;
            // The mode segment is unescaped and matched ignoring case; IsDefined rejects numeric
            // text such as "42", which Enum.TryParse accepts as an undefined value.
            if (segments.Length > 0 && Enum.TryParse(Uri.UnescapeDataString(segments[0]), true, out mode) && Enum.IsDefined(typeof(StreamingMode), mode))
                builder.StreamingMode = mode;
            Guid id;
            if (segments.Length > 1 && Guid.TryParse(segments[1], out id)) builder.CollectionId = id;
            // Four or more segments are read as mode/collection/elementary/media in the version 2
            // form; exactly three are read as mode/collection/media, leaving ElementaryId empty
            // and the version at 1. A segment that is not a guid leaves its id empty.
            if (segments.Length > 3)
            {
                builder.UriVersion = UriVersions.V2;
                if (Guid.TryParse(segments[2], out id)) builder.ElementaryId = id;
                if (Guid.TryParse(segments[3], out id)) builder.MediaType = id;
            }
            else if (segments.Length > 2 && Guid.TryParse(segments[2], out id))
            {
                builder.MediaType = id;
            }
            return builder;
        }

        /// <summary>Takes the parts of the path given; false (nothing changed) when it names no stream mode.</summary>
        public bool TryParsePath(string path)
        {
            // Parses into a separate builder so this one stays unchanged when no mode is found.
            var parsed = Create(path);
            if (parsed.StreamingMode == StreamingMode.Unknown)
                return false;
            StreamingMode = parsed.StreamingMode;
            CollectionId = parsed.CollectionId;
            ElementaryId = parsed.ElementaryId;
            MediaType = parsed.MediaType;
            // Version is not copied from the parsed path and keeps its current value.
            UriVersion = parsed.UriVersion;
            return true;
        }

        public static UriPathBuilder Create(Uri uri)
        {
            // The full URI text is passed on, and Create reduces it to its path.
            return Create(uri.ToString());
        }

        public FusionStreamPath Build()
        {
            // A path that names its elementary stream takes the version 2 form.
            int uriVersion = ElementaryId != Guid.Empty && UriVersion < UriVersions.V2 ? UriVersions.V2 : UriVersion;
            // A null Version is built as 0.0. Example: UriVersion 1 with a non-empty ElementaryId
            // builds as version 2, while an explicit higher UriVersion is kept.
            return new FusionStreamPath(StreamingMode, CollectionId, ElementaryId, MediaType, uriVersion, Version ?? new Version(0, 0));
        }
    }
}
