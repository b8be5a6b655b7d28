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

        /// <summary>Gets the content group of the selected tile, or null (054's matrix sequence command).</summary>
        Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup SelectedContent { get; }

        /// <summary>Gets or sets the page's tile pattern (054's vault sets a new page's pattern to the files opened).</summary>
        Lantedor.Synergis.Common.Interfaces.Tiles.ITilePattern Pattern { get; set; }

        /// <summary>Gets the states of the page's tiles, in tile order.</summary>
        System.Collections.Generic.IList<Lantedor.Synergis.Common.Interfaces.Tiles.ITileState> States { get; }

        /// <summary>Shows the content in the page's tiles (054's vault opens a file so, both flags set); false when it could not.
        /// What the two flags ask is not in the checkout: their names are this checkout's.</summary>
        bool Show(Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup content, bool inFreeTiles = false, bool select = false);
    }
}
