// Written from 039's callers (the peripherals page names a module under a Mercury bus or serial interface by its
// port and address): the settings of a Mercury interface module.
namespace Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule
{
    public class MercuryInterfaceXml : IInterfaceModuleSpecificXml
    {
        /// <summary>The port of the parent the module is wired to (a MercuryPort).</summary>
        public int Port { get; set; }

        /// <summary>The module's address on that port.</summary>
        public int Address { get; set; }

        public string Serialize() => SpecificXmlText.Serialize(this);

        public static MercuryInterfaceXml Deserialize(string xml) => SpecificXmlText.Deserialize<MercuryInterfaceXml>(xml);
    }
}
