// Written from 039's callers (the peripherals page shows how many credentials a module's controller holds): the
// status a Mercury controller module reports in its entity's Status.
namespace Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule
{
    public class MercuryEPStatusXml
    {
        /// <summary>The number of credentials synchronized to the controller, as text; empty when not reported.</summary>
        public string TotalCredentialsSynced { get; set; }

        public string Serialize() => SpecificXmlText.Serialize(this);

        public static MercuryEPStatusXml Deserialize(string xml) => SpecificXmlText.Deserialize<MercuryEPStatusXml>(xml);
    }
}
