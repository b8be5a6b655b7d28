/*
 * Lays out LeftControl and RightControl in the outer columns of a three-column grid, with a
 * five-pixel GridSplitter in the auto-sized middle column. Either part property change refreshes
 * both presenters. IsCollapsed hides the left presenter and the splitter and gives column 0 no
 * width, so the right part fills the control.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>Two controls side by side with a splitter between them that the user drags.</summary>
    public class VerticalSplitter : ContentControl
    {
        /// <summary>
        /// Both part properties share one callback that re-reads both, so setting either one
        /// refreshes both presenters.
        /// </summary>
        public static readonly DependencyProperty LeftControlProperty =
            DependencyProperty.Register(nameof(LeftControl), typeof(UIElement), typeof(VerticalSplitter), new PropertyMetadata(null, OnPartChanged));

        public static readonly DependencyProperty RightControlProperty =
            DependencyProperty.Register(nameof(RightControl), typeof(UIElement), typeof(VerticalSplitter), new PropertyMetadata(null, OnPartChanged));

        private readonly ContentPresenter m_left = new ContentPresenter();
        private readonly ContentPresenter m_right = new ContentPresenter();

        public VerticalSplitter()
        {
            var grid = new Grid();
            // The two star columns start at equal widths; the auto middle column is as wide as the
            // splitter.
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            var splitter = new GridSplitter { Width = 5, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Stretch };
            Grid.SetColumn(splitter, 1);
            // m_left keeps the default column 0, so only the splitter and the right presenter need
            // a column set.
            Grid.SetColumn(m_right, 2);
            // The order of adding matters: OnIsCollapsedChanged finds the splitter as Children[1].
            grid.Children.Add(m_left);
            grid.Children.Add(splitter);
            grid.Children.Add(m_right);
            Content = grid;
        }

        public UIElement LeftControl
        {
            get { return (UIElement)GetValue(LeftControlProperty); }
            set { SetValue(LeftControlProperty, value); }
        }

        public UIElement RightControl
        {
            get { return (UIElement)GetValue(RightControlProperty); }
            set { SetValue(RightControlProperty, value); }
        }

        private static void OnPartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var splitter = (VerticalSplitter)d;
            splitter.m_left.Content = splitter.LeftControl;
            splitter.m_right.Content = splitter.RightControl;
        }

        public static readonly DependencyProperty IsCollapsedProperty =
            DependencyProperty.Register(nameof(IsCollapsed), typeof(bool), typeof(VerticalSplitter), new PropertyMetadata(false, OnIsCollapsedChanged));

        /// <summary>True while the left control and the splitter are hidden, the right control taking the whole width (039's management pages start with their search pane so).</summary>
        public bool IsCollapsed
        {
            get { return (bool)GetValue(IsCollapsedProperty); }
            set { SetValue(IsCollapsedProperty, value); }
        }

        private static void OnIsCollapsedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var splitter = (VerticalSplitter)d;
            // This cast needs Content to still be the grid built by the constructor.
            var grid = (Grid)splitter.Content;
            var collapsed = (bool)e.NewValue;
            splitter.m_left.Visibility = collapsed ? Visibility.Collapsed : Visibility.Visible;
            grid.Children[1].Visibility = collapsed ? Visibility.Collapsed : Visibility.Visible;
            // Expanding gives column 0 one star again instead of restoring a width the user
            // dragged.
            grid.ColumnDefinitions[0].Width = collapsed ? new GridLength(0) : new GridLength(1, GridUnitType.Star);
        }
    }
}
