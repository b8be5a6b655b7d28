/*
 * Defines the commands a role handler receives, each a nested class derived from the abstract
 * RoleCommand so a receiver can tell them apart by type. Some carry settable properties filled in
 * by the sender. Others fix their data in the constructor behind get-only properties. Two carry a
 * TaskCompletionSource that the sender can await for the handler's answer.
 */
using Lantedor.AccessControl.AccessManager.Logging;
using Lantedor.AccessControl.AccessManager.RoleEntity;
using Lantedor.AccessControl.AccessManager.Services;
using Lantedor.AccessControl.HostServer.Interfaces;
using Lantedor.AccessControl.Infrastructure.Interfaces;
using Lantedor.AccessControl.Reporting.Services;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions.AccessControl;
using Lantedor.Synergis.Routables.Events;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.AccessManager
{
    /// <summary>
    /// Has no members of its own and only serves as the shared type for every command below.
    /// </summary>
    public abstract class RoleCommand
    {
        /// <summary>
        /// Request to locate an application service instance of the given type.
        /// </summary>
        public class LocateService : RoleCommand
        {
            /// <summary>
            /// Type and instance pairs carried with the request; this class does not check that
            /// each instance matches its type.
            /// </summary>
            public IEnumerable<Tuple<Type, object>> InstancesToRegister { get; set; }

            /// <summary>
            /// Completed by whoever handles the request; it is object-typed, so the awaiting side
            /// must cast the located service.
            /// </summary>
            public TaskCompletionSource<object> Result { get; set; }

            public Type ServiceType { get; set; }
        }

        public class ReportingSubsystemIsDown : RoleCommand
        {
        }

        public class ReportingSubsystemIsUp : RoleCommand
        {
            public string ConnectionString { get; set; }

            /// <summary>
            /// Internal setter: code outside this assembly can read it but not assign it.
            /// </summary>
            public IExtensionEventProcessingServiceBackpressureInjector CoordinationService { get; internal set; }

            public IReportingEventWriter ReportingSubsystem { get; set; }
        }

        public sealed class ReportingSubsystemDependenciesInitializationCompleted : RoleCommand
        {
            public AccessControlHostService AppService { get; set; }
        }

        public class ReportingSubsystemReportedAvailableDiskSpace : RoleCommand
        {
            public string DiskName { get; set; }

            public string DataServer { get; set; }

            public int AvailableDiskSpace { get; set; }

            /// <summary>
            /// Internal setter, so only code in this assembly can mark the limit as reached.
            /// </summary>
            public bool LimitReached { get; internal set; }
        }

        public class ReportingSubsystemReportedDatabaseUsage : RoleCommand
        {
            public string DatabaseName { get; set; }

            public string DataServer { get; set; }

            public int DatabaseUsage { get; set; }

            /// <summary>
            /// Same internal-only setter as the disk-space command's flag.
            /// </summary>
            public bool LimitReached { get; internal set; }
        }

        public class ReportingSubsystemReportedHealth : RoleCommand
        {
            public LoggingDatabaseState State { get; set; }
        }

        public sealed class ProcessDirectoryPrefetchStarted : RoleCommand
        {
        }

        public sealed class ProcessDirectoryPrefetchCompleted : RoleCommand
        {
        }

        public class RoleRefreshUnitDevices : RoleCommand
        {
            public Guid Unit { get; set; }

            public RefreshUnitDevicesAction Request { get; set; }
        }

        public class ProcessCustomEvent : RoleCommand
        {
            public CustomEvent CustomEvent { get; set; }
        }

        public class ProcessRoleInvalidation : RoleCommand
        {
            public ValidFlags Flags { get; set; }
        }

        public class ReevaluateRunningState : RoleCommand
        {
            /// <summary>
            /// The parameter shares the property's name, so this. is needed to assign the property
            /// rather than the parameter.
            /// </summary>
            public ReevaluateRunningState(TaskCompletionSource<HealthState> Completion)
            {
                this.Completion = Completion;
            }

            public TaskCompletionSource<HealthState> Completion { get; }

            /// <summary>
            /// Returns a new command. A null argument keeps the current completion source, so this
            /// method cannot clear it.
            /// </summary>
            public ReevaluateRunningState With(TaskCompletionSource<HealthState> Completion = null)
            {
                return new ReevaluateRunningState(Completion ?? this.Completion);
            }
        }

        public class ProcessDuplicateDeviceUniqueIdDetected : RoleCommand
        {
            /// <summary>
            /// Stored as given; the set is immutable, so later changes elsewhere cannot alter it.
            /// </summary>
            public ProcessDuplicateDeviceUniqueIdDetected(ImmutableHashSet<Guid> DeviceGuidsWithDuplicateUniqueId)
            {
                this.DeviceGuidsWithDuplicateUniqueId = DeviceGuidsWithDuplicateUniqueId;
            }

            public ImmutableHashSet<Guid> DeviceGuidsWithDuplicateUniqueId { get; }
        }

        public class ProcessRepositoryEntitiesCannotBeLoaded : RoleCommand
        {
            /// <summary>
            /// Stored as given; the ids are held in an immutable set.
            /// </summary>
            public ProcessRepositoryEntitiesCannotBeLoaded(ImmutableHashSet<Guid> Entities)
            {
                this.Entities = Entities;
            }

            public ImmutableHashSet<Guid> Entities { get; }
        }

        public class ProcessSubSystemHealthReport : RoleCommand
        {
            /// <summary>
            /// Stored without a null check.
            /// </summary>
            public ProcessSubSystemHealthReport(SubSystemHealthReport report)
            {
                Report = report;
            }

            public SubSystemHealthReport Report { get; }
        }
    }
}
