using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

// Written from its callers in 049 (FeatureManagementPresenter, ActionSelectionCtl) and 054.
namespace Lantedor.Windows.Controls
{
    /// <summary>An observable collection that can sort itself in place, so bound views follow the new order.</summary>
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Sorts the items by the key (a stable sort), moving each one to its new place with a Move
        /// notification.
        /// </summary>
        public void Sort<TKey>(Func<T, TKey> keySelector, ListSortDirection direction)
        {
            if (keySelector == null)
            {
                throw new ArgumentNullException("keySelector");
            }

            List<T> sorted = direction == ListSortDirection.Ascending
                ? this.OrderBy(keySelector).ToList()
                : this.OrderByDescending(keySelector).ToList();

            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < sorted.Count; i++)
            {
                for (int j = i; j < Count; j++)
                {
                    if (comparer.Equals(this[j], sorted[i]))
                    {
                        if (j != i)
                        {
                            Move(j, i);
                        }
                        break;
                    }
                }
            }
        }
    }
}
