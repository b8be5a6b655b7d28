// Written from its subclasses in 054 (the tile's play state popup and the tailing box).
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Lantedor.Windows.Controls
{
    /// <summary>
    /// A popup that keeps its own open state: it stays open until a click elsewhere in the application window
    /// that holds the element it belongs to, which closes it.
    /// </summary>
    public class CustomOpenStatePopup : Popup, IDisposable
    {
        private Window m_window;

        public CustomOpenStatePopup()
        {
            StaysOpen = true;
            PreviewMouseDown += OnPreviewMouseDown;
        }

        private UIElement m_directParentElement;

        /// <summary>Gets or sets the element the popup belongs to: the one set (054's live/playback popup), else its placement target, else its parent.</summary>
        public UIElement DirectParentElement
        {
            get { return m_directParentElement ?? PlacementTarget ?? Parent as UIElement; }
            set { m_directParentElement = value; }
        }

        /// <summary>Gets or sets the application window whose clicks close the popup (054's tailing box sets the monitor's); null for the window of the element it belongs to.</summary>
        public Window ApplicationWindow { get; set; }

        protected virtual void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>A click in the application window outside the popup closes it.</summary>
        protected virtual void OnApplicationWindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsOpen && !IsMouseOver)
                IsOpen = false;
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            Unsubscribe();
            m_window = ApplicationWindow ?? (DirectParentElement != null ? Window.GetWindow(DirectParentElement) : null);
            if (m_window != null)
                m_window.PreviewMouseDown += OnApplicationWindowPreviewMouseDown;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Unsubscribe();
        }

        private void Unsubscribe()
        {
            if (m_window != null)
                m_window.PreviewMouseDown -= OnApplicationWindowPreviewMouseDown;
            m_window = null;
        }

        public virtual void Dispose()
        {
            PreviewMouseDown -= OnPreviewMouseDown;
            Unsubscribe();
        }
    }
}
