using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

// Written from its callers in 039 (the cardholder group tab, which adds members to a group): whether an entity may
// become a member of a group.
namespace Lantedor.Synergis.Common
{
    public static class CardholderGroupParentHelper
    {
        /// <summary>False for the group itself and for a group the parent already is under (the membership would loop).</summary>
        public static bool CanAddParent(IBOEntity member, IBOEntity parent)
        {
            if (member == null || parent == null)
                return false;
            if (member.EntityGuid == parent.EntityGuid)
                return false;
            var group = member as IBOCardholderGroup;
            if (group == null)
                return true;
            var below = new HashSet<Guid>();
            group.GetAllChildren(below);
            return !below.Contains(parent.EntityGuid);
        }
    }
}
