/*
 * Builds SQL Server connection strings and asks a server simple questions about a database,
 * opening a new connection for each call through the retrying open and execute helpers. Existence
 * is checked from the master database, and size from inside the database itself, so the size query
 * needs the database to exist and be reachable.
 */
using System;
using System.Data.SqlClient;
using Lantedor.Data;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement
{
    /// <summary>Questions about a database asked of its server's master database.</summary>
    public static class DatabaseHelper
    {
        /// <summary>A connection string to one database of a server; integrated security when no user is given.</summary>
        public static string BuildConnectionString(string instance, string database, string user, string password)
        {
            // A null database name connects to master; with no user, integrated security is used
            // and the password is ignored.
            var builder = new SqlConnectionStringBuilder { DataSource = instance, InitialCatalog = database ?? "master" };
            if (string.IsNullOrEmpty(user))
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = user;
                builder.Password = password;
            }

            return builder.ToString();
        }

        public static bool DatabaseExists(string instance, string database, string user, string password)
        {
            using (var connection = new SqlConnection(BuildConnectionString(instance, "master", user, password)))
            using (var command = new SqlCommand("SELECT COUNT(*) FROM sys.databases WHERE name = @name", connection))
            {
                // The name is passed as a parameter, so it is compared as data and never placed in
                // the SQL text.
                command.Parameters.AddWithValue("@name", database);
                connection.OpenWithRetry();
                return Convert.ToInt32(command.ExecuteScalarWithRetry()) > 0;
            }
        }

        /// <summary>The size of the database's files, in megabytes, as text.</summary>
        public static string GetDatabaseSize(string instance, string database, string user, string password)
        {
            // sys.database_files reports size in 8 KB pages, so the sum times 8 is kilobytes and
            // the division by 1024 is whole megabytes, truncated: 1300 pages gives 10400 KB, which
            // is 10 MB. The bigint cast keeps a large sum from overflowing int.
            using (var connection = new SqlConnection(BuildConnectionString(instance, database, user, password)))
            using (var command = new SqlCommand("SELECT SUM(CAST(size AS bigint)) * 8 / 1024 FROM sys.database_files", connection))
            {
                connection.OpenWithRetry();
                return Convert.ToString(command.ExecuteScalarWithRetry()) + " MB";
            }
        }
    }
}
