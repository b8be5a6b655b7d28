namespace Lantedor.Concurrency.Messages
{
    /// <summary>A command sent to an activity, handled on its queue ahead of its ordinary work.</summary>
    public interface IControlMessage
    {
    }
}
