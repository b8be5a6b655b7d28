using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    /// <summary>Entities were added to the directory.</summary>
    public class EntityAddedEventArgs : System.EventArgs
    {
        public EntityAddedEventArgs(IEnumerable<EntityUpdate> updates, bool isLocalUpdate)
        {
            Updates = new List<EntityUpdate>(updates);
            IsLocalUpdate = isLocalUpdate;
        }

        public IList<EntityUpdate> Updates { get; private set; }

        /// <summary>True when the change was written by this process.</summary>
        public bool IsLocalUpdate { get; private set; }

        /// <summary>True when the change undoes an update that failed.</summary>
        public bool IsRollbackUpdate { get; set; }
    }
}
