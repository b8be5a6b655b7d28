// Written from its callers in 048 (Tile): follows a tile's state and applies its content to the tile.
using System;
using System.Windows;
using System.Windows.Threading;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles
{
    /// <summary>
    /// Keeps a tile showing its state's content (Content, which the tile's brushes bind to): it applies the content
    /// whenever the state's content changes, and while the state cycles it steps to the next content every period.
    /// </summary>
    public class TileSequencer : DependencyObject, IDisposable
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(ITileContentGroup), typeof(TileSequencer), new PropertyMetadata(null));

        /// <summary>The time each content of a cycling tile is shown.</summary>
        public static readonly TimeSpan CyclePeriod = TimeSpan.FromSeconds(5);

        private readonly DispatcherTimer m_cycleTimer;
        private Tile m_tile;
        private ITileState m_state;

        public TileSequencer()
        {
            m_cycleTimer = new DispatcherTimer { Interval = CyclePeriod };
            m_cycleTimer.Tick += OnCycleTick;
        }

        public ITileContentGroup Content
        {
            get { return (ITileContentGroup)GetValue(ContentProperty); }
            private set { SetValue(ContentProperty, value); }
        }

        public ITileState State
        {
            get { return m_state; }
            set
            {
                if (m_state != null)
                {
                    m_state.ContentChanged -= OnStateChanged;
                    m_state.Modified -= OnStateModified;
                }

                m_state = value;
                if (m_state != null)
                {
                    m_state.ContentChanged += OnStateChanged;
                    m_state.Modified += OnStateModified;
                }

                ApplyStateContent();
            }
        }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Tile tile)
        {
            m_tile = tile;
        }

        /// <summary>Shows the state's content in the tile.</summary>
        public void ApplyStateContent()
        {
            Content = m_state == null ? null : m_state.Content;
            if (m_state != null && m_state.IsContentCycling)
                m_cycleTimer.Start();
            else
                m_cycleTimer.Stop();
            if (m_tile != null)
                m_tile.ApplyContent(Content);
        }

        public void Dispose()
        {
            m_cycleTimer.Stop();
            State = null;
            m_tile = null;
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            ApplyStateContent();
        }

        private void OnStateModified(object sender, ModifiedEventArgs e)
        {
            if (m_state != null && m_state.IsContentCycling != m_cycleTimer.IsEnabled)
                ApplyStateContent();
        }

        private void OnCycleTick(object sender, EventArgs e)
        {
            if (m_state == null || !m_state.IsContentCycling)
            {
                m_cycleTimer.Stop();
                return;
            }

            m_state.GotoNextContentInTileCycle();
            ApplyStateContent();
        }
    }
}
