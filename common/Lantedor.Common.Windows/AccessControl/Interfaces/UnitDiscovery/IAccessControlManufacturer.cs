// Written from 039's callers (the add-interfaces dialog): a manufacturer of the unit extension service that makes
// access-control units, with the interface modules it offers.
using System.Collections.Generic;

namespace Lantedor.AccessControl.Interfaces.UnitDiscovery
{
    public interface IAccessControlManufacturer
    {
        /// <summary>The interface modules offered; null for none.</summary>
        IEnumerable<IInterfaceModuleDescriptor> GetInterfaceModules();
    }
}
