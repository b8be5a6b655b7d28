// Written from its callers in 039 (the Mercury input settings read a module and its parent through it).
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule;

namespace Lantedor.Directory.Proxy.BO
{
    /// <summary>The directory proxy's business object of an interface module; the proxy makes the concrete ones.</summary>
    public abstract class TBOInterfaceModule : TBOEntity, IBOInterfaceModule
    {
        public abstract IList<Guid> Devices { get; }

        public abstract string UniqueId { get; }

        public abstract AccessControlInterfaceType InterfaceType { get; set; }

        /// <summary>The module's settings, read from its specific XML; null for none.</summary>
        public abstract IInterfaceModuleSpecificXml SpecificXmlObject { get; set; }

        /// <summary>The module this one hangs under; empty for none.</summary>
        public abstract Guid ParentInterfaceModule { get; set; }

        public abstract string PhysicalName { get; set; }

        public abstract string XmlInfo { get; set; }

        public abstract Guid Unit { get; set; }

        public abstract IList<Guid> ChildInterfaceModules { get; }

        public abstract string Status { get; }
    }
}
