using System;
using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Unity;
using Action = Lantedor.Synergis.Routables.Actions.Action;

namespace Lantedor.AccessControl.DirectoryProxyBridge
{
    /// <summary>
    /// The actions the Directory routes to the role: those sent to the role itself or to an entity
    /// the role manages (a door, a unit, an area of its own).
    /// </summary>
    public class ProxyActionSource : IProxyActionSource, IDisposable
    {
        private readonly IDatastoreProxy m_proxy;
        private readonly IEntityOwnershipStrategy m_ownership;
        private readonly Guid m_role;

        public ProxyActionSource(IDatastoreProxy proxy, IEntityOwnershipStrategy ownership, [Dependency("Role")] Guid role)
        {
            m_proxy = proxy;
            m_ownership = ownership;
            m_role = role;
            m_proxy.RoutableReceived += OnRoutableReceived;
        }

        public event Action<Action> ActionReceived;

        public void Dispose()
        {
            m_proxy.RoutableReceived -= OnRoutableReceived;
        }

        private void OnRoutableReceived(object sender, RoutableReceivedEventArgs e)
        {
            var action = e.Routable as Action;
            if (action != null && (action.Recipient == m_role || m_ownership.IsManagedEntity(action.Recipient)))
                ActionReceived?.Invoke(action);
        }
    }
}
