// Written from its callers in 039 and 045 (entities added to the Directory).
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    /// <summary>Entities were added to the directory.</summary>
    public class EntityAddedEventArgs : UpdateEventArgs
    {
        public EntityAddedEventArgs(IEnumerable<EntityUpdate> updates, bool isLocalUpdate)
        {
            Updates = updates.Select(u => u as EventInsertData ?? new EventInsertData(u.EntityGuid, u.EntityType)).ToList();
            IsLocalUpdate = isLocalUpdate;
        }

        public new IList<EventInsertData> Updates { get; private set; }

        /// <summary>True when the change was written by this process.</summary>
        public bool IsLocalUpdate { get; private set; }

        /// <summary>True when the change undoes an update that failed.</summary>
        public bool IsRollbackUpdate { get; set; }

        protected override IEnumerable<EntityUpdate> GetUpdates() => Updates;
    }
}
