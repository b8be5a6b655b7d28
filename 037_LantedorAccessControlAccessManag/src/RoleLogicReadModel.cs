/*
 * Keeps the role's state as an immutable object and advances it with events.
 * RoleLogicReadModel.Apply checks the event's type and returns a new state with one field changed,
 * or the same state for any other event. AccessManagerRoleServiceState copies itself through With,
 * where an omitted or null argument keeps the current value, and through two single-field methods
 * that replace a value even with null. Empty gives the starting state.
 */
using System;
using Lantedor.AccessControl.AccessManager.RoleEntity;
using Lantedor.AccessControl.AccessManager.Services;
using Lantedor.AccessControl.Domain.Entities;
using Lantedor.AccessControl.Infrastructure.Interfaces;
using Lantedor.AccessControl.Reporting.Services;
using Lantedor.Synergis.Common.Enumerations;
using System.Collections.Immutable;

namespace Lantedor.AccessControl.AccessManager
{
    /// <summary>
    /// Add the necessary logic to update the state of the role from role events.
    /// Unless required by performance reasons, the state should be a calculation only
    /// depending on the state and the event. This is the golden rule
    /// for readmodel (projection) and are typically not very performance related.
    /// </summary>
    public class RoleLogicReadModel
    {
        /// <summary>
        /// Example: a state with ReportingSubsystemIsUp false plus a ReportingSubsystemBecameUp
        /// event returns a new state with it true and every other field carried over. A null event
        /// matches no test and returns the state unchanged.
        /// </summary>
        public AccessManagerRoleServiceState Apply(AccessManagerRoleServiceState state, AccessControlEvent @event)
        {
            if (@event is RoleEvent.LoggingDiskLimitReached)
            {
                state = state.With(LoggingDiskLimitReached: true);
            }
            else if (@event is RoleEvent.LoggingDiskLimitReachFinished)
            {
                state = state.With(LoggingDiskLimitReached: false);
            }
            else if (@event is RoleEvent.LoggingDatabaseStateUpdated loggingDatabaseStateUpdated)
            {
                // The event's State goes through With, so a null State keeps the previous logging
                // database state rather than clearing it.
                state = state.With(LoggingDatabaseState: loggingDatabaseStateUpdated.State);
            }
            else if (@event is RoleEvent.LoggingDatabaseSpaceReachedLimit)
            {
                state = state.With(LoggingDatabaseLimitReached: true);
            }
            else if (@event is RoleEvent.LoggingDatabaseSpaceReachLimitFinished)
            {
                state = state.With(LoggingDatabaseLimitReached: false);
            }
            else if (@event is RoleEvent.ReportingSubsystemBecameDown)
            {
                state = state.With(ReportingSubsystemIsUp: false);
            }
            else if (@event is RoleEvent.ReportingSubsystemBecameUp)
            {
                state = state.With(ReportingSubsystemIsUp: true);
            }
            // Events not matched above return the very instance passed in, not a copy.
            return state;
        }
    }

    /// <summary>
    /// Immutable role state: every property is get-only and set once by the constructor, so each
    /// change produces a new instance.
    /// </summary>
    public class AccessManagerRoleServiceState
    {
        /// <summary>
        /// Accepts every value as given, nulls included, with no validation.
        /// </summary>
        public AccessManagerRoleServiceState(
            AccessControlHostService ApplicationService,
            AccessManagerRoleReportingSubsystemDependencies Dependencies,
            bool DirectoryPrefetchInProgress,
            bool ReportingSubsystemDependenciesInitializationInProgress,
            bool LoggingDatabaseLimitReached,
            bool LoggingDiskLimitReached,
            RunningState RunningState,
            LoggingDatabaseState LoggingDatabaseState,
            bool ReportingSubsystemIsUp,
            ImmutableHashSet<Guid> DeviceGuidsWithDuplicateUniqueId,
            ImmutableHashSet<Guid> RepositoryEntitiesCannotBeLoaded,
            ImmutableHashSet<SubSystemHealthReport> ExternalHealthReports)
        {
            this.ApplicationService = ApplicationService;
            this.Dependencies = Dependencies;
            this.DirectoryPrefetchInProgress = DirectoryPrefetchInProgress;
            this.ReportingSubsystemDependenciesInitializationInProgress = ReportingSubsystemDependenciesInitializationInProgress;
            this.LoggingDatabaseLimitReached = LoggingDatabaseLimitReached;
            this.LoggingDiskLimitReached = LoggingDiskLimitReached;
            this.RunningState = RunningState;
            this.LoggingDatabaseState = LoggingDatabaseState;
            this.ReportingSubsystemIsUp = ReportingSubsystemIsUp;
            this.DeviceGuidsWithDuplicateUniqueId = DeviceGuidsWithDuplicateUniqueId;
            this.RepositoryEntitiesCannotBeLoaded = RepositoryEntitiesCannotBeLoaded;
            this.ExternalHealthReports = ExternalHealthReports;
        }

        public AccessControlHostService ApplicationService { get; }

        public AccessManagerRoleReportingSubsystemDependencies Dependencies { get; }

