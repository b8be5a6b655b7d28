/*
 * SQL Server helpers that answer simple questions without throwing SqlException: whether a server
 * is on Azure, whether a database exists, and whether a script ran.
 */
using System;
using System.Data.SqlClient;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;

namespace Lantedor.Data
{
    public static class TSqlDatabaseHelper
    {
        /// <summary>Whether the server named is an Azure SQL server (its name ends in database.windows.net).</summary>
        public static bool IsAzure(string server)
        {
            // Trailing digits and commas, such as a port, are stripped before the suffix test:
            // srv.database.windows.net,1433 loses 1433 and the comma, and matches.
            return !string.IsNullOrEmpty(server) && server.Trim().TrimEnd(',', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9').TrimEnd(',').EndsWith(".database.windows.net", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsDatabasePresent(string server, string databaseName)
        {
            try
            {
                // A SqlException, such as an unreachable server, is reported as false, the same as
                // an absent database.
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
            // Stays empty on success.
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
                // Only SqlException is caught; other exceptions reach the caller.
                errorMessage = e.Message;
                return false;
            }
        }
    }
}
