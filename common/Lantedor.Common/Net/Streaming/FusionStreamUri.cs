/*
 * Parses and builds fusion stream URIs. FusionStreamUriBuilder.Create splits a text into scheme,
 * host, port and user info, then gives the path to a UriPathBuilder and the query to a
 * FusionUriQueryBuilder, which also writes the query's version into the path builder. Build
 * reverses this through System.UriBuilder and returns a FusionStreamUri that is a snapshot: it
 * copies the query values and end points and holds an immutable FusionStreamPath, so later changes
 * to the builder do not reach it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Net.Streaming
{
    /// <summary>
    /// The path of a fusion stream URI: <c>/{mode}/{collectionId}/{mediaType}</c> (URI version 1)
    /// or <c>/{mode}/{collectionId}/{elementaryId}/{mediaType}</c> (version 2), e.g.
    /// <c>/Live/1b2c.../5a0f...</c>. Unknown or missing parts read as Unknown / Guid.Empty.
    /// </summary>
    public sealed class FusionStreamPath : IFusionUriPath
    {
        internal FusionStreamPath(StreamingMode streamingMode, Guid collectionId, Guid elementaryId, Guid mediaType, int uriVersion, Version version)
        {
            StreamingMode = streamingMode;
            CollectionId = collectionId;
            ElementaryId = elementaryId;
            MediaType = mediaType;
            UriVersion = uriVersion;
            Version = version;
        }

        public StreamingMode StreamingMode { get; private set; }
        public Guid CollectionId { get; private set; }
        public Guid ElementaryId { get; private set; }
        public Guid MediaType { get; private set; }

        /// <summary>The form of the path (<see cref="UriVersions"/>): 2 when it names the elementary stream.</summary>
        public int UriVersion { get; private set; }

        /// <summary>The URI version (query "v"); 0.0 when the URI names none.</summary>
        public Version Version { get; private set; }

        public bool IsCollectionIdValid
        {
            get { return CollectionId != Guid.Empty; }
        }

        public bool IsMediaTypeValid
        {
            get { return MediaType != Guid.Empty; }
        }

        public string AbsolutePath
        {
            get
            {
                // The mode is written by its enum name and the ids as 32 hex digits without
                // hyphens; the elementary id is inserted only at or above UriVersions.V2. E.g.
                // Live in version 1 gives /Live/{collection}/{mediaType}, and in version 2 it
                // gives /Live/{collection}/{elementary}/{mediaType}.
                return "/" + StreamingMode + "/" + CollectionId.ToString("N")
                    + (UriVersion >= UriVersions.V2 ? "/" + ElementaryId.ToString("N") : string.Empty)
                    + "/" + MediaType.ToString("N");
            }
        }

        /// <summary>The path with its version query, as a relative URI text.</summary>
        public string Uri()
        {
            // A null or 0.0 version leaves the path bare, while version 1.2 gives {path}?v=1.2.
            return Version != null && Version > new Version(0, 0) ? AbsolutePath + "?v=" + Version : AbsolutePath;
        }

        public override string ToString()
        {
            return AbsolutePath;
        }
    }

    /// <summary>A parsed fusion stream URI: where the stream is, which stream, and who owns it.</summary>
    public sealed class FusionStreamUri : IFusionStreamUri
    {
        /// <summary>
        /// Copies the builder's query values, including a new list of the locators, so the result
        /// does not follow later edits to the builder. The host end point leads AllEndPoints only
        /// when a host is set, and the query's other end points follow in their order.
        /// </summary>
        internal FusionStreamUri(Uri uri, FusionStreamPath path, FusionStreamUriBuilder builder)
        {
            Uri = uri;
            Path = path;
            var query = builder.QueryBuilder;
            StreamOwner = query.StreamOwner;
            Cookie = query.Cookie;
            ConsumerSubnet = query.ConsumerSubnet;
            SourceType = query.SourceType;
            StreamLocators = query.StreamLocators.ToList();
            IsSecure = builder.IsSecure;
            Host = builder.Host;
            var endPoints = new List<string>();
            if (!string.IsNullOrEmpty(builder.Host))
                endPoints.Add(builder.EndPoint);
            endPoints.AddRange(query.OtherEndPoints);
            AllEndPoints = endPoints;
        }

        public Uri Uri { get; private set; }
        public FusionStreamPath Path { get; private set; }
        IFusionUriPath IFusionStreamUri.Path { get { return Path; } }

        /// <summary>The role or agent that serves the stream (query "owner"); Guid.Empty when not named.</summary>
        public Guid StreamOwner { get; private set; }
        public bool HasStreamOwner { get { return StreamOwner != Guid.Empty; } }
        public Guid Cookie { get; private set; }
        public Guid ConsumerSubnet { get; private set; }
        public StreamSourceType SourceType { get; private set; }
        public IEnumerable<Guid> StreamLocators { get; private set; }

        /// <summary>A stream reached through other systems' routers (the URI names their locators).</summary>
        public bool IsFederatedStream { get { return StreamLocators.Any(); } }
        public bool IsSecure { get; private set; }
        public string Host { get; private set; }

        /// <summary>The host end point first, then the other end points of the query.</summary>
        public IEnumerable<string> AllEndPoints { get; private set; }

        public override string ToString()
        {
            return Uri.ToString();
        }
    }

    /// <summary>
    /// Reads and writes fusion stream URIs:
    /// <c>rtsp[s]://[userinfo@]host[:port]/{path}?v={version}&amp;owner={guid}&amp;...</c>.
    /// A path and query alone (as an RTSP server sees a request) is read the same way.
    /// </summary>
    public sealed class FusionStreamUriBuilder
    {
        /// <summary>
        /// The defaults give rtsp on localhost with no port (-1); a text parsed without a scheme
        /// and host keeps localhost, so AllEndPoints then starts with it.
        /// </summary>
        private FusionStreamUriBuilder()
        {
            Scheme = "rtsp";
            Host = "localhost";
            Port = -1;
            PathBuilder = new UriPathBuilder();
            QueryBuilder = new FusionUriQueryBuilder();
        }

        /// <summary>The URI of no stream.</summary>
        public static IFusionStreamUri Empty
        {
            get { return Create().Build(); }
        }

        public string Host { get; set; }
        public int Port { get; set; }
        public bool IsSecure { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public UriPathBuilder PathBuilder { get; private set; }
        public FusionUriQueryBuilder QueryBuilder { get; private set; }
        private string Scheme { get; set; }

        /// <summary>
        /// These forward to the current path and query builders; Create(string) replaces
        /// PathBuilder, so they always reach the one that was parsed.
        /// </summary>
        public StreamingMode StreamingMode { get { return PathBuilder.StreamingMode; } set { PathBuilder.StreamingMode = value; } }
        public Guid CollectionId { get { return PathBuilder.CollectionId; } set { PathBuilder.CollectionId = value; } }
        public Guid MediaType { get { return PathBuilder.MediaType; } set { PathBuilder.MediaType = value; } }
        public Version Version { get { return PathBuilder.Version; } set { PathBuilder.Version = value; } }
        public Guid StreamOwner { get { return QueryBuilder.StreamOwner; } set { QueryBuilder.StreamOwner = value; } }

        /// <summary>"user[:password]"; empty when the URI names no user.</summary>
        public string UserInfo
        {
            // With no user name the result is empty even if a password is set.
            get { return string.IsNullOrEmpty(UserName) ? string.Empty : (string.IsNullOrEmpty(Password) ? UserName : UserName + ":" + Password); }
            set
            {
                // Splits at the first colon, so user:pa:ss gives the user name user and the
                // password pa:ss; no colon clears the password, and null reads as empty.
                value = value ?? string.Empty;
                int colon = value.IndexOf(':');
                UserName = colon >= 0 ? value.Substring(0, colon) : value;
                Password = colon >= 0 ? value.Substring(colon + 1) : string.Empty;
            }
        }

        /// <summary>"host[:port]" (IPv6 hosts in brackets).</summary>
        public string EndPoint
        {
            get
            {
                // A host containing a colon is taken as IPv6 and bracketed, and a port is added
                // only when it is above 0: fe80::1 with 554 gives [fe80::1]:554, while cam with -1
                // gives cam.
                string host = Host.Contains(":") && !Host.StartsWith("[", StringComparison.Ordinal) ? "[" + Host + "]" : Host;
                return Port > 0 ? host + ":" + Port.ToString(CultureInfo.InvariantCulture) : host;
            }
            set
            {
                // System.Uri parses the text, so a value it cannot read throws UriFormatException;
                // brackets are trimmed from IPv6 hosts, and a missing or default port becomes -1.
                var uri = new Uri("rtsp://" + value + "/");
                Host = uri.Host.Trim('[', ']');
                Port = uri.IsDefaultPort ? -1 : uri.Port;
            }
        }

        public static FusionStreamUriBuilder Create()
        {
            return new FusionStreamUriBuilder();
        }

        public static FusionStreamUriBuilder Create(Uri uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            return Create(uri.ToString());
        }

        public static FusionStreamUriBuilder Create(IFusionStreamUri uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            return Create(uri.ToString());
        }

        public static FusionStreamUriBuilder Create(string uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            var builder = new FusionStreamUriBuilder();

            string pathAndQuery = uri;
            Uri absolute;
            // Rejecting the file scheme keeps a bare path such as /Live/... on the path-and-query
            // branch when Uri reads it as an absolute file URI.
            if (Uri.TryCreate(uri, UriKind.Absolute, out absolute) && absolute.Scheme != Uri.UriSchemeFile)
            {
                // Only rtsps, in any case, marks the URI secure; any other scheme reads as plain,
                // and Build writes it back as rtsp.
                builder.IsSecure = string.Equals(absolute.Scheme, "rtsps", StringComparison.OrdinalIgnoreCase);
                builder.Host = absolute.Host.Trim('[', ']');
                builder.Port = absolute.IsDefaultPort ? -1 : absolute.Port;
                builder.UserInfo = Uri.UnescapeDataString(absolute.UserInfo);
                pathAndQuery = absolute.PathAndQuery;
            }

            // Splits at the first question mark. The path builder must exist before the query is
            // parsed, because a v key in the query sets its Version.
            int q = pathAndQuery.IndexOf('?');
            builder.PathBuilder = UriPathBuilder.Create(q >= 0 ? pathAndQuery.Substring(0, q) : pathAndQuery);
            builder.QueryBuilder.Parse(q >= 0 ? pathAndQuery.Substring(q + 1) : string.Empty, builder.PathBuilder);
            return builder;
        }

        public FusionStreamUri Build()
        {
            // A port of -1 makes UriBuilder leave the port out, and the query text goes in without
            // its question mark, which UriBuilder adds when the query is not empty. The version
            // kept in PathBuilder is written by ToQuery, not by the path.
            var uriBuilder = new UriBuilder(IsSecure ? "rtsps" : Scheme, Host, Port)
            {
                Path = PathBuilder.Build().AbsolutePath,
                Query = QueryBuilder.ToQuery(PathBuilder.Version),
            };
            if (!string.IsNullOrEmpty(UserName))
            {
                uriBuilder.UserName = Uri.EscapeDataString(UserName);
                uriBuilder.Password = string.IsNullOrEmpty(Password) ? null : Uri.EscapeDataString(Password);
            }
            // PathBuilder is built a second time to give the result its own immutable path; the
            // constructor reads the query values from this builder.
            return new FusionStreamUri(uriBuilder.Uri, PathBuilder.Build(), this);
        }
    }
}
