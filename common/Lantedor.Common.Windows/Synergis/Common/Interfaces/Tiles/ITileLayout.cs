// Written from its callers in 048 (TileLayout) and 054.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>A page of tiles: its pattern and the states of its tiles.</summary>
    public interface ITileLayout : Lantedor.Workspace.Commands.ICommandThunk, IDisposable
    {
        /// <summary>Gets the states of the page's tiles, in tile order.</summary>
        IList<ITileState> States { get; }

        /// <summary>Gets the state of the selected tile, or null.</summary>
        ITileState SelectedState { get; }

        ITilePattern Pattern { get; set; }

        bool IsSelectorPaneVisible { get; set; }
    }
}
