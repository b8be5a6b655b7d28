using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    /// <summary>A request for entities to load into the proxy's cache (the query 039's callers name by its interface).</summary>
    public abstract class EntityQuery : Lantedor.Sentinel.Common.Interfaces.ReportQuery.IEntityQuery
    {
    }

    /// <summary>Entities asked by id, each with its type and the data groups to load.</summary>
    public class EntityGuidQuery : EntityQuery
    {
        private readonly EntryList m_entries = new EntryList();

        public IList<Entry> Entries { get { return m_entries; } }

        /// <summary>The entities asked for (the same list as Entries).</summary>
        public EntryList QueryData { get { return m_entries; } }

        /// <summary>The entries, looked up by entity (040's merge methods ask whether an entity is asked already).</summary>
        public class EntryList : List<Entry>
        {
            public bool ContainsKey(Guid entityGuid)
            {
                return Exists(e => e.EntityGuid == entityGuid);
            }

            /// <summary>Adds the entry of an entity (054's and 039's callers key it by the entity's id).</summary>
            public void Add(Guid entityGuid, Entry entry)
            {
                Add(entry);
            }
        }

        /// <summary>Adds an entity; asking again for one already listed widens its data groups.</summary>
        public void AddQuery(Guid entityGuid, EntityType entityType)
        {
            AddQuery(entityGuid, entityType, ValidFlags.Entity);
        }

        public void AddQuery(Guid entityGuid, EntityType entityType, ValidFlags flags)
        {
            var existing = m_entries.Find(e => e.EntityGuid == entityGuid);
            if (existing != null)
                existing.Flags |= flags;
            else
                m_entries.Add(new Entry { EntityGuid = entityGuid, EntityType = entityType, Flags = flags });
        }

        /// <summary>Adds an entity of a type the Directory finds (EntityType.None), for its base data (054's tailing panel).</summary>
        public void AddQuery(Guid entityGuid)
        {
            AddQuery(entityGuid, EntityType.None);
        }

        public class Entry
        {
            public Guid EntityGuid { get; set; }
            public EntityType EntityType { get; set; }
            public ValidFlags Flags { get; set; }
        }
    }
}
