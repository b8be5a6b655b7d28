using System;
using System.Collections.Generic;

namespace Lantedor.Net.Streaming.Sdp.Media
{
    /// <summary>What kind of role or agent owns a stream.</summary>
    public enum StreamProviderType
    {
        Archiver,
        AuxiliaryArchiver,
        EnhancedFederationStreamProvider,
        MediaRouter
    }
}
