using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common
{
    /// <summary>A role that owns an entity: the role, its kind and the application it runs in.</summary>
    public class EntityOwnershipInfo
    {
        public EntityOwnershipInfo(Guid roleGuid, ExternalSystemType type, Guid applicationGuid)
        {
            RoleGuid = roleGuid;
            Type = type;
            ApplicationGuid = applicationGuid;
        }

        /// <summary>An owner that is, or is not, the entity's master (the one application that edits it).</summary>
        public EntityOwnershipInfo(Guid roleGuid, ExternalSystemType type, Guid applicationGuid, bool isMaster)
            : this(roleGuid, type, applicationGuid)
        {
            IsMaster = isMaster;
        }

        public bool IsMaster { get; private set; }

        public Guid RoleGuid { get; private set; }
        public ExternalSystemType Type { get; private set; }
        public Guid ApplicationGuid { get; private set; }

        // The names 039's pages read the owner under.
        public bool Master => IsMaster;
        public ExternalSystemType RoleType => Type;
    }
}
