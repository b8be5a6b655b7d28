// Written from its caller (OmnicastArchiverConfig.ToOmnicastXml and its Add* helpers): writes the
// recording engine's settings XML into a StringBuilder, folder by folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Lantedor.Archiver.Common
{
    /// <summary>
    /// Writes nested folders (elements), values (elements holding the value's invariant text) and
    /// binary values (elements holding hexadecimal text, marked Bin="1"). A folder is closed by
    /// name; closing another than the innermost open one throws.
    /// </summary>
    public class OmniPersistenceXmlWriter
    {
        private readonly StringBuilder m_output;
        private readonly Stack<string> m_folders = new Stack<string>();
        private XmlWriter m_writer;

        public OmniPersistenceXmlWriter(StringBuilder output)
        {
            if (output == null) throw new ArgumentNullException("output");
            m_output = output;
        }

        private XmlWriter Writer
        {
            get
            {
                return m_writer ?? (m_writer = XmlWriter.Create(m_output, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true, ConformanceLevel = ConformanceLevel.Fragment }));
            }
        }

        /// <summary>A folder named by a Guid (braced) or a number, as the engine's settings number them.</summary>
        public void AddFolder(Guid name)
        {
            AddFolder(name.ToString("B"));
        }

        public void AddFolder(int name)
        {
            AddFolder(name.ToString(CultureInfo.InvariantCulture));
        }

        public void EndFolder(Guid name)
        {
            EndFolder(name.ToString("B"));
        }

        public void EndFolder(int name)
        {
            EndFolder(name.ToString(CultureInfo.InvariantCulture));
        }

        public void AddFolder(string name)
        {
            Writer.WriteStartElement(XmlConvert.EncodeLocalName(name));
            m_folders.Push(name);
        }

        public void EndFolder(string name)
        {
            if (m_folders.Count == 0 || m_folders.Peek() != name)
                throw new InvalidOperationException(string.Format("The folder {0} is not the innermost open one.", name));
            m_folders.Pop();
            Writer.WriteEndElement();
            if (m_folders.Count == 0)
                Writer.Flush();
        }

        public void AddValue(string name, object value)
        {
            Writer.WriteElementString(XmlConvert.EncodeLocalName(name), ToText(value));
        }

        /// <summary>A binary value given as hexadecimal text.</summary>
        public void AddValueBin(string name, string hexValue)
        {
            Writer.WriteStartElement(XmlConvert.EncodeLocalName(name));
            Writer.WriteAttributeString("Bin", "1");
            Writer.WriteString(hexValue ?? string.Empty);
            Writer.WriteEndElement();
        }

        private static string ToText(object value)
        {
            if (value == null) return string.Empty;
            if (value is bool) return (bool)value ? "1" : "0";
            if (value is DateTime) return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            if (value is Enum) return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
