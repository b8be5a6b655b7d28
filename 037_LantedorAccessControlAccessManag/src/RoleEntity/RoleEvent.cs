/*
 * Declares the role's own events as immutable types nested in one abstract base, each carrying the
 * role's id and a UTC timestamp handed to AccessControlEvent. Limit events come in
 * reached/finished pairs that share an abstract base with the same fields, so a consumer can
 * handle a pair through one type.
 */
using System;
using Lantedor.AccessControl.Domain.Entities;

namespace Lantedor.AccessControl.AccessManager.RoleEntity
{
    /// <summary>
    /// The events of the Access Manager role itself, which its read model applies to the role's
    /// state (logging limits, the logging database, the reporting subsystem going up and down).
    /// </summary>
    public abstract class RoleEvent : AccessControlEvent
    {
        /// <summary>
        /// Protected, so only derived event types call it; RoleEvent itself cannot be created.
        /// </summary>
        protected RoleEvent(Guid role, DateTime timestampUtc)
            : base(role, timestampUtc)
        {
        }

        /// <summary>
        /// The up and down events carry no data beyond the role and the time.
        /// </summary>
        public sealed class ReportingSubsystemBecameUp : RoleEvent
        {
            public ReportingSubsystemBecameUp(Guid role, DateTime timestampUtc) : base(role, timestampUtc) { }
        }

        public sealed class ReportingSubsystemBecameDown : RoleEvent
        {
            public ReportingSubsystemBecameDown(Guid role, DateTime timestampUtc) : base(role, timestampUtc) { }
        }

        public sealed class LoggingDatabaseStateUpdated : RoleEvent
        {
            /// <summary>
            /// The parameter shares the property's name, so this. is what sends the value to the
            /// property instead of assigning the parameter to itself.
            /// </summary>
            public LoggingDatabaseStateUpdated(Guid role, DateTime timestampUtc, LoggingDatabaseState State)
                : base(role, timestampUtc)
            {
                this.State = State;
            }

            /// <summary>
            /// Get-only, like every event property here, so an event cannot change after it is
            /// made.
            /// </summary>
            public LoggingDatabaseState State { get; }
        }

        /// <summary>A disk limit event: the disk, its data server and the space left.</summary>
        public abstract class LoggingDiskEvent : RoleEvent
        {
            /// <summary>
            /// Values are stored as given, with no range check; this type does not fix the unit of
            /// AvailableDiskSpace.
            /// </summary>
            protected LoggingDiskEvent(Guid role, DateTime timestampUtc, string DiskName, string DataServer, int AvailableDiskSpace)
                : base(role, timestampUtc)
            {
                this.DiskName = DiskName;
                this.DataServer = DataServer;
                this.AvailableDiskSpace = AvailableDiskSpace;
            }

            public string DiskName { get; }
            public string DataServer { get; }
            public int AvailableDiskSpace { get; }
        }

        /// <summary>
        /// Reached and ReachFinished differ only in type: their fields are the same, so the type
        /// alone tells which side of the limit the event marks.
        /// </summary>
        public sealed class LoggingDiskLimitReached : LoggingDiskEvent
        {
            public LoggingDiskLimitReached(Guid role, DateTime timestampUtc, string DiskName, string DataServer, int AvailableDiskSpace)
                : base(role, timestampUtc, DiskName, DataServer, AvailableDiskSpace) { }
        }

        public sealed class LoggingDiskLimitReachFinished : LoggingDiskEvent
        {
            public LoggingDiskLimitReachFinished(Guid role, DateTime timestampUtc, string DiskName, string DataServer, int AvailableDiskSpace)
                : base(role, timestampUtc, DiskName, DataServer, AvailableDiskSpace) { }
        }

        /// <summary>A database limit event: the database, its data server and its usage.</summary>
        public abstract class LoggingDatabaseSpaceEvent : RoleEvent
        {
            /// <summary>
            /// Same layout as LoggingDiskEvent, with the database name and its usage in place of
            /// the disk data.
            /// </summary>
            protected LoggingDatabaseSpaceEvent(Guid role, DateTime timestampUtc, string DatabaseName, string DataServer, int DatabaseUsage)
                : base(role, timestampUtc)
            {
                this.DatabaseName = DatabaseName;
                this.DataServer = DataServer;
                this.DatabaseUsage = DatabaseUsage;
            }

            public string DatabaseName { get; }
            public string DataServer { get; }
            public int DatabaseUsage { get; }
        }

        public sealed class LoggingDatabaseSpaceReachedLimit : LoggingDatabaseSpaceEvent
        {
            public LoggingDatabaseSpaceReachedLimit(Guid role, DateTime timestampUtc, string DatabaseName, string DataServer, int DatabaseUsage)
                : base(role, timestampUtc, DatabaseName, DataServer, DatabaseUsage) { }
        }

        public sealed class LoggingDatabaseSpaceReachLimitFinished : LoggingDatabaseSpaceEvent
        {
            public LoggingDatabaseSpaceReachLimitFinished(Guid role, DateTime timestampUtc, string DatabaseName, string DataServer, int DatabaseUsage)
                : base(role, timestampUtc, DatabaseName, DataServer, DatabaseUsage) { }
        }
    }
}
