using System;
using System.Collections.ObjectModel;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>
    /// Represents a user.
    /// </summary>
    public interface IUser : IEntity
    {
        /// <summary>
        /// Gets or sets the first name of the user.
        /// </summary>
        string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the last name of the user.
        /// </summary>
        string LastName { get; set; }

        /// <summary>
        /// Gets a list of user group ids associated with user.
        /// </summary>
        ReadOnlyCollection<Guid> UserGroups { get; }

        /// <summary>
        /// Adds a user group to this user.
        /// </summary>
        void AddUserGroup(Guid group);

        /// <summary>
        /// Removes the specified user group id from this user.
        /// </summary>
        /// <returns>True if user group is found in user group list, otherwise false.</returns>
        bool RemoveUserGroup(Guid group);

        /// <summary>
        /// Gets a value indicating whether the user is an administrator.
        /// </summary>
        bool IsAdmin { get; }
    }
}
