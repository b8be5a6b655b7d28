// Written from its callers in 054 (the archiver status page, the restore wizard and the transfer group details read
// which role and server an archiver agent works for).
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An agent of a role on one server, an entity of the Directory.</summary>
    public interface IBOAgent : IBOEntity
    {
        Guid RoleId { get; }
        Guid ServerId { get; }
    }
}
