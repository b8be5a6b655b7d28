// Written from its callers in 039 and 043 (the tile contents of a custom event on a door or intrusion area).
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Interfaces.Tiles
{
    /// <summary>A content that shows a custom event: the id of that custom event.</summary>
    public interface ICustomEventContent : IEventContent
    {
        int CustomEventId { get; }
    }
}
