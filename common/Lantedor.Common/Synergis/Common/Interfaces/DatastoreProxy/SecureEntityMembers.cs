// Written from their callers in 043 (the intrusion module checks and commands, done for the user a system-status
// page impersonates).
using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public partial interface IDatastoreProxy
    {
        /// <summary>The entity as the user sees it: null when the user cannot reach it.</summary>
        T GetSecureEntity<T>(Guid entityId, Guid userId) where T : class, IBOEntity;
    }

    public partial interface ISecurityManager
    {
        /// <summary>Whether the logged-on user is granted the privilege.</summary>
        bool IsPrivilegeGranted(Privilege privilege);
    }
}
