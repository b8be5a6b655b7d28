using System;

// Members of the directory interfaces that the parking module (045) calls.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public partial interface IEntityManager
    {
        /// <summary>True when the Directory holds the entity; with <paramref name="queryIfMissing"/>, an entity not cached yet is asked for.</summary>
        bool EntityExist(Guid entityGuid, bool queryIfMissing);
    }
}
