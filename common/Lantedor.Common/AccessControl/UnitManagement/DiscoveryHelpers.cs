using System;

namespace Lantedor.AccessControl.UnitManagement
{
    /// <summary>What unit enrolment and discovery share.</summary>
    public static class DiscoveryHelpers
    {
        /// <summary>Makes the action one the application sends of its own (not an event's), now; the action keeps no user.</summary>
        public static void InitializeManualAction(Lantedor.Synergis.Routables.Actions.Action action, Guid application, Guid user)
        {
            action.SourceApplication = application;
            action.SourceEvent = null;
            action.Timestamp = DateTime.UtcNow;
        }
    }
}
