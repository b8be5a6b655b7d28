// Written from its callers in 045 (any change notification of the entity manager).
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    /// <summary>The entities a change notification of the entity manager names.</summary>
    public abstract class UpdateEventArgs : System.EventArgs
    {
        public IEnumerable<EntityUpdate> Updates => GetUpdates();

        protected abstract IEnumerable<EntityUpdate> GetUpdates();
    }
}
