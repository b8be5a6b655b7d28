// Written from its callers in 048 (Tile, TileLayout) and the contents of 039 and 054.
using System;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    /// <summary>A content that shows an event: its fields, and a key telling one event from another.</summary>
    public interface IEventContent : Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup
    {
        Guid Key { get; }

        FieldsCollection Fields { get; }
    }
}
