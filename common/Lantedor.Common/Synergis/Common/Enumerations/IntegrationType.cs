// Written from its caller in 039 (the unit drill-down compares a unit's extension type with it): the extension
// types by the name of the integration, pointed at ExtensionType.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum IntegrationType
    {
        OSDP = (int)Lantedor.Sentinel.Common.Enumerations.ExtensionType.OSDP,
    }
}
