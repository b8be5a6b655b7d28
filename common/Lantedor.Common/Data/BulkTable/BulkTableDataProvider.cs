using System;
using System.Collections.Generic;

namespace Lantedor.Data.BulkTable
{
    /// <summary>A temporary table to fill in bulk: its name, its columns in reader order, and the reader of its rows.</summary>
    public abstract class BulkTableDataProvider
    {
        private readonly List<KeyValuePair<string, Type>> m_columns = new List<KeyValuePair<string, Type>>();

        /// <summary>Whether <see cref="BulkTableCreator.CreateBulkTable"/> creates the table before filling it.</summary>
        public bool CreateTable { get; protected set; }

        /// <summary>The name of the table type the database knows for these rows.</summary>
        public string SqlTableType { get; protected set; }

        public string TableName { get; protected set; }

        public BulkTableDataReader DataReader { get; protected set; }

        public IList<KeyValuePair<string, Type>> Columns => m_columns;

        protected void AddColumnDescriptor(string name, Type type)
        {
            m_columns.Add(new KeyValuePair<string, Type>(name, type));
        }
    }
}
