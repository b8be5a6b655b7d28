// Written from its callers in 039 (the custom card format editor exports and imports a format as XML; the system's
// custom card formats are stored so): a card format in the form the XML takes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Lantedor.Sentinel.Credentials
{
    public class CardFormat
    {
        public Guid FormatID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string FormatString { get; set; }

        public int Length { get; set; }

        public CardFormatType Type { get; set; }

        [XmlArrayItem(typeof(FormatFieldDefinition))]
        [XmlArrayItem(typeof(WiegandFieldDefinition))]
        [XmlArrayItem(typeof(DelimitedABAFieldDefinition))]
        [XmlArrayItem(typeof(SizedABAFieldDefinition))]
        [XmlArrayItem(typeof(ABADelimiterDefinition))]
        public List<FormatFieldDefinition> Fields { get; set; } = new List<FormatFieldDefinition>();

        public List<ParityCheck> ParityChecks { get; set; } = new List<ParityCheck>();

        /// <summary>The format the XML text describes.</summary>
        public static CardFormat Deserialize(string xml)
        {
            using (var reader = new StringReader(xml))
                return (CardFormat)new XmlSerializer(typeof(CardFormat)).Deserialize(reader);
        }

        public string Serialize()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(CardFormat)).Serialize(writer, this);
                return writer.ToString();
            }
        }

        /// <summary>The format a file the editor exported describes.</summary>
        public static CardFormat ImportFromXMLFile(string path)
        {
            return Deserialize(File.ReadAllText(path));
        }
    }
}
