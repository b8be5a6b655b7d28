// Written from its caller in 043 (the client's handler of the trigger-intrusion-alarm action).
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Action = Lantedor.Synergis.Routables.Actions.Action;

namespace Lantedor.Epsilon.ModuleGeneral.ActionHandlers
{
    /// <summary>Handles, in the client, the actions of one type that the client receives.</summary>
    public abstract class ActionHandler
    {
        /// <summary>The type of the actions handled.</summary>
        public abstract ActionType ActionType { get; }

        public IWorkspace Workspace { get; private set; }

        public virtual void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>True when the action is of the handled type.</summary>
        public virtual bool CanExecute(Action action)
        {
            return action != null && action.ActionType == ActionType;
        }
    }
}
