using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Net.Streaming.Sdp.Media
{
    /// <summary>
    /// One owner of a stream as an SDP or the router's records list it (X-StreamOwners): who,
    /// what kind of owner, how many federation hops away, whether it serves playback, and the
    /// version it speaks. A list is written "owner;type;depth;playback;version" per owner, joined
    /// by ','; for peers older than fusion streams, only the owners' ids.
    /// </summary>
    public sealed class StreamOwnerInfo
    {
        public StreamOwnerInfo(Guid ownerId, StreamProviderType ownerType, int federationDepth, bool enablePlayback, Version version)
        {
            OwnerId = ownerId;
            OwnerType = ownerType;
            FederationDepth = federationDepth;
            EnablePlayback = enablePlayback;
            Version = version;
        }

        public Guid OwnerId { get; private set; }
        public StreamProviderType OwnerType { get; private set; }
        public int FederationDepth { get; private set; }
        public bool EnablePlayback { get; private set; }

        /// <summary>The owner's version; null when it was not given.</summary>
        public Version Version { get; private set; }

        public static string SerializeList(IEnumerable<StreamOwnerInfo> owners, Version requestVersion)
        {
            if (requestVersion != null && requestVersion < FeatureVersions.FusionStreamVersion)
                return string.Join(",", owners.Select(o => o.OwnerId.ToString()));
            return string.Join(",", owners.Select(o => o.ToString()));
        }

        public static IEnumerable<StreamOwnerInfo> DeserializeList(string value)
        {
            var owners = new List<StreamOwnerInfo>();
            if (string.IsNullOrWhiteSpace(value))
                return owners;
            foreach (var item in value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = item.Trim().Split(';');
                Guid id;
                if (!Guid.TryParse(parts[0], out id))
                    throw new FormatException("Not a stream owner: " + item);
                StreamProviderType type = StreamProviderType.Archiver;
                int depth = 0;
                bool playback = true;
                Version version = null;
                if (parts.Length > 1) Enum.TryParse(parts[1], out type);
                if (parts.Length > 2) int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out depth);
                if (parts.Length > 3) bool.TryParse(parts[3], out playback);
                if (parts.Length > 4) Version.TryParse(parts[4], out version);
                owners.Add(new StreamOwnerInfo(id, type, depth, playback, version));
            }
            return owners;
        }

        public override string ToString()
        {
            return string.Join(";", OwnerId, OwnerType, FederationDepth.ToString(CultureInfo.InvariantCulture), EnablePlayback, Version == null ? string.Empty : Version.ToString());
        }
    }
}
