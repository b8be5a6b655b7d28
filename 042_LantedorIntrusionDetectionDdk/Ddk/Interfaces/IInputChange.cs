using Lantedor.IntrusionDetection.Ddk;

namespace Lantedor.IntrusionDetection.Interfaces
{
    /// <summary>A change an input queues.</summary>
    public interface IInputChange : IChange
    {
    }
}
