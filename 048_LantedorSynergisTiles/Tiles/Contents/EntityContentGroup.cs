// Written from its callers in 048 (TileLayout) and the content builders of 039, 043 and 054.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>The contents built for one entity, shown together in a tile.</summary>
    public class EntityContentGroup : TileContentGroup, IEntityContentGroup
    {
        private readonly FieldsCollection m_data;

        public EntityContentGroup(Guid entityGuid, IEnumerable<ITileContent> contents)
            : base(contents)
        {
            EntityGuid = entityGuid;
            m_data = new FieldsCollection();
        }

        /// <summary>A group for one entity, set by the derived content.</summary>
        protected EntityContentGroup()
            : this(new FieldsCollection())
        {
        }

        /// <summary>A group built from the fields of an event or an entity.</summary>
        protected EntityContentGroup(FieldsCollection data)
        {
            m_data = data ?? new FieldsCollection();
        }

        public Guid EntityGuid { get; protected set; }

        /// <summary>Sets a field of the content's data, read by what the content is built from again.</summary>
        protected void EnsureFieldValue(string name, object value)
        {
            m_data.SetValue(name, value);
        }
    }
}
