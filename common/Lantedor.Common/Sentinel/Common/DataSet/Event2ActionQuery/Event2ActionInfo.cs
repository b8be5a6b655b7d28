// Written from its caller in 039 (the unit swap reads each event-to-action's id and action).
using System;

namespace Lantedor.Sentinel.Common.DataSet.Event2ActionQuery
{
    /// <summary>One event-to-action: its id on its source entity and its action (the action's source event names the entity).</summary>
    public class Event2ActionInfo
    {
        public Event2ActionInfo(Guid uniqueId, Lantedor.Synergis.Routables.Actions.Action action)
        {
            UniqueId = uniqueId;
            Action = action;
        }

        public Guid UniqueId { get; private set; }

        public Lantedor.Synergis.Routables.Actions.Action Action { get; private set; }
    }
}
