using System;
using System.Collections.Generic;

namespace Lantedor.VideoSurveillance.PtzManagement
{
   /// <summary>
   /// Used to provide information if event is an event or a command.
   /// </summary>
    public class PtzEventArgs: System.EventArgs
    {

        /// <summary>
        /// Gets the event.
        /// </summary>
        /// <value>The event.</value>
        public Lantedor.Synergis.Routables.Events.Event Event { get; private set; }

        #region ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="PtzEventArgs"/> class.
        /// </summary>
        /// <param name="event">The event.</param>
        public PtzEventArgs(Lantedor.Synergis.Routables.Events.Event @event)
        {
            Event = @event;
        }
        #endregion
    }

   /// <summary>
   /// A sortedlist which can have a msame key for different values.
   /// For example, useful to map 'user-priorities' for different 'privileged entities'.
   /// </summary>
   /// <typeparam name="TK">The type of the key</typeparam>
   /// <typeparam name="TV">The type of the value</typeparam>
    public class MultiKeySortedList<TK, TV> : SortedList<TK, List<TV>>
    {
        /// <summary>
        /// Adds a map betwwen the key and the value
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Add(TK key, TV value)
        {
            // An existing key gets the value appended, duplicates included; the sort order of keys
            // is kept by SortedList.
            if (Keys.Contains(key))
            {
                this[key].Add(value);
            }
            else
            {
                var list = new List<TV> { value };
                // Resolves to the base SortedList.Add, since the argument is a List of TV.
                Add(key, list);
            }
        }

        /// <summary>
        /// Changes the key of value.
        /// </summary>
        /// <param name="newKey">The new key.</param>
        /// <param name="value">The value.</param>
        public void ChangeKeyOfValue(TK newKey, TV value)
        {
            // Removes the value from every key first, so afterwards it sits under newKey only, one
            // instance per list that held it.
            RemoveValue(value);
            Add(newKey, value);
        }

        /// <summary>
        /// Determines whether there is at least one key which as the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the a key was found with the specified value; otherwise <c>false</c></returns>
        public bool ContainsValue(TV value)
        {
            foreach (var p in this)
            {
                foreach (var v in p.Value)
                {
                    // Uses Equals on the stored item, so a null stored value throws
                    // NullReferenceException.
                    if (v.Equals(value))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Remove the match beteen this key and the value
        /// </summary>
        /// <param name="value">The value.</param>
        public void RemoveValue(TV value)
        {
            var toRemove = new List<TK>();
            foreach (var p in this)
            {
                // List.Remove drops only the first equal item per key; duplicates under the same
                // key remain.
                if (!p.Value.Remove(value))
                    continue;

                if (p.Value.Count == 0)
                    toRemove.Add(p.Key);
            }

            // Keys are removed after enumeration because modifying the SortedList while
            // enumerating it throws.
            foreach (var key in toRemove)
            {
                Remove(key);
            }
        }
        /// <summary>
        /// Returns the sumed number of values found in the MultiKeySortedList
        /// </summary>
        /// <returns>Returns the fake length of the list</returns>
        public int CountValues()
        {
            var countValues = 0;
            foreach (var p in this)
            {
                countValues += p.Value.Count;
            }
            return countValues;
        }
        /// <summary>
        /// Copies this instance.
        /// </summary>
        /// <returns></returns>
        public MultiKeySortedList<TK, TV> Copy()
        {
            // Shallow copy: the new instance shares the same value lists, so editing a list in one
            // affects the other.
            var mksl = new MultiKeySortedList<TK, TV>();
            foreach (var p in this)
            {
                mksl.Add(p.Key,p.Value);
            }
            return mksl;
        }
    }

}
