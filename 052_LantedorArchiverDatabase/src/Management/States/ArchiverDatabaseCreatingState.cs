using System.Data.SqlClient;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.States;
using Lantedor.Archiver.Database.Management.Scripts;

namespace Lantedor.Archiver.Database.Management.States
{
    /// <summary>
    /// This class is a class that defines how the database will be created.
    /// </summary>
    internal sealed class ArchiverDatabaseCreatingState : CreatingState
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="connection">The connection to the database</param>
        /// <param name="databaseStateMachine">The state machine used to remember the database status.</param>
        /// <param name="info">The selected info.</param>
        public ArchiverDatabaseCreatingState(string connectionString, SqlConnection connection, DatabaseStateMachine databaseStateMachine, DatabaseCreateInfo info)
            : base(connectionString, connection, databaseStateMachine, info)
        {
        }

        /// <summary>
        /// A property that returns the spefic table scripts that will be used to create the database.
        /// </summary>
        protected override string GetSpecificTablesCreationScript()
        {
            // The base creating state runs this script for the archive-specific tables, so tables
            // added by the upgrade items are not part of it.
            return Resources.VideoArchiveSQL_530;
        }
    }
}
