/*
 * Wraps a role's database state machine for an agent. Initialize must run first, because Start,
 * ResetStateMachine and UnRegisterRoleDatabase call the machine directly. The layer hands the
 * subclass's upgrade steps to the machine, maps the machine's detailed states onto three coarse
 * ones, and forwards state changes that carry a message as database notifications. Dispose only
 * detaches from the machine's state event and neither stops nor disposes the machine.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Lantedor.Data;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;
using Lantedor.ServiceModel.Publishing;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Notifications;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement
{
    /// <summary>
    /// An agent's database: the state machine it was given, started on the configured server and
    /// database, with the agent's upgrade steps; it passes on the machine's notices.
    /// </summary>
    public abstract class AgentDatabaseLayer : IDisposable
    {
        private DatabaseStateMachine m_stateMachine;
        private bool m_disposed;

        public event EventHandler<DatabaseNotificationEventArgs> DatabaseNotificationReceived;

        public event EventHandler<DatabaseUsageEventArgs> DatabaseUsage;

        public event EventHandler<AvailableDiskSpaceEventArgs> AvailableDiskSpace;

        public Guid RoleEntityGuid { get; private set; }

        protected ServiceDomain ServiceDomain { get; private set; }

        public DatabaseState CurrentState
        {
            get
            {
                // Before Initialize there is no machine, and the layer reports Stopped.
                if (m_stateMachine == null)
                    return DatabaseState.Stopped;
                // Connected maps to DatabaseReady and Stopped to Stopped; every other machine
                // state, Disconnected included, reads as DatabaseUnavailable.
                switch (m_stateMachine.CurrentState)
                {
                    case Synergis.Routables.Notifications.DatabaseState.Connected:
                        return DatabaseManagement.DatabaseState.DatabaseReady;
                    case Synergis.Routables.Notifications.DatabaseState.Stopped:
                        return DatabaseManagement.DatabaseState.Stopped;
                    default:
                        return DatabaseManagement.DatabaseState.DatabaseUnavailable;
                }
            }
        }

        public virtual void Initialize(Guid roleEntityGuid, IDatabaseStateMachine databaseStateMachine, ServiceDomain serviceDomain)
        {
            RoleEntityGuid = roleEntityGuid;
            ServiceDomain = serviceDomain;
            // The cast requires the DatabaseStateMachine base class; any other
            // IDatabaseStateMachine throws InvalidCastException here.
            m_stateMachine = (DatabaseStateMachine)databaseStateMachine;
            // The upgrade steps are assigned before Start can run, so the machine already has them
            // when startup checks the version.
            m_stateMachine.UpgradeItems = GetDatabaseUpgradeItems();
            m_stateMachine.DatabaseStateChanged += OnStateChanged;
        }

        protected abstract IEnumerable<UpgradeItem> GetDatabaseUpgradeItems();

        /// <summary>Starts the machine on the configured database; it connects, creates or upgrades as it finds it.</summary>
        public void Start(IDatabaseConfiguration configuration)
        {
            // An empty user gives integrated security in the connection string the machine builds
            // from these values.
            m_stateMachine.Start(configuration.DatabaseInstance, configuration.DatabaseName, configuration.DatabaseUser, configuration.DatabasePassword);
        }

        /// <summary>Takes the machine back to startup, as after a configuration change.</summary>
        public void ResetStateMachine()
        {
            m_stateMachine.GoToStartupState();
        }

        /// <summary>Lets go of the role's database: the machine leaves its state and disconnects.</summary>
        public void UnRegisterRoleDatabase()
        {
            // Stop reports Disconnected with reason Shutdown but no message, so OnStateChanged
            // forwards no notification for it.
            m_stateMachine.Stop();
        }

        public virtual NameValueCollection GetSpecificDatabaseInformation()
        {
            var info = new NameValueCollection();
            if (m_stateMachine != null)
            {
                info["Server"] = m_stateMachine.ServerName;
                info["Database"] = m_stateMachine.DatabaseName;
                // CurrentVersion reads -1 until the machine has read the version table.
                info["Version"] = m_stateMachine.CurrentVersion.ToString();
            }

            return info;
        }

        private void OnStateChanged(object sender, Lantedor.DatabaseManagement.DatabaseStateEventArgs e)
        {
            // Only changes that carry a message are forwarded, as "State: message"; the flag
            // passed with it is true only for Disconnected.
            if (e.Message != null)
                DatabaseNotificationReceived?.Invoke(this, new DatabaseNotificationEventArgs(e.State + ": " + e.Message, e.State == Synergis.Routables.Notifications.DatabaseState.Disconnected));
        }

        public void Dispose()
        {
            // A second Dispose does nothing.
            if (m_disposed)
                return;
            m_disposed = true;
            if (m_stateMachine != null)
                m_stateMachine.DatabaseStateChanged -= OnStateChanged;
        }
    }
}
