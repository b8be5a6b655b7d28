/*
 * Feeds a sequence of ints to a bulk copy as single-column rows, one per Read.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Data.BulkTable
{
    /// <summary>One int column, from a sequence.</summary>
    public class BulkTableInt32DataReader : BulkTableDataReader
    {
        private readonly IEnumerator<int> m_enumerator;

        public BulkTableInt32DataReader(IEnumerable<int> values)
        {
            // A null sequence is read as empty, so the first Read returns false.
            m_enumerator = (values ?? Enumerable.Empty<int>()).GetEnumerator();
        }

        public override int FieldCount => 1;

        /// <summary>
        /// The column index is ignored; the value is valid only after Read has returned true.
        /// </summary>
        public override object GetValue(int i) => m_enumerator.Current;

        public override bool Read() => m_enumerator.MoveNext();

        public override void Dispose()
        {
            m_enumerator.Dispose();
        }
    }
}
