// Written from its caller in 039 (the result list of the cardholder, credential and visitor management pages).
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Windows.Data.Layouts;

namespace Lantedor.Synergis.Reporting.Controls
{
    /// <summary>
    /// The rows of a report's result, one column per shown field; it reports when its columns are reordered, shown or
    /// hidden, or sorted (a click on a column's header), so that the page saves its layout.
    /// </summary>
    public class ReportingListView : ListView
    {
        public ReportingListView()
        {
            AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(OnColumnHeaderClick));
        }

        public event EventHandler ColumnsOrderChanged;
        public event EventHandler ColumnsSelectionChanged;
        public event EventHandler ListSorted;

        /// <summary>The fields the list was given, the shown ones and the others.</summary>
        public IFieldCollection AvailableFields { get; private set; }

        /// <summary>Shows one column per displayable, visible field of the report, in the order and visibility the page was saved with.</summary>
        public void InitializeFields(FieldLayout page, IFieldCollection fields)
        {
            if (page != null && page.ResultFields != null)
                fields.Synchronize(page.ResultFields);
            AvailableFields = fields;
            var view = new GridView();
            foreach (IField field in fields)
            {
                if (field.IsDisplayable && field.IsVisible)
                    view.Columns.Add(new GridViewColumn { Header = field.Title, DisplayMemberBinding = new Binding("[" + field.Name + "]") });
            }
            view.Columns.CollectionChanged += OnColumnsCollectionChanged;
            View = view;
        }

        private void OnColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Move)
                ColumnsOrderChanged?.Invoke(this, EventArgs.Empty);
            else
                ColumnsSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Sorts the rows on the clicked column's field, ascending first, then the other way on each click.</summary>
        private void OnColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            var binding = (e.OriginalSource as GridViewColumnHeader)?.Column?.DisplayMemberBinding as Binding;
            if (binding == null || ItemsSource == null)
                return;
            string property = binding.Path.Path.Trim('[', ']');
            var sorts = CollectionViewSource.GetDefaultView(ItemsSource).SortDescriptions;
            var direction = sorts.Count > 0 && sorts[0].PropertyName == property && sorts[0].Direction == ListSortDirection.Ascending
                ? ListSortDirection.Descending : ListSortDirection.Ascending;
            sorts.Clear();
            sorts.Add(new SortDescription(property, direction));
            ListSorted?.Invoke(this, EventArgs.Empty);
        }
    }
}
