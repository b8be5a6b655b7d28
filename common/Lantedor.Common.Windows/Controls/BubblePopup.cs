// Written from its subclass in 048 (PatternPopup): a popup that shows its content in a bubble.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Lantedor.Windows.Controls
{
    /// <summary>A popup whose content is drawn in a bordered bubble; it closes when the user clicks elsewhere.</summary>
    public class BubblePopup : Popup
    {
        private readonly Border m_bubble = new Border { BorderThickness = new Thickness(1d), CornerRadius = new CornerRadius(4d), Padding = new Thickness(4d), BorderBrush = Brushes.Gray, Background = Brushes.White };

        public BubblePopup()
        {
            StaysOpen = false;
            AllowsTransparency = true;
            Child = m_bubble;
        }

        /// <summary>Gets or sets what the bubble shows.</summary>
        public UIElement BubbleContent
        {
            get { return m_bubble.Child; }
            set { m_bubble.Child = value; }
        }
    }
}
