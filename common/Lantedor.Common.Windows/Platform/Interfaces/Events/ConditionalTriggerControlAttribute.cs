// Written from its caller in 043 (the input-state condition control registered for the intrusion input events).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Interfaces.Events
{
    /// <summary>Registers the class as the editor of the condition of an event type in the event-to-action dialogs.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class ConditionalTriggerControlAttribute : Attribute
    {
        public ConditionalTriggerControlAttribute(EventType eventType)
        {
            EventType = eventType;
        }

        public EventType EventType { get; private set; }
    }
}
