using System;
using System.Xml.Linq;
using Lantedor.IntrusionDetection.Ddk;
using Lantedor.Synergis.Common.Enumerations;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A device entity of the directory (a unit's input, output or reader; an LPR unit's camera).</summary>
    public interface IBODevice : IBOEntity
    {
        // Read by 040's IO configuration report.
        string PhysicalName { get; }
        Guid InterfaceModule { get; }
        // Read by 043's device items, dialogs and pages.
        DeviceType DeviceType { get; }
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
