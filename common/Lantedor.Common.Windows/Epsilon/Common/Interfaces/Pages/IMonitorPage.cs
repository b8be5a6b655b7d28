// Written from its caller in 048 (OuterSlopeStyleConditionConverter).
namespace Lantedor.Epsilon.Common.Interfaces.Pages
{
    /// <summary>A page of the monitoring application (the tile pages), as opposed to a configuration page.</summary>
    public interface IMonitorPage
    {
        /// <summary>Shows the content in the selected tile; false when it could not (054's matrix commands).</summary>
        bool ShowInActiveTile(Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup content);

        /// <summary>Counts one more event the user did not see on the page (shown on its tab until it is active).</summary>
        void IncrementMissedEventCount();
    }
}
