using System.Collections.Generic;

namespace Lantedor.StreamManagement.Role.DataLayer.Helpers
{
    /// <summary>
    /// Defines an interface for data access behavior helper.
    /// </summary>
    public interface IDataAccessObject
    {
        /// <summary>
        /// Gets the counts of all data
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Deletes all data
        /// </summary>
        void DeleteAll();

        /// <summary>
        /// Gets the count specific to a statement
        /// </summary>
        /// <param name="statement">The statement</param>
        /// <param name="parameters">Parameters</param>
        /// <returns>The count of specific selection</returns>
        int GetCountSpecific(string statement, params object[] parameters);

        /// <summary>
        /// Deletes the specific information contained in the where in
        /// </summary>
        /// <typeparam name="T">The type of the columnValues</typeparam>
        /// <param name="columnName">Column name</param>
        /// <param name="columnValues">column values</param>
        /// <returns>The deleted objects</returns>
        IList<object> DeleteWhereIn<T>(string columnName, IEnumerable<T> columnValues);
    }
}
