// Written from its callers in 042 and 045 (entities added to the Directory).
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    /// <summary>Entities were added to the directory.</summary>
    public class EntityAddedEventArgs : UpdateEventArgs
    {
        public EntityAddedEventArgs(IEnumerable<EventInsertData> updates, bool isLocalUpdate = false)
        {
            Updates = new List<EventInsertData>(updates);
            IsLocalUpdate = isLocalUpdate;
        }

        public new IList<EventInsertData> Updates { get; private set; }

        protected override IEnumerable<EntityUpdate> GetUpdates() => Updates;

        /// <summary>True when the change was written by this process.</summary>
        public bool IsLocalUpdate { get; private set; }

        /// <summary>True when the change undoes an update that failed.</summary>
        public bool IsRollbackUpdate { get; set; }
    }
}
