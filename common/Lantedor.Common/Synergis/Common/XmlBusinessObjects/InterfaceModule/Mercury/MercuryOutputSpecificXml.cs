// Written from 039's callers (the Mercury output settings): the settings of an output on a Mercury interface module,
// kept as the output descriptor's specific XML.
namespace Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule.Mercury
{
    public class MercuryOutputSpecificXml
    {
        public bool MercuryNormallyOpen { get; set; }

        public string Serialize() => SpecificXmlText.Serialize(this);

        public static MercuryOutputSpecificXml Deserialize(string xml) => SpecificXmlText.Deserialize<MercuryOutputSpecificXml>(xml);
    }
}
