// Members of the workspace privileges that 049's contextual actions, action selection and add-entity wizard call.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.Common.Interfaces.Workspace
{
    public partial interface IPrivileges
    {
        /// <summary>Indicates whether the logged-on user holds the access level on the entity.</summary>
        bool HasPrivilege(Guid entityGuid, EntityAccessLevel accessLevel);

        /// <summary>Indicates whether the logged-on user holds every one of the privileges.</summary>
        bool HasPrivileges(params Privilege[] privileges);

        /// <summary>Indicates whether the logged-on user may run actions of the type.</summary>
        bool HasPrivilege(ActionType actionType);

        /// <summary>Indicates whether the logged-on user may run actions of the type on the entity (043's action editors).</summary>
        bool HasPrivilege(Guid entityGuid, ActionType actionType);

        /// <summary>Gives the privilege that grants the access level on entities of the type; false when no privilege grants it.</summary>
        bool GetAccessLevelOnEntityType(EntityAccessLevel accessLevel, EntityType entityType, out Guid privilege);

        /// <summary>Gives the partitions on which the logged-on user holds the privilege.</summary>
        void GetPartitionsWithPrivilege(Guid privilege, out ICollection<Guid> partitions);

        /// <summary>Whether the logged-on user may create entities of the type (holds the privilege that grants adding them; 039's wizards and browsers).</summary>
        bool IsEntityCreationEnabled(EntityType entityType);
    }
}
