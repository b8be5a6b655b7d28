// Written from its callers in 048 (TileLayout) and the contents of 039 and 054 that derive from it.
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>A content that shows one entity; it needs the entity loaded ahead. 054's analog monitor content
    /// holds a plain one as its empty sub-content.</summary>
    public class EntityContent : TileContent, IEntityContent
    {
        private Guid m_entityGuid;

        /// <summary>The fields the content was built from (a workspace content reader's), or null.</summary>
        private Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection m_fields;

        public EntityContent()
        {
        }

        /// <summary>A content built from the fields of a report row or a saved content (054's video contents).</summary>
        protected EntityContent(Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection data)
        {
            m_fields = data;
        }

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

        /// <summary>Takes the name of the entity the field of this name holds (in the fields the content was built
        /// from; the entity shown when it has none) as the title.</summary>
        protected void ExtractGenericTitle(string fieldName)
        {
            var entityGuid = m_fields != null && m_fields.Contains(fieldName) ? m_fields.GetValueOrDefault<Guid>(fieldName) : EntityGuid;
            ExtractGenericTitle(entityGuid);
        }

        /// <summary>Takes the name of the entity as the title; the title stays without a Directory or entity.</summary>
        protected void ExtractGenericTitle(Guid entityGuid)
        {
            var proxy = (Workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)?.Proxy;
            var entity = proxy != null && proxy.EntityManager != null && entityGuid != Guid.Empty ? proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity>(entityGuid) : null;
            if (entity != null)
            {
                Title = entity.Name;
                FullPathTitle = entity.Name;
            }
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

        /// <summary>Sets a field of the content's data (039's asset and cardholder contents keep their entity there), making the data when the content has none.</summary>
        protected void EnsureFieldValue(string name, object value)
        {
            if (m_fields == null)
                m_fields = new Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection();
            m_fields.SetValue(name, value);
        }

        /// <summary>True when the fields the content was built from (or given) hold a value of this name (039's asset
        /// viewer reads the asset's id so).</summary>
        public override bool Contains(string name)
        {
            return m_fields != null && m_fields.Contains(name);
        }

        /// <summary>The value of the content's field of this name, or null.</summary>
        public override object this[string name]
        {
            get { return m_fields != null ? m_fields.GetValueOrDefault<object>(name) : null; }
        }
    }
}
