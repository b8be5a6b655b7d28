using System;
using System.Collections.Generic;
using Lantedor.Epsilon.ModuleAccessControl.Sharing;
using Lantedor.Platform.Common.Interfaces;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.CopyConfig.Providers;


namespace Lantedor.Epsilon.ModuleAccessControl.CopyConfig.Providers
{
    using System;
    using System.Collections.Generic;
    using Lantedor.Diagnostics.Logging;
    using Lantedor.Epsilon.ModuleAccessControl.Sharing;
    using Lantedor.Sentinel.Common.DataSet.EntityQuery;
    using Lantedor.Sentinel.Common.Interfaces.ReportQuery.RuntimeFields;
    using Lantedor.Sentinel.Common.Query;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Report;
    using Lantedor.Synergis.Windows.Data.CopyConfig.Providers;

    /// <summary>
    /// Copy configuration provider for cardholders and cardholder groups.
    /// </summary>
    [CopyConfigProvider(EntityType.Cardholder)]
    public sealed class CopyConfigCardholderProvider : CopyConfigMultipleDestinationProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CopyConfigCardholderProvider"/> class.
        /// </summary>
        public CopyConfigCardholderProvider()
            : base(new EntityTypeCollection
            {
                { EntityType.Cardholder, new byte[] { } },
                { EntityType.CardholderGroup, new byte[] { } }
            })
        {
            // Assigning an excluded list here hides the AllCardholders entity from the destination
            // list.
            DestinationExcludeEntities = new List<Guid>
            {
                Guids.AllCardholders // This default entity shouldn't be listed (like Everyone group).
            };
        }

        /// <summary>
        /// Indicates whether this copy provider allows synchronized entities.
        /// </summary>
        public override bool AllowsSynchronizedEntities
        {
            // Returning true allows synchronized cardholders and groups to be copied.
            get { return true; }
        }

        /// <summary>
        /// Gets the children of a list of entities.
        /// </summary>
        /// <param name="proxy">the query engine to use.</param>
        /// <param name="entities">the entities.</param>
        /// <returns>the children.</returns>
        protected override IList<Guid> GetChildren(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy, IList<Guid> entities)
        {
            return CollectChildren(proxy, entities, new HashSet<Guid>());
        }

        /// <summary>
        /// Gets the children of a list of entities, reading each cardholder group's members only once.
        /// </summary>
        private IList<Guid> CollectChildren(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy, IList<Guid> entities, HashSet<Guid> visitedGroups)
        {
            // Group entities by their type.
            Dictionary<EntityType, List<Guid>> queryAllEntities = GroupByEntityType(proxy, entities);
            var children = new List<Guid>();

            foreach (KeyValuePair<EntityType, List<Guid>> item in queryAllEntities)
            {
                switch (item.Key)
                {
                    case EntityType.Cardholder:
                        // Plain cardholders are their own children and are added as they are.
                        children.AddRange(item.Value);
                        break;
                    case EntityType.CardholderGroup:
                        var entityGuidQuery = new EntityGuidQuery();

                        foreach (var entity in item.Value)
                        {
                            // All groups are queued into one query so that they load in a single
                            // request before their Children are read.
                            entityGuidQuery.AddQuery(entity, EntityType.CardholderGroup, ValidFlags.Parent | ValidFlags.Child);
                        }

                        proxy.EntityManager.EntityQuery(entityGuidQuery);

                        var allMembers = new List<Guid>();
                        foreach (var cardholderGroupGuid in item.Value)
                        {
                            var cardholderGroup = proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCardholderGroup>(cardholderGroupGuid);

                            if (cardholderGroup != null && visitedGroups.Add(cardholderGroupGuid))
                            {
                                foreach (var cardholderOrCardholderGroupGuid in cardholderGroup.Children)
                                {
                                    // A member shared by several groups is added to the next level
                                    // only once, but duplicates across levels and cards are not
                                    // removed.
                                    if (!allMembers.Contains(cardholderOrCardholderGroupGuid))
                                    {
                                        allMembers.Add(cardholderOrCardholderGroupGuid);
                                    }
                                }
                            }
                        }
                        IList<Guid> recursiveChildren = null;
                        try
                        {
                            // Nested groups are walked by recursion. Groups already visited are
                            // skipped, so a group cycle ends; in .NET a StackOverflowException cannot be
                            // caught, so the catch below does not stop that case.
                            recursiveChildren = CollectChildren(proxy, allMembers, visitedGroups);
                        }
                        catch (StackOverflowException ex)
                        {
                            var logger = GlobalLogManager.CreateInstanceLogger(this);
                            logger?.TraceError(ex);
                        }
                        finally
                        {
                            // This runs even when the recursion threw, and adds the result only
                            // when one was produced.
                            if (recursiveChildren != null)
                            {
                                children.AddRange(recursiveChildren);
                            }
                        }
                        break;
                    case EntityType.CardholderEntity:
                        // Entities of this type are passed through as they are, like cardholders.
                        children.AddRange(item.Value);
                        break;

                }
            }
            return children;
        }
    }

    /// <summary>
    /// Copy configuration provider for credentials.
    /// </summary>
    [CopyConfigProvider(EntityType.Credential)]
    public sealed class CopyConfigCredentialProvider : CopyConfigProvider
    {
        /// <summary>
        /// Indicates whether this copy provider allows synchronized entities.
        /// </summary>
        public override bool AllowsSynchronizedEntities
        {
            // Returning true lets synchronized credentials be copied.
            get { return true; }
        }
    }
}
