using System;
using System.Collections.ObjectModel;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>
    /// Defines the abstraction of a user group.
    /// </summary>
    public interface IUserGroup : IEntity
    {
        /// <summary>
        /// Gets a list of user ids associated with this group.
        /// </summary>
        ReadOnlyCollection<Guid> Members { get; }

        /// <summary>
        /// Adds a user to this user group.
        /// </summary>
        void AddMember(Guid userGuid);

        /// <summary>
        /// Removes the specified user id from this group.
        /// </summary>
        /// <returns>True if user is found in member list, false otherwise.</returns>
        bool RemoveMember(Guid userGuid);
    }
}
