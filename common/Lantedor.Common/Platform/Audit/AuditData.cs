// Written from its callers (047's audit formatters): one audit record of a property of an entity; its
// value is a serialized description of the change.
using System;
using System.IO;
using System.Xml.Serialization;

namespace Lantedor.Platform.Audit
{
    public class AuditData
    {
        public AuditData(Guid entityId, Guid propertyId)
        {
            EntityId = entityId;
            PropertyId = propertyId;
        }

        public Guid EntityId { get; }

        public Guid PropertyId { get; }

        /// <summary>The serialized description of the change.</summary>
        public string ValueEx { get; set; }

        public static string Serialize<T>(T value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T Deserialize<T>(string value)
        {
            using (var reader = new StringReader(value))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
