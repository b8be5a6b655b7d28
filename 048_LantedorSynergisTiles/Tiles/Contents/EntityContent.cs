// Written from its callers in 048 (TileLayout) and the contents of 039 and 054 that derive from it.
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>A content that shows one entity; it needs the entity loaded ahead.</summary>
    public abstract class EntityContent : TileContent, IEntityContent
    {
        private Guid m_entityGuid;

        /// <summary>The entity shown; a change calls OnEntityGuidChanged.</summary>
        public Guid EntityGuid
        {
            get { return m_entityGuid; }
            set
            {
                if (m_entityGuid != value)
                {
                    m_entityGuid = value;
                    OnEntityGuidChanged();
                }
            }
        }

        public override ICollection<PrefetchQueryData> Prefetch()
        {
            return new List<PrefetchQueryData> { new PrefetchQueryData(EntityGuid, ValidFlags.Entity) };
        }

        /// <summary>Called when another entity is shown.</summary>
        protected virtual void OnEntityGuidChanged()
        {
        }

        protected override void CloneCore(IContent clone)
        {
            base.CloneCore(clone);
            var content = clone as EntityContent;
            if (content != null)
            {
                content.EntityGuid = EntityGuid;
            }
        }
    }
}
