using System;

namespace Lantedor.StreamManagement.Role.DataLayer.Helpers
{
    /// <summary>
    /// Defines the constraints of a foreign key
    /// </summary>
    public interface IForeignKeyInfo
    {
        /// <summary>
        /// Gets the type of the referenced table
        /// </summary>
        Type ReferenceTableType { get; }

        /// <summary>
        /// Gets the type of the table
        /// </summary>
        Type TableType { get; }

        /// <summary>
        /// Gets the column name staring the foreign key
        /// </summary>
        string ColumnName { get; }
    }

    /// <summary>
    /// Defines the constraints of a foreign key
    /// </summary>
    /// <typeparam name="TRefingTable">The type of the table referencing another table</typeparam>
    /// <typeparam name="TRefedTable">The type of the table being referenced</typeparam>
    public interface IForeignKeyInfo< out TRefingTable, out TRefedTable> : IForeignKeyInfo
        where TRefingTable : IDataAccessObject
        where TRefedTable : IDataAccessObject
    {
        /// <summary>
        /// Gets the referenced table
        /// </summary>
        TRefedTable ReferencedTable { get; }

        /// <summary>
        /// Gets the referenced table
        /// </summary>
        TRefingTable ReferencingTable { get; }
    }
}
