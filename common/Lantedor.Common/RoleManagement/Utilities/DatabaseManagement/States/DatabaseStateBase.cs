using System;
using System.Data.SqlClient;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement.States
{
    /// <summary>One state of a role's database: entered once, exited once.</summary>
    public abstract class DatabaseStateBase : IDisposable
    {
        protected DatabaseStateBase(string connectionString, SqlConnection connection, DatabaseStateMachine databaseStateMachine)
        {
            ConnectionString = connectionString;
            Connection = connection;
            DatabaseStateMachine = databaseStateMachine;
        }

        protected string ConnectionString { get; private set; }

        protected SqlConnection Connection { get; private set; }

        protected DatabaseStateMachine DatabaseStateMachine { get; private set; }

        public abstract void Enter();

        public virtual void Exit()
        {
        }

        public void Dispose()
        {
            Exit();
        }

        /// <summary>Runs a script batch by batch; batches are separated by lines holding only GO.</summary>
        protected void ExecuteScript(SqlConnection connection, string script)
        {
            foreach (var batch in System.Text.RegularExpressions.Regex.Split(script, @"^\s*GO\s*$", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                if (string.IsNullOrWhiteSpace(batch))
                    continue;
                using (var command = new SqlCommand(batch, connection))
                    command.ExecuteNonQuery();
            }
        }
    }
}
