// Written from 039's callers (the peripherals page shows a module's port as an enumeration's text). The ports'
// names and numbers are not in the checkout: no member is named, so a port shows as its number.
namespace Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule
{
    public enum MercuryPort
    {
    }
}
