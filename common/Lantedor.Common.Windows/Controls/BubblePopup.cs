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

        /// <summary>Gets or sets where the bubble opens beside its target.</summary>
        public BubblePosition DesiredPosition
        {
            get { return m_desiredPosition; }
            set
            {
                m_desiredPosition = value;
                Placement = value == BubblePosition.North || value == BubblePosition.TopCenter || value == BubblePosition.TopLeft || value == BubblePosition.TopRight ? PlacementMode.Top
                    : value == BubblePosition.Left ? PlacementMode.Left
                    : value == BubblePosition.Right || value == BubblePosition.RightBottom || value == BubblePosition.RightTop ? PlacementMode.Right
                    : PlacementMode.Bottom;
            }
        }

        private BubblePosition m_desiredPosition = BubblePosition.Bottom;

        /// <summary>Gets or sets whether the bubble's arrow is drawn.</summary>
        public bool IsArrowVisible { get; set; } = true;

        /// <summary>Gets or sets whether the popup moves itself off the target's edge; when false it opens at its offsets only.</summary>
        public bool IsAutoOffset { get; set; } = true;

        /// <summary>Gets or sets what the bubble shows.</summary>
        public UIElement BubbleContent
        {
            get { return m_bubble.Child; }
            set { m_bubble.Child = value; }
        }

        /// <summary>Gets or sets the brush the bubble's border is highlighted with.</summary>
        public Brush Highlight
        {
            get { return m_bubble.BorderBrush; }
            set { m_bubble.BorderBrush = value; }
        }
    }
}
