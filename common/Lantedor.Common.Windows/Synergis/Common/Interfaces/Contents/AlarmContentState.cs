// Written from its callers in 048 (Tile, TileLayout) and the contents of 039 and 054.

namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    /// <summary>The state of an alarm instance shown in a tile.</summary>
    public enum AlarmContentState
    {
        Active = 0,
        Acknowledged,
    }
}
