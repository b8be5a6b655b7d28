using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Action = Lantedor.Synergis.Routables.Actions.Action;

namespace Lantedor.Synergis.Common.Interfaces.Actions
{
    /// <summary>A control that edits the settings of one type of action; Modified is raised on each edit.</summary>
    public interface IActionConfigCtl
    {
        /// <summary>True when the settings make a valid action.</summary>
        bool IsStateValid { get; }

        event EventHandler Modified;

        /// <summary>Starts editing the action for the usage, knowing the entity and event type that trigger it.</summary>
        void Initialize(IWorkspace workspace, Action action, ActionUsage actionUsage, bool persistedHotAction, EntityType sourceEntityType, EventTypeData sourceEventType);

        void UpdateAction(Action action);

        void UpdateSource(EntityType sourceEntityType, EventTypeData sourceEventType);
    }
}
