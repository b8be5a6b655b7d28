using System;

namespace Lantedor.StreamManagement.Role.Database
{
    /// <summary>
    /// Exception thrown when a database requires an upgrade.
    /// </summary>
    public class DatabaseRequiresUpgradeException : Exception
    {
        /// <summary>
        /// Database name required upgrading.
        /// </summary>
        public string DatabaseName { get; set; }

        /// <summary>
        /// Server name of the database that requires an upgrade.
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="serverName">Server name of the database that requires an upgrade.</param>
        /// <param name="databaseName">Database name required upgrading.</param>
        public DatabaseRequiresUpgradeException(string serverName, string databaseName)
            : base("Update of database is required.")
        {
            // The message is fixed, so server and database names are carried only in these
            // properties, and handlers that report them must read them here.
            ServerName = serverName;
            DatabaseName = databaseName;
        }
    }
}
