using System;

// Written from its callers (the system-status providers of 039, 043 and 054 set their filter's start): which entity
// the page lists the entities under, and in which state.
namespace Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data
{
    public class SystemStatusFilter
    {
        /// <summary>The entity (an area) whose entities are listed; Guid.Empty for all.</summary>
        public Guid FilterEntity { get; set; }

        public bool IsHierarchicalFilteringSupported { get; set; }

        /// <summary>True to list the entities of the filter entity's sub-areas too.</summary>
        public bool IncludeHierarchicalChildrenRecursive { get; set; }

        public StatusFilter RunningStates { get; set; }

        /// <summary>True when the page offers its camera commands on the entities listed (the camera provider's).</summary>
        public bool IsSupportCamerasEnabled { get; set; }

        // Set by 039's unit status page.
        /// <summary>The entity types each view of the page's entity selector lists.</summary>
        public System.Collections.Generic.Dictionary<SystemStatusSelectorView, Lantedor.Synergis.Common.Config.EntityTypeCollection> SelectorViewEntityTypes { get; } =
            new System.Collections.Generic.Dictionary<SystemStatusSelectorView, Lantedor.Synergis.Common.Config.EntityTypeCollection>();

        /// <summary>The view the entity selector shows.</summary>
        public SystemStatusSelectorView SystemStatusSelectorView { get; set; }
    }
}
