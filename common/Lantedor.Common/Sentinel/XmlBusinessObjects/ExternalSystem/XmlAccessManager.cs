// Written from its callers in 037 (the Access Manager role, its configuration pages and its
// extension port-conflict check) and 039 (the unit enrolment dialog).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Lantedor.Synergis.Routables.Notifications.AccessExtensionNotification;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem
{
    /// <summary>The role-specific XML of an Access Manager role: the unit extensions it supports.</summary>
    [Serializable]
    [XmlRoot("XmlAccessManager")]
    public class XmlAccessManager
    {
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(XmlAccessManager));

        public List<SupportedExtensionInfo> SupportedExtensions { get; set; } = new List<SupportedExtensionInfo>();

        /// <summary>The supported extension of that type, or null.</summary>
        public SupportedExtensionInfo GetExtension(Guid extensionType)
        {
            return SupportedExtensions?.FirstOrDefault(e => e != null && e.ExtensionType == extensionType);
        }

        /// <summary>The settings in the XML; null when the text is empty or not readable.</summary>
        public static XmlAccessManager Deserialize(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml)) return null;
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return (XmlAccessManager)s_serializer.Deserialize(reader);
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
