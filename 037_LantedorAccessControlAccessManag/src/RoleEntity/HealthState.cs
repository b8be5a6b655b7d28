using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions.Diagnostic;
using Lantedor.Synergis.Routables.Notifications;

namespace Lantedor.AccessControl.AccessManager.RoleEntity
{
    /// <summary>
    /// The role's health as its service last evaluated it: the facts it rests on and the
    /// diagnostics (context, item) they give, from which the role's running state follows.
    /// Immutable; With returns a new state and a null argument keeps the current value.
    /// </summary>
    public sealed class HealthState
    {
        /// <summary>Two roles on one server whose extensions use the same port.</summary>
        public sealed class ExtensionConflict
        {
            public ExtensionConflict(Guid ExtensionType, Guid OtherRole, int Port)
            {
                this.ExtensionType = ExtensionType;
                this.OtherRole = OtherRole;
                this.Port = Port;
            }

            public Guid ExtensionType { get; }
            public Guid OtherRole { get; }
            public int Port { get; }
        }

        /// <summary>Nothing evaluated yet: reporting down, no prefetch, no limits, nothing reported.</summary>
        public static readonly HealthState EMPTY = new HealthState(
            ImmutableList<ExtensionConflict>.Empty, false, false, false, false, LoggingDatabaseState.EMPTY,
            ImmutableHashSet<Guid>.Empty, ImmutableHashSet<Guid>.Empty, ImmutableHashSet<SubSystemHealthReport>.Empty);

        private HealthState(
            ImmutableList<ExtensionConflict> extensionConflicts,
            bool reportingSubsystemIsUp,
            bool isPrefetchInProgress,
            bool loggingDatabaseLimitReached,
            bool loggingDiskLimitReached,
            LoggingDatabaseState loggingDatabaseState,
            ImmutableHashSet<Guid> deviceGuidsWithDuplicateUniqueId,
            ImmutableHashSet<Guid> repositoryEntitiesCannotBeLoaded,
            ImmutableHashSet<SubSystemHealthReport> customDiagnostics)
        {
            ExtensionConflicts = extensionConflicts;
            ReportingSubsystemIsUp = reportingSubsystemIsUp;
            IsPrefetchInProgress = isPrefetchInProgress;
            LoggingDatabaseLimitReached = loggingDatabaseLimitReached;
            LoggingDiskLimitReached = loggingDiskLimitReached;
            LoggingDatabaseState = loggingDatabaseState;
            DeviceGuidsWithDuplicateUniqueId = deviceGuidsWithDuplicateUniqueId;
            RepositoryEntitiesCannotBeLoaded = repositoryEntitiesCannotBeLoaded;
            CustomDiagnostics = customDiagnostics;
        }

        public ImmutableList<ExtensionConflict> ExtensionConflicts { get; }
        public bool ReportingSubsystemIsUp { get; }
        public bool IsPrefetchInProgress { get; }
        public bool LoggingDatabaseLimitReached { get; }
        public bool LoggingDiskLimitReached { get; }
        public LoggingDatabaseState LoggingDatabaseState { get; }
        public ImmutableHashSet<Guid> DeviceGuidsWithDuplicateUniqueId { get; }
        public ImmutableHashSet<Guid> RepositoryEntitiesCannotBeLoaded { get; }
        public ImmutableHashSet<SubSystemHealthReport> CustomDiagnostics { get; }

        /// <summary>
        /// The role's service passes whether the reporting subsystem is up as
        /// reportingSubsystemIsStarting: while it is not up, the subsystem is still starting.
        /// </summary>
        public HealthState With(
            IEnumerable<ExtensionConflict> extensionConflicts = null,
            bool? reportingSubsystemIsStarting = null,
            bool? directoryPrefetchInProgress = null,
            bool? loggingDatabaseLimitReached = null,
            bool? loggingDiskLimitReached = null,
            LoggingDatabaseState loggingDatabaseState = null,
            ImmutableHashSet<Guid> deviceGuidsWithDuplicateUniqueId = null,
            ImmutableHashSet<Guid> repositoryEntitiesCannotBeLoaded = null,
            ImmutableHashSet<SubSystemHealthReport> customDiagnostics = null)
            => new HealthState(
                extensionConflicts == null ? ExtensionConflicts : extensionConflicts.ToImmutableList(),
                reportingSubsystemIsStarting ?? ReportingSubsystemIsUp,
                directoryPrefetchInProgress ?? IsPrefetchInProgress,
                loggingDatabaseLimitReached ?? LoggingDatabaseLimitReached,
                loggingDiskLimitReached ?? LoggingDiskLimitReached,
                loggingDatabaseState ?? LoggingDatabaseState,
                deviceGuidsWithDuplicateUniqueId ?? DeviceGuidsWithDuplicateUniqueId,
                repositoryEntitiesCannotBeLoaded ?? RepositoryEntitiesCannotBeLoaded,
                customDiagnostics ?? CustomDiagnostics);

        /// <summary>
        /// The diagnostics this health gives, each with its context: a warning while the
        /// reporting subsystem starts or the directory is being loaded, when a logging limit is
        /// reached or entities cannot be used; an error when the logging database is not
        /// connected or an extension's port is used by another role on this server; and what the
        /// subsystems reported.
        /// </summary>
        public IEnumerable<Tuple<string, DiagnosticLogItem>> DiagnosticLogItems
        {
            get
            {
                var items = new List<Tuple<string, DiagnosticLogItem>>();
                void Add(string context, Result result, string message, string details = null)
                    => items.Add(Tuple.Create(context, new DiagnosticLogItem(message, result, details)));

                if (!ReportingSubsystemIsUp)
                    Add("ReportingSubsystem", Result.Warning, "The activity logging subsystem is starting");
                if (IsPrefetchInProgress)
                    Add("DirectoryPrefetch", Result.Warning, "The role is loading its entities from the directory");
                if (LoggingDiskLimitReached)
                    Add("LoggingDiskLimit", Result.Warning, "The disk of the activity logging database is almost full");
                if (LoggingDatabaseLimitReached)
                    Add("LoggingDatabaseLimit", Result.Warning, "The activity logging database is almost full");
                if (LoggingDatabaseState != LoggingDatabaseState.EMPTY && LoggingDatabaseState.State != DatabaseState.Connected)
                    Add("LoggingDatabase", Result.Error,
                        $"The activity logging database {LoggingDatabaseState.DatabaseName} on {LoggingDatabaseState.ServerName} is {LoggingDatabaseState.State}");
                foreach (var conflict in ExtensionConflicts)
                    Add($"ExtensionConflict:{conflict.ExtensionType}:{conflict.Port}", Result.Error,
                        $"Port {conflict.Port} of extension {conflict.ExtensionType} is also used by role {conflict.OtherRole} on this server");
                if (!DeviceGuidsWithDuplicateUniqueId.IsEmpty)
                    Add("DuplicateDeviceUniqueId", Result.Warning, "Devices share one unique ID",
                        string.Join(", ", DeviceGuidsWithDuplicateUniqueId));
                if (!RepositoryEntitiesCannotBeLoaded.IsEmpty)
                    Add("RepositoryEntitiesCannotBeLoaded", Result.Warning, "Entities cannot be loaded",
                        string.Join(", ", RepositoryEntitiesCannotBeLoaded));
                foreach (var report in CustomDiagnostics)
                    items.Add(Tuple.Create(report.SubSystem, report.Item));
                return items;
            }
        }
    }
}
