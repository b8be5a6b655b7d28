/*
 * Carries a role database's state change to event handlers: the new state, the reason for the
 * transition and an optional message. All three are fixed at construction because their setters
 * are private.
 */
using System;
using Lantedor.Synergis.Routables.Notifications;

namespace Lantedor.DatabaseManagement
{
    /// <summary>A role database's new state and why it changed.</summary>
    public class DatabaseStateEventArgs : EventArgs
    {
        public DatabaseStateEventArgs(DatabaseState state, TransitionReason transitionReason, string message = null)
        {
            State = state;
            TransitionReason = transitionReason;
            // Message stays null when the caller passes none.
            Message = message;
        }

        public DatabaseState State { get; private set; }
        public TransitionReason TransitionReason { get; private set; }
        public string Message { get; private set; }
    }
}
