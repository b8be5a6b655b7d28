using Lantedor.IntrusionDetection.Ddk;

namespace Lantedor.IntrusionDetection.Interfaces
{
    /// <summary>A change an intrusion area queues.</summary>
    public interface IIntrusionAreaChange : IChange
    {
    }
}
