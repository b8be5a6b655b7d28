// Written from its callers in 049 (AccessRightBrowserItem).
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>
    /// The access of a user or user group to a partition: whether it has access, whether that
    /// access can be changed on the partition, and the user groups it inherits access from.
    /// </summary>
    public class PartitionAccessInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PartitionAccessInfo"/> class.
        /// </summary>
        public PartitionAccessInfo(bool hasAccess, bool canEditState, IEnumerable<Guid> accessStateFromUserGroups)
        {
            HasAccess = hasAccess;
            CanEditState = canEditState;
            AccessStateFromUserGroups = new List<Guid>(accessStateFromUserGroups ?? new Guid[0]);
        }

        /// <summary>Gets a value indicating whether the user or group has access to the partition.</summary>
        public bool HasAccess { get; }

        /// <summary>Gets a value indicating whether the access is given on the partition itself, so it can be changed there.</summary>
        public bool CanEditState { get; }

        /// <summary>Gets the user groups the access is inherited from.</summary>
        public List<Guid> AccessStateFromUserGroups { get; }
    }
}
