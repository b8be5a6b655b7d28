using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>One entity named by a notification that entities were added, changed or removed.</summary>
    public class EventInsertData : EventUpdateData
    {
        public EventInsertData(Guid entityGuid, EntityType entityType, ValidFlags validFlag)
            : base(entityGuid, entityType, validFlag)
        {
        }
    }
}
