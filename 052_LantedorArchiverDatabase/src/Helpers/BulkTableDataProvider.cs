using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Data;
using Lantedor.Data.BulkTable;

namespace Lantedor.Archiver.Database.Helpers
{
    /// <summary>
    /// Archiver specific implementation of the BulkTableDataProvider
    /// </summary>
    internal class BulkTableEventDataProvider : BulkTableDataProvider
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="bulkTableDataReader"></param>
        /// <param name="tableName"></param>
        public BulkTableEventDataProvider(BulkTableDataReader bulkTableDataReader, string tableName)
        {
            // The provider asks for its table to be created instead of expecting it to exist
            // already.
            CreateTable = true;
            // The table type name must match a type known to the database.
            SqlTableType = "BulkEvent";
            TableName = tableName;

            // Columns are added in reader field order: index 0 is SourceNo, index 1 is DateTime.
            AddColumnDescriptor("SourceNo", typeof(int));
            AddColumnDescriptor("DateTime", typeof(DateTime));

            DataReader = bulkTableDataReader;
        }
    }

    /// <summary>
    /// Archiver specific implementation of the BulkTableDataProvider
    /// </summary>
    internal class BulkTableVideoFileBeforeDataProvider : BulkTableDataProvider
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="bulkTableDataReader"></param>
        /// <param name="tableName"></param>
        public BulkTableVideoFileBeforeDataProvider(BulkTableDataReader bulkTableDataReader, string tableName)
        {
            // The provider asks for its table to be created before the data is inserted.
            CreateTable = true;
            SqlTableType = "BulkVideoFileBefore";
            TableName = tableName;
            
            // Column order must match the reader fields: SourceNo first, StartDateTime second.
            AddColumnDescriptor("SourceNo", typeof(int));
            AddColumnDescriptor("StartDateTime", typeof(DateTime));
            
            DataReader = bulkTableDataReader;
        }
    }

    /// <summary>
    /// Archiver specific implementation of the BulkTableDataProvider
    /// </summary>
    internal class BulkTableFirstVideoFileDataProvider : BulkTableDataProvider
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="bulkTableDataReader"></param>
        /// <param name="tableName"></param>
        public BulkTableFirstVideoFileDataProvider(BulkTableDataReader bulkTableDataReader, string tableName)
        {
            // The provider asks for its table to be created before insertion.
            CreateTable = true;
            SqlTableType = "BulkFirstVideoFile";
            TableName = tableName;

            // Column order must match the reader fields: SourceNo, then No.
            AddColumnDescriptor("SourceNo", typeof(int));
            AddColumnDescriptor("No", typeof(int));

            DataReader = bulkTableDataReader;
        }
    }

    /// <summary>
    /// Describes a DataReader object for Archiver Event data.
    /// </summary>
    internal class BulkTableEventDataReader : BulkTableDataReader
    {
        /// <summary>
        /// Returns 2.  This Archiver specific DataReader has fields: sourceNo and DateTime.
        /// </summary>
        public override int FieldCount
        {
            // Fixed at two to match GetValue, which only handles indexes 0 and 1.
            get { return 2; }
        }

        /// <summary>
        /// The underlying enumerator.
        /// </summary>
        private IEnumerator<Tuple<int, DateTime>> m_enumerator = Enumerable.Empty<Tuple<int, DateTime>>().GetEnumerator();

        /// <summary>
        /// Default constructor.
        /// </summary>
        public BulkTableEventDataReader()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="values">A sequence of tuples.</param>
        public BulkTableEventDataReader(IEnumerable<Tuple<int, DateTime>> values)
        {
            // Replaces the empty default enumerator with one over the given tuples.
            SetTupleList(values);
        }

        /// <summary>
        /// Dispose the underlying enumerator.
        /// </summary>
        public override void Dispose()
        {
            // Only the current enumerator is disposed; ones replaced earlier were already disposed
            // in SetTupleList.
            m_enumerator.Dispose();
        }

        /// <summary>
        /// Gets the value for a specified column index (use harcoded values)
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>The value for the specified column.</returns>
        public override object GetValue(int i)
        {
            // Valid only after a Read that returned true; the value comes from the current tuple.
            var current = m_enumerator.Current;
            switch(i)
            {
                case 0:
                    return current.Item1;
                case 1:
                    return current.Item2;
                default:
                    // Any index other than 0 or 1 throws, matching a field count of two.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Read dummy function (MoveNext)
        /// </summary>
        /// <returns>Value of the moveNext.</returns>
        public override bool Read()
        {
            // Returns false once the sequence ends, which ends the bulk copy.
            return m_enumerator.MoveNext();
        }

        /// <summary>
        /// Sets the tuple list.
        /// </summary>
        /// <param name="values">The values.</param>
        protected void SetTupleList(IEnumerable<Tuple<int, DateTime>> values)
        {
            // A null sequence is rejected before the old enumerator is touched, so the reader
            // keeps its previous state.
            Guard.ArgumentNotNull(values, nameof(values));
            // The old enumerator is disposed first so replacing the list does not leave it open.
            m_enumerator.Dispose();
            m_enumerator = values.GetEnumerator();
        }
    }
}
