using System;
using Lantedor.Synergis.Routables.Notifications;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement
{
    public class DatabaseStateEventArgs : EventArgs
    {
        public DatabaseStateEventArgs(DatabaseState state, TransitionReason transitionReason, string error = null)
        {
            State = state;
            TransitionReason = transitionReason;
            Error = error;
        }

        public DatabaseState State { get; private set; }

        public TransitionReason TransitionReason { get; private set; }

        public string Error { get; private set; }
    }
}
