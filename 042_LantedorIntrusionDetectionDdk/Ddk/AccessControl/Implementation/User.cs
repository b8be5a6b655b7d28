/*
 * Presents a directory user payload as an IUser. The names pass straight through to the payload,
 * and IsAdmin reads the payload's administrator flag. User-group Guids are exposed read-only
 * through the Entity base, additions go through AddOnce, and RemoveUserGroup edits the payload
 * list and returns false for a group that was not listed.
 */
using System;
using System.Collections.ObjectModel;
using Lantedor.Sentinel.DSProxy.BO;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl.Implementation
{
    /// <summary>A user of the directory.</summary>
    internal class User : Entity<TBOUser>, IUser
    {
        public User(TBOUser payload, EntityManager manager) : base(payload, manager, typeof(IUser))
        {
        }

        public string FirstName { get => Payload.FirstName; set => Payload.FirstName = value; }
        public string LastName { get => Payload.LastName; set => Payload.LastName = value; }
        public ReadOnlyCollection<Guid> UserGroups => ReadOnly(Payload.UserGroups);
        public bool IsAdmin => Payload.IsAdministrator;
        public void AddUserGroup(Guid group) => AddOnce(Payload.UserGroups, group);
        public bool RemoveUserGroup(Guid group) => Payload.UserGroups.Remove(group);
    }
}
