using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Defines the event arguments passed to a PostponeAreaArmning event.
    /// </summary>
    public sealed class PostponeAreaArmingEventArgs : EventArgs
    {
        /// <summary>
        /// The Intrusion Area.
        /// </summary>
        internal IntrusionArea IntrusionArea { get; private set; }

        /// <summary>
        /// The Alarm Panel Identifier.
        /// </summary>
        internal string AlarmPanelIdentifier { get; private set; }

        /// <summary>
        /// Creates a new instance of the <see cref="PostponeAreaArmingEventArgs"/> class.
        /// </summary>
        internal PostponeAreaArmingEventArgs(IntrusionArea intrusionArea, string alarmPanelIdentifier)
        {
            // Both values are only readable inside the assembly.
            IntrusionArea = intrusionArea;
            AlarmPanelIdentifier = alarmPanelIdentifier;
        }
    }
}
