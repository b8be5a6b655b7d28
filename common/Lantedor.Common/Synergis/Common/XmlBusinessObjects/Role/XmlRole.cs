// Written from its callers in 037 (the Access Manager reads other roles' configuration and backs up its own).
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.Role
{
    /// <summary>A role's configuration document as the Directory keeps it; XmlInfo is the role's specific XML.</summary>
    [Serializable]
    [XmlRoot("XmlRole")]
    public class XmlRole
    {
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(XmlRole));

        public string XmlInfo { get; set; } = string.Empty;

        /// <summary>The document of the XML; an empty one when the XML is empty or not a role's document.</summary>
        public static XmlRole Deserialize(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml)) return new XmlRole();
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return (XmlRole)s_serializer.Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return new XmlRole();
            }
            catch (XmlException)
            {
                return new XmlRole();
            }
        }

        public string Serialize()
        {
            using (var writer = new StringWriter())
            {
                s_serializer.Serialize(writer, this);
                return writer.ToString();
            }
        }
    }
}
