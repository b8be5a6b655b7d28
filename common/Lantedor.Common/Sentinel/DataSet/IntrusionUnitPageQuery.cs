// Written from its caller in 043 (the enroller finds a unit it enrolled by its name, newest first).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    /// <summary>A page of intrusion units.</summary>
    public class IntrusionUnitPageQuery : EntityPageQuery
    {
        public IntrusionUnitPageQuery()
        {
            EntityTypes.Add(EntityType.IntrusionUnit);
        }

        /// <summary>The most units the Directory returns; 0 for no limit.</summary>
        public int MaxResultsCount { get; set; }

        /// <summary>The order of the units by creation time.</summary>
        public SortingOption CreationTimeOrder { get; set; }
    }
}
