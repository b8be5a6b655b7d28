// Written from its callers in 048 (TileLayout) and the content builders and groups of 039, 043 and 054 (a sequence,
// a door, an area: built from an entity's id or from the fields of an event).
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
        public EntityContentGroup(Guid entityGuid, IEnumerable<ITileContent> contents)
            : base(contents)
        {
            EntityGuid = entityGuid;
        }

        /// <summary>An empty group, which the derived group fills once it knows its entity.</summary>
        protected EntityContentGroup()
        {
        }

        /// <summary>An empty group built from the fields of an event, which the derived group reads its entity from.</summary>
        protected EntityContentGroup(FieldsCollection data)
        {
            Fields = data;
        }

        public Guid EntityGuid { get; protected set; }

        /// <summary>The fields the group was built from, or null.</summary>
        public FieldsCollection Fields { get; private set; }

        /// <summary>Sets a field of the group's data (043's area content keeps its area id there), making the data when the group has none.</summary>
        protected void EnsureFieldValue(string name, object value)
        {
            if (Fields == null)
                Fields = new FieldsCollection();
            Fields.SetValue(name, value);
        }

        /// <summary>The fields the group was built from, under the name 039's asset event content reads them by.</summary>
        public FieldsCollection Data
        {
            get { return Fields; }
        }

        /// <summary>True when the fields the group was built from (or given) hold a value of this name.</summary>
        public override bool Contains(string name)
        {
            return Fields != null && Fields.Contains(name);
        }

        /// <summary>The value of the group's field of this name, or null.</summary>
        public override object this[string name]
        {
            get { return Fields != null ? Fields.GetValueOrDefault<object>(name) : null; }
        }
    }
}
