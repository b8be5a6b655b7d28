/*
 * Common base for area changes. The generic Create fills the event type, area id, panel identifier
 * and time on a subclass instance that is already built, and returns it still typed as that
 * subclass. Visit binds at compile time, so every area change reaches the processor's overload for
 * this base type.
 */
using System;
using System.Threading.Tasks;
using Lantedor.IntrusionDetection.Interfaces;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>Base of the changes an intrusion area queues or raises.</summary>
    public abstract class IntrusionAreaChange : IntrusionAreaChangedEventArgs, IIntrusionAreaChange
    {
        Task IChange.Visit(IChangeProcessor processor) => processor.Process(this);

        protected static T Create<T>(T change, EventTypes type, string areaUniqueId, string alarmPanelIdentifier, DateTime timestamp)
            where T : IntrusionAreaChange
        {
            change.EventTypes = type;
            change.UniqueId = areaUniqueId;
            change.IntrusionUnitIdentifier = alarmPanelIdentifier;
            change.Timestamp = timestamp;
            return change;
        }
    }
}
