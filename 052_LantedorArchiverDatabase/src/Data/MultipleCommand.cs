using System;
using System.Collections.Generic;
using System.Data.SqlClient;


namespace Lantedor.Archiver.Database.Data
{
    /// <summary>
    /// Class containing SQL query and SQL query actions
    /// </summary>
    public class MultipleCommand
    {
        /// <summary>
        /// Gets or sets the SQL query as plain text.
        /// </summary>
        public string CommandText { get; set; }

        /// <summary>
        /// Gets or sets a list of action to execute (sequentialy) before the SQL query is executed. Those actions takes a SqlConnection as parameters so they are able to use the existing connection. (this ensures the transaction protection)
        /// </summary>
        public List<Action<SqlConnection>> PreQueryActions { get; set; }

        /// <summary>
        /// Gets or sets a list of action to execute (sequentialy) after the SQL query is executed. Those actions takes a SqlConnection as parameters so they are able to use the existing connection. (this ensures the transaction protection)
        /// </summary>
        public List<Action<SqlConnection>> PostQueryActions { get; set; }

        /// <summary>
        /// Both action lists start empty, so callers can add to them directly. CommandText stays
        /// null until it is assigned.
        /// </summary>
        public MultipleCommand()
        {
            PreQueryActions = new List<Action<SqlConnection>>();
            PostQueryActions = new List<Action<SqlConnection>>();
        }
    }
}
