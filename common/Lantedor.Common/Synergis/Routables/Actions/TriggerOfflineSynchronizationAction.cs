// Written from its callers in 037 (the Access Manager carries it out).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>Starts the offline synchronization of one unit (GuidPayload) or of every unit (empty).</summary>
    public class TriggerOfflineSynchronizationAction : GuidAction
    {
        public TriggerOfflineSynchronizationAction()
        {
            ActionType = ActionType.TriggerOfflineSynchronization;
        }
    }
}
