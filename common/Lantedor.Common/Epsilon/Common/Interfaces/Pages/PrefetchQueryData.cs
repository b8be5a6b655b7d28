// Written from its callers in 048, 039 and 054: an entity a page's contents will need, loaded ahead in one query.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.Common.Interfaces.Pages
{
    /// <summary>An entity to load before a page shows, and the parts of it to load.</summary>
    public class PrefetchQueryData
    {
        public PrefetchQueryData(Guid entity, ValidFlags propertyFilter)
        {
            Entity = entity;
            Flags = propertyFilter;
        }

        public Guid Entity { get; private set; }

        /// <summary>The entity, under the name the map library reads.</summary>
        public Guid Guid { get { return Entity; } }

        public ValidFlags Flags { get; private set; }
    }
}
