using System;
using System.Collections.Generic;

namespace Lantedor.Net.Streaming
{
    /// <summary>What a fusion stream URI points at: a source itself, or a filter (redirector) output.</summary>
    public enum StreamSourceType
    {
        Source,
        Filter
    }
}
