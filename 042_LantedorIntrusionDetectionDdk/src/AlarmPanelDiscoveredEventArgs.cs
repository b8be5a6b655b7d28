using System;
using System.Xml.Linq;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Defines the event arguments passed to an AlarmPanelDiscovered event.
    /// </summary>
    public sealed class AlarmPanelDiscoveredEventArgs : EventArgs
    {
        /// <summary>
        /// Settings of the newly discovered alarm panel.
        /// </summary>
        internal XElement AlarmPanelSettings { get; set; }

        /// <summary>
        /// Guid of the newly discovered alarm panel.
        /// </summary>
        internal Guid AlarmPanelGuid { get; private set; }

        /// <summary>
        /// Creates a new instance of the <see cref="AlarmPanelDiscoveredEventArgs"/> class.
        /// </summary>
        public AlarmPanelDiscoveredEventArgs(XElement alarmPanelSettings, Guid alarmPanelGuid)
        {
            // Settings stay internally settable after construction, but the Guid is fixed.
            AlarmPanelSettings = alarmPanelSettings;
            AlarmPanelGuid = alarmPanelGuid;
        }
    }
}
