// Written from its callers in 054 (the PTZ calibration and field of view dialog write a camera's PTZ configuration).
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Lantedor.Serialization
{
    public static class SerializationHelper
    {
        /// <summary>The object as XML on one line, with no XML declaration; without the xsi/xsd namespace declarations
        /// when <paramref name="omitNamespaces"/> is true.</summary>
        public static string SerializeToCompactXml(object value, Type type, bool omitNamespaces)
        {
            var builder = new StringBuilder();
            using (var writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = false }))
            {
                var serializer = new XmlSerializer(type);
                if (omitNamespaces)
                {
                    var namespaces = new XmlSerializerNamespaces();
                    namespaces.Add(string.Empty, string.Empty);
                    serializer.Serialize(writer, value, namespaces);
                }
                else
                {
                    serializer.Serialize(writer, value);
                }
            }
            return builder.ToString();
        }
    }
}
