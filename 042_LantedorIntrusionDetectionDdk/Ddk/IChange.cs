using System.Threading.Tasks;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>A state change queued by a panel, an area, an input or a custom event.</summary>
    public interface IChange
    {
        /// <summary>Hands the change to the processor's overload for its kind.</summary>
        Task Visit(IChangeProcessor processor);
    }
}
