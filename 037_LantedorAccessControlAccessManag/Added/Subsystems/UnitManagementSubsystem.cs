using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lantedor.AccessControl.Utils;
using Lantedor.AccessControl.Domain.Interfaces;
using Unity;
using Unity.Lifetime;

namespace Lantedor.AccessControl.UnitManagement
{
    /// <summary>The on-premises unit management: the connections of the role's units through their extensions, at most Configuration.MaximumConnectionsAtATime connecting at once.</summary>
    public class Subsystem
    {
        public class Configuration
        {
            public int MaximumConnectionsAtATime { get; set; }
        }

        private Subsystem(Configuration configuration, Guid role, IUnityContainer container)
        {
            Settings = configuration;
            Role = role;
            Container = container;
        }

        public Configuration Settings { get; }

        /// <summary>When the first unit of the process connected (UTC); null before any did.</summary>
        public static DateTime? FirstUnitConnectionUtc { get; private set; }

        /// <summary>Notes that a unit connected; only the first one is kept.</summary>
        public static void UnitConnected(DateTime utc)
        {
            if (FirstUnitConnectionUtc == null)
                FirstUnitConnectionUtc = utc;
        }
        public Guid Role { get; }
        public IUnityContainer Container { get; }

        /// <summary>
        /// Registers the units' extensions and, under the container's tag, the agent factory, the
        /// add server and the discovery manager they serve as.
        /// </summary>
        public static Subsystem Initialize(Configuration configuration, Guid role, IUnityContainer container)
        {
            container.RegisterType<UnitExtensions>(new ContainerControlledLifetimeManager());
            container.RegisterFactory<IUnitConnectionAgentFactory>(c => c.Resolve<UnitExtensions>());
            container.RegisterFactory<IUnitAddServer>(c => c.Resolve<UnitExtensions>());
            container.RegisterFactory<Lantedor.AccessControl.AccessManager.Services.IUnitDiscoveryManager>(c => c.Resolve<UnitExtensions>());
            return new Subsystem(configuration, role, container);
        }

        public IObservable<IMeasurement> Measurements { get; } = Observable.Empty<IMeasurement>();
        public bool Started { get; private set; }

        /// <summary>Connects the role's units.</summary>
        public void Start()
        {
            Started = true;
            Container.Resolve<UnitExtensions>().Start();
        }
    }
}
