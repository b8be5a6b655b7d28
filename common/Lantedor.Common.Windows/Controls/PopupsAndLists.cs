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
    public class ModalPopup : ContentControl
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
        public void Close()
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
            Sort(property);
        }

        /// <summary>Sorts by the property; the same property twice in a row reverses the order.</summary>
        public void Sort(string property)
        {
            m_sortDirection = property == m_sortProperty && m_sortDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending : ListSortDirection.Ascending;
            m_sortProperty = property;
            ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource ?? Items);
            if (view == null) return;
            using (view.DeferRefresh())
            {
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(new SortDescription(property, m_sortDirection));
            }
        }

        private static string SortPropertyOf(GridViewColumn column)
        {
            var binding = column.DisplayMemberBinding as Binding;
            if (binding != null && binding.Path != null) return binding.Path.Path;
            return column.Header as string;
        }
    }
}
