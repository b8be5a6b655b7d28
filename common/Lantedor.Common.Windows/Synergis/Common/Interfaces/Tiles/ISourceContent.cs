// Written from its callers in 043 (the area widget falls back on the entity a tile's content shows) and 039 (the door
// widget finds the door of an event content by its source; the event contents add the group of the source's contents).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>A content that shows one entity, its source.</summary>
    public interface ISourceContent
    {
        Guid Source { get; }
    }
}
