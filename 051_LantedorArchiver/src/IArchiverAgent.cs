/*
 * Declares the contracts around the archiver agent: the main agent service with its lifecycle
 * calls and events, a debug surface, plugins that take configuration, a worker thread queue, an
 * ownership check for the database, and a query launcher that reports completion by event.
 */
using Lantedor.Archiver.Common.HeathMonitoring;
using Lantedor.Archiver.Entities;
using Lantedor.Archiver.Common.EventArgs;
using Lantedor.Archiver.Common.Interfaces;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Entities.Entities;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using System;
using System.Collections.Generic;
using Lantedor.StreamManagement.Provider.BlockCamera;

namespace Lantedor.Archiver
{
    /// <summary>
    /// Combines the database management, debug and agent service contracts. Initialize takes the
    /// configuration together with special entities, while UpdateConfig takes the configuration
    /// alone.
    /// </summary>
    public interface IArchiverAgent : IDatabaseManager, IArchiverAgentDebug, IArchiverAgentService
    {
        bool IsRunning { get; }

        event EventHandler<HealthMonitoringArgs> HealthMonitoring;
        event EventHandler<MulticastAssignationEventArgs> MulticastAssigned;
        event EventHandler<TransferStatusHealthEventArgs> TransferStatusHealthEvent;
        event EventHandler<StreamRequestFailedEventArgs> StreamRequestFailed;
        event EventHandler<DeadGhostsFoundEventArgs> DeadGhostsFound;
        event EventHandler<BlockingStateChangedArgs> BlockingStateChanged;

        void AssociateWithRole(string roleServiceUri, Guid roleGuid);

        void OnRoleSubscribed();

        void Initialize(OmnicastArchiverConfig config, List<Entity> specialEntities);

        void UpdateConfig(OmnicastArchiverConfig config);

        void ReAnnounceStreams(IEnumerable<Guid> entities);

        void VerifyIfCollectionsEmpty(List<Guid> collectionsToCheck);
    }

    public interface IArchiverAgentDebug : IArchiverAgentService
    {
        /// <summary>
        /// The DebugMethod attribute supplies the display name and description for each debug call.
        /// </summary>
        [Diagnostics.Logging.DebugMethod(DisplayName = "DebugPing", Description = "Ping using the debug")]
        void DebugPing(string hostNameOrAddress);

        [Diagnostics.Logging.DebugMethod(DisplayName = "DisplayRegionalSettings", Description = "Display the regional settings")]
        string DisplayRegionalSettings();
    }

    /// <summary>
    /// Mirrors the agent's Initialize and UpdateConfig, but without the special entity list.
    /// </summary>
    public interface IArchiverAgentPlugin
    {
        void Initialize(OmnicastArchiverConfig config);

        void UpdateConfig(OmnicastArchiverConfig config);
    }

    public interface IArchiverAgentWorkerThread
    {
        /// <summary>
        /// Perform the given task
        /// </summary>
        /// <param name="functor">the task to run</param>
        void Push(Action functor);

        /// <summary>
        /// Push and wait work item at head of queue.
        /// </summary>
        /// <param name="functor">Work item to be executed at head of the queue, preempting all queued tasks.</param>
        void PushAndBlock(Action functor);

        /// <summary>
        /// Besides queuing work, the worker thread also sends health monitor messages and removes
        /// them by a context pattern.
        /// </summary>
        void SendHealthMonitorMessage(HealthMessage message);

        void RemoveHealthMonitorMessageContaining(string contextPattern);
    }

    public interface IArchiverProxy
    {
        bool CanOverrideDatabaseOwnership(Guid actualOwner, Guid expectedOwner);
    }

    public interface IArchiverSqlManager
    {
        /// <summary>
        /// LaunchQuery and CancelQuery take the same query object, and results arrive through
        /// QueryCompleted rather than as a return value.
        /// </summary>
        void LaunchQuery(IArchiverQuery query);

        void CancelQuery(IArchiverQuery query);

        event EventHandler<ArchiverQueryCompletedEventArgs> QueryCompleted;
    }
}
