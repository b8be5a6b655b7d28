// Written from its callers in 054, 039 and 043.
using System.Runtime.Serialization;

namespace Lantedor.Epsilon.Common.Interfaces.Serialization
{
    /// <summary>What a tile's group of contents is saved as.</summary>
    [DataContract(Name = "TileContentGroupSerializationData", Namespace = "Lantedor.Synergis.Tiles.Contents")]
    public class TileContentGroupSerializationData : ContentSerializationData
    {
    }
}
