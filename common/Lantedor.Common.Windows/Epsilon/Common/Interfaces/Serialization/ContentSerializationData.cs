// Written from its callers in 054, 039 and 043 (what a tile content is saved as with the tile layout).
using System.Runtime.Serialization;

namespace Lantedor.Epsilon.Common.Interfaces.Serialization
{
    [DataContract(Name = "ContentSerializationData", Namespace = "Lantedor.Synergis.Tiles.Contents")]
    public class ContentSerializationData
    {
        [DataMember(Name = "Title")]
        public string Title { get; set; }
    }
}
