using System.Collections.Generic;
using System.Data.SqlClient;

namespace Lantedor.Archiver.Database.Query
{
    /// <summary>
    /// Defines an abstract base class for a search criteria.
    /// </summary>
    public abstract class QueryCriteria
    {
        /// <summary>
        /// Specifies a row count limit for the query results.
        /// Set it to <b>zero</b> to retrieve all records.
        /// </summary>
        public int MaximumResultsCount { get; set; }

        /// <summary>
        /// Returns the SqlCommand for the query.
        /// </summary>
        /// <param name="connection">Connection to Sql database to use for query.</param>
        /// <param name="sourceIdsToQuery">Ids of sources to filter result.</param>
        /// <returns>Sql query command.</returns>
        public abstract SqlCommand ToSelectCommand(SqlConnection connection, ICollection<int> sourceIdsToQuery);

        /// <summary>
        /// Defines the comparison operator.
        /// </summary>
        public enum SearchComparison
        {
            /// <summary>
            /// Undefined operator.
            /// </summary>
            Invalid = 0,
            /// <summary>
            /// Equality operator.
            /// </summary>
            Equal,
            /// <summary>
            /// Less-than operator.
            /// </summary>
            Less,
            /// <summary>
            /// Greater-than operator.
            /// </summary>
            Greater,
            /// <summary>
            /// Less-than or equal to operator.
            /// </summary>
            LessOrEqual,
            /// <summary>
            /// Greater-than or equal to operator.
            /// </summary>
            GreaterOrEqual,
            // The names 051's callers use for the same operators.
            LessThan = Less,
            LessOrEqualThan = LessOrEqual,
            GreaterOrEqualThan = GreaterOrEqual,
            GreaterThanOrEqual = GreaterOrEqual
        }

        protected QueryCriteria()
        {
            // -1 means no limit. Every subclass emits TOP only for values above zero.
            MaximumResultsCount = -1;
        }

        /// <summary>
        /// Converts the specified SearchComparison to the corresponding SQL operator.
        /// </summary>
        /// <param name="op">Operator to be converted.</param>
        /// <returns>Returns the SQL operator.</returns>
        public string ToString(SearchComparison op)
        {
            // Invalid, or any undefined value, throws. An active time filter therefore needs a
            // real operator.
            switch (op)
            {
                case SearchComparison.Less:
                    return "<";
                case SearchComparison.Equal:
                    return "=";
                case SearchComparison.LessOrEqual:
                    return "<=";
                case SearchComparison.GreaterOrEqual:
                    return ">=";
                case SearchComparison.Greater:
                    return ">";
                default:
                    throw new System.IO.InvalidDataException("Invalid comparison operator : " + op);
            }
        }

        /// <summary>
        /// Returns the list of parameter names holding the specified disks.
        /// </summary>
        /// <param name="disks">Disks to filter on.</param>
        /// <returns>Comma separated parameter names, or an empty literal when there is no disk.</returns>
        protected static string ToDiskParameterList(IList<string> disks)
        {
            if (disks.Count == 0)
            {
                // An empty list returns '' so that IN ('') stays valid SQL. It matches only rows
                // whose Drive is an empty string.
                return "''";
            }

            var names = new string[disks.Count];
            for (int i = 0; i < disks.Count; i++)
            {
                // Three disks give "@Disk0,@Disk1,@Disk2". AddDiskParameters must build the same
                // names in the same order.
                names[i] = "@Disk" + i;
            }
            return string.Join(",", names);
        }

        /// <summary>
        /// Adds the values of the parameters named by <see cref="ToDiskParameterList"/>.
        /// </summary>
        /// <param name="command">Command receiving the parameters.</param>
        /// <param name="disks">Disks to filter on.</param>
        protected static void AddDiskParameters(SqlCommand command, IList<string> disks)
        {
            for (int i = 0; i < disks.Count; i++)
            {
                // A null entry is sent as an empty string, because a parameter whose value is null
                // is not sent at all.
                command.Parameters.AddWithValue("@Disk" + i, (object)disks[i] ?? string.Empty);
            }
        }
    }
}
