using System;
using System.Collections.Concurrent;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>A custom event of a panel, with the changes it queues until the panel pushes them.</summary>
    public class CustomEvent : ICustomEvent, IChangesProvider
    {
        public CustomEvent(Guid uniqueId, string name, CustomEventTargetEntityType targetEntityType)
        {
            UniqueId = uniqueId;
            Name = name;
            TargetEntityType = targetEntityType;
        }

        public Guid UniqueId { get; private set; }
        public string Name { get; private set; }
        public CustomEventTargetEntityType TargetEntityType { get; private set; }
        public ConcurrentQueue<IChange> Changes { get; } = new ConcurrentQueue<IChange>();
    }
}
