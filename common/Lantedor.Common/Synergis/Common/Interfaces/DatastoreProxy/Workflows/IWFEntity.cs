using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows
{
    /// <summary>Entities by guid, as the Directory's entity manager hands them out.</summary>
    public interface IWFEntity
    {
        T GetEntity<T>(Guid entityId) where T : class, IBOEntity;
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    /// <summary>The entity manager is the Directory's entity workflow.</summary>
    public partial interface IEntityManager : Workflows.IWFEntity
    {
    }
}
