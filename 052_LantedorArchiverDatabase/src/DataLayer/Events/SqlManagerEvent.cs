/*
 * Base type for the events that ISqlManager.EventPort carries; each subclass fixes its EventType
 * once through the protected constructor.
 */
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Concurrency.Graph;

namespace Lantedor.Archiver.Database.DataLayer.Events
{
    public abstract class SqlManagerEvent : IGraphEvent
    {
        public EventType Event { get; private set; }

        protected SqlManagerEvent(EventType eventType)
        {
            Event = eventType;
        }
    }
}
