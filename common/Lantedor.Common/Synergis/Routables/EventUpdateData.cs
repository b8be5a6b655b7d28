using System;
using Lantedor.Synergis.Common.Enumerations;

// Written from its callers in 049 (LicenseExpirationCtl walks an invalidation's updates as EventUpdateData).
namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>One entity named by a change notification of the Directory, with the data groups that changed.</summary>
    public class EventUpdateData
    {
        public EventUpdateData(Guid entityGuid, EntityType entityType, ValidFlags validFlag)
        {
            EntityGuid = entityGuid;
            EntityType = entityType;
            ValidFlag = validFlag;
        }

        public Guid EntityGuid { get; private set; }
        public EntityType EntityType { get; private set; }
        public ValidFlags ValidFlag { get; private set; }
        /// <summary>A number the update carries beside its flags (the kind of configuration change).</summary>
        public int ExtraData { get; set; }

        /// <summary>True when every group of the flag changed.</summary>
        public bool IsFlagSet(ValidFlags flag)
        {
            return flag != ValidFlags.None && (ValidFlag & flag) == flag;
        }
    }
}
