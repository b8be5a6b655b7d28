using System;
using System.Collections.Generic;

namespace Lantedor.VideoSurveillance.PtzManagement
{
    /// <summary>
    /// Circular linked list that discards old entries at emplacement capacity boundaries
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CircularLinkedList<T> : List<T>
    {
        #region Private Fields

        /// <summary>
        /// Fixed when the list is built and the only bound that Add enforces.
        /// </summary>
        private readonly int m_capacity;

        #endregion

        #region Public Methods

        public int Capacity
        {
            get {return m_capacity;}
        }

        public bool IsFull
        {
            get {return Count >= Capacity; }
        }

        /// <summary>
        /// Constructor. Set the maximum capacity of the linked list
        /// </summary>
        /// <param name="capacity"></param>
        public CircularLinkedList(int capacity)
        {
            // Zero or negative capacity is rejected, so IsFull can only become true once at least
            // one item is held.
            if(capacity <= 0)
            {
                throw new Exception("Circular linked list must have a capacity higher than 0");
            }
            m_capacity = capacity;
        }

        /// <summary>
        /// Add an item at the end of the list
        /// </summary>
        /// <param name="item"></param>
        public new void Add(T item)
        {
            // The oldest item (index 0) is dropped before appending, so Count never passes
            // Capacity. With capacity 3 holding a,b,c, Add(d) leaves b,c,d.
            if(IsFull)
            {
                RemoveFirst();
            }
            base.Add(item);
        }

        /// <summary>
        /// Find index of chain with specific attributes. Return -1 if not found
        /// </summary>
        /// <param name="predicate">Predicate we so to match items</param>
        /// <returns>Index of the first match. -1 if no matches</returns>
        public int IndexOf(Func<T,bool> predicate)
        {
            // Linear scan from the oldest item, so the earliest match wins.
            for (int i = 0; i < Count; i++)
            {
                if (predicate(this[i]))
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Remove the first item of the list
        /// </summary>
        private void RemoveFirst()
        {
            // Guard against an empty list, where RemoveAt(0) would throw.
            if (Count == 0)
            {
                return;
            }
            RemoveAt(0);
        }

        #endregion
    }
}
