// Written from its callers in 039 (the cardholder and cardholder group drill-downs list the groups an entity is in).
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public static class EntityParentsExtensions
    {
        /// <summary>Adds the entity's parents to the list (each once): every ancestor when recursive, else its direct parents only.</summary>
        public static void GetAllParents(this IBOEntity entity, ref List<Guid> parents, bool recursive)
        {
            if (recursive)
            {
                entity.GetAllParents(ref parents);
                return;
            }

            foreach (Guid parent in entity.Parents)
            {
                if (!parents.Contains(parent))
                    parents.Add(parent);
            }
        }
    }
}
