// Written from its callers in 054 (the vault reads a tile recording exported with a file) and 050 (TileRecording):
// a tile recording as XML, its sequences in the order the tile played them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Incident
{
    [XmlRoot("TileRecording")]
    public class XmlTileRecording
    {
        [XmlArray("Sequences")]
        [XmlArrayItem("Sequence")]
        public List<XmlSequence> Sequences { get; set; } = new List<XmlSequence>();

        /// <summary>The recording the XML holds; null when the text is not a tile recording.</summary>
        public static XmlTileRecording Deserialize(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                return null;
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return (XmlTileRecording)new XmlSerializer(typeof(XmlTileRecording)).Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        public string Serialize()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(XmlTileRecording)).Serialize(writer, this);
                return writer.ToString();
            }
        }

        /// <summary>One sequence: the source played and the time range played.</summary>
        public class XmlSequence
        {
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
