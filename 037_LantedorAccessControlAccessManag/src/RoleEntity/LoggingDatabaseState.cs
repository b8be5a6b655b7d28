using Lantedor.Synergis.Routables.Notifications;

namespace Lantedor.AccessControl.AccessManager.RoleEntity
{
    /// <summary>
    /// Where the activity logging database stands, as the reporting subsystem last reported it.
    /// </summary>
    public sealed class LoggingDatabaseState
    {
        /// <summary>Nothing reported yet.</summary>
        public static readonly LoggingDatabaseState EMPTY = new LoggingDatabaseState(DatabaseState.Stopped, string.Empty, string.Empty);

        public LoggingDatabaseState(DatabaseState State, string ServerName, string DatabaseName)
        {
            this.State = State;
            this.ServerName = ServerName;
            this.DatabaseName = DatabaseName;
        }

        public DatabaseState State { get; }

        public string ServerName { get; }

        public string DatabaseName { get; }
    }
}
