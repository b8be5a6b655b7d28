using System;
using System.Xml.Linq;
using Lantedor.IntrusionDetection.Ddk;
using Lantedor.Synergis.Common.Enumerations;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A device entity of the directory (a unit's input, output or reader; an LPR unit's camera).</summary>
    public partial interface IBODevice : IBOEntity
    {
        /// <summary>The device's id on its unit (the unit names it so).</summary>
        string UniqueId { get; set; }
        /// <summary>The unit the device belongs to; empty when none.</summary>
        System.Guid PhysicalParent { get; }
        /// <summary>Input, output or reader.</summary>
        Lantedor.Synergis.Common.Enumerations.DeviceType DeviceType { get; }
        /// <summary>The device as its unit's extension describes it.</summary>
        string XmlData { get; set; }
        // Read by 040's IO configuration report.
        string PhysicalName { get; set; }
        Guid InterfaceModule { get; }
        // Read by 043's device items, dialogs and pages.
        bool IsInput { get; }
        bool IsOutput { get; }
        bool Running { get; }
        InputState InputState { get; }
        OutputState OutputState { get; }
        int? LogicalID { get; }
        bool IsReadOnly { get; }
        /// <summary>The device's settings as its unit's extension writes them.</summary>
        XElement GetExtensionXml();
        void SetExtensionXml(XElement settings);
    }
}
