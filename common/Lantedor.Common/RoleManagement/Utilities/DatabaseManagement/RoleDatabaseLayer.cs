/*
 * Wraps a role's database state machine for the role. The constructor keeps the datastore proxy. A
 * subclass then calls Initialize to attach the role id and the machine, and to give the machine
 * its upgrade items. Start passes the connection details on to the machine. Server name, database
 * name and state read through to the machine, and fall back to null and Stopped before Initialize
 * runs or after Dispose clears the field.
 */
using System;
using System.Collections.Generic;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;
using Lantedor.ServiceModel.Publishing;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Routables.Notifications;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement
{
    /// <summary>A role's database as the role sees it: its state machine, its upgrade items, where it is.</summary>
    public abstract class RoleDatabaseLayer : IDisposable
    {
        private DatabaseStateMachine m_stateMachine;

        protected RoleDatabaseLayer(IDatastoreProxy proxy)
        {
            Proxy = proxy;
        }

        protected IDatastoreProxy Proxy { get; private set; }

        public Guid RoleGuid { get; private set; }

        public string ServerName => m_stateMachine?.ServerName;

        public string DatabaseName => m_stateMachine?.DatabaseName;

        public Synergis.Routables.Notifications.DatabaseState CurrentState => m_stateMachine?.CurrentState ?? Synergis.Routables.Notifications.DatabaseState.Stopped;

        protected void Initialize(Guid roleGuid, DatabaseStateMachine stateMachine, ServiceDomain serviceDomain)
        {
            RoleGuid = roleGuid;
            m_stateMachine = stateMachine;
            // Upgrade items are fetched once, here, through the abstract member, so a subclass
            // must be able to answer GetDatabaseUpgradeItems by the time it calls Initialize.
            m_stateMachine.UpgradeItems = GetDatabaseUpgradeItems();
        }

        /// <summary>Connects to the database where the role's configuration puts it.</summary>
        public void Start(string serverName, string databaseName, string user, string password)
        {
            // Throws NullReferenceException before Initialize or after Dispose, since the machine
            // field is then null.
            m_stateMachine.Start(serverName, databaseName, user, password);
        }

        protected abstract IEnumerable<UpgradeItem> GetDatabaseUpgradeItems();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only drops the reference; nothing is called on the state machine itself.
            m_stateMachine = null;
        }
    }
}
