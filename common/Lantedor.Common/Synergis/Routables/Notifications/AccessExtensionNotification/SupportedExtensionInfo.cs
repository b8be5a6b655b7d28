// Written from its callers in 037 (the Access Manager's extension list, discovery and port-conflict
// check) and 039 (the unit enrolment dialog).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Routables.Notifications.AccessExtensionNotification
{
    /// <summary>One unit extension an Access Manager supports, with the ports its units use.</summary>
    [Serializable]
    [XmlRoot("SupportedExtensionInfo")]
    public class SupportedExtensionInfo
    {
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(SupportedExtensionInfo));

        /// <summary>The extension's type Guid.</summary>
        public Guid ExtensionType { get; set; }

        /// <summary>The ports (discovery, connection) the extension listens on.</summary>
        public List<int> Ports { get; set; } = new List<int>();

        /// <summary>The extension read from its XML; null when the text is empty or not readable.</summary>
        public static SupportedExtensionInfo Deserialize(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml)) return null;
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return (SupportedExtensionInfo)s_serializer.Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            catch (XmlException)
            {
                return null;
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
