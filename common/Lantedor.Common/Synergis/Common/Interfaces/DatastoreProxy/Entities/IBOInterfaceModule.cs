using System.Collections.Generic;
using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An interface module (board) of an access-control unit; UniqueId is "BoardType_interface".</summary>
    public partial interface IBOInterfaceModule : IBOEntity
    {
        /// <summary>The devices (inputs, outputs, readers) of the module.</summary>
        IList<Guid> Devices { get; }

        string UniqueId { get; }

        // Read and set by 039's peripherals page (the unit's interface module tree).
        /// <summary>The kind of module.</summary>
        Lantedor.Synergis.Common.Config.Enumerations.AccessControlInterfaceType InterfaceType { get; set; }
        /// <summary>The name the module shows, made from its kind and address.</summary>
        string PhysicalName { get; set; }
        /// <summary>The module's settings, as XML.</summary>
        string XmlInfo { get; set; }
        /// <summary>The unit the module belongs to.</summary>
        Guid Unit { get; set; }
        /// <summary>The module this one hangs under; empty for none.</summary>
        Guid ParentInterfaceModule { get; set; }
        /// <summary>The modules that hang under this one.</summary>
        IList<Guid> ChildInterfaceModules { get; }
        // Read and written by 039's peripherals page: the module takes its unit's master owner, its settings and its status.
        void AddOwner(Lantedor.Synergis.Common.EntityOwnershipInfo owner);
        /// <summary>The module's extension-specific settings; null for none.</summary>
        Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule.IInterfaceModuleSpecificXml SpecificXmlObject { get; set; }
        /// <summary>The status the module last reported, as XML.</summary>
        string Status { get; }
    }
}
