// Written from its subclass (047's MapBubbleControl): a control drawn as a bubble whose arrow points at
// what it tells about; it shows its content when shown and collapses when hidden.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lantedor.Windows.Controls
{
    public class BubbleControl : ContentControl
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(BubblePosition), typeof(BubbleControl), new PropertyMetadata(BubblePosition.Right));

        public static readonly DependencyProperty ArrowSizeProperty = DependencyProperty.Register("ArrowSize", typeof(double), typeof(BubbleControl), new PropertyMetadata(10d));

        public static readonly DependencyProperty HighlightProperty = DependencyProperty.Register("Highlight", typeof(Brush), typeof(BubbleControl), new PropertyMetadata(null));

        public BubbleControl()
        {
            Visibility = Visibility.Collapsed;
        }

        /// <summary>Where the bubble sits beside what it points at.</summary>
        public BubblePosition Position
        {
            get { return (BubblePosition)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        /// <summary>The length of the bubble's arrow; 0 for none.</summary>
        public double ArrowSize
        {
            get { return (double)GetValue(ArrowSizeProperty); }
            set { SetValue(ArrowSizeProperty, value); }
        }

        /// <summary>The brush of the bubble's frame.</summary>
        public Brush Highlight
        {
            get { return (Brush)GetValue(HighlightProperty); }
            set { SetValue(HighlightProperty, value); }
        }

        /// <summary>Whether the bubble fades in and out.</summary>
        public bool IsAnimated { get; set; }

        /// <summary>Whether the bubble hides itself once the mouse leaves it.</summary>
        public bool AutoHide { get; private set; }

        /// <summary>The element the bubble shows.</summary>
        public FrameworkElement BubbleContent
        {
            get { return Content as FrameworkElement; }
            set { Content = value; }
        }

        public bool IsShown => Visibility == Visibility.Visible;

        public virtual void Show(bool autoHide)
        {
            AutoHide = autoHide;
            Visibility = Visibility.Visible;
        }

        public virtual void Hide()
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
