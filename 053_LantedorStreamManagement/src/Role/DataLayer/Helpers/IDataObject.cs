using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Lantedor.StreamManagement.Role.DataLayer.Helpers
{
    /// <summary>
    /// Defines an abstract object that query a table
    /// </summary>
    public interface IDataObject : ICloneable
    {
        /// <summary>
        /// Sets the identity of the object
        /// </summary>
        /// <param name="identity">The object id</param>
        void SetIdentity(object identity);

        /// <summary>
        /// Gets whether object uses an index
        /// </summary>
        bool UsesIndex { get; }

        /// <summary>
        /// Gets the identity of the object that uses an index.
        /// </summary>
        object Identity { get; }

        /// <summary>
        /// Fills the data from a data reader
        /// </summary>
        /// <param name="reader">The data</param>
        void Fill(IDataReader reader);

        /// <summary>
        /// Gets all the values of the object
        /// </summary>
        /// <returns>List of object values</returns>
        IEnumerable<object> GetValues();

        /// <summary>
        /// Gets all the values of the object not including the unique index
        /// </summary>
        /// <returns>List of object values</returns>
        IEnumerable<object> GetValuesWithoutId();

        /// <summary>
        /// Fills the data in the provided data row.
        /// </summary>
        /// <param name="dataRow">The row where to fill the data</param>
        /// <returns>The data row</returns>
        DataRow FillDataRow(DataRow dataRow);

        /// <summary>
        /// Fills the data in the provided data row except for the id
        /// </summary>
        /// <param name="dataRow">The row where to fill the data</param>
        /// <returns>The data row</returns>
        DataRow FillDataRowWithoutId(DataRow dataRow);

        /// <summary>
        /// Returns the data table mapping
        /// </summary>
        /// <param name="withId">Whether to exclude the id in the columns</param>
        /// <returns>The data table</returns>
        DataTable GetDataTable(bool withId);

        /// <summary>
        /// Gets the sql column mapping
        /// </summary>
        IEnumerable<SqlBulkCopyColumnMapping> ColumnMapping { get; }

        /// <summary>
        /// Gets the table name
        /// </summary>
        string TableName { get; }
    }
}
