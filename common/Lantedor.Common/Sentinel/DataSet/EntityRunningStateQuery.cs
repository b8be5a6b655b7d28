// Written from its callers in 049 (EntityBrowserLoggedOnUsersView).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    /// <summary>
    /// The entities of the given types that are in one of the given running states; applications
    /// can further be limited to some application types.
    /// </summary>
    public class EntityRunningStateQuery : EntityQuery
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityRunningStateQuery"/> class.
        /// </summary>
        public EntityRunningStateQuery()
        {
            RunningStates = new Collection<RunningState>();
            ApplicationTypesFilter = new Collection<ApplicationType>();
        }

        /// <summary>Gets the types of the entities searched.</summary>
        public Collection<EntityType> EntityTypes { get; set; } = new Collection<EntityType>();

        /// <summary>Gets or sets the running states searched.</summary>
        public Collection<RunningState> RunningStates { get; set; }

        /// <summary>Gets or sets the application types the applications are limited to; empty for all.</summary>
        public Collection<ApplicationType> ApplicationTypesFilter { get; set; }

        // Set by 039's unit status page.
        /// <summary>The entities searched (the units of an area or role); empty for any.</summary>
        public Collection<Guid> IncludedEntities { get; set; } = new Collection<Guid>();

        /// <summary>The most entities the Directory answers with.</summary>
        public int MaxResultsCount { get; set; } = int.MaxValue;
    }
}
