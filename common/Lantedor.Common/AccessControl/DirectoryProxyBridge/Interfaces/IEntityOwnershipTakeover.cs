// Written from its implementer in 037 (the Access Manager takes back the entities of its role that another application masters).
using System;
using System.Collections.Generic;

namespace Lantedor.AccessControl.DirectoryProxyBridge.Interfaces
{
    /// <summary>Makes this application the master of the given entities of its role that another application masters.</summary>
    public interface IEntityOwnershipTakeover
    {
        /// <summary>The entities whose master application was changed.</summary>
        IEnumerable<Guid> BecomeMasterApplicationIfRequired(IEnumerable<Guid> entities);
    }
}
