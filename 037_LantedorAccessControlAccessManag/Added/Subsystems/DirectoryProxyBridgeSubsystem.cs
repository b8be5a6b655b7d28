using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lantedor.AccessControl.Utils;
using Unity;
using Unity.Lifetime;

namespace Lantedor.AccessControl.DirectoryProxyBridge
{
    /// <summary>The bridge between the role's Directory entities and its domain.</summary>
    public class Subsystem
    {
        private Subsystem(Guid role, IUnityContainer container)
        {
            Role = role;
            Container = container;
        }

        public Guid Role { get; }
        public IUnityContainer Container { get; }

        /// <summary>Registers the entity health service and the source of the actions the Directory routes to the role.</summary>
        public static Subsystem Initialize(Guid role, IUnityContainer container)
        {
            container.RegisterType<Services.EntityHealthService>(new ContainerControlledLifetimeManager());
            container.RegisterType<Interfaces.IProxyActionSource, ProxyActionSource>(new ContainerControlledLifetimeManager());
            return new Subsystem(role, container);
        }

        public IObservable<IMeasurement> Measurements { get; } = Observable.Empty<IMeasurement>();
        public bool Started { get; private set; }

        public Task Start()
        {
            Started = true;
            return Task.FromResult(true);
        }
    }
}
