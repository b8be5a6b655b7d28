// Written from its callers in 037 (the Access Manager logs the custom events of the entities it manages).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>An event a user or a rule defines, raised on an entity by an application.</summary>
    public class CustomEvent : Event
    {
        public CustomEvent()
        {
            Type = EventType.CustomEvent;
        }

        /// <summary>The application that raised the event.</summary>
        public Guid SourceApplication { get; set; }
    }
}
