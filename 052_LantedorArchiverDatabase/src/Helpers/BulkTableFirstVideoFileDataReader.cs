/*
 * Presents a sequence of integer pairs as a two-column reader built on BulkTableDataReader. Read
 * advances one enumerator, GetValue reads a column of its current pair, SetInt32List swaps in a
 * new sequence and Dispose releases it.
 */
using Lantedor.Data.BulkTable;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Archiver.Database.Helpers
{
    class BulkTableFirstVideoFileDataReader : BulkTableDataReader
    {
        #region Constructor

        /// <summary>
        /// Starts empty, so the parameterless constructor gives a reader whose first Read returns
        /// false.
        /// </summary>
        IEnumerator<Tuple<int, int>> m_enumerator = Enumerable.Empty<Tuple<int, int>>().GetEnumerator();

        public BulkTableFirstVideoFileDataReader() { }

        public BulkTableFirstVideoFileDataReader(IEnumerable<Tuple<int, int>> ints)
        {
            SetInt32List(ints);
        }
        #endregion

        public override void Dispose()
        {
            this.m_enumerator.Dispose();
        }

        #region Read

        public override object GetValue(int i)
        {
            var current = m_enumerator.Current;
            // Current is only meaningful after Read returned true; column 0 is Item1, column 1 is
            // Item2, others throw.
            switch (i)
            {
                case 0:
                    return current.Item1;
                case 1:
                    return current.Item2;
                default:
                    throw new NotSupportedException();
            }
        }

        public override bool Read()
        {
            return this.m_enumerator.MoveNext();
        }

        #endregion Read

        #region SetTupleList

        protected void SetInt32List(IEnumerable<Tuple<int, int>> ints)
        {
            Guard.ArgumentNotNull(ints, "ints");

            // The old enumerator is disposed before being replaced, so it is not left open.
            this.m_enumerator.Dispose();
            this.m_enumerator = ints.GetEnumerator();
        }

        #endregion SetTupleList

        public override int FieldCount => 2;
    }
}
