// Written from its caller in 048 (TileLayout).
namespace Lantedor.Synergis.Configuration.ApplicationSettings
{
    /// <summary>The tile settings of a client application.</summary>
    public class TilesConfiguration
    {
        /// <summary>Gets or sets whether a tile whose content is swapped into another is emptied (else it takes the other's).</summary>
        public bool ClearSwappedTile { get; set; }

        /// <summary>Gets or sets whether an analog monitor tile connects again to the entity it showed (054's analog monitor viewer; on, as the viewer's own default).</summary>
        public bool ReconnectAnalogMonitor { get; set; } = true;

        /// <summary>Gets or sets whether all video synchronizers follow one master synchronizer (054's; off, each monitor keeps its own).</summary>
        public bool UseMasterVideoSynchronizer { get; set; }
    }
}
