// Written from its callers in 048 (Tile, TileLayout) and the contents of 039 and 054.

namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    /// <summary>A content that shows an alarm; an armed tile keeps it while the alarm is active.</summary>
    public interface IAlarmContent : Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup
    {
        /// <summary>Gets the state of the alarm instance.</summary>
        AlarmContentState State { get; }

        /// <summary>Gets the alarm entity the content shows.</summary>
        System.Guid EntityGuid { get; }
    }
}
