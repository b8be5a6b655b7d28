using Lantedor.AccessControl.AccessManager.Logging;
using Lantedor.AccessControl.AccessManager.RoleEntity;

namespace Lantedor.AccessControl.Reporting
{
    /// <summary>What the activity-log (reporting) subsystem tells the role.</summary>
    public abstract class ReportingSubsystemEvent
    {
        /// <summary>The activity log's database answers: events can be written.</summary>
        public sealed class Up : ReportingSubsystemEvent
        {
            public Up(string connectionString, IReportingEventWriter writer, IExtensionEventProcessingServiceBackpressureInjector coordination)
            {
                ConnectionString = connectionString;
                Writer = writer;
                Coordination = coordination;
            }

            public string ConnectionString { get; }
            public IReportingEventWriter Writer { get; }
            public IExtensionEventProcessingServiceBackpressureInjector Coordination { get; }
        }

        /// <summary>The activity log's database does not answer (any more).</summary>
        public sealed class Down : ReportingSubsystemEvent
        {
        }

        /// <summary>The state of the activity log's database.</summary>
        public sealed class Health : ReportingSubsystemEvent
        {
            public Health(LoggingDatabaseState state)
            {
                State = state;
            }

            public LoggingDatabaseState State { get; }
        }
    }
}
