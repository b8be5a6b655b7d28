// Written from 039's callers (the add-interfaces dialog and the unit's peripherals page): the interface modules a
// descriptor's setup panel configured, as a tree.
namespace Lantedor.AccessControl.Interfaces.UnitDiscovery
{
    public interface IInterfaceModuleConfiguration
    {
        /// <summary>The module this one hangs under; null for the top one.</summary>
        IInterfaceModuleConfiguration ParentInterfaceModule { get; set; }
    }
}
