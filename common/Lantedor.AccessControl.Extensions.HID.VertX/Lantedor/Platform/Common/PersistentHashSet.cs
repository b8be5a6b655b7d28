/*
 * Wraps an in-memory HashSet and mirrors it to a text file. The constructor loads the file's
 * non-empty lines through Parse, and each mutating call rewrites the whole file through Save.
 * Items are written with ToString and read back with Parse, so the item type must survive that
 * round trip through text, as enums and convertible primitives do. A null path keeps the set in
 * memory only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lantedor.Platform.Common
{
    /// <summary>A set kept in a file, one item a line: every change is written, and a new set reads what the file holds.</summary>
    public class PersistentHashSet<T> : ISet<T>
    {
        private readonly HashSet<T> m_items = new HashSet<T>();
        private readonly string m_path;

        public PersistentHashSet(string path)
        {
            m_path = path;
            // A missing file gives an empty set; a line that does not parse throws from the
            // constructor.
            if (path != null && File.Exists(path))
            {
                foreach (var line in File.ReadAllLines(path).Where(l => l.Length > 0))
                    m_items.Add(Parse(line));
            }
        }

        public int Count => m_items.Count;

        public bool IsReadOnly => false;

        public bool Add(T item)
        {
            var added = m_items.Add(item);
            // Only a real change writes the file, so adding an item that is already present does
            // no I/O.
            if (added)
                Save();
            return added;
        }

        void ICollection<T>.Add(T item)
        {
            Add(item);
        }

        public bool Remove(T item)
        {
            var removed = m_items.Remove(item);
            if (removed)
                Save();
            return removed;
        }

        public void Clear()
        {
            m_items.Clear();
            // Clear writes even when the set was already empty, leaving an empty file.
            Save();
        }

        public bool Contains(T item) => m_items.Contains(item);

        public void CopyTo(T[] array, int arrayIndex) => m_items.CopyTo(array, arrayIndex);

        /// <summary>
        /// The set operations always rewrite the file, whether or not they changed anything.
        /// </summary>
        public void ExceptWith(IEnumerable<T> other) { m_items.ExceptWith(other); Save(); }

        public void IntersectWith(IEnumerable<T> other) { m_items.IntersectWith(other); Save(); }

        public void SymmetricExceptWith(IEnumerable<T> other) { m_items.SymmetricExceptWith(other); Save(); }

        public void UnionWith(IEnumerable<T> other) { m_items.UnionWith(other); Save(); }

        public bool IsProperSubsetOf(IEnumerable<T> other) => m_items.IsProperSubsetOf(other);

        public bool IsProperSupersetOf(IEnumerable<T> other) => m_items.IsProperSupersetOf(other);

        public bool IsSubsetOf(IEnumerable<T> other) => m_items.IsSubsetOf(other);

        public bool IsSupersetOf(IEnumerable<T> other) => m_items.IsSupersetOf(other);

        public bool Overlaps(IEnumerable<T> other) => m_items.Overlaps(other);

        public bool SetEquals(IEnumerable<T> other) => m_items.SetEquals(other);

        public IEnumerator<T> GetEnumerator() => m_items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void Save()
        {
            if (m_path == null)
                return;
            var directory = Path.GetDirectoryName(m_path);
            if (!string.IsNullOrEmpty(directory))
                System.IO.Directory.CreateDirectory(directory);
            // Rewrites the whole file in the set's enumeration order, creating its folder first
            // when the path has one.
            File.WriteAllLines(m_path, m_items.Select(i => i.ToString()));
        }

        private static T Parse(string line)
        {
            // Enums parse by member name, which is what ToString writes; other types go through
            // Convert with the invariant culture, so "42" becomes the int 42.
            return typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), line) : (T)Convert.ChangeType(line, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
