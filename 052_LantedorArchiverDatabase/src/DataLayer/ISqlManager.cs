/*
 * Contract for a component that runs SQL queries and reports database state. Callers post SqlQuery
 * objects to separate read and write ports and post SqlManagerMessage objects to MessagePort.
 * EventPort carries SqlManagerEvent values such as DatabaseLostEvent and DatabaseRecoveredEvent.
 * The CLR events report state changes, disk space, usage, notifications and the dropping of the
 * current database. Configuration is given through SetDatabaseConfiguration or Start, and Stop and
 * Dispose end the work.
 */
using System;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.DataLayer.Events;
using Lantedor.Archiver.Database.DataLayer.Messages;
using Lantedor.Archiver.Database.DataLayer.Queries;
using Lantedor.Concurrency.Messages;
using Lantedor.Data;
using Lantedor.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Microsoft.Ccr.Core;

namespace Lantedor.Archiver.Database.DataLayer
{
    public interface ISqlManager
    {
        event VoidDelegate DroppingCurrentDatabase;
        event EventHandler<DatabaseStateEventArgs> DatabaseStateChanged;
        event EventHandler<AvailableDiskSpaceEventArgs> AvailableDiskSpace;
        event EventHandler<DatabaseUsageEventArgs> DatabaseUsage;
        event EventHandler<DatabaseNotificationEventArgs> DatabaseNotificationReceived;

        Port<SqlQuery> QueryReadPort { get; }
        Port<SqlQuery> QueryWritePort { get; }
        Port<SqlManagerEvent> EventPort { get; }
        Port<SqlManagerMessage> MessagePort { get; }

        string Name { get; }

        void SetDatabaseConfiguration(IDatabaseConfiguration config, bool thumbnailQueryEnabled);

        void Start(IDatabaseConfiguration config);

        void Stop();

        void Dispose();
        
        /// <summary>
        /// Gets a UniqueSource from it's components
        /// </summary>
        UniqueSource GetUniqueSource(Guid guidColl, Guid guidEnc, Guid guidUsage, Guid guidOrigin, Guid guidMediaType, int nOriginType, bool createIfNotExist = true);

    }
}
