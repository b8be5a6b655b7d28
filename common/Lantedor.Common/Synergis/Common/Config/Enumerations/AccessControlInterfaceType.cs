// Written from 039's callers (the unit's peripherals page and the Mercury input settings): the kind of an interface
// module of an access-control unit. Only distinct values are needed; the numbers are not known.
namespace Lantedor.Synergis.Common.Config.Enumerations
{
    public enum AccessControlInterfaceType
    {
        Unspecified = 0,
        Vertx_Network_Device,
        Wiegand_Network_Device,
        STid1223_0,
        STid1223_1,
        SargentSe,
        SargentWifi,
        FiresignSecureView,
        Mobile,
    }
}
