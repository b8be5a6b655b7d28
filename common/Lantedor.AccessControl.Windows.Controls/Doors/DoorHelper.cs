// Written from its callers in 039 (the door commands and actions: unlock, unlock for maintenance, schedule override,
// antipassback forgiven), which call it when the system configuration says an incident must be filed with them.
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.AccessControl.Windows.Controls.Doors
{
    public static class DoorHelper
    {
        /// <summary>
        /// Asks the operator for an incident report on what was done to the entities: runs the workspace's report
        /// incident command with the event and the entities it is about.
        /// </summary>
        public static void ForceUserToWriteIndicentReport(Lantedor.Workspace.IWorkspace workspace, EventType eventType, IList<Guid> entities)
        {
            if (workspace == null || workspace.CommandManager == null)
                return;
            workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ReportIncident, new KeyValuePair<EventType, List<Guid>>(eventType, new List<Guid>(entities)));
        }
    }
}
