// Written from its callers (040's reports and merge methods read entities with a second argument saying whether the
// Directory is asked for one it has not sent yet; every entity of this proxy is read from the Directory).
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Config;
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

        /// <summary>The entities of the given types under the roots (054's video permission grant: the cameras of the
        /// areas and units picked), each once, found down the entities' children; the excluded ones and what stands
        /// under them are skipped.</summary>
        public static IList<Guid> ExpandHierarchy(this IEntityManager entityManager, IList<Guid> roots, IList<Guid> excluded, EntityTypeCollection types)
        {
            var found = new List<Guid>();
            var seen = new HashSet<Guid>(excluded);
            var pending = new Queue<Guid>(roots);
            while (pending.Count > 0)
            {
                Guid id = pending.Dequeue();
                if (!seen.Add(id))
                    continue;
                var entity = entityManager.GetEntity<IBOEntity>(id);
                if (entity == null)
                    continue;
                if (types.Contains(entity.Type))
                    found.Add(id);
                foreach (Guid child in entity.Children ?? new List<Guid>())
                    pending.Enqueue(child);
            }
            return found;
        }

        /// <summary>As 039 and 054 call it, with a flag after the type; what the flag asks is not in the checkout, and
        /// every entity this proxy creates is new and written by the next update.</summary>
        public static T CreateEntity<T>(this IEntityManager entityManager, EntityType type, bool flag) where T : class, IBOEntity
        {
            return entityManager.CreateEntity<T>(type);
        }
    }
}
