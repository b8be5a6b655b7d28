using System.Collections.Concurrent;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>Something that queues its changes until they are pushed.</summary>
    public interface IChangesProvider
    {
        ConcurrentQueue<IChange> Changes { get; }
    }
}
