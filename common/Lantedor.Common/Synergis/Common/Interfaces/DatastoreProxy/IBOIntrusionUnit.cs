using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An intrusion unit (alarm panel) entity of the directory.</summary>
    public partial interface IBOIntrusionUnit : IBOUnit, IBOSupportDevices
    {
        // What 043 (the intrusion module: pages, enroller, status, drill-down) reads and writes.
        Guid ExtensionId { get; }
        /// <summary>The unit's own settings, as its extension writes them (XML text).</summary>
        string SpecificExtensionXml { get; set; }
        IntrusionUnitCapabilities Capabilities { get; }
        string FirmwareVersion { get; }
        string IPAddress { get; }
        int CommandPort { get; }
        string SerialPort { get; }
        bool IsActivated { get; set; }
        bool ClearLogsAfterDownload { get; set; }
        RunningState RunningState { get; }
        bool ACFailure { get; }
        bool BatteryFailure { get; }
        bool Tamper { get; }
        IList<Guid> IntrusionAreas { get; }
        /// <summary>The entities under the unit in the network view.</summary>
        IEnumerable<Guid> NetworkChildren { get; }
        void AddIntrusionArea(Guid area);
        void RemoveIntrusionArea(Guid area);
    }
}
