// Written from its callers in 037 (the Access Manager carries it out).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>Asks for the offline synchronization of a unit (the recipient) with what is to be synchronized.</summary>
    public class OfflineSynchronizationAction : Action
    {
        public OfflineSynchronizationAction()
        {
            ActionType = ActionType.SendUnitSynchronization;
        }

        /// <summary>What is to be synchronized, as the Directory tells it.</summary>
        public string OfflineSynchronizationInfos { get; set; }
        /// <summary>True to synchronize even when the unit seems up to date.</summary>
        public bool Forced { get; set; }
    }
}
