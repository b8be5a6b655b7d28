/*
 * Streams (int, DateTime) pairs as two columns through BulkTableDataReader. Each Read moves one
 * enumerator forward, and GetValue returns the int for column 0 or the DateTime for column 1 of
 * that row; SetTupleList replaces the sequence.
 */
using Lantedor.Data.BulkTable;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Archiver.Database.Helpers
{
    class BulkTableVideoFileBeforeDataReader : BulkTableDataReader
    {
        #region Constructor

        /// <summary>
        /// An empty default lets Read and Dispose work before any list is set.
        /// </summary>
        IEnumerator<Tuple<int, DateTime>> m_enumerator = Enumerable.Empty<Tuple<int, DateTime>>().GetEnumerator();

        public BulkTableVideoFileBeforeDataReader() { }

        public BulkTableVideoFileBeforeDataReader(IEnumerable<Tuple<int, DateTime>> values)
        {
            SetTupleList(values);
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
            // Any index other than 0 or 1 throws NotSupportedException, matching FieldCount.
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

        protected void SetTupleList(IEnumerable<Tuple<int, DateTime>> values)
        {
            Guard.ArgumentNotNull(values, "values");

            // Replacing the list disposes the previous enumerator first.
            this.m_enumerator.Dispose();
            this.m_enumerator = values.GetEnumerator();
        }

        #endregion SetTupleList

        public override int FieldCount => 2;
    }
}
