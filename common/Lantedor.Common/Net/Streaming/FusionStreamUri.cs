using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Net.Streaming
{
    /// <summary>
    /// The path of a fusion stream URI: <c>/{mode}/{collectionId}/{mediaType}</c>, e.g.
    /// <c>/Live/1b2c.../5a0f...</c>. Unknown or missing parts read as Unknown / Guid.Empty.
    /// </summary>
    public sealed class FusionStreamPath
    {
        internal FusionStreamPath(StreamingMode streamingMode, Guid collectionId, Guid mediaType, Version version)
        {
            StreamingMode = streamingMode;
            CollectionId = collectionId;
            MediaType = mediaType;
            Version = version;
        }

        public StreamingMode StreamingMode { get; private set; }
        public Guid CollectionId { get; private set; }
        public Guid MediaType { get; private set; }

        /// <summary>The URI version (query "v"); 0.0 when the URI names none.</summary>
        public Version Version { get; private set; }

        public override string ToString()
        {
            return "/" + StreamingMode + "/" + CollectionId.ToString("N") + "/" + MediaType.ToString("N");
        }
    }

    /// <summary>A parsed fusion stream URI: where the stream is, which stream, and who owns it.</summary>
    public sealed class FusionStreamUri
    {
        internal FusionStreamUri(Uri uri, FusionStreamPath path, Guid streamOwner)
        {
            Uri = uri;
            Path = path;
            StreamOwner = streamOwner;
        }

        public Uri Uri { get; private set; }
        public FusionStreamPath Path { get; private set; }

        /// <summary>The role or agent that serves the stream (query "owner"); Guid.Empty when not named.</summary>
        public Guid StreamOwner { get; private set; }

        public override string ToString()
        {
            return Uri.ToString();
        }
    }

    /// <summary>
    /// Reads and writes fusion stream URIs:
    /// <c>rtsp[s]://host[:port]/{mode}/{collectionId}/{mediaType}?v={version}&amp;owner={guid}</c>.
    /// A path and query alone (as an RTSP server sees a request) is read the same way.
    /// </summary>
    public sealed class FusionStreamUriBuilder
    {
        private const string VersionKey = "v";
        private const string OwnerKey = "owner";

        private FusionStreamUriBuilder()
        {
            Scheme = "rtsp";
            Host = "localhost";
            Port = -1;
            Version = new Version(0, 0);
        }

        public string Host { get; set; }
        public int Port { get; set; }
        public bool IsSecure { get; set; }
        public StreamingMode StreamingMode { get; set; }
        public Guid CollectionId { get; set; }
        public Guid MediaType { get; set; }
        public Version Version { get; set; }
        public Guid StreamOwner { get; set; }
        private string Scheme { get; set; }

        public static FusionStreamUriBuilder Create()
        {
            return new FusionStreamUriBuilder();
        }

        public static FusionStreamUriBuilder Create(string uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            var builder = new FusionStreamUriBuilder();

            string pathAndQuery = uri;
            Uri absolute;
            if (Uri.TryCreate(uri, UriKind.Absolute, out absolute) && absolute.Scheme != Uri.UriSchemeFile)
            {
                builder.IsSecure = string.Equals(absolute.Scheme, "rtsps", StringComparison.OrdinalIgnoreCase);
                builder.Host = absolute.Host;
                builder.Port = absolute.IsDefaultPort ? -1 : absolute.Port;
                pathAndQuery = absolute.PathAndQuery;
            }

            int q = pathAndQuery.IndexOf('?');
            var path = q >= 0 ? pathAndQuery.Substring(0, q) : pathAndQuery;
            var query = q >= 0 ? pathAndQuery.Substring(q + 1) : string.Empty;

            var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            StreamingMode mode;
            if (segments.Length > 0 && Enum.TryParse(Uri.UnescapeDataString(segments[0]), true, out mode) && Enum.IsDefined(typeof(StreamingMode), mode))
            {
                builder.StreamingMode = mode;
            }
            Guid id;
            if (segments.Length > 1 && Guid.TryParse(segments[1], out id)) builder.CollectionId = id;
            if (segments.Length > 2 && Guid.TryParse(segments[2], out id)) builder.MediaType = id;

            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                var key = Uri.UnescapeDataString(eq >= 0 ? pair.Substring(0, eq) : pair);
                var value = eq >= 0 ? Uri.UnescapeDataString(pair.Substring(eq + 1)) : string.Empty;
                Version version;
                if (string.Equals(key, VersionKey, StringComparison.OrdinalIgnoreCase) && Version.TryParse(value, out version))
                    builder.Version = version;
                else if (string.Equals(key, OwnerKey, StringComparison.OrdinalIgnoreCase) && Guid.TryParse(value, out id))
                    builder.StreamOwner = id;
            }
            return builder;
        }

        public FusionStreamUri Build()
        {
            var uriBuilder = new UriBuilder(IsSecure ? "rtsps" : Scheme, Host, Port)
            {
                Path = "/" + StreamingMode + "/" + CollectionId.ToString("N") + "/" + MediaType.ToString("N"),
            };
            var query = new List<string>();
            if (Version != null && Version > new Version(0, 0)) query.Add(VersionKey + "=" + Version.ToString());
            if (StreamOwner != Guid.Empty) query.Add(OwnerKey + "=" + StreamOwner.ToString("N"));
            uriBuilder.Query = string.Join("&", query);
            return new FusionStreamUri(uriBuilder.Uri, new FusionStreamPath(StreamingMode, CollectionId, MediaType, Version ?? new Version(0, 0)), StreamOwner);
        }
    }
}
