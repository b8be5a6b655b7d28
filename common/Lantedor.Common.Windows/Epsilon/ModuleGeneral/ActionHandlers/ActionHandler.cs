// Written from its callers: the action handlers of 039, 043 and 054 (each names the action type it handles, may refuse
// an action the user cannot send, and runs in the client the actions that reach it).
using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleGeneral.ActionHandlers
{
    /// <summary>The client's handler of one type of action.</summary>
    public abstract class ActionHandler
    {
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>The type of the actions handled.</summary>
        public abstract ActionType ActionType { get; }

        public virtual void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
        }

        /// <summary>False when the user may not send the action; the base refuses none.</summary>
        public virtual bool CanExecute(Lantedor.Synergis.Routables.Actions.Action action)
        {
            return true;
        }

        /// <summary>Runs, in the client, an action that reached it; the base does nothing.</summary>
        public virtual void Execute(Lantedor.Synergis.Routables.Actions.Action action)
        {
        }

        /// <summary>True when the logged-on user sees the entity (the Directory gives it to the workspace).</summary>
        protected bool IsEntityVisible(Guid entity)
        {
            return Workspace != null && Workspace.Proxy != null && Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(entity) != null;
        }
    }
}
