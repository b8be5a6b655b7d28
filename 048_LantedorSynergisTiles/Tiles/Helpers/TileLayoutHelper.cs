// Written from its callers in 054 and 039: the tiles of the page shown on the workspace's active monitor.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Helpers
{
    /// <summary>Runs an action on each tile, or on each content shown, of the active monitor's page of tiles.</summary>
    public static class TileLayoutHelper
    {
        /// <summary>Gets the page of tiles the active monitor shows, or null when its page shows no tiles.</summary>
        public static ITileLayout GetDisplayedLayout(Lantedor.Workspace.IWorkspace workspace)
        {
            var host = workspace?.ActiveMonitor?.ActivePage as ITileLayoutHost;
            return host?.DisplayedLayout;
        }

        /// <summary>Runs the action on each tile of the displayed page, in tile order.</summary>
        public static void ForeachTileState(Lantedor.Workspace.IWorkspace workspace, Action<ITileState> action)
        {
            ITileLayout layout = GetDisplayedLayout(workspace);
            if (layout == null)
                return;

            // A copy: the action may change the page's tiles.
            foreach (ITileState state in new List<ITileState>(layout.States))
            {
                action(state);
            }
        }

        /// <summary>Runs the action on the content each tile of the displayed page shows, when it is a T; else on the tile's
        /// content group when that is a T (039's door contents are groups).</summary>
        public static void ForeachContent<T>(Lantedor.Workspace.IWorkspace workspace, Action<T> action) where T : class
        {
            ForeachTileState(workspace, state =>
            {
                if (state.Content?.Current is T content)
                {
                    action(content);
                }
                else if (state.Content is T group)
                {
                    action(group);
                }
            });
        }
    }
}
