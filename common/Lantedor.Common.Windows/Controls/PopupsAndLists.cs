using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Lantedor.Windows.Controls
{
    /// <summary>Content shown modally above its owner window until Close is called.</summary>
    public class ModalPopup : ContentControl, IDisposable
    {
        private Popup m_popup;

        /// <summary>The window the popup is shown over; the active window when not set.</summary>
        public Window Owner { get; set; }

        public Lantedor.Workspace.IWorkspace Workspace { get; private set; }

        public bool IsShown { get { return m_popup != null && m_popup.IsOpen; } }

        /// <summary>Raised once the popup has been closed.</summary>
        public event EventHandler Closed;

        public virtual void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>Opens the popup centred over its owner and disables the owner's content meanwhile.</summary>
        public void Show()
        {
            if (IsShown) return;
            var owner = Owner ?? (Application.Current != null ? Application.Current.MainWindow : null);
            m_popup = new Popup
            {
                Child = this,
                PlacementTarget = owner,
                Placement = PlacementMode.Center,
                StaysOpen = true,
            };
            if (owner != null && owner.Content is UIElement) ((UIElement)owner.Content).IsEnabled = false;
            m_popup.IsOpen = true;
            OnShow();
        }

        /// <summary>Closes the popup and gives the owner's content back its input.</summary>
        public virtual void Close()
        {
            if (m_popup == null) return;
            m_popup.IsOpen = false;
            m_popup.Child = null;
            var owner = m_popup.PlacementTarget as Window;
            if (owner != null && owner.Content is UIElement) ((UIElement)owner.Content).IsEnabled = true;
            m_popup = null;
            OnClose();
            var handler = Closed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>Called once the popup is visible.</summary>
        protected virtual void OnShow()
        {
        }

        /// <summary>Called once the popup is closed.</summary>
        protected virtual void OnClose()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Closes the popup when it is still open.</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
        }
    }

    /// <summary>A row of tabs (segment control): one page shown at a time, chosen by SelectedIndex.</summary>
    public class Tabs : TabControl
    {
    }

    /// <summary>A list view whose GridView columns sort the items when their header is clicked (again to reverse).</summary>
    public class SortableListView : ListView
    {
        private string m_sortProperty;
        private ListSortDirection m_sortDirection = ListSortDirection.Ascending;

        public SortableListView()
        {
            AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(OnColumnHeaderClick));
        }

        private void OnColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            var header = e.OriginalSource as GridViewColumnHeader;
            if (header == null || header.Column == null) return;
            string property = SortPropertyOf(header.Column);
            if (string.IsNullOrEmpty(property)) return;
            var sortable = header.Column as SortableGridViewColumn;
            Sort(property, sortable != null && sortable.UseNaturalSorting);
        }

        /// <summary>
        /// Sorts by the property, texts naturally (their numbers compared as numbers) when asked; the same property
        /// twice in a row reverses the order.
        /// </summary>
        public void Sort(string property, bool naturalSorting)
        {
            m_sortDirection = property == m_sortProperty && m_sortDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending : ListSortDirection.Ascending;
            m_sortProperty = property;
            try
            {
                SortItems(property, naturalSorting);
            }
            finally
            {
                // 054's lists sort again their own way (the vault keeps its folders first).
                ListSortingChange?.Invoke(this, new SortingEventArgs(property, m_sortDirection));
            }
        }

        /// <summary>Raised once the items are sorted by a column: the owner may sort them its own way.</summary>
        public event EventHandler<SortingEventArgs> ListSortingChange;

        private void SortItems(string property, bool naturalSorting)
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource ?? Items);
            if (view == null) return;
            var listView = view as ListCollectionView;
            if (naturalSorting && listView != null)
            {
                listView.CustomSort = new NaturalPropertyComparer(property, m_sortDirection);
                return;
            }
            using (view.DeferRefresh())
            {
                if (listView != null) listView.CustomSort = null;
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(new SortDescription(property, m_sortDirection));
            }
        }

        private static string SortPropertyOf(GridViewColumn column)
        {
            var sortable = column as SortableGridViewColumn;
            if (sortable != null && !string.IsNullOrEmpty(sortable.SortPropertyName)) return sortable.SortPropertyName;
            var binding = column.DisplayMemberBinding as Binding;
            if (binding != null && binding.Path != null) return binding.Path.Path;
            return column.Header as string;
        }

        /// <summary>Sorts by the property in the direction given (054's transfer details open sorted by file name).</summary>
        public void Sort(string property, ListSortDirection direction)
        {
            m_sortProperty = property;
            m_sortDirection = direction;
            try
            {
                SortItems(property, false);
            }
            finally
            {
                ListSortingChange?.Invoke(this, new SortingEventArgs(property, m_sortDirection));
            }
        }

        /// <summary>Stops sorting on header clicks (039's troubleshooter pages call it when they are disposed).</summary>
        public void Dispose()
        {
            RemoveHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(OnColumnHeaderClick));
        }
    }
    /// <summary>Orders items by a property, texts with their digit runs compared as numbers (file2 before file10).</summary>
    internal sealed class NaturalPropertyComparer : IComparer
    {
        private readonly string m_property;
        private readonly int m_sign;

        public NaturalPropertyComparer(string property, ListSortDirection direction)
        {
            m_property = property;
            m_sign = direction == ListSortDirection.Ascending ? 1 : -1;
        }

        public int Compare(object x, object y)
        {
            return m_sign * CompareValues(ValueOf(x), ValueOf(y));
        }

        private object ValueOf(object item)
        {
            if (item == null) return null;
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(item)[m_property];
            object value = descriptor != null ? descriptor.GetValue(item) : null;
            return value is DBNull ? null : value;
        }

        private static int CompareValues(object a, object b)
        {
            if (a == null) return b == null ? 0 : -1;
            if (b == null) return 1;
            string sa = a as string, sb = b as string;
            if (sa == null || sb == null)
            {
                var comparable = a as IComparable;
                if (comparable != null && a.GetType() == b.GetType()) return comparable.CompareTo(b);
                sa = Convert.ToString(a);
                sb = Convert.ToString(b);
            }
            return CompareNatural(sa, sb);
        }

        private static int CompareNatural(string a, string b)
        {
            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                if (char.IsDigit(a[i]) && char.IsDigit(b[j]))
                {
                    int si = i, sj = j;
                    while (i < a.Length && char.IsDigit(a[i])) i++;
                    while (j < b.Length && char.IsDigit(b[j])) j++;
                    string na = a.Substring(si, i - si).TrimStart('0'), nb = b.Substring(sj, j - sj).TrimStart('0');
                    if (na.Length != nb.Length) return na.Length.CompareTo(nb.Length);
                    int c = string.CompareOrdinal(na, nb);
                    if (c != 0) return c;
                }
                else
                {
                    int c = string.Compare(a[i].ToString(), b[j].ToString(), StringComparison.CurrentCultureIgnoreCase);
                    if (c != 0) return c;
                    i++;
                    j++;
                }
            }
            return (a.Length - i).CompareTo(b.Length - j);
        }
    }
}
