// Written from 039's callers (the Mercury input settings, the device helper): the settings of an input on a Mercury
// interface module, kept as the input descriptor's specific XML.
namespace Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule.Mercury
{
    public class MercuryInputSpecificXml
    {
        public MercuryContactType MercuryContactType { get; set; }

        /// <summary>The input's debounce time.</summary>
        public int Debounce { get; set; }

        public string Serialize() => SpecificXmlText.Serialize(this);

        public static MercuryInputSpecificXml Deserialize(string xml) => SpecificXmlText.Deserialize<MercuryInputSpecificXml>(xml);
    }
}
