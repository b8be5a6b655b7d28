/*
 * Base for the states of the database state machine: each state keeps the connection string, the
 * SqlConnection it works on and the machine, and does its work in Enter. Exit and Dispose do
 * nothing unless a state overrides them.
 */
using System;
using System.Data.SqlClient;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement.States
{
    /// <summary>One state of a <see cref="DatabaseManagement.DatabaseStateMachine"/>, working on its connection.</summary>
    public abstract class DatabaseStateBase : IDisposable
    {
        protected DatabaseStateBase(string connectionString, SqlConnection connection, DatabaseStateMachine databaseStateMachine)
        {
            ConnectionString = connectionString;
            Connection = connection;
            DatabaseStateMachine = databaseStateMachine;
        }

        protected string ConnectionString { get; private set; }

        /// <summary>
        /// StartupState sets this connection's string and opens it before querying.
        /// </summary>
        protected SqlConnection Connection { get; private set; }

        protected DatabaseStateMachine DatabaseStateMachine { get; private set; }

        public abstract void Enter();

        public virtual void Exit()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
