using System;
using System.Collections.Generic;

namespace Lantedor.Net.Streaming
{
    /// <summary>Builds and reads the path of a fusion stream URI.</summary>
    public sealed class UriPathBuilder
    {
    }
}
