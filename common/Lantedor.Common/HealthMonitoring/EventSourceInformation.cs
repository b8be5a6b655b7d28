using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.HealthMonitoring
{
    /// <summary>The source of a health session's events: its kind, a name and its entity.</summary>
    public class EventSourceInformation
    {
        public EventSourceInformation(EventSourceType type, string name, Guid entity)
        {
            Type = type;
            Name = name;
            Entity = entity;
        }

        public EventSourceType Type { get; }
        public string Name { get; }
        public Guid Entity { get; }
    }
}
