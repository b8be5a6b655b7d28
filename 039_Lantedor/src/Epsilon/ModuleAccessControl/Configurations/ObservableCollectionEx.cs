using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// ObservableCollectionEx extends ObservableCollection providing AddRange and RemoveRange methods.
    /// </summary>
    public class ObservableCollectionEx<T>
        : ObservableCollection<T>
    {
        #region Variables

        /// <summary>
        /// While set, OnCollectionChanged drops every event, so range operations raise one Reset
        /// instead of one event per item.
        /// </summary>
        private bool m_deferNotification;

        #endregion


        #region Methods

        /// <summary>
        /// Adds the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public void AddRange(IEnumerable<T> collection)
        {
            // Only CollectionChanged is deferred. ObservableCollection still raises Count and
            // indexer property changes for each item.
            m_deferNotification = true;
            foreach (var item in collection)
            {
                Add(item);
            }

            m_deferNotification = false;
            // Reset is raised even when the collection passed in is empty.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Removes the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public void RemoveRange(IEnumerable<T> collection)
        {
            m_deferNotification = true;
            foreach (var item in collection)
            {
                Remove(item);
            }

            m_deferNotification = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Raises the <see cref="E:System.Collections.ObjectModel.ObservableCollection`1.CollectionChanged"/> event with the provided arguments.
        /// </summary>
        /// <param name="e">Arguments of the event being raised.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!m_deferNotification)
            {
                base.OnCollectionChanged(e);
            }
        }

        #endregion
    }
}
