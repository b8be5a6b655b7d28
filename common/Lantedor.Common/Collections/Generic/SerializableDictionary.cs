// Written from its callers in 054 (the CCTV keyboard options keep their settings by keyboard in one, and the options
// are kept as XML).
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Lantedor.Collections.Generic
{
    /// <summary>A dictionary that XML serialization writes and reads: one item element per entry, with its key and value.</summary>
    [Serializable]
    [XmlRoot("Dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the dictionary before
        /// calling ReadXml.
        /// </summary>
        public SerializableDictionary()
        {
        }

        /// <summary>
        /// Dictionary implements ISerializable, so the [Serializable] subclass needs this
        /// constructor for binary deserialization to rebuild its entries.
        /// </summary>
        protected SerializableDictionary(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// No schema is published; XmlSerializer accepts null here.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Expects the wrapper element, then item elements each holding a key and a value element,
        /// each wrapping the serializer's own element, such as an int key written as an int element
        /// inside key. Existing entries are not cleared, and a later duplicate key overwrites an
        /// earlier one.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            // An empty wrapper is fully consumed by ReadStartElement, and there is no end element
            // to read.
            if (isEmpty)
                return;
            // Skips whitespace so the loop test sees the next item, or the wrapper's end tag.
            reader.MoveToContent();
            while (reader.NodeType == XmlNodeType.Element)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                var key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                var value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                this[key] = value;
                reader.MoveToContent();
            }
            // Consumes the wrapper's end tag so the caller's reader is positioned after this
            // element.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes only the item elements; the surrounding element is written by the caller's
        /// serializer, which mirrors what ReadXml consumes.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            foreach (var entry in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, entry.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                valueSerializer.Serialize(writer, entry.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
