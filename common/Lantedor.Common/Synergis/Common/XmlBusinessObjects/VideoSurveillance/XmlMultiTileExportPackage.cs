// Written from its callers in 054 (the vault and the video tile read it from an exported G64x archive's
// specific data): the tiles a multi-tile export packed, each with the source and time range it played.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.Serialization;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    [XmlRoot("MultiTileExportPackage")]
    public class XmlMultiTileExportPackage
    {
        [XmlArray("Sequences")]
        [XmlArrayItem("Sequence")]
        public List<XmlExportSequence> Sequences { get; set; } = new List<XmlExportSequence>();

        /// <summary>The package the XML holds; null when the text is not one.</summary>
        public static XmlMultiTileExportPackage Deserialize(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                return null;
            try
            {
                return XmlHelpers.Deserialize<XmlMultiTileExportPackage>(xml);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        public string Serialize() => XmlHelpers.Serialize(this, false, true);

        /// <summary>One tile of the package: where it stood, the source it played and the time range.</summary>
        public class XmlExportSequence
        {
            [XmlAttribute]
            public int TileId { get; set; }

            [XmlAttribute]
            public Guid Source { get; set; }

            [XmlAttribute]
            public string SourceUri { get; set; }

            [XmlAttribute]
            public DateTime StartTime { get; set; }

            [XmlAttribute]
            public DateTime EndTime { get; set; }
        }
    }
}
