/*
 * Has the same shape as DatabaseLostEvent but is tagged with EventType.ArchiverDatabaseRecovered.
 * It holds the server and database name passed in, and both remain settable after construction.
 */
using Lantedor.Archiver.Database.DataLayer;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Archiver.Database.DataLayer.Events
{
    public sealed class DatabaseRecoveredEvent : SqlManagerEvent
    {
        public string DatabaseServer { get; set; }
        public string DatabaseName { get; set; }

        public DatabaseRecoveredEvent(string databaseServer, string databaseName)
            : base(EventType.ArchiverDatabaseRecovered)
        {
            DatabaseServer = databaseServer;
            DatabaseName = databaseName;
        }
    }
}
