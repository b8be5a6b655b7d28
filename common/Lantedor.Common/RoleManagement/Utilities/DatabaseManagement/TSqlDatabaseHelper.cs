using System;
using System.Data.SqlClient;
using Lantedor.Data;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement
{
    /// <summary>Runs T-SQL text against a database of a server with integrated security.</summary>
    public static class TSqlDatabaseHelper
    {
        public static bool IsDatabasePresent(string server, string databaseName)
        {
            try
            {
                return DatabaseHelper.DatabaseExists(server, databaseName, null, null);
            }
            catch (SqlException)
            {
                return false;
            }
        }

        /// <summary>Runs the script; false with the server's message when it fails.</summary>
        public static bool ExecuteQuery(string script, string server, string databaseName, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                using (var connection = new SqlConnection(DatabaseHelper.BuildConnectionString(server, databaseName, null, null)))
                using (var command = new SqlCommand(script, connection))
                {
                    connection.OpenWithRetry();
                    command.ExecuteNonQueryWithRetry();
                    return true;
                }
            }
            catch (SqlException e)
            {
                errorMessage = e.Message;
                return false;
            }
        }
    }
}
