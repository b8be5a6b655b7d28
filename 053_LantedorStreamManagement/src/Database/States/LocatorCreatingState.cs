/*
 * Adapts a shared database creating state to the stream locator: the constructor forwards every
 * argument unchanged, one override supplies the table creation script from a resources class, and
 * the other returns fixed Azure SQL settings.
 */
using System;
using System.Data.SqlClient;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.States;
using Lantedor.StreamManagement.Role;

namespace Lantedor.StreamManagement.Database.States
{
    /// <summary>
    /// Locator specific states.
    /// </summary>
    internal sealed class LocatorCreatingState : CreatingState
    {
        public LocatorCreatingState(string connectionString, SqlConnection connection, DatabaseStateMachine databaseStateMachine, DatabaseCreateInfo info)
            : base(connectionString, connection, databaseStateMachine, info) { }

        protected override string GetSpecificTablesCreationScript()
        {
            return Lantedor.StreamManagement.Role.Resources.Scripts.StreamLocatorSQL;
        }

        /// <summary>
        /// All three out parameters are assigned on every call; the service objective is returned
        /// empty while the edition and size are fixed strings.
        /// </summary>
        protected override void GetAzureSqlInfo(out string edition, out string serviceObjective, out string size)
        {
            edition = "Basic";
            size = "1";
            serviceObjective = String.Empty;
        }
    }
}
