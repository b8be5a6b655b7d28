using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Lantedor.StreamManagement.DataLayer.Helpers;
using Lantedor.StreamManagement.Role.DataLayer.Helpers;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    /// <summary>
    /// Describes a Subnet
    /// </summary>
    [StreamManagement.Role.DataLayer.Helpers.DataObject]
    public class Subnet : IDataObject, ICloneable, IEquatable<Subnet>
    {
        /// <summary>
        /// Built once by the static constructor from the attributes on this type and shared by
        /// every instance, so all Subnet objects map to the same columns.
        /// </summary>
        private static readonly IEnumerable<SqlBulkCopyColumnMapping> s_columnMapping;
        private static readonly DataTable s_dataTable;
        private static readonly DataTable s_dataTableWithoutId;
        private static readonly string s_tableName;
        /// <summary>
        /// Gets the column mapping for this data object
        /// </summary>
        public IEnumerable<SqlBulkCopyColumnMapping> ColumnMapping => s_columnMapping;

        /// <summary>
        /// Gets or sets this identifier of the subnet
        /// </summary>
        [PrivateKeyDataMember(Order = 1)]
        public Guid Id { get; set; }

        /// <summary>
        /// gets the identity of the object
        /// </summary>
        public object Identity => Id;

        /// <summary>
        /// Gets or sets whether this network is the default one
        /// </summary>
        public bool IsDefaultNetwork { get; set; }

        /// <summary>
        /// Gets or sets the stream locator id
        /// </summary>
        [DataMember(Order = 2)]
        public Guid StreamLocator { get; set; }

        /// <summary>
        /// Gets the name of the table used in database
        /// </summary>
        public string TableName => s_tableName;
        /// <summary>
        /// Gets or sets the Transport used to reach this Location
        /// </summary>
        [DataMember(Order = 3)]
        public byte Transport { get; set; }

        /// <summary>
        /// Gets if the data access object uses an index to index objects
        /// </summary>
        public bool UsesIndex => false;

        /// <summary>
        /// Runs before any Subnet is created; the tables, mapping and table name come from the
        /// DataMember attributes, so changing their Order changes the column layout.
        /// </summary>
        static Subnet()
        {
            s_dataTable = DataObjectAttribute.DataTable(typeof(Subnet));
            s_dataTableWithoutId = DataObjectAttribute.DataTable(typeof(Subnet), false);

            s_columnMapping = typeof(Subnet).GetColumnMapping();

            s_tableName = DataObjectAttribute.GetTableName(typeof(Subnet));
        }

        #region Methods

        /// <summary>
        /// Returns a copy of this object
        /// </summary>
        /// <returns> The copy</returns>
        public object Clone()
        {
            // IsDefaultNetwork is not copied, so every clone starts with it false; callers that
            // need it must set it again after cloning.
            return new Subnet
            {
                Id = Id,
                StreamLocator = StreamLocator,
                Transport = Transport
            };
        }

        /// <summary>
        /// Returns true if objects are the same
        /// </summary>
        /// <param name="other">Other object to compare with</param>
        /// <returns>True or False</returns>
        public bool Equals(Subnet other)
        {
            // Equality and the hash code use only Id, so two subnets with the same Id but a
            // different locator or transport are equal.
            return other != null && Id == other.Id;
        }

        /// <summary>
        /// Fills object with values from dataReader
        /// </summary>
        /// <param name="reader">Reader to get values from</param>
        public void Fill(Helpers.IDataReader reader)
        {
            // Column positions follow the DataMember Order values: Id, then StreamLocator, then
            // Transport; reordering the attributes without changing these indexes reads the wrong
            // columns.
            Id = reader.GetGuid(0);
            StreamLocator = reader.GetGuid(1);
            Transport = reader.GetByte(2);
        }

        /// <summary>
        /// Returns the corresponding DataTable for the DataObject
        /// </summary>
        /// <param name="withId">If this flag is set to true, the identity will be included in the values</param>
        /// <returns>The DataTable</returns>
        public DataTable GetDataTable(bool withId)
        {
            // Both tables are shared static instances, so a caller that adds rows to the returned
            // table changes it for every Subnet.
            if (!withId)
            {
                return s_dataTableWithoutId;
            }

            return s_dataTable;
        }

        /// <summary>
        ///     Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        ///     A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        /// <summary>
        /// Return the list of values corresponding to the datatable returned in GetDataTable
        /// </summary>
        /// <returns>A list of values</returns>
        /// <remarks>Should not change the order of the columns</remarks>
        public IEnumerable<object> GetValues()
        {
            // The yield order must match the columns of the table from GetDataTable(true): Id,
            // StreamLocator, Transport.
            yield return Id;
            yield return StreamLocator;
            yield return Transport;
        }



        /// <summary>
        /// Return the list of values corresponding to the datatable returned in GetDataTable
        /// </summary>
        /// <returns>A list of values</returns>
        /// <remarks>Should not change the order of the columns</remarks>
        public IEnumerable<object> GetValuesWithoutId()
        {
            // Same order as GetValues without the Id, matching the table from GetDataTable(false).
            yield return StreamLocator;
            yield return Transport;
        }

        /// <summary>
        /// Set the identity of this object
        /// </summary>
        /// <param name="identity">TDataObject identity</param>
        public void SetIdentity(object identity)
        {
        }


        /// <summary>
        /// Populate a DataRow from this DataObject information
        /// </summary>
        /// <param name="dataRow">TDataObject DataRow</param>
        /// <returns>Populated DataRow</returns>
        public DataRow FillDataRow(DataRow dataRow)
        {
            // The column names must match those produced from the attributes; an unknown name
            // makes the DataRow indexer throw.
            dataRow["Id"] = Id;
            dataRow["StreamLocator"] = StreamLocator;
            dataRow["Transport"] = Transport;

            return dataRow;
        }

        /// <summary>
        /// Fills the data row without id.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        public DataRow FillDataRowWithoutId(DataRow dataRow)
        {
            dataRow["StreamLocator"] = StreamLocator;
            dataRow["Transport"] = Transport;
            return dataRow;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The "D" format gives the hyphenated 36-character form, for example
            // 00000000-0000-0000-0000-000000000000.
            return Id.ToString("D");
        }

        #endregion
    }
}
