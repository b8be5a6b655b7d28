// Written from its callers (047's clustering, map canvas and map host): the map settings of a client
// application, with the defaults they hold until the host reads its configuration.
namespace Lantedor.Synergis.Configuration.Sections
{
    public class MapsSection
    {
        public bool EnableClustering { get; set; } = true;

        /// <summary>How many markers a cluster gathers at least within its distance.</summary>
        public int ClusterDensity { get; set; } = 3;

        public int ClusterMinObjectCount { get; set; } = 2;

        /// <summary>The zoom, in meters across the view, under which clusters are no longer shown.</summary>
        public double ClusterViewDistanceGeoLimit { get; set; } = 100;

        public bool DebugMode { get; set; }

        public bool UseOptimizations { get; set; } = true;

        /// <summary>The most entities whose events a cluster follows; -1 for no limit.</summary>
        public int MaxEntitiesForEventMonitoringUnderClusters { get; set; } = -1;
    }
}
