// Written from its callers in 049 (EntityBrowserLoggedOnUsersView).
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
        public List<EntityType> EntityTypes { get; } = new List<EntityType>();

        /// <summary>Gets or sets the running states searched.</summary>
        public Collection<RunningState> RunningStates { get; set; }

        /// <summary>Gets or sets the application types the applications are limited to; empty for all.</summary>
        public Collection<ApplicationType> ApplicationTypesFilter { get; set; }
    }
}
