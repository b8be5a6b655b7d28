/*
 * An SqlManagerEvent tagged with EventType.ArchiverDatabaseLost. It carries the server and
 * database name given to its constructor, and both stay publicly settable afterwards.
 */
using Lantedor.Archiver.Database.DataLayer;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Archiver.Database.DataLayer.Events
{
    public sealed class DatabaseLostEvent : SqlManagerEvent
    {
        public string DatabaseServer { get; set; }
        public string DatabaseName { get; set; }

        public DatabaseLostEvent(string databaseServer, string databaseName)
            :base(EventType.ArchiverDatabaseLost)
        {
            DatabaseServer = databaseServer;
            DatabaseName = databaseName;
        }
    }
}
