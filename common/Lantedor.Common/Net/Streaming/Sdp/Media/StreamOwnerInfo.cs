using System;
using System.Collections.Generic;

namespace Lantedor.Net.Streaming.Sdp.Media
{
    /// <summary>One owner of a stream as an SDP lists it (X-StreamOwners).</summary>
    public sealed class StreamOwnerInfo
    {
    }
}
