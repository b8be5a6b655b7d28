// Written from its callers (040's reports and merge methods read entities with a second argument saying whether the
// Directory is asked for one it has not sent yet; every entity of this proxy is read from the Directory).
using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public static class EntityManagerExtensions
    {
        public static T GetEntity<T>(this IEntityManager entityManager, Guid entityGuid, bool queryIfNotLoaded) where T : class, IBOEntity
        {
            return entityManager.GetEntity<T>(entityGuid);
        }

        /// <summary>As 054 calls it, with the entity's type and no validity flags asked.</summary>
        public static T GetEntity<T>(this IEntityManager entityManager, Guid entityGuid, EntityType type) where T : class, IBOEntity
        {
            return entityManager.GetEntity<T>(entityGuid, type, ValidFlags.None);
        }
    }
}
