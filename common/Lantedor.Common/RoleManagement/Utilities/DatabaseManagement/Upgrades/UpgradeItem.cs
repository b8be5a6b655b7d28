using System;
using System.Data.SqlClient;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades
{
    /// <summary>
    /// One step that brings a database from one version to the next. The state machine runs it on
    /// its open connection inside one transaction (commands from <see cref="BuildCommand"/> join
    /// it), then writes the new version.
    /// </summary>
    public abstract class UpgradeItem
    {
        private SqlConnection m_connection;
        private SqlTransaction m_transaction;

        protected UpgradeItem(int fromVersion, int toVersion)
        {
            FromVersion = fromVersion;
            ToVersion = toVersion;
        }

        public int FromVersion { get; private set; }
        public int ToVersion { get; private set; }

        /// <summary>Raised as the step goes, with points done and points in all.</summary>
        public event Action<UpgradeItem, uint, uint> Progress;

        public void Run(SqlConnection connection)
        {
            Run(connection, null);
        }

        /// <summary>Runs the step on the connection, in the transaction when one is given.</summary>
        public void Run(SqlConnection connection, SqlTransaction transaction)
        {
            m_connection = connection;
            m_transaction = transaction;
            try
            {
                Execute();
            }
            finally
            {
                m_connection = null;
                m_transaction = null;
            }
        }

        protected abstract void Execute();

        protected SqlCommand BuildCommand()
        {
            if (m_connection == null)
                throw new UpgradeException("The upgrade step is not running.");
            return new SqlCommand { Connection = m_connection, Transaction = m_transaction, CommandTimeout = 0 };
        }

        protected virtual void OnProgess(uint done, uint total)
        {
            var handler = Progress;
            if (handler != null)
                handler(this, done, total);
        }

        public override string ToString()
        {
            return GetType().Name + " " + FromVersion + "->" + ToVersion;
        }
    }
}
