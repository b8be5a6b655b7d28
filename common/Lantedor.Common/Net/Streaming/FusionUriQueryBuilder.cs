/*
 * Reads and writes the query of a fusion stream URI. Parse fills the properties from key=value
 * pairs and passes the version on to the path builder; ToQuery writes back only the values that
 * are set, so text that is parsed and written again keeps what was understood and drops the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Net.Streaming
{
    /// <summary>
    /// The query of a fusion stream URI: the owner, the cookie of a private stream, the consumer's
    /// subnet, whether it names a source or a filter's output, the locators of a federated stream
    /// and the other end points the stream is reached at.
    /// </summary>
    public sealed class FusionUriQueryBuilder
    {
        private const string VersionKey = "v";
        private const string OwnerKey = "owner";
        private const string CookieKey = "cookie";
        private const string SubnetKey = "subnet";
        private const string SourceTypeKey = "type";
        private const string LocatorsKey = "locators";
        private const string EndPointsKey = "ep";
        private const string LocalKey = "local";

        public FusionUriQueryBuilder()
        {
            StreamLocators = new List<Guid>();
            OtherEndPoints = new List<string>();
        }

        public Guid StreamOwner { get; set; }
        public Guid Cookie { get; set; }
        public Guid ConsumerSubnet { get; set; }
        public StreamSourceType SourceType { get; set; }
        public IEnumerable<Guid> StreamLocators { get; set; }
        public List<string> OtherEndPoints { get; set; }

        /// <summary>Whether the consumer runs beside the router (051's stream provider), so the stream need not leave the machine.</summary>
        public bool IsLocal { get; set; }

        /// <summary>
        /// Keys match in any case, and both key and value are unescaped; a pair without = gets an
        /// empty value. A value that fails to parse, or an unknown key, is skipped and the earlier
        /// value stays; for a repeated key the last good value wins. Enum.TryParse also accepts
        /// numeric text for type.
        /// </summary>
        internal void Parse(string query, UriPathBuilder path)
        {
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                var key = Uri.UnescapeDataString(eq >= 0 ? pair.Substring(0, eq) : pair);
                var value = eq >= 0 ? Uri.UnescapeDataString(pair.Substring(eq + 1)) : string.Empty;
                Guid id;
                Version version;
                StreamSourceType type;
                // For locators only the ids that parse are kept, so a,x,b with a and b valid gives
                // two ids, and an empty value clears the list; local is true only for 1 or true;
                // ep drops empty entries, so a,,b gives two end points.
                if (Is(key, VersionKey) && Version.TryParse(value, out version))
                    path.Version = version;
                else if (Is(key, OwnerKey) && Guid.TryParse(value, out id))
                    StreamOwner = id;
                else if (Is(key, CookieKey) && Guid.TryParse(value, out id))
                    Cookie = id;
                else if (Is(key, SubnetKey) && Guid.TryParse(value, out id))
                    ConsumerSubnet = id;
                else if (Is(key, SourceTypeKey) && Enum.TryParse(value, true, out type))
                    SourceType = type;
                else if (Is(key, LocatorsKey))
                    StreamLocators = value.Split(',').Select(v => Guid.TryParse(v, out id) ? id : Guid.Empty).Where(g => g != Guid.Empty).ToList();
                else if (Is(key, LocalKey))
                    IsLocal = value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
                else if (Is(key, EndPointsKey))
                    OtherEndPoints = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
        }

        /// <summary>
        /// Pairs come in the fixed order v, owner, cookie, subnet, type, locators, local, ep, with
        /// ids as 32 hex digits; with only an owner and IsLocal set, the result is owner={32
        /// hex}&amp;local=1, and with nothing set it is empty.
        /// </summary>
        internal string ToQuery(Version version)
        {
            var query = new List<string>();
            if (version != null && version > new Version(0, 0)) query.Add(VersionKey + "=" + version);
            if (StreamOwner != Guid.Empty) query.Add(OwnerKey + "=" + StreamOwner.ToString("N"));
            if (Cookie != Guid.Empty) query.Add(CookieKey + "=" + Cookie.ToString("N"));
            if (ConsumerSubnet != Guid.Empty) query.Add(SubnetKey + "=" + ConsumerSubnet.ToString("N"));
            if (SourceType != StreamSourceType.Source) query.Add(SourceTypeKey + "=" + SourceType);
            if (StreamLocators != null && StreamLocators.Any()) query.Add(LocatorsKey + "=" + string.Join(",", StreamLocators.Select(g => g.ToString("N"))));
            if (IsLocal) query.Add(LocalKey + "=1");
            // The joined end points are escaped as one value, so each comma becomes %2C, and Parse
            // unescapes the whole value before splitting it on commas.
            if (OtherEndPoints != null && OtherEndPoints.Count > 0) query.Add(EndPointsKey + "=" + Uri.EscapeDataString(string.Join(",", OtherEndPoints)));
            return string.Join("&", query);
        }

        private static bool Is(string key, string name)
        {
            return string.Equals(key, name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
