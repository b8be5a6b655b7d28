// Written for the interface module XML classes 039's peripherals page and SMC device editors read and write (each
// calls Serialize() and a static Deserialize(string) that gives null for text that is not that class's XML).
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule
{
    /// <summary>The XML form of one of the module and device settings classes.</summary>
    public static class SpecificXmlText
    {
        public static string Serialize(object value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }

        /// <summary>Reads what Serialize wrote; null for blank text or XML of another kind.</summary>
        public static T Deserialize<T>(string xml) where T : class
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                using (var reader = XmlReader.Create(new StringReader(xml)))
                {
                    return serializer.CanDeserialize(reader) ? (T)serializer.Deserialize(reader) : null;
                }
            }
            catch (Exception e) when (e is XmlException || e is InvalidOperationException)
            {
                return null;
            }
        }
    }
}
