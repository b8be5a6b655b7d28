// Written from its callers in 054, 039 and 043 (what a tile content is dragged as).
using System.Xml.Serialization;

namespace Lantedor.Epsilon.Common.Interfaces.Serialization
{
    public class ContentSerializationDragDropData
    {
        [XmlAttribute("Title")]
        public string Title { get; set; }
    }
}
