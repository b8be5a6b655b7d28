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

        /// <summary>Gets the content group of the selected tile, or null.</summary>
        ITileContentGroup SelectedContent { get; }

        /// <summary>Gets the page of the unpacked group's tiles while a group is unpacked, else null.</summary>
        ITileLayout UnpackedLayout { get; }

        /// <summary>Shows the content in the selected tile.</summary>
        bool ShowInActiveTile(ITileContentGroup content);

        /// <summary>Selects the tile of that index.</summary>
        void SelectTile(int tileNumber);

        /// <summary>The action that tells other workstations what the selected tile shows.</summary>
        Lantedor.Synergis.Routables.Actions.Application.UpdateCurrentTileContextAction GetCurrentTileContext();

        /// <summary>Empties the tile's history of contents (054's tailing starts it anew).</summary>
        void ResetTileHistory(ITileState state);

        /// <summary>Gets or sets whether the page changed since it was saved.</summary>
        bool IsDirty { get; set; }
    }
}
