// Written from its callers in 049 (search result columns) and 039.
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    /// <summary>
    /// A column of a <see cref="SortableListView"/>: it can be hidden (its width then drops to zero), and it names the
    /// property its header sorts by and whether texts sort naturally (file2 before file10).
    /// </summary>
    public class SortableGridViewColumn : GridViewColumn
    {
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(SortableGridViewColumn), new PropertyMetadata(true, OnIsVisibleChanged));

        public static readonly DependencyProperty SortPropertyNameProperty =
            DependencyProperty.Register("SortPropertyName", typeof(string), typeof(SortableGridViewColumn), new PropertyMetadata(null));

        public static readonly DependencyProperty UseNaturalSortingProperty =
            DependencyProperty.Register("UseNaturalSorting", typeof(bool), typeof(SortableGridViewColumn), new PropertyMetadata(false));

        private double m_visibleWidth = double.NaN;

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        /// <summary>The property the items sort by when the header is clicked; null: the cells' bound property.</summary>
        public string SortPropertyName
        {
            get { return (string)GetValue(SortPropertyNameProperty); }
            set { SetValue(SortPropertyNameProperty, value); }
        }

        /// <summary>True to sort texts with their numbers compared as numbers.</summary>
        public bool UseNaturalSorting
        {
            get { return (bool)GetValue(UseNaturalSortingProperty); }
            set { SetValue(UseNaturalSortingProperty, value); }
        }

        private static void OnIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var column = (SortableGridViewColumn)d;
            if ((bool)e.NewValue)
            {
                column.Width = column.m_visibleWidth;
            }
            else
            {
                column.m_visibleWidth = column.Width;
                column.Width = 0;
            }
        }

        // Named by 039's sortable tree list (the peripherals page): the width a dragged header keeps to, and the
        // column the list is first sorted by.
        public double MinWidth { get; set; }

        public double MaxWidth { get; set; } = double.PositiveInfinity;

        /// <summary>True for the column the list sorts by when it is first shown, in <see cref="DefaultSortDirection"/>.</summary>
        public bool IsDefaultSortColumn { get; set; }

        public System.ComponentModel.ListSortDirection DefaultSortDirection { get; set; }
    }
}
