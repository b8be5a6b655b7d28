using System;
using System.Collections.Generic;

namespace Lantedor.Net.Streaming
{
    /// <summary>The path of a fusion stream URI: mode, collection, elementary stream and media type.</summary>
    public interface IFusionUriPath
    {
    }
}
