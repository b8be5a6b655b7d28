// Written from its callers in 054, 039 and 043.
namespace Lantedor.Epsilon.Common.Interfaces.Serialization
{
    /// <summary>What a tile's group of contents is dragged as.</summary>
    public class TileContentGroupSerializationDragDropData : ContentSerializationDragDropData
    {
    }
}
