// Written from 039's callers (the unit's peripherals page, the Mercury input settings): the settings of an interface
// module of a given kind, kept as its entity's specific XML.
namespace Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule
{
    public interface IInterfaceModuleSpecificXml
    {
    }
}
