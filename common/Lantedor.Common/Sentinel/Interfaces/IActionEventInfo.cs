// Written from its callers in 049 (ActionDrillDownTreeNode).
namespace Lantedor.Sentinel.Common.Interfaces
{
    /// <summary>
    /// An action configured on an event of an entity (an event-to-action), with its number.
    /// </summary>
    public interface IActionEventInfo
    {
        /// <summary>
        /// Gets the number of the event-to-action.
        /// </summary>
        int ID { get; }

        /// <summary>
        /// Gets the action, with the event that triggers it.
        /// </summary>
        Lantedor.Synergis.Routables.Actions.Action Action { get; }
    }
}
