/*
 * Wraps a SqlConnection so that opening it, synchronously or asynchronously, runs under the given
 * retry policy. The Transient Fault Handling block re-runs the open when the SQL Database
 * detection strategy classifies the error as transient. It rethrows for any other error or once
 * the retries run out. Every other IDbConnection member goes straight to the inner connection,
 * which the wrapper creates from the connection string and disposes in Dispose. Commands and
 * transactions come from the inner connection and run outside the policy.
 */
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Microsoft.Practices.EnterpriseLibrary.TransientFaultHandling;

namespace Lantedor.ParkingManagement.Database.Connection
{
    /// <summary>
    /// A SQL connection whose opening is retried by a retry policy while the failure is transient
    /// (Azure SQL); everything else goes to the inner connection.
    /// </summary>
    public class SqlReliableConnection : IDbConnection
    {
        private readonly SqlConnection m_connection;
        private readonly RetryPolicy<SqlDatabaseTransientErrorDetectionStrategy> m_policy;

        public SqlReliableConnection(string connectionString, RetryPolicy<SqlDatabaseTransientErrorDetectionStrategy> policy)
        {
            m_connection = new SqlConnection(connectionString);
            m_policy = policy;
        }

        public async Task<SqlReliableConnection> OpenAsync()
        {
            // The lambda starts a fresh OpenAsync on each attempt, because a faulted task cannot
            // be awaited again to retry it.
            await m_policy.ExecuteAsync(() => m_connection.OpenAsync());
            // Returning the wrapper lets a caller create and open it in one awaited expression.
            return this;
        }

        /// <summary>
        /// The policy calls Open again after each transient failure.
        /// </summary>
        public void Open() => m_policy.ExecuteAction(m_connection.Open);

        public string ConnectionString { get => m_connection.ConnectionString; set => m_connection.ConnectionString = value; }
        public int ConnectionTimeout => m_connection.ConnectionTimeout;
        public string Database => m_connection.Database;
        public ConnectionState State => m_connection.State;
        public IDbTransaction BeginTransaction() => m_connection.BeginTransaction();
        public IDbTransaction BeginTransaction(IsolationLevel il) => m_connection.BeginTransaction(il);
        public void ChangeDatabase(string databaseName) => m_connection.ChangeDatabase(databaseName);
        public void Close() => m_connection.Close();
        public IDbCommand CreateCommand() => m_connection.CreateCommand();
        public void Dispose() => m_connection.Dispose();
    }
}
