using System;

namespace Lantedor.Net.Streaming.Sdp
{
    /// <summary>The platform's own attributes of a session description.</summary>
    public static class CustomAttribute
    {
        public const string ServerVersion = "X-ServerVersion";

        /// <summary>The version of the server that wrote the description (X-ServerVersion); false when it names none.</summary>
        public static bool TryGetServerVersion(SessionDescriptor sdp, out Version version)
        {
            version = null;
            string value;
            return sdp != null && sdp.Attributes.TryGetValue(ServerVersion, out value) && Version.TryParse(value.Trim(), out version);
        }
    }
}
