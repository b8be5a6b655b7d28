// Written from its callers in 045 (parking entities whose running state the parking module keeps).
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOParkingDiagnostic : IBOEntity
    {
        /// <summary>Works out the entity's running state again from the entities it depends on.</summary>
        void RefreshState();

        /// <summary>True when one of the changed entities is one this entity's running state depends on.</summary>
        bool RequiresRunningStateUpdate(IEnumerable<EntityUpdate> updates);
    }
}
