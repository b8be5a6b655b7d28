// Written from 039's callers (the peripherals page names an IP module by its port and IP address): a Mercury
// interface module reached over the network.
namespace Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule
{
    public class MercuryIPInterfaceXml : MercuryInterfaceXml
    {
        public string IPAddress { get; set; }
    }
}
