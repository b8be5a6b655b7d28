using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Lantedor.Data;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    /// <summary>Sql connection wrapper supporting connection pooling</summary>
    public sealed class PooledSqlConnection : IDbConnection
    {
        #region Private Fields

        private readonly DataAccessContext m_context;
        private readonly SqlConnection m_sqlConnection;
        private bool m_isDiposed;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// With a null context the wrapper owns the connection and disposes it; otherwise the
        /// connection returns to the context's pool.
        /// </summary>
        public PooledSqlConnection(DataAccessContext context, SqlConnection sqlConnection)
        {
            m_context = context;
            m_sqlConnection = sqlConnection;
        }

        #endregion Public Constructors

        #region Public Properties

        public String ConnectionString
        {
            get { return m_sqlConnection.ConnectionString; }
            // The connection string is fixed by the pool; setting it always throws.
            set { throw new NotImplementedException(); }
        }

        public Int32 ConnectionTimeout
        {
            get { return m_sqlConnection.ConnectionTimeout; }
        }

        public String Database
        {
            get { return m_sqlConnection.Database; }
        }

        public SqlConnection SqlConnection { get { return m_sqlConnection; } }

        public ConnectionState State
        {
            get { return m_sqlConnection.State; }
        }

        #endregion Public Properties

        #region Public Methods

        public void Dispose()
        {
            if (!m_isDiposed)
            {
                // Set before releasing, so a throwing release or a repeated Dispose never returns
                // the connection twice.
                m_isDiposed = true;

                if (m_context != null)
                    m_context.ReleaseConnection(this.SqlConnection);
                else
                    m_sqlConnection.Dispose();
            }
        }

        /// <summary>
        /// Convenient method to convert the explicit interface BeginTransaction from <inheritdoc cref="BeginTransaction"/> to a <see cref="SqlTransaction"/>
        /// </summary>
        /// <returns>the connection's transaction</returns>
        public SqlTransaction BeginSqlTransaction(System.Data.IsolationLevel il)
        {
            CheckDisposed();

            return this.SqlConnection.BeginTransaction(il);
        }

        /// <summary>
        /// Convenient method to convert the explicit interface BeginTransaction from <inheritdoc cref="BeginTransaction()"/> to a <see cref="SqlTransaction"/>
        /// </summary>
        /// <returns>the connection's transaction</returns>
        public SqlTransaction BeginSqlTransaction()
        {
            CheckDisposed();

            return this.SqlConnection.BeginTransaction();
        }

        /// <inheritdoc/>
        /// <returns>a transaction using database's default isolation level.</returns>
        public IDbTransaction BeginTransaction()
        {
            return BeginSqlTransaction();
        }

        /// <inheritdoc/>
        /// <returns>a transaction using the given isolation level.</returns>
        public IDbTransaction BeginTransaction(System.Data.IsolationLevel il)
        {
            return BeginSqlTransaction(il);
        }

        /// <summary> Provided for parity with <see cref="IDbConnection">connection interface</see> but is not supported</summary>
        public void ChangeDatabase(String databaseName)
        {
            throw new NotImplementedException();
        }

        /// <summary>Close the parent <see cref="SqlConnection"/> </summary>
        public void Close()
        {
            // Close is the same as Dispose: after it, the wrapper is unusable and cannot be
            // reopened.
            this.Dispose();
        }

        /// <inheritdoc/>
        public IDbCommand CreateCommand()
        {
            CheckDisposed();

            return this.SqlConnection.CreateCommand();
        }

        /// <summary>Create a command using Sql statment. </summary>
        /// <param name="il">Isolation level for the new transaction; Unspecified uses the database's default isolation level.</param>
        /// <param name="sqlstatement">The raw sql command statement.</param>
        /// <returns>A SqlCommand with the forwarded sql statement with its transaction set for the given isolation level.</returns>
        public SqlCommand CreateSqlTextCommand(IsolationLevel il, String sqlstatement, IEnumerable<SqlParameter> parameters)
        {
            CheckDisposed();

            var command = this.SqlConnection.CreateCommand();
            // Every command created here starts its own transaction, which the caller must commit
            // or roll back. Unspecified maps to the parameterless overload and so to the server's
            // default isolation level.
            command.Transaction = il == System.Data.IsolationLevel.Unspecified ?
                this.SqlConnection.BeginTransaction()
                :
                this.SqlConnection.BeginTransaction(il);
            command.CommandType = CommandType.Text;
            command.CommandText = sqlstatement;
            // A null parameters argument throws; pass an empty sequence instead, as
            // CreateSqlTextCommandNoParam does.
            command.Parameters.AddRange(parameters.ToArray());
            return command;
        }

        /// <summary>Create a command using Sql statment. </summary>
        /// <param name="sqlstatement">The raw sql command statement.</param>
        /// <returns>A SqlCommand with the forwarded sql statement with a transaction using the database's default isolation level</returns>
        public SqlCommand CreateSqlTextCommand(String sqlstatement, IEnumerable<SqlParameter> parameters)
        {
            return CreateSqlTextCommand(System.Data.IsolationLevel.Unspecified, sqlstatement, parameters);
        }

        /// <inheritdoc cref="CreateSqlTextCommand"/>
        public SqlCommand CreateSqlTextCommandNoParam(IsolationLevel il, String sqlstatement)
        {
            return CreateSqlTextCommand(il, sqlstatement, System.Linq.Enumerable.Empty<SqlParameter>());
        }

        /// <summary>Make sure the underlying connection is Open. </summary>
        public void Open()
        {
            CheckDisposed();

            // OpenWithRetry is an extension method; its retry behaviour is defined outside this
            // class.
            this.SqlConnection.OpenWithRetry();
        }

        #endregion Public Methods

        #region Private Methods

        private void CheckDisposed()
        {
            if (m_isDiposed)
                throw new ObjectDisposedException("this pooled connection has already been released");
        }

        #endregion Private Methods
    }
}
