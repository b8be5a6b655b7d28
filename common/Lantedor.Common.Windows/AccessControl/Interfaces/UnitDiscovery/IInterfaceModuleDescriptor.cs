// Written from 039's callers (the add-interfaces dialog): a kind of interface module a manufacturer's extension
// offers, with the panel that sets one up.
using System.Collections.Generic;
using System.Windows;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Interfaces.UnitDiscovery
{
    public interface IInterfaceModuleDescriptor
    {
        string Name { get; }

        /// <summary>The interface types the descriptor sets up.</summary>
        ICollection<AccessControlInterfaceType> InterfaceTypes { get; }

        /// <summary>The panel that sets up a module on the unit; the existing module given, or a new one when null.</summary>
        UIElement GetManualAddUnitCtl(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject.IBOAccessControlUnit unit, IBOInterfaceModule interfaceModule);

        /// <summary>What the panel (one GetManualAddUnitCtl gave) configured.</summary>
        IInterfaceModuleConfiguration GetInterfaceConfiguration(UIElement panel);

        /// <summary>True when what the panel holds is a valid module (039's add interfaces dialog closes on OK only then).</summary>
        bool Validate(UIElement panel);
    }
}
