// Written from its callers in 045 (an entity the Directory added).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class EventInsertData : EntityUpdate
    {
        public EventInsertData(Guid entityGuid, EntityType entityType)
            : base(entityGuid, entityType, ValidFlags.None)
        {
        }
    }
}
