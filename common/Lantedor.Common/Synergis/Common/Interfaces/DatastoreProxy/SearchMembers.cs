// Members of the directory interfaces that 049's entity search and report filters call, written from those callers.
using System;
using System.Collections.Generic;
using Lantedor.Directory.Proxy;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public partial interface IDatastoreProxy
    {
        /// <summary>The visitors known to the Directory; null when the system has no visitor management.</summary>
        IVisitorManager VisitorManager { get; }

        /// <summary>The inputs, outputs and readers the access-control units have (040's IO configuration report); null when no role answers for them.</summary>
        IIOConfigurationManager IOConfigurationManager { get; }
    }

    public partial interface IEntityManager
    {
        /// <summary>Raised for every query started by <see cref="BeginEntityQuery(Lantedor.Sentinel.Common.DataSet.EntityQuery.EntityQuery)"/>, with the id it returned.</summary>
        event EventHandler<EntityQueryCompletedEventArgs> EntityQueryCompleted;

        /// <summary>Starts the query and returns its id; the ids found come by <see cref="EntityQueryCompleted"/>.</summary>
        int BeginEntityQuery(Lantedor.Sentinel.Common.DataSet.EntityQuery.EntityQuery query);

        /// <summary>Runs the query and waits for it, so that the entities it asks for are in the cache.</summary>
        void EntityQuery(Lantedor.Sentinel.Common.DataSet.EntityQuery.EntityQuery query);

        /// <summary>Runs the query and waits for it: the ids found and their count; false, with the error, when it fails.</summary>
        bool EntityQuery(Lantedor.Sentinel.Common.DataSet.EntityQuery.EntityQuery query, ref List<Guid> results, ref SystemError error, ref int count);
    }

    public partial interface ISecurityManager
    {
        /// <summary>True when the logged-on user may see entities of this type.</summary>
        bool IsEntityTypeDisplayed(EntityType entityType);
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public partial interface IBOEntity
    {
        string Description { get; set; }

        DateTime CreationTime { get; }

        /// <summary>The roles that own the entity.</summary>
        IEntityOwners Owners { get; }

        /// <summary>The entity's value of the custom field, or null when it has none.</summary>
        object GetCustomFieldValue(Guid customFieldGuid);

        /// <summary>Sets the entity's value of the custom field (null clears it), written by the next update.</summary>
        void SetCustomFieldValue(Guid customFieldGuid, object value);
    }

    public partial interface IBOUser
    {
        /// <summary>True when the user may read the entity (it is in one of the user's partitions).</summary>
        bool HasAccess(Guid entityGuid);
    }

    public partial interface IBOSystemConfiguration
    {
        /// <summary>The custom fields defined on the system.</summary>
        IList<ICustomField> CustomFields { get; }

        /// <summary>The custom event with this (negative) event type, or null.</summary>
        ICustomEvent GetCustomEvent(int eventType);
        /// <summary>The custom events defined on the system (054's motion zones raise them).</summary>
        IEnumerable<ICustomEvent> CustomEvents { get; }
    }

    /// <summary>An event type defined by the users of a system; custom event types are negative.</summary>
    public interface ICustomEvent
    {
        string EventName { get; }
        /// <summary>The event type the custom event is raised as.</summary>
        int EventID { get; }

        // Read by 039's I/O zone tab (the custom events an I/O zone may raise, by their full name).
        /// <summary>The kind of entity the event is raised on.</summary>
        Lantedor.Synergis.Common.Enumerations.EntityType SupportedEntityType { get; }
        /// <summary>The name the event is listed by (its name and the kind of entity it is raised on).</summary>
        string FullEventName { get; }
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    /// <summary>The ids found by an entity query started with BeginEntityQuery.</summary>
    public class EntityQueryCompletedEventArgs : System.EventArgs
    {
        public EntityQueryCompletedEventArgs(int uniqueId, IEnumerable<Guid> result)
        {
            UniqueId = uniqueId;
            Result = new List<Guid>(result ?? new Guid[0]);
        }

        /// <summary>The id BeginEntityQuery returned for the query.</summary>
        public int UniqueId { get; private set; }

        public List<Guid> Result { get; private set; }

        // Read by 040's reports: how the query ended.
        public bool Success { get; set; } = true;

        public SystemError Error { get; set; }

        /// <summary>The number of entities found (all a count-only query gives).</summary>
        public int Count => Result == null ? 0 : Result.Count;
    }

    /// <summary>Raised with the query of a search before it is sent, so that it can still be changed.</summary>
    public class BeforeQueryLaunchedEventArgs : System.EventArgs
    {
        public BeforeQueryLaunchedEventArgs(EntityPageQuery query)
        {
            Query = query;
        }

        public EntityPageQuery Query { get; private set; }
    }
}

namespace Lantedor.Directory.Proxy
{
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

    /// <summary>The visitors of the system.</summary>
    public interface IVisitorManager
    {
        /// <summary>The visitor, or null.</summary>
        IVisitorInfo GetVisitor(Guid visitorGuid);

        // Called by 040's visitor reports.
        /// <summary>The visitor as last read, without asking the Directory; null when it was not read yet.</summary>
        IVisitorInfo GetCachedVisitor(Guid visitorGuid);

        /// <summary>Starts a visitor query and returns its cookie; the visitors found come by VisitorQueryCompleted.</summary>
        int BeginVisitorQuery(Lantedor.Sentinel.Common.DataSet.EntityQuery.VisitorPageQuery query);

        event EventHandler<Lantedor.Sentinel.Common.Interfaces.DatastoreProxy.EventArgs.VisitorQueryCompletedEventArgs> VisitorQueryCompleted;
    }
}

namespace Lantedor.Directory.Proxy.Helpers
{
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

    /// <summary>Loads many entities in one query before they are read one by one.</summary>
    public static class PrefetchHelper
    {
        /// <summary>Loads the base data of the entities.</summary>
        public static void PrefetchEntitiesStandard(this IDatastoreProxy proxy, IEnumerable<Guid> entities)
        {
            PrefetchEntitiesStandard(proxy, entities, ValidFlags.Base);
        }

        /// <summary>Loads the data groups of the entities that are not known yet or lack them; the types are found by the Directory.</summary>
        public static void PrefetchEntitiesStandard(this IDatastoreProxy proxy, IEnumerable<Guid> entities, ValidFlags pref)
        {
            PrefetchEntitiesStandard(proxy, entities, EntityType.None, pref);
        }

        /// <summary>Loads the base data of entities of that type (040's reports).</summary>
        public static void PrefetchEntitiesStandard(this IDatastoreProxy proxy, IEnumerable<Guid> entities, EntityType type)
        {
            PrefetchEntitiesStandard(proxy, entities, type, ValidFlags.Base);
        }

        /// <summary>Loads the data groups of entities of that type, in the order the Directory sorts them (040's reports).</summary>
        public static void PrefetchEntitiesStandard(this IDatastoreProxy proxy, IEnumerable<Guid> entities, EntityType type, ValidFlags pref, SortingOption sorting)
        {
            PrefetchEntitiesStandard(proxy, entities, type, pref);
        }

        /// <summary>Loads the data groups of entities of that type (EntityType.None: the Directory finds the types).</summary>
        public static void PrefetchEntitiesStandard(this IDatastoreProxy proxy, IEnumerable<Guid> entities, EntityType type, ValidFlags pref)
        {
            if (proxy == null || entities == null)
            {
                return;
            }

            var query = new EntityGuidQuery();
            foreach (Guid entity in entities)
            {
                query.AddQuery(entity, type, pref);
            }

            if (query.Entries.Count > 0)
            {
                proxy.EntityManager.ExecuteEntityQuery(query);
            }
        }

        /// <summary>Loads the data groups of one entity (054's tile loads a camera's owner).</summary>
        public static void PrefetchEntitiesStandard(this IDatastoreProxy proxy, Guid entity, ValidFlags pref)
        {
            PrefetchEntitiesStandard(proxy, new[] { entity }, pref);
        }
    }
}

namespace Lantedor.Synergis.Common
{
    public static partial class Guids
    {
        /// <summary>True for the ids the platform reserves for its own default entities.</summary>
        public static bool IsDefaultSystemGuid(Guid guid)
        {
            return GuidExtensions.IsDefaultSystemGuid(guid);
        }
    }

    /// <summary>A user's search preferences: how names are matched and how many entities a page shows.</summary>
    public class SearchParameters
    {
        public const int DefaultPageSize = 100;

        public SearchParameters()
        {
            SearchMode = StringSearchMode.Contains;
            PageSize = DefaultPageSize;
        }

        public StringSearchMode SearchMode { get; set; }

        public int PageSize { get; set; }
    }
}
