using System;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>One entity named by a directory notice: its guid, the application that owns it and its kind.</summary>
    public class EntityEventData
    {
        public EntityEventData(Guid entityGuid, Guid ownerApplicationGuid, AccessControlEntityType entityType)
        {
            EntityGuid = entityGuid;
            OwnerApplicationGuid = ownerApplicationGuid;
            EntityType = entityType;
        }

        public Guid EntityGuid { get; private set; }
        public Guid OwnerApplicationGuid { get; private set; }
        public AccessControlEntityType EntityType { get; private set; }
    }
}
