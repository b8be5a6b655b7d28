// Written from its caller in 048 (PatternPopup): the pattern picker of a monitoring page.
using System;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Controls
{
    /// <summary>One button per offered tile pattern; choosing one gives it to the page and closes the popup.</summary>
    public class PatternPopupContent : UserControl
    {
        private readonly WrapPanel m_panel = new WrapPanel { MaxWidth = 200d };

        public PatternPopupContent()
        {
            foreach (ITilePattern pattern in TilePattern.Patterns)
            {
                var button = new Button { Content = pattern.ToString(), Tag = pattern, MinWidth = 40d };
                button.Click += (s, e) => Choose((ITilePattern)((Button)s).Tag);
                m_panel.Children.Add(button);
            }

            Content = m_panel;
        }

        /// <summary>Raised when the popup should close (a pattern was chosen).</summary>
        public event EventHandler CloseNeeded;

        public Lantedor.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>Gets or sets the page whose pattern is chosen.</summary>
        public ITileLayout Layout { get; set; }

        public void Initilalize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>Forgets the page once the popup is closed.</summary>
        public void OnClosed()
        {
            Layout = null;
        }

        private void Choose(ITilePattern pattern)
        {
            if (Layout != null)
                Layout.Pattern = pattern;
            CloseNeeded?.Invoke(this, EventArgs.Empty);
        }
    }
}
