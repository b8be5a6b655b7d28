// Written from its callers (040's unit activity report shows which board and interface a tamper event came from).
using System.IO;
using System.Xml.Serialization;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Report
{
    public class TamperExtraInformation
    {
        [XmlAttribute]
        public string Board { get; set; }

        [XmlAttribute]
        public int InterfaceId { get; set; }

        /// <summary>The information an event's XML data holds; null when it holds none.</summary>
        public static TamperExtraInformation Load(string xml)
        {
            try
            {
                using (var reader = new StringReader(xml))
                    return (TamperExtraInformation)new XmlSerializer(typeof(TamperExtraInformation)).Deserialize(reader);
            }
            catch (System.InvalidOperationException)
            {
                return null;
            }
        }
    }
}
