/*
 * Startup state of the Locator database that differs from StartupState only in returning true from
 * AutoUpgrade; the connection string, connection and owning state machine pass straight to the
 * base constructor.
 */
using System.Data.SqlClient;

using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.States;
using Lantedor.Synergis.Routables.Notifications;

namespace Lantedor.StreamManagement.Role.Database.States
{
    public class LocatorStartupState : StartupState
    {
        public override bool AutoUpgrade => true;

        public LocatorStartupState(string connectionString, SqlConnection connection, DatabaseStateMachine databaseStateMachine)
            : base(connectionString, connection, databaseStateMachine) { }
    }
}
