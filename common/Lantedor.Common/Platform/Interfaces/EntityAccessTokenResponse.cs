using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims
{
    /// <summary>The tokens a directory issued for entities, one result an entity.</summary>
    public class EntityAccessTokenResponse
    {
        public EntityAccessTokenResponse(IEnumerable<EntityAccessTokenResult> results)
        {
            Results = results.ToList();
        }

        public IList<EntityAccessTokenResult> Results { get; private set; }

        /// <summary>The result for the entity; null when the directory gave none.</summary>
        public EntityAccessTokenResult GetResult(Guid entityId)
        {
            return Results.FirstOrDefault(r => r.EntityId == entityId);
        }
    }
}
