using System.Data.SqlClient;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades
{
    /// <summary>One step of a database's upgrade, from a version to the next.</summary>
    public abstract class UpgradeItem
    {
        private SqlConnection m_connection;

        protected UpgradeItem(int fromVersion, int toVersion)
        {
            FromVersion = fromVersion;
            ToVersion = toVersion;
        }

        public int FromVersion { get; private set; }

        public int ToVersion { get; private set; }

        public void Run(SqlConnection connection)
        {
            m_connection = connection;
            Execute();
        }

        protected abstract void Execute();

        protected SqlCommand BuildCommand()
        {
            return m_connection.CreateCommand();
        }

        /// <summary>Reports the step's progress (done of count).</summary>
        protected virtual void OnProgess(uint done, uint count)
        {
        }
    }
}
