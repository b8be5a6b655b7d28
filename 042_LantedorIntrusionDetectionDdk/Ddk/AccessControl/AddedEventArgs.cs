using System;
using System.Collections.Generic;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>Access-control entities were added in the directory.</summary>
    public class AddedEventArgs : EventArgs
    {
        public AddedEventArgs(IList<EntityEventData> entities, bool isLocalUpdate, bool isRollbackUpdate)
        {
            Entities = entities;
            IsLocalUpdate = isLocalUpdate;
            IsRollbackUpdate = isRollbackUpdate;
        }

        public IList<EntityEventData> Entities { get; private set; }
        public bool IsLocalUpdate { get; private set; }
        public bool IsRollbackUpdate { get; private set; }
    }
}
