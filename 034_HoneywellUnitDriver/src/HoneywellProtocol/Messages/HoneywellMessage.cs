// The Honeywell encoder protocol messages, written from how HoneywellMessageChannel and HoneywellUnit
// build and read them: each message is one XML document (its root element is the class name) carried
// in the body of an RTSP SET_PARAMETER. A query sends <Get{Name}/>; the unit answers 200 OK, then sends
// its own SET_PARAMETER whose body is the message (found by GetMessageResponseId). A change sends the
// whole message back (Serialize) and gets 200 OK.
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace HoneywellUnitDriver.HoneywellProtocol.Messages
{
    public abstract class HoneywellMessage
    {
        /// <summary>
        /// The body that asks the unit for this message.
        /// </summary>
        public virtual string GetRequestString()
        {
            return "<Get" + GetType().Name + "/>";
        }

        /// <summary>
        /// The text that marks a unit request as carrying this message: its root element.
        /// </summary>
        public virtual string GetMessageResponseId()
        {
            return "<" + GetType().Name;
        }

        /// <summary>
        /// The message as the body of a request that sets it on the unit.
        /// </summary>
        public string Serialize()
        {
            var serializer = new XmlSerializer(GetType());
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            var builder = new StringBuilder();
            using (var writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                serializer.Serialize(writer, this, namespaces);
            }
            return builder.ToString();
        }

        /// <summary>
        /// The message in a body sent by the unit; the NUL that ends a body is not part of it.
        /// </summary>
        public static T Deserialize<T>(string data) where T : HoneywellMessage
        {
            using (var reader = new StringReader(data.TrimEnd('\0', '\r', '\n', ' ')))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