        public bool DirectoryPrefetchInProgress { get; }

        public bool ReportingSubsystemDependenciesInitializationInProgress { get; }

        public bool LoggingDatabaseLimitReached { get; }

        public bool LoggingDiskLimitReached { get; }

        public RunningState RunningState { get; }

        public LoggingDatabaseState LoggingDatabaseState { get; }

        public bool ReportingSubsystemIsUp { get; }

        public ImmutableHashSet<Guid> DeviceGuidsWithDuplicateUniqueId { get; }

        public ImmutableHashSet<Guid> RepositoryEntitiesCannotBeLoaded { get; }

        public ImmutableHashSet<SubSystemHealthReport> ExternalHealthReports { get; }

        /// <summary>
        /// Value-type parameters are nullable, so an explicit false differs from an omitted one.
        /// Example: With(LoggingDiskLimitReached: false) stores false, while
        /// With(ApplicationService: null) keeps the current service.
        /// </summary>
        public AccessManagerRoleServiceState With(
            AccessControlHostService ApplicationService = null,
            AccessManagerRoleReportingSubsystemDependencies Dependencies = null,
            bool? DirectoryPrefetchInProgress = null,
            bool? ReportingSubsystemDependenciesInitializationInProgress = null,
            bool? LoggingDatabaseLimitReached = null,
            bool? LoggingDiskLimitReached = null,
            RunningState? RunningState = null,
            LoggingDatabaseState LoggingDatabaseState = null,
            bool? ReportingSubsystemIsUp = null,
            ImmutableHashSet<Guid> DeviceGuidsWithDuplicateUniqueId = null,
            ImmutableHashSet<Guid> RepositoryEntitiesCannotBeLoaded = null,
            ImmutableHashSet<SubSystemHealthReport> ExternalHealthReports = null)
            => new(
                ApplicationService ?? this.ApplicationService,
                Dependencies ?? this.Dependencies,
                DirectoryPrefetchInProgress ?? this.DirectoryPrefetchInProgress,
                ReportingSubsystemDependenciesInitializationInProgress ?? this.ReportingSubsystemDependenciesInitializationInProgress,
                LoggingDatabaseLimitReached ?? this.LoggingDatabaseLimitReached,
                LoggingDiskLimitReached ?? this.LoggingDiskLimitReached,
                RunningState ?? this.RunningState,
                LoggingDatabaseState ?? this.LoggingDatabaseState,
                ReportingSubsystemIsUp ?? this.ReportingSubsystemIsUp,
                DeviceGuidsWithDuplicateUniqueId ?? this.DeviceGuidsWithDuplicateUniqueId,
                RepositoryEntitiesCannotBeLoaded ?? this.RepositoryEntitiesCannotBeLoaded,
                ExternalHealthReports ?? this.ExternalHealthReports);

        /// <summary>
        /// Builds a new instance on every access: stopped, all flags false, no service or
        /// dependencies, and empty id and report sets.
        /// </summary>
        public static AccessManagerRoleServiceState Empty => new AccessManagerRoleServiceState(
            ApplicationService: null,
            Dependencies: null,
            DirectoryPrefetchInProgress: false,
            ReportingSubsystemDependenciesInitializationInProgress: false,
            LoggingDatabaseLimitReached: false,
            LoggingDiskLimitReached: false,
            RunningState: RunningState.Stopped,
            LoggingDatabaseState: LoggingDatabaseState.EMPTY,
            ReportingSubsystemIsUp: false,
            DeviceGuidsWithDuplicateUniqueId: ImmutableHashSet<Guid>.Empty,
            RepositoryEntitiesCannotBeLoaded: ImmutableHashSet<Guid>.Empty,
            ExternalHealthReports: ImmutableHashSet<SubSystemHealthReport>.Empty
        );

        /// <summary>
        /// Unlike With, this replaces the service unconditionally, so it is the way to set it back
        /// to null.
        /// </summary>
        public AccessManagerRoleServiceState WithApplicationService(AccessControlHostService ApplicationService)
            => new(ApplicationService, Dependencies, DirectoryPrefetchInProgress, ReportingSubsystemDependenciesInitializationInProgress,
                LoggingDatabaseLimitReached, LoggingDiskLimitReached, RunningState, LoggingDatabaseState, ReportingSubsystemIsUp,
                DeviceGuidsWithDuplicateUniqueId, RepositoryEntitiesCannotBeLoaded, ExternalHealthReports);
        

        /// <summary>
        /// Replaces the dependencies unconditionally, null included, and copies every other field.
        /// </summary>
        public AccessManagerRoleServiceState WithDependencies(AccessManagerRoleReportingSubsystemDependencies Dependencies)
            => new(ApplicationService, Dependencies, DirectoryPrefetchInProgress, ReportingSubsystemDependenciesInitializationInProgress,
                LoggingDatabaseLimitReached, LoggingDiskLimitReached, RunningState, LoggingDatabaseState, ReportingSubsystemIsUp,
                DeviceGuidsWithDuplicateUniqueId, RepositoryEntitiesCannotBeLoaded, ExternalHealthReports);
    }
}
