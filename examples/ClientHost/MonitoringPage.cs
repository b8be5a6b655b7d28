// The client application's monitoring task: the page of tiles the modules find as IMonitorPage (054's vault and matrix
// commands, 047's smart click) and the page service shows entities and contents in.
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles;

namespace ClientHost
{
    public class MonitoringPage : TileLayout, IMonitorPage, Lantedor.Workspace.Pages.IPage
    {
        private UniformGrid m_grid;

        /// <summary>The events shown on the page since it was last looked at.</summary>
        public int MissedEventCount { get; private set; }

        public void IncrementMissedEventCount()
        {
            MissedEventCount++;
        }

        /// <summary>Shows the content in a free tile when asked (else the oldest), the tile selected when asked.</summary>
        bool IMonitorPage.Show(ITileContentGroup content, bool inFreeTiles, bool select)
        {
            return Show(content, select, inFreeTiles);
        }

        /// <summary>The tile commands of the page, and the entity sent to the workspace (054's live camera, a CCTV
        /// keyboard's camera): the page service shows it in a tile.</summary>
        protected override void AddCommandHandlers()
        {
            base.AddCommandHandlers();
            AddCommandHandler(WorkspaceCommands.DisplayEntity,
                (command, args) => { args.CanExecute = args.Parameter is Guid; args.Handled = true; },
                (command, args) =>
                {
                    var pages = Workspace.Services.Get<IPageService>();
                    if (pages != null && args.Parameter is Guid)
                        pages.DisplayEntities(new[] { (Guid)args.Parameter });
                    args.Handled = true;
                });
        }

        /// <summary>The tiles of the page: one a state, in the grid of its pattern, laid out again when the pattern changes.</summary>
        protected override UIElement CreateView()
        {
            m_grid = new UniformGrid();
            PatternChanged += (s, e) => LayOutTiles();
            LayOutTiles();
            return m_grid;
        }

        private void LayOutTiles()
        {
            m_grid.Children.Clear();
            m_grid.Rows = Pattern.Rows;
            m_grid.Columns = Pattern.Columns;
            for (int i = 0; i < Pattern.Count && i < States.Count; i++)
            {
                var tile = new Tile { Layout = this, State = (TileState)States[i] };
                tile.Initialize(Workspace);
                m_grid.Children.Add(tile);
            }
        }
    }
}
