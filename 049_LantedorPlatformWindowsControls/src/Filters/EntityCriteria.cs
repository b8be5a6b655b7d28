namespace Lantedor.Platform.Windows.Controls.Filters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml.Serialization;
    using Lantedor.Directory.Proxy;
    using Lantedor.Directory.Proxy.Helpers;
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Windows.Data.Criterias;

    /// <summary>
    /// Criteria for filtering for entities
    /// </summary>
    [XmlRoot]
    public class EntityCriteria : Criteria, IEquatable<EntityCriteria>
    {
        /// <summary>
        /// Gets or sets the guids of the entities excluded by this criteria
        /// </summary>
        [XmlElement]
        public List<Guid> ExcludedEntities { get; set; }

        /// <summary>
        /// Gets or sets the guid for the entity this criteria is filtering on
        /// </summary>
        [XmlElement]
        public List<Guid> IncludedEntities { get; set; }

        /// <summary>
        /// Gets or sets whether or not this criteria contains entities which can be a parent of any other type of entities
        /// </summary>
        [XmlAttribute]
        public bool RequiresExpansion { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityCriteria"/> class.
        /// </summary>
        public EntityCriteria()
        {
            this.IncludedEntities = new List<Guid>();
            this.ExcludedEntities = new List<Guid>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityCriteria"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public EntityCriteria(EntityCriteria value)
        {
            // The lists are copied from the source, so adding or removing a guid on
            // either criteria does not affect the other.
            this.IncludedEntities = value.IncludedEntities == null ? null : new List<Guid>(value.IncludedEntities);
            this.ExcludedEntities = value.ExcludedEntities == null ? null : new List<Guid>(value.ExcludedEntities);
            this.RequiresExpansion = value.RequiresExpansion;
        }

        /// <summary>
        /// Builds and returns a criteria summary depending on the matching criteria.
        /// </summary>
        /// <param name="proxy">Datastore SDK proxy interface</param>
        /// <param name="entities">A list of entity keys</param>
        /// <returns>A CriteriaSummary containing a summarized representation of the criteria.</returns>
        public static CriteriaSummary BuildSummaryFromEntities(IDatastoreProxy proxy, IList<Guid> entities)
        {
            List<string> resourcesNameList = new List<string>();
            List<string> chunks = new List<string>();

            // count starts at 1 and stops at the fifth entity. Guids that resolve to no entity or
            // visitor still use up a slot, so fewer than five names can appear.
            int count = 1;

            // Prefetching all guids up front is meant to let each GetEntity call below be served
            // from data already fetched.
            PrefetchHelper.PrefetchEntitiesStandard(proxy, entities, ValidFlags.Entity | ValidFlags.ParentGuid);
            foreach (Guid entity in entities)
            {
                IBOEntity item = proxy.EntityManager.GetEntity<IBOEntity>(entity);
                if (item != null)
                {
                    resourcesNameList.Add(item.Name);
                }
                else if (proxy.VisitorManager != null)
                {
                    IVisitorInfo visitor = proxy.VisitorManager.GetVisitor(entity);
                    if (visitor != null)
                    {
                        resourcesNameList.Add(visitor.Name);
                    }
                }

                if (count == 5)
                {
                    break;
                }

                count++;
            }

            // Sort resources latest so that " ... " shows after all the resource, not in the middle of a resource group.
            resourcesNameList.Sort();

            // Add last chunk off resources
            if (entities.Count - count > 0)
            {
                resourcesNameList.Add("...");
            }

            StringBuilder sb = new StringBuilder();

            // Chunk them by max 100 chars per line
            foreach (string name in resourcesNameList)
            {
                // A line is flushed before a name that would push it past 100 characters. A single
                // name longer than 100 characters still lands whole on its own line.
                if (sb.Length + name.Length > 100)
                {
                    chunks.Add(sb.ToString());
                    sb.Clear();
                }

                sb.AppendFormat("{0}, ", name);
            }

            // Remove the trailing ", " if there is one
            if (sb.Length > 2)
            {
                sb = sb.Remove(sb.Length - 2, 2);
            }

            // The last line is always added, so an empty entity list gives a summary with one
            // empty line.
            chunks.Add(sb.ToString());

            CriteriaSummary criteriaSummary = new CriteriaSummary();

            foreach (string resource in chunks)
            {
                criteriaSummary.Add(null, resource);
            }

            return criteriaSummary;
        }

        /// <summary>
        /// Initialize each member of the criteria from the value in <see cref="FieldsCollection"/> using name and valueS
        /// </summary>
        /// <param name="proxy">Datastore SDK proxy interface</param>
        /// <param name="fieldName">Name of the field</param>
        /// <param name="value">Value of the field</param>
        /// <param name="fields">Collection of field to use to create get member's display text</param>
        public override void InitializeFromFields(IDatastoreProxy proxy, string fieldName, object value, FieldsCollection fields)
        {
            base.InitializeFromFields(proxy, fieldName, value, fields);

            if (value is Guid)
            {
                Guid guid = (Guid)value;

                IBOEntity entity = proxy.EntityManager.GetEntity<IBOEntity>(guid);
                if (entity != null)
                {
                    if (this.IncludedEntities != null)
                    {
                        this.IncludedEntities.Add(guid);
                        // RequiresExpansion stays set once any initialized entity is of a
                        // hierarchical type.
                        this.RequiresExpansion = this.RequiresExpansion || GlobalTypes.HierarchichalEntityTypes.Contains(entity.Type);
                    }
                }
            }
        }

        #region IEquatable<EntityCriteria>

        /// <summary>
        /// IEquatable<EntityCriteria> method implementation
        /// </summary>
        /// <param name="other">The EntityCriteria to compare</param>
        /// <returns>A boolean that indicates whether this is or is not the same as the EntityCriteria passed as parameter</returns>
        public bool Equals(EntityCriteria other)
        {
            if (other != null)
            {
                // Lists are compared by count and membership, ignoring order. Duplicates can make
                // two different lists compare equal, and a null list throws.
                if (this.RequiresExpansion == other.RequiresExpansion && this.IncludedEntities.Count == other.IncludedEntities.Count && this.ExcludedEntities.Count == other.ExcludedEntities.Count)
                {
                    if (this.IncludedEntities.All(entityGuid => other.IncludedEntities.Contains(entityGuid))
                        && this.ExcludedEntities.All(entityGuid => other.ExcludedEntities.Contains(entityGuid)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Builds and returns a criteria summary depending on the contained entities.
        /// </summary>
        /// <param name="proxy">Datastore SDK proxy interface</param>
        /// <returns>A CriteriaSummary containing a summarized representation of the criteria.</returns>
        public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            // A summary of names is built only when there are no exclusions; otherwise the base
            // summary is used.
            if (this.IncludedEntities != null && (this.ExcludedEntities == null || this.ExcludedEntities.Count == 0))
            {
                CriteriaSummary summary = BuildSummaryFromEntities(proxy, this.IncludedEntities);
                if (summary != null)
                {
                    return summary;
                }
            }

            return base.GetSummary(proxy);
        }
        #endregion
    }
}
