// Written from its caller in 048 (TileLayout).
namespace Lantedor.Synergis.Configuration.ApplicationSettings
{
    /// <summary>The tile settings of a client application.</summary>
    public class TilesConfiguration
    {
        /// <summary>Gets or sets whether a tile whose content is swapped into another is emptied (else it takes the other's).</summary>
        public bool ClearSwappedTile { get; set; }
    }
}
