// Written from its callers in 039 (the cardholder and asset tile contents): what a tile's single content is saved as.
using System.Runtime.Serialization;

namespace Lantedor.Epsilon.Common.Interfaces.Serialization
{
    [DataContract(Name = "TileContentSerializationData", Namespace = "Lantedor.Synergis.Tiles.Contents")]
    public class TileContentSerializationData : ContentSerializationData
    {
    }
}
