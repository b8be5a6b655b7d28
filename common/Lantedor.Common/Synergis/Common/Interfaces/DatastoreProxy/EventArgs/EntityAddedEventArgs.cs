using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class EntityAddedEventArgs : System.EventArgs
    {
        public EntityAddedEventArgs(IEnumerable<EntityUpdate> updates, bool isLocalUpdate)
        {
            Updates = new List<EntityUpdate>(updates);
            IsLocalUpdate = isLocalUpdate;
        }

        public IList<EntityUpdate> Updates { get; private set; }

        /// <summary>True when the entities were added by this process.</summary>
        public bool IsLocalUpdate { get; private set; }
    }
}
