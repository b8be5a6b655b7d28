// Written from its callers in 039 (the area's advanced page and the VertX-to-SMC unit swapper): the XML an area's
// interlock behavior keeps, the lock-down and override inputs and which of the two has priority.
using System;
using System.IO;
using System.Xml.Serialization;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Behavior
{
    /// <summary>The interlock settings of an area, kept as the XML of its interlock behavior.</summary>
    public class XmlSas
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(XmlSas));

        /// <summary>The input that locks every door of the interlock down; empty for none.</summary>
        public Guid GuidLockDown { get; set; }

        /// <summary>The input that overrides the interlock; empty for none.</summary>
        public Guid GuidOverride { get; set; }

        /// <summary>True when the lock-down wins over the override while both are active.</summary>
        public bool IsLockDownPriority { get; set; }

        public string Serialize()
        {
            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, this);
                return writer.ToString();
            }
        }

        /// <summary>Reads the XML that Serialize writes; throws when it is not that.</summary>
        public static XmlSas Deserialize(string xml)
        {
            using (var reader = new StringReader(xml))
                return (XmlSas)Serializer.Deserialize(reader);
        }
    }
}
