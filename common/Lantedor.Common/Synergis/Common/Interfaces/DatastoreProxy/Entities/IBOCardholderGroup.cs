using System.Collections.Generic;
using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A group of cardholders.</summary>
    public interface IBOCardholderGroup : IBOEntity
    {
        /// <summary>Adds the groups under this one, at every depth.</summary>
        void GetAllChildren(ISet<Guid> children);

        /// <summary>The permission level (threat levels let through only the levels up to theirs); int.MaxValue for none of its own.</summary>
        int AccessPermissionLevel { get; }
    }
}
