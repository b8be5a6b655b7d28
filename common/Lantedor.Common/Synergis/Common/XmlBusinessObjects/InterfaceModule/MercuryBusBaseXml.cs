// Written from 039's callers (the peripherals page names a bus module by its channel; the Mercury input settings take
// the input resistance from the bus an input's module hangs under): the settings of a Mercury bus module.
namespace Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule
{
    public class MercuryBusBaseXml : IInterfaceModuleSpecificXml
    {
        /// <summary>The channel's IP port, shown in the module's name.</summary>
        public int ChannelIpPort { get; set; }

        // The end-of-line resistance limits of the bus's inputs.
        public int ActiveLow { get; set; }
        public int ActiveHigh { get; set; }
        public int NormalLow { get; set; }
        public int NormalHigh { get; set; }

        public string Serialize() => SpecificXmlText.Serialize(this);

        public static MercuryBusBaseXml Deserialize(string xml) => SpecificXmlText.Deserialize<MercuryBusBaseXml>(xml);
    }
}
