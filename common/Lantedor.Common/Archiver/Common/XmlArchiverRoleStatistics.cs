// Written from its callers in 054 (the system status page shows an archiver role's statistics, read from the role's
// statistics XML): what the role's archiver agents last published, by agent. The product's XML layout is not in the
// checkout: this is the XML serialization of these classes.
using System;
using System.IO;
using System.Xml.Serialization;
using Lantedor.Collections.Generic;

namespace Lantedor.Archiver.Common
{
    public class XmlArchiverRoleStatistics
    {
        /// <summary>Each archiver agent's statistics, by agent id.</summary>
        public SerializableDictionary<Guid, XmlArchiverStats> ArchiverStatistics { get; set; } = new SerializableDictionary<Guid, XmlArchiverStats>();

        public string Serialize()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(XmlArchiverRoleStatistics)).Serialize(writer, this);
                return writer.ToString();
            }
        }

        /// <summary>The statistics the XML holds; null when it holds none that can be read.</summary>
        public static XmlArchiverRoleStatistics Deserialize(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return (XmlArchiverRoleStatistics)new XmlSerializer(typeof(XmlArchiverRoleStatistics)).Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
