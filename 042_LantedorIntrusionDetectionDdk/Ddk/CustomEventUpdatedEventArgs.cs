/*
 * Carries a custom event's Guid, name and target entity type to update handlers, together with the
 * panel's identifier when the caller supplies one.
 */
using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>A custom event of a panel was found, changed or removed.</summary>
    public class CustomEventUpdatedEventArgs : DdkEventArgs
    {
        public CustomEventUpdatedEventArgs(Guid customEventUniqueId, string customEventName,
            CustomEventTargetEntityType customEventTargetEntityType, string alarmPanelIdentifier = null)
        {
            CustomEventUniqueId = customEventUniqueId;
            CustomEventName = customEventName;
            CustomEventTargetEntityType = customEventTargetEntityType;
            // Stored in the inherited IntrusionUnitIdentifier, which stays null when no identifier
            // is passed.
            IntrusionUnitIdentifier = alarmPanelIdentifier;
        }

        /// <summary>
        /// Copies the three values from the custom event. A null customEvent throws
        /// NullReferenceException before the other constructor runs.
        /// </summary>
        public CustomEventUpdatedEventArgs(ICustomEvent customEvent, string alarmPanelIdentifier = null)
            : this(customEvent.UniqueId, customEvent.Name, customEvent.TargetEntityType, alarmPanelIdentifier)
        {
        }

        public Guid CustomEventUniqueId { get; private set; }
        public string CustomEventName { get; private set; }
        public CustomEventTargetEntityType CustomEventTargetEntityType { get; private set; }
    }
}
