// Written from its callers in 048 (Tile, TileLayout) and the contents of 039 and 054.

namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    public static class AlarmContentStateExtensions
    {
        /// <summary>Whether the alarm still waits for acknowledgement.</summary>
        public static bool IsActive(this AlarmContentState state)
        {
            return state == AlarmContentState.Active;
        }
    }
}
