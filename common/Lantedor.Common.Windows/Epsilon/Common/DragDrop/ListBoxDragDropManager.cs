// Written from its callers in 054 (the vault drags its files out of its list): starts a drag of the list's items of
// type T when the mouse moves, button down, past the system's drag distance from an item.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantedor.Epsilon.Common.DragDrop
{
    public class ListBoxDragDropManager<T>
    {
        private readonly ListBox m_listBox;
        private Point? m_dragStart;

        public ListBoxDragDropManager(ListBox listBox)
        {
            m_listBox = listBox;
            m_listBox.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            m_listBox.PreviewMouseMove += OnPreviewMouseMove;
            m_listBox.PreviewMouseLeftButtonUp += (sender, e) => m_dragStart = null;
        }

        public bool Enabled { get; set; }

        /// <summary>All the selected items are dragged, else only the one under the mouse.</summary>
        public bool AllowsMultipleSelection { get; set; }

        /// <summary>Kept for the callers; the plain form draws no adorner under the mouse.</summary>
        public bool ShowDragAdorner { get; set; }

        /// <summary>Asked for the data of the drag, given the items dragged (a List&lt;T&gt;).</summary>
        public event BeforeDragHandler BeforeDrag;

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_dragStart = Enabled && ItemUnder(e.OriginalSource as DependencyObject) != null ? e.GetPosition(m_listBox) : (Point?)null;
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (m_dragStart == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            Vector moved = e.GetPosition(m_listBox) - m_dragStart.Value;
            if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            m_dragStart = null;

            List<T> items = AllowsMultipleSelection
                ? m_listBox.SelectedItems.OfType<T>().ToList()
                : new List<T> { ItemUnder(e.OriginalSource as DependencyObject) }.Where(i => i != null).ToList();
            var beforeDrag = BeforeDrag;
            if (items.Count == 0 || beforeDrag == null)
                return;
            bool cancel;
            object data = beforeDrag(items, out cancel);
            if (!cancel && data != null)
                System.Windows.DragDrop.DoDragDrop(m_listBox, data, DragDropEffects.Copy | DragDropEffects.Move);
        }

        /// <summary>The item of the list whose container holds the element, or the default when none does.</summary>
        private T ItemUnder(DependencyObject element)
        {
            while (element != null && !(element is ListBoxItem))
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            object item = element == null ? null : m_listBox.ItemContainerGenerator.ItemFromContainer(element);
            return item is T ? (T)item : default(T);
        }
    }
}
