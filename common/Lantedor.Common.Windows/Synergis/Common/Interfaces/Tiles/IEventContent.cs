// Written from its callers in 048 (Tile, TileLayout) and the contents of 039, 043 and 054.
using System;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>A content that shows an event: its fields, and a key telling one event from another.</summary>
    public interface IEventContent : ITileContentGroup
    {
        /// <summary>Tells one event from another (the contents of 039 and 043 give their entity's id).</summary>
        object Key { get; }

        FieldsCollection Fields { get; }

        /// <summary>The entity the event is about (039's door widget finds the event's door by it).</summary>
        Guid Source { get; }
    }
}
