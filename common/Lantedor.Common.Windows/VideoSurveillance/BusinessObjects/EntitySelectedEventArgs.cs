// Written from its callers in 054: the entity picked in a panel (the tailing panel's cameras).
using System;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public class EntitySelectedEventArgs : System.EventArgs
    {
        public EntitySelectedEventArgs(Guid entityGuid)
        {
            EntityGuid = entityGuid;
        }

        public Guid EntityGuid { get; private set; }
    }
}
