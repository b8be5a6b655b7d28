using Lantedor.IntrusionDetection.Ddk;

namespace Lantedor.IntrusionDetection.Interfaces
{
    /// <summary>A custom event was found or changed on a panel.</summary>
    public interface ICustomEventUpdatedChange : ICustomEventChange
    {
    }
}
