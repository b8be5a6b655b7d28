// Written from 039's callers (the add-interfaces dialog and the unit's peripherals page): the interface modules a
// descriptor's setup panel configured, as a tree.
namespace Lantedor.AccessControl.Interfaces.UnitDiscovery
{
    public interface IInterfaceModuleConfiguration
    {
        /// <summary>The module this one hangs under; null for the top one.</summary>
        IInterfaceModuleConfiguration ParentInterfaceModule { get; set; }

        // Read by 039's peripherals page (a module's parent: its entity and kind).
        /// <summary>The module's entity; empty until it is created.</summary>
        System.Guid EntityGuid { get; set; }

        Lantedor.Synergis.Common.Config.Enumerations.AccessControlInterfaceType InterfaceType { get; set; }
    }
}
