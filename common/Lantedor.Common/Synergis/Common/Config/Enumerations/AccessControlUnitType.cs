// Written from 039's callers (the door hardware and elevator pages, the peripherals and I/O zone pages, the support
// log actions, the door wizard, the VertX and SMC device editors): the kind of an access-control unit, read from the
// unit (IBOAccessControlUnit.AccessControlUnitType). The kinds' numbers are not in the checkout: the code only
// compares kinds, so the members are distinct and their values the compiler's. (040's IO configuration report
// reads a unit's extension type under the same name in Lantedor.Sentinel.Common.Enumerations; that is another list.)
namespace Lantedor.Synergis.Common.Config.Enumerations
{
    public enum AccessControlUnitType
    {
        Unknown = 0,
        Synergis,
        Axis,
        Edge,
        EdgeEVO,
        HIDVertX,
        HIDEdgeEher400,
        HIDEdgeEher600,
        Cardholder,
        CardReader,
        IpCamera,
        Intercom,
        Concentrator,
        MercPeripheralHost,
        MercSoftware,
        SynergisCorp1,
        HidGateway,
        ConventionalUnit,
        // The I/O zone page names the Synergis kind with the enumeration's prefix.
        AccessControlUnitTypeSynergis = Synergis,
    }
}
