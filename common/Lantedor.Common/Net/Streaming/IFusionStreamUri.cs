using System;
using System.Collections.Generic;

namespace Lantedor.Net.Streaming
{
    /// <summary>A fusion stream URI read into its end points, path and query.</summary>
    public interface IFusionStreamUri
    {
    }
}
