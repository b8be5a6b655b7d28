/*
 * Creates SQL Server connections and units of work from one connection string, and switches to a
 * retrying connection when the string points at an Azure host. GetConnection returns an unopened
 * connection, while the two unit-of-work methods open it first and wrap the open connection in
 * UnitOfWork. The Azure check is recomputed on every call, so each Azure request builds a fresh
 * retry policy and re-registers the shared retry manager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Lantedor.ParkingManagement.Database.SqlGenerator;
using Lantedor.ParkingManagement.Database.Repository;
using Microsoft.Practices.EnterpriseLibrary.TransientFaultHandling;

namespace Lantedor.ParkingManagement.Database.Connection
{
    /// <summary>
    /// Sql database connection factory.
    /// </summary>
    /// <seealso cref="Lantedor.ParkingManagement.Database.Connection.IDatabaseConnectionFactory"/>
    public class SqlDatabaseConnectionFactory : IDatabaseConnectionFactory
    {
        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <value>
        /// The connection string.
        /// </value>
        public string ConnectionString { get; }

        /// <summary>
        /// Returns true if the connection is an azure connection.
        /// </summary>
        public bool IsAzureConnection => ConnectionString.IndexOf(".windows.net", StringComparison.CurrentCultureIgnoreCase) >= 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlDatabaseConnectionFactory"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public SqlDatabaseConnectionFactory(string connectionString)
        {
            // Null or empty strings are rejected here, so IsAzureConnection can call IndexOf
            // without a null check.
            Guard.ArgumentNotNullOrEmptyString(connectionString, "connectionString");
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <returns>
        /// An <see cref="IDbConnection" />.
        /// </returns>
        public IDbConnection GetConnection()
        {
            // The test is a case-insensitive search for ".windows.net" anywhere in the string, so
            // a server such as tcp:name.database.windows.net gets the retrying connection and
            // every other string gets a plain SqlConnection.
            if (IsAzureConnection)
            {
                return GetReliableSqlConnection();
            }

            return GetSqlConnection();
        }

        /// <summary>
        /// Gets the unit of work.
        /// </summary>
        /// <returns>
        /// An <see cref="IUnitOfWork" />.
        /// </returns>
        public IUnitOfWork GetUnitOfWork()
        {
            var connection = GetConnection();
            // Opened synchronously because UnitOfWork receives the connection as it is, while
            // callers of GetConnection get it closed.
            connection.Open();

            return new UnitOfWork(connection);
        }

        /// <summary>
        /// Gets the unit of work.
        /// </summary>
        /// <returns>An <see cref="IUnitOfWork" />.</returns>
        public async Task<IUnitOfWork> GetUnitOfWorkAsync()
        {
            if (IsAzureConnection)
            {
                // What gets wrapped is the awaited result of OpenAsync, not the connection object
                // built by GetReliableSqlConnection.
                var reliableConnection = await GetReliableSqlConnection().OpenAsync();
                return new UnitOfWork(reliableConnection);
            }

            var sqlConnection = GetSqlConnection();
            await sqlConnection.OpenAsync();

            return new UnitOfWork(sqlConnection);
        }

        private SqlReliableConnection GetReliableSqlConnection()
        {
            // The Incremental strategy allows 5 retries, waiting 1 second before the first and
            // adding 2 seconds each time: 1, 3, 5, 7 and 9 seconds.
            var strategy = new Incremental(
                "AzureRetry",
                5,
                TimeSpan.FromSeconds(1),
                TimeSpan.FromSeconds(2));

            var policy = new RetryPolicy<SqlDatabaseTransientErrorDetectionStrategy>(strategy);
            var manager = new RetryManager(new List<RetryStrategy> { strategy }) { DefaultRetryStrategyName = "AzureRetry" };

            // Because this runs on every Azure request, false keeps later calls from throwing when
            // a retry manager is already set.
            RetryPolicyFactory.SetRetryManager(manager, false);

            return new SqlReliableConnection(ConnectionString, policy);
        }

        private SqlConnection GetSqlConnection()
        {
            return new SqlConnection(ConnectionString);
        }
    }
}
