// Written from its callers in 049 (EntityBrowserDragDropManager).
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Lantedor.Windows.Controls
{
    /// <summary>
    /// Searches of the visual tree.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The first descendant of the given type in the visual tree, breadth first (the nearest
        /// one), or null when there is none.
        /// </summary>
        public static T FindFirstVisualChildOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            if (element == null)
            {
                return null;
            }

            var pending = new Queue<DependencyObject>();
            pending.Enqueue(element);

            while (pending.Count > 0)
            {
                DependencyObject current = pending.Dequeue();
                if (!(current is Visual) && !(current is System.Windows.Media.Media3D.Visual3D))
                {
                    continue;
                }

                int count = VisualTreeHelper.GetChildrenCount(current);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(current, i);
                    if (child is T found)
                    {
                        return found;
                    }

                    pending.Enqueue(child);
                }
            }

            return null;
        }

        /// <summary>
        /// The first descendant of the given type in the logical tree, breadth first (054's tile controls find the
        /// button a content control holds), or null when there is none.
        /// </summary>
        public static T FindFirstLogicalChildOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            var pending = new Queue<DependencyObject>();
            if (element != null)
            {
                pending.Enqueue(element);
            }

            while (pending.Count > 0)
            {
                foreach (object child in LogicalTreeHelper.GetChildren(pending.Dequeue()))
                {
                    if (child is T found)
                    {
                        return found;
                    }

                    if (child is DependencyObject next)
                    {
                        pending.Enqueue(next);
                    }
                }
            }

            return null;
        }
    }
}
