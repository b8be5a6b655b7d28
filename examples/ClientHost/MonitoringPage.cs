// The client application's monitoring task: the page of tiles the modules find as IMonitorPage (054's vault and matrix
// commands, 047's smart click) and the page service shows entities and contents in, with the selected tile's widgets.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles;
using Lantedor.Synergis.Tiles.Plugins.Dashboard;
using Components = Lantedor.Synergis.Common.Interfaces.Components.Components;

namespace ClientHost
{
    public class MonitoringPage : TileLayout, IMonitorPage, Lantedor.Workspace.Pages.IPage
    {
        private UniformGrid m_grid;
        private StackPanel m_widgets;
        private ITileState m_watched;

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

        /// <summary>The tiles of the page: one a state, in the grid of its pattern, laid out again when the pattern changes;
        /// beside them, the widgets of the selected tile.</summary>
        protected override UIElement CreateView()
        {
            m_grid = new UniformGrid();
            m_widgets = new StackPanel { Width = 320 };
            PatternChanged += (s, e) => LayOutTiles();
            SelectedStateChanged += (s, e) => ShowWidgets();
            LayOutTiles();
            ShowWidgets();
            var view = new DockPanel();
            DockPanel.SetDock(m_widgets, Dock.Right);
            view.Children.Add(m_widgets);
            view.Children.Add(m_grid);
            return view;
        }

        /// <summary>Shows the widgets of the selected tile's content, again when the tile shows another: each widget builder
        /// (Components.TileWidgetBuilder) that supports the tile's context, by priority (the higher first), under its header,
        /// its view given that context. Their buttons' commands go to the selected tile's content (ClientWorkspace).</summary>
        private void ShowWidgets()
        {
            if (m_watched != null)
                m_watched.ContentChanged -= OnSelectedContentChanged;
            m_watched = SelectedState;
            if (m_watched != null)
                m_watched.ContentChanged += OnSelectedContentChanged;
            m_widgets.Children.Clear();
            if (m_watched == null || m_watched.Content == null)
                return;
            var context = new TilePluginContext(this, m_watched, m_watched.Content, null);
            foreach (TileWidgetBuilder builder in Workspace.Components[Components.TileWidgetBuilder].OfType<TileWidgetBuilder>()
                .Where(b => b.IsSupported(context)).OrderByDescending(b => b.Priority))
            {
                IDashboardViewerView view = builder.CreateView();
                view.Update(context);
                m_widgets.Children.Add(new Expander { Header = builder.Header, IsExpanded = true, Content = view });
            }
        }

        private void OnSelectedContentChanged(object sender, EventArgs e)
        {
            ShowWidgets();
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
