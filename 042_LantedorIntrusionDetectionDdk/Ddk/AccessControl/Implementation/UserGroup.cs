/*
 * Presents a directory user-group payload as an IUserGroup whose members are user Guids, exposed
 * read-only through the Entity base. AddMember goes through AddOnce, and RemoveMember returns
 * false when the Guid was not listed.
 */
using System;
using System.Collections.ObjectModel;
using Lantedor.Sentinel.DSProxy.BO;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl.Implementation
{
    /// <summary>A user group of the directory.</summary>
    internal class UserGroup : Entity<TBOUsergroup>, IUserGroup
    {
        public UserGroup(TBOUsergroup payload, EntityManager manager) : base(payload, manager, typeof(IUserGroup))
        {
        }

        public ReadOnlyCollection<Guid> Members => ReadOnly(Payload.Members);
        public void AddMember(Guid userGuid) => AddOnce(Payload.Members, userGuid);
        public bool RemoveMember(Guid userGuid) => Payload.Members.Remove(userGuid);
    }
}
