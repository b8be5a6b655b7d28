using System;
using System.Data.SqlClient;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Lantedor.AccessControl.AccessManager.RoleEntity;
using Lantedor.AccessControl.Reporting.Services;
using Lantedor.AccessControl.Utils;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.Role;
using Unity;
using RoutablesDatabaseState = Lantedor.Synergis.Routables.Notifications.DatabaseState;

namespace Lantedor.AccessControl.Reporting
{
    /// <summary>
    /// The activity-log subsystem: it reaches the role's database (SQL Server, as the role's
    /// private database settings name it) and tells the role whether events can be written.
    /// </summary>
    public class Subsystem : IDisposable
    {
        private readonly IDatastoreProxy m_proxy;
        private readonly Guid m_role;
        private readonly Subject<ReportingSubsystemEvent> m_events = new Subject<ReportingSubsystemEvent>();
        private readonly Subject<IMeasurement> m_measurements = new Subject<IMeasurement>();

        public Subsystem(IDatastoreProxy proxy, [Dependency("Role")] Guid role)
        {
            m_proxy = proxy;
            m_role = role;
        }

        public IObservable<ReportingSubsystemEvent> Events => m_events.AsObservable();
        public IObservable<IMeasurement> Measurements => m_measurements.AsObservable();
        public ActivityLoggerConfiguration Configuration { get; private set; }

        /// <summary>The connection string of the database settings; null when they name no database.</summary>
        public static string ConnectionString(IDatabaseConfiguration database)
        {
            if (database == null || string.IsNullOrEmpty(database.DatabaseInstance) || string.IsNullOrEmpty(database.DatabaseName))
                return null;
            var builder = new SqlConnectionStringBuilder { DataSource = database.DatabaseInstance, InitialCatalog = database.DatabaseName, ConnectTimeout = 5 };
            if (string.IsNullOrEmpty(database.DatabaseUser))
                builder.IntegratedSecurity = true;
            else
            {
                builder.UserID = database.DatabaseUser;
                builder.Password = database.DatabasePassword ?? string.Empty;
            }
            return builder.ConnectionString;
        }

        /// <summary>Reaches the database and tells the role: up with a writer, or the database's state when it is not reached.</summary>
        public void Start()
        {
            var role = m_proxy.EntityManager.GetEntity<IBORole>(m_role);
            var database = role?.GetSpecificPrivateXml<DatabaseConfigurationXml>();
            var connectionString = ConnectionString(database);
            // A database that is not named or not reached is reported; the subsystem stays down
            // (it never came up, so no Down is sent: the role's Down tears down what Up built).
            if (connectionString == null)
            {
                Report(RoutablesDatabaseState.Disconnected, database);
                return;
            }
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                }
            }
            catch (Exception)
            {
                Report(RoutablesDatabaseState.Disconnected, database);
                return;
            }
            Report(RoutablesDatabaseState.Connected, database);
            var writer = new SqlReportingEventWriter(connectionString);
            m_events.OnNext(new ReportingSubsystemEvent.Up(connectionString, writer, writer));
        }

        public void UpdateConfiguration(ActivityLoggerConfiguration configuration)
        {
            Configuration = configuration;
        }

        private void Report(RoutablesDatabaseState state, IDatabaseConfiguration database)
        {
            m_events.OnNext(new ReportingSubsystemEvent.Health(new LoggingDatabaseState(state, database?.DatabaseInstance ?? string.Empty, database?.DatabaseName ?? string.Empty)));
        }

        public void Dispose()
        {
            m_events.OnCompleted();
            m_measurements.OnCompleted();
        }
    }
}
