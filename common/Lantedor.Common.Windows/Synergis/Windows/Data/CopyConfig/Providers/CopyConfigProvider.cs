// Written from its callers in 054 and 039 (the copy configuration providers of cameras, cardholders and credentials).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Synergis.Windows.Data.CopyConfig.Providers
{
    /// <summary>Copies the configuration of one entity onto others of the types the provider names.</summary>
    public abstract class CopyConfigProvider
    {
        /// <summary>True when synchronized entities (from another system) may be copied to; false by default.</summary>
        public virtual bool AllowsSynchronizedEntities
        {
            get { return false; }
        }

        /// <summary>The entity types (and subtypes) a configuration may be copied to.</summary>
        public EntityTypeCollection DestinationTypes { get; protected set; }

        /// <summary>The entities never offered as destinations.</summary>
        public IList<Guid> DestinationExcludeEntities { get; protected set; } = new List<Guid>();

        /// <summary>The entities a copy to the given ones reaches (their members); none beside them by default.</summary>
        protected virtual IList<Guid> GetChildren(IDatastoreProxy proxy, IList<Guid> entities)
        {
            return new List<Guid>();
        }

        /// <summary>The entity types (and subtypes) a configuration may be copied from (054's cameras).</summary>
        public EntityTypeCollection SourceType { get; protected set; }

        /// <summary>The subtypes of the source's entity type a configuration may be copied from.</summary>
        public IList<byte> SourceSubType { get; protected set; }

        /// <summary>The subtypes of the destinations' entity type a configuration may be copied to.</summary>
        public IList<byte> DestinationSubType { get; protected set; }

        /// <summary>The entities by their type (039's cardholder provider); those the Directory does not know are left out.</summary>
        protected static Dictionary<Lantedor.Synergis.Common.Enumerations.EntityType, List<Guid>> GroupByEntityType(IDatastoreProxy proxy, IList<Guid> entities)
        {
            var groups = new Dictionary<Lantedor.Synergis.Common.Enumerations.EntityType, List<Guid>>();
            foreach (Guid guid in entities)
            {
                var entity = proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity>(guid);
                if (entity == null)
                    continue;
                List<Guid> group;
                if (!groups.TryGetValue(entity.Type, out group))
                    groups[entity.Type] = group = new List<Guid>();
                group.Add(guid);
            }
            return groups;
        }
    }
}
