// Written from its callers in 048 (TileLayout).
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>The grid of a monitoring page: rows by columns tiles.</summary>
    public interface ITilePattern
    {
        int Rows { get; }

        int Columns { get; }

        /// <summary>Gets the number of tiles.</summary>
        int Count { get; }
    }
}
