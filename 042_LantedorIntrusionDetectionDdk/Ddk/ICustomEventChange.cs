using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>A change of a custom event a panel defines.</summary>
    public interface ICustomEventChange : IChange
    {
        string CustomEventName { get; }
        CustomEventTargetEntityType CustomEventTargetEntityType { get; }
        Guid CustomEventUniqueId { get; }
        string IntrusionUnitIdentifier { get; set; }
        DateTime Timestamp { get; }
    }
}
