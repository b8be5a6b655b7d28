namespace Lantedor.Concurrency.Graph
{
    /// <summary>An event an activity posts for the activities after it.</summary>
    public interface IGraphEvent
    {
    }
}
