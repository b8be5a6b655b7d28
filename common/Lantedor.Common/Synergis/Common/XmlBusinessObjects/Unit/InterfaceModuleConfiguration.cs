// Written from 039's callers (the unit's peripherals page applies it): an interface module to create, change or
// delete, with the modules under it.
using System;
using System.Collections.Generic;
using Lantedor.AccessControl.Interfaces.UnitDiscovery;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.Unit
{
    public class InterfaceModuleConfiguration : IInterfaceModuleConfiguration
    {
        private readonly List<IInterfaceModuleConfiguration> m_children = new List<IInterfaceModuleConfiguration>();

        /// <summary>The module's entity; empty until it is created.</summary>
        public Guid EntityGuid { get; set; }

        public AccessControlInterfaceType InterfaceType { get; set; }

        public string InterfaceName { get; set; }

        /// <summary>The module's settings, written to its entity; null for none.</summary>
        public IInterfaceModuleSpecificXml SpecificXml { get; set; }

        /// <summary>True when the module is to be deleted rather than saved.</summary>
        public bool ToBeDeleted { get; set; }

        public IInterfaceModuleConfiguration ParentInterfaceModule { get; set; }

        public IEnumerable<IInterfaceModuleConfiguration> ChildInterfaceModules => m_children;

        public void AddChild(IInterfaceModuleConfiguration child)
        {
            m_children.Add(child);
        }
    }
}
