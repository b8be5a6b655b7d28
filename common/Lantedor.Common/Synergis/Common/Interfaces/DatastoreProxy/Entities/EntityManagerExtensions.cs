// Written from its callers (040's reports and merge methods read entities with a second argument saying whether the
// Directory is asked for one it has not sent yet; every entity of this proxy is read from the Directory).
using System;
using System.Linq;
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

        /// <summary>The entity of the type that users call by that number (its logical id: keyboards name monitors,
        /// cameras, alarms and macros so); null when none of the type has it.</summary>
        public static T GetEntity<T>(this IEntityManager entityManager, int logicalId, EntityType type) where T : class, IBOEntity
        {
            return entityManager.GetEntityList(type).Select(g => entityManager.GetEntity<T>(g)).FirstOrDefault(e => e != null && e.LogicalID == logicalId);
        }

        /// <summary>As above; every entity of this proxy is read from the Directory.</summary>
        public static T GetEntity<T>(this IEntityManager entityManager, int logicalId, EntityType type, bool queryIfNotLoaded) where T : class, IBOEntity
        {
            return entityManager.GetEntity<T>(logicalId, type);
        }

        /// <summary>The entity that users call by that number when the caller names no type (054's matrix and keyboard
        /// commands check the type of what comes back): the first type, in EntityType's order, that has an entity with
        /// that logical id; null when none has.</summary>
        public static T GetEntity<T>(this IEntityManager entityManager, int logicalId) where T : class, IBOEntity
        {
            return Enum.GetValues(typeof(EntityType)).Cast<EntityType>().Distinct().Select(t => entityManager.GetEntity<T>(logicalId, t)).FirstOrDefault(e => e != null);
        }

        /// <summary>As above; every entity of this proxy is read from the Directory.</summary>
        public static T GetEntity<T>(this IEntityManager entityManager, int logicalId, bool queryIfNotLoaded) where T : class, IBOEntity
        {
            return entityManager.GetEntity<T>(logicalId);
        }
    }
}
