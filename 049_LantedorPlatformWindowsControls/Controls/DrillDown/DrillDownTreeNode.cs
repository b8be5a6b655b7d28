// Written from its callers in 049 (the drill-down tree nodes).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lantedor.Platform.Interfaces.DrillDown;

namespace Lantedor.Platform.Windows.Controls.DrillDown
{
    /// <summary>
    /// A node of a drill-down tree: a tree view item whose header shows an icon and a text.
    /// </summary>
    public class DrillDownTreeNode : TreeViewItem, IDrillDownTreeNode
    {
        /// <summary>
        /// Identifies the <see cref="Icon"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(DrillDownTreeNode), new PropertyMetadata(null, OnHeaderPartChanged));

        /// <summary>
        /// Identifies the <see cref="Text"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(DrillDownTreeNode), new PropertyMetadata(string.Empty, OnHeaderPartChanged));

        private readonly Image m_headerIcon = new Image { Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) };
        private readonly TextBlock m_headerText = new TextBlock();

        /// <summary>
        /// Initializes a new instance of the <see cref="DrillDownTreeNode"/> class.
        /// </summary>
        /// <param name="isSelectable">True when the node can be selected and focused.</param>
        public DrillDownTreeNode(bool isSelectable)
        {
            IsSelectable = isSelectable;
            Focusable = isSelectable;

            var header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(m_headerIcon);
            header.Children.Add(m_headerText);
            Header = header;
        }

        /// <summary>
        /// Gets a value indicating whether the node can be selected.
        /// </summary>
        public virtual bool IsSelectable { get; }

        /// <summary>
        /// Gets a value indicating whether the node leads to something the user can go to.
        /// </summary>
        public virtual bool CanNavigateTo => false;

        /// <summary>
        /// Gets or sets the icon of the node.
        /// </summary>
        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>
        /// Gets or sets the text of the node.
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// A node that cannot be selected passes the selection on.
        /// </summary>
        protected override void OnSelected(RoutedEventArgs e)
        {
            if (!IsSelectable && e.OriginalSource == this)
            {
                IsSelected = false;
                e.Handled = true;
                return;
            }

            base.OnSelected(e);
        }

        private static void OnHeaderPartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var node = (DrillDownTreeNode)d;
            node.m_headerIcon.Source = node.Icon;
            node.m_headerIcon.Visibility = node.Icon == null ? Visibility.Collapsed : Visibility.Visible;
            node.m_headerText.Text = node.Text;
        }
    }
}
