/*
 * Maps rows of an IP range table onto IpRange objects and exposes them through a cached data
 * access class. IpRange builds its table metadata, column mapping and table name once, in a static
 * constructor, from its own attributes, and every instance hands out those shared values. Field
 * values move in the fixed order Id, IpFrom, IpTo, Subnet, whether as a sequence, a DataRow or
 * reader ordinals, and each form has a variant that leaves Id out. IpRangeDataAccess adds an
 * optional logger that it disposes along with itself.
 */
using System;
using Lantedor.Data;
using Lantedor.Diagnostics.Logging;
using Lantedor.StreamManagement.Role.Common;
using Lantedor.StreamManagement.Role.DataLayer.Helpers;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    [DataObject]
    public class IpRange : IDataObject, System.ICloneable
    {
        #region Private Fields

        private static readonly System.Collections.Generic.IEnumerable<System.Data.SqlClient.SqlBulkCopyColumnMapping> s_columnMapping;

        private static readonly System.Data.DataTable s_dataTable;
        /// <summary>
        /// Same table layout as s_dataTable but built with the flag false, which GetDataTable hands
        /// out when withId is false.
        /// </summary>
        private static readonly System.Data.DataTable s_dataTableWithoutId;
        private static readonly String s_tableName;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Runs once per process before the first use of IpRange, so reflection over the attributes
        /// happens only once and not per instance.
        /// </summary>
        static IpRange()
        {
            s_dataTable = DataObjectAttribute.DataTable(typeof(IpRange));
            s_dataTableWithoutId = DataObjectAttribute.DataTable(typeof(IpRange), false);
            s_columnMapping = Lantedor.StreamManagement.DataLayer.Helpers.DataMemberAttribute.GetColumnMapping(typeof(IpRange));
            s_tableName = DataObjectAttribute.GetTableName(typeof(IpRange));
        }

        #endregion Public Constructors

        #region Public Properties

        public System.Collections.Generic.IEnumerable<System.Data.SqlClient.SqlBulkCopyColumnMapping> ColumnMapping
        {
            get { return s_columnMapping; }
        }

        /// <summary>
        /// Order values 1 to 4 line up with the reader ordinals 0 to 3 in Fill and with the order
        /// of GetValues, so they must stay in step when a column is added or moved.
        /// </summary>
        [PrivateKeyDataMember(Order = 1)]
        public long Id { get; set; }

        public object Identity
        {
            get
            {
                return Id;
            }
        }

        [Lantedor.StreamManagement.DataLayer.Helpers.DataMember(Order = 2)]
        public String IpFrom { get; set; }

        [Lantedor.StreamManagement.DataLayer.Helpers.DataMember(Order = 3)]
        public String IpTo { get; set; }

        [Lantedor.StreamManagement.DataLayer.Helpers.DataMember(Order = 4)]
        public System.Guid Subnet { get; set; }

        public string TableName
        {
            get
            {
                return s_tableName;
            }
        }

        public bool UsesIndex { get { return true; } }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Every member is a value type or an immutable string, so this memberwise copy shares no
        /// mutable state with the original.
        /// </summary>
        public object Clone()
        {
            return new IpRange
            {
                Id = this.Id,
                IpFrom = this.IpFrom,
                IpTo = this.IpTo,
                Subnet = this.Subnet
            };
        }

        /// <summary>
        /// Reads by position, not by name, so the query must return Id, IpFrom, IpTo, Subnet in
        /// exactly that column order with matching SQL types.
        /// </summary>
        public void Fill(IDataReader reader)
        {
            this.Id = reader.GetInt64(0);
            this.IpFrom = reader.GetString(1);
            this.IpTo = reader.GetString(2);
            this.Subnet = reader.GetGuid(3);
        }

        /// <summary>
        /// Returns one of the two static tables rather than a copy, so every IpRange instance gets
        /// the same DataTable object.
        /// </summary>
        public System.Data.DataTable GetDataTable(bool withId)
        {
            return withId ? s_dataTable : s_dataTableWithoutId;
        }

        /// <summary>
        /// Lazy iterator, so each property is read when the sequence is enumerated, not when the
        /// method is called.
        /// </summary>
        public System.Collections.Generic.IEnumerable<object> GetValues()
        {
            yield return this.Id;
            yield return this.IpFrom;
            yield return this.IpTo;
            yield return this.Subnet;
        }

        public System.Collections.Generic.IEnumerable<object> GetValuesWithoutId()
        {
            yield return this.IpFrom;
            yield return this.IpTo;
            yield return this.Subnet;
        }

        /// <summary>
        /// Convert.ToInt64 accepts any numeric boxed value, so an identity returned as a decimal 42
        /// becomes the long 42.
        /// </summary>
        public void SetIdentity(object identity)
        {
            this.Id = System.Convert.ToInt64(identity);
        }

        public System.Data.DataRow FillDataRow(System.Data.DataRow dataRow)
        {
            dataRow["Id"] = Id;
            dataRow["IpFrom"] = IpFrom;
            dataRow["IpTo"] = IpTo;
            dataRow["Subnet"] = Subnet;
            return dataRow;
        }

        public System.Data.DataRow FillDataRowWithoutId(System.Data.DataRow dataRow)
        {
            dataRow["IpFrom"] = IpFrom;
            dataRow["IpTo"] = IpTo;
            dataRow["Subnet"] = Subnet;
            return dataRow;
        }

        #endregion Public Methods
    }

    public class IpRangeDataAccess : DataAccessObjectCached<IpRange, long>
    {
        #region Private Fields

        private bool m_disposed;

        #endregion Private Fields

        #region Public Constructors

        public IpRangeDataAccess(DataAccessContext dataAccessContext, DataAccess dataAccess)
            : base(dataAccessContext, dataAccess, null)
        {
        }

        #endregion Public Constructors

        #region Public Properties

        public IInstanceLogger Logger { get; set; }

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// The m_disposed flag makes repeated calls do nothing, and the logger is disposed only on
        /// an explicit dispose, not when disposing is false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing && Logger != null)
                    ((IDisposable)Logger).Dispose();
                m_disposed = true;
            }
        }

        #endregion Protected Methods
    }
}
