using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Stable insertion sort through the indexer, raising a Replace notification for each move.
        /// An item shifts only when Compare returns a positive value.
        /// </summary>
        public void Sort(IComparer<T> comparer)
        {
            #region Insertion sort
            for (int i = 1; i < Count; i++)
            {
                T item = base[i];
                int j;
                for (j = i; j > 0 && comparer.Compare(base[j - 1], item) > 0; j--)
                {
                    base[j] = base[j - 1];
                }
                base[j] = item;
            }
            #endregion
        }

        public void Sort()
        {
            Sort(Comparer<T>.Default);
        }
    }
}
