using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>An event type a panel defines beside the kit's own.</summary>
    public interface ICustomEvent
    {
        Guid UniqueId { get; }
        string Name { get; }
        CustomEventTargetEntityType TargetEntityType { get; }
    }
}
