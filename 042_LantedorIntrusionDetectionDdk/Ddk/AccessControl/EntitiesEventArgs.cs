using System;
using System.Collections.Generic;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>Base of the notices of access-control entities the directory added, changed or removed.</summary>
    public abstract class EntitiesEventArgs : EventArgs
    {
        protected EntitiesEventArgs(IList<EntityEventData> entities, bool isLocalUpdate, bool isRollbackUpdate)
        {
            Entities = entities;
            IsLocalUpdate = isLocalUpdate;
            IsRollbackUpdate = isRollbackUpdate;
        }

        public IList<EntityEventData> Entities { get; private set; }

        /// <summary>True when the change was written by this process.</summary>
        public bool IsLocalUpdate { get; private set; }

        /// <summary>True when the change undoes an update that failed.</summary>
        public bool IsRollbackUpdate { get; private set; }
    }
}
