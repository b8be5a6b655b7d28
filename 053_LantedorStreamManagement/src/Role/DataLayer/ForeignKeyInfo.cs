using Lantedor.StreamManagement.Role.DataLayer.Helpers;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    /// <summary>
    /// Represent the reference info between a foreign key in a table
    /// and a referenced object (primary key) by this key.
    /// </summary>
    /// <typeparam name="TRefingTable">Type of the foreigh key's table</typeparam>
    /// <typeparam name="TRefedTable">Type of the referenced object</typeparam>
    /// <example>
    /// For example, the table [CameraConnection] contains a foreign key to [Camera] (ie, CameraID), if one wants to store
    /// table information in the cache and enforce DB integrity, one way of doing so is to declare a ForeignKeyInfo
    /// 
    ///     public sealed class ForeignKeyInfo(CameraConnectionDataAccess, CameraDataAccess, "CameraID")
    /// 
    /// Each instance of this class will inform the ForeignKeyInfoCheck mechanism that a check is needed between this
    /// 2 tables for a relationship. If one of the records does not match in the ReferencingTable or the ReferencedTable
    /// , a redirection against one or the other of the tables will be made
    /// </example>
    public sealed class ForeignKeyInfo<TRefingTable, TRefedTable> : IForeignKeyInfo<TRefingTable, TRefedTable>
        where TRefingTable : IDataAccessObject
        where TRefedTable : IDataAccessObject
    {
        #region Private Fields

        /// <summary>
        /// The three fields are set once in the constructor and never validated, so a null table or
        /// column name surfaces only when a property is read.
        /// </summary>
        private readonly string m_columnName;
        private readonly TRefedTable m_referencedTable;
        private readonly TRefingTable m_referencingTable;

        #endregion Private Fields

        #region Public Constructors

        public ForeignKeyInfo(TRefingTable referencingTable, TRefedTable referencedTable, string columnName)
        {
            m_referencingTable = referencingTable;
            m_referencedTable = referencedTable;
            m_columnName = columnName;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Reports the runtime type of the instance, which can be a subclass of TRefedTable; this
        /// getter throws if the referenced table was null.
        /// </summary>
        public System.Type ReferenceTableType { get { return ReferencedTable.GetType(); } }

        /// <summary>
        /// Same rule as ReferenceTableType but for the referencing table; a null table makes this
        /// getter throw.
        /// </summary>
        public System.Type TableType { get { return ReferencingTable.GetType(); } }

        /// <summary>
        /// Column Name referencing the ReferencedTable
        /// </summary>
        public string ColumnName { get { return m_columnName; } }

        /// <summary>
        /// The referenced table with its primary key
        /// </summary>
        public TRefedTable ReferencedTable { get { return m_referencedTable; } }

        /// <summary>
        /// The Table containing a columns referencing the ReferencedTable (ie, by containing its primary key)
        /// </summary>
        public TRefingTable ReferencingTable { get { return m_referencingTable; } }

        #endregion Public Properties
    }

    /// <summary>
    /// Helper class to create ForeignKeyInfo instances
    /// </summary>
    public sealed class ForeignKeyTableInfo<TRefingTable> where TRefingTable : IDataAccessObject
    {
        #region Public Fields

        /// <summary>
        /// Column Name referencing the ReferencedTable
        /// </summary>
        public readonly string ColumnName;

        /// <summary>
        /// Public readonly field: it is fixed at construction but the object it points to stays
        /// mutable.
        /// </summary>
        public readonly TRefingTable ReferencingTable;

        #endregion Public Fields

        #region Public Constructors

        public ForeignKeyTableInfo(TRefingTable referencingTable, string columnName)
        {
            ReferencingTable = referencingTable;
            ColumnName = columnName;
        }

        #endregion Public Constructors
    }
}
