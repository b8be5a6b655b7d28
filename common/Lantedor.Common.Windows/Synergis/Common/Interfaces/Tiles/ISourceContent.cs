// Written from its caller in 043 (the area widget falls back on the entity a tile's content shows).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>A content that shows one entity, its source.</summary>
    public interface ISourceContent
    {
        Guid Source { get; }
    }
}
