using System;
using System.Collections.Generic;

namespace Lantedor.Net.Streaming
{
    /// <summary>What a fusion stream URI points at: a source itself, or a filter (redirector) output.</summary>
    public enum StreamSourceType
    {
        Source,
        Filter,
        // The name 051's stream connections use for a camera source.
        Camera = Source
    }
}
