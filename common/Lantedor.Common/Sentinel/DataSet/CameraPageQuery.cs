// Written from its caller in 054 (the system status page lists the cameras whose signal is lost).
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    /// <summary>A page of cameras, those in one of the signal states given (all when none is).</summary>
    public class CameraPageQuery : EntityPageQuery
    {
        public CameraPageQuery()
        {
            EntityTypes.Add(EntityType.Camera);
        }

        public List<SignalState> SignalStates { get; } = new List<SignalState>();

        /// <summary>The most cameras the Directory returns; 0 for no limit.</summary>
        public int MaxResultsCount { get; set; }
    }
}
