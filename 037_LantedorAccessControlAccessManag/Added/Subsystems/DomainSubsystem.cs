using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lantedor.AccessControl.Utils;
using Lantedor.AccessControl.Domain.Interfaces;
using Unity;
using Unity.Lifetime;

namespace Lantedor.AccessControl.Domain
{
    /// <summary>The access-control domain (units, doors, areas, zones and their repositories) of a role; its repositories and command processors are registered in the container it is initialized with.</summary>
    public class Subsystem
    {
        private Subsystem(IUnityContainer container)
        {
            Container = container;
        }

        public IUnityContainer Container { get; }

        /// <summary>Registers the role's repositories (read from the Directory) and its command processors (carried out on the units' extensions).</summary>
        public static Subsystem Initialize(IUnityContainer container)
        {
            container.RegisterType<DirectoryRepositories>(new ContainerControlledLifetimeManager());
            container.RegisterFactory<IUnitRepository>(c => c.Resolve<DirectoryRepositories>());
            container.RegisterFactory<IDoorRepository>(c => c.Resolve<DirectoryRepositories>());
            container.RegisterFactory<IElevatorRepository>(c => c.Resolve<DirectoryRepositories>());
            container.RegisterFactory<IAreaRepository>(c => c.Resolve<DirectoryRepositories>());
            container.RegisterFactory<IZoneRepository>(c => c.Resolve<DirectoryRepositories>());
            container.RegisterType<ExtensionCommandProcessor>(new ContainerControlledLifetimeManager());
            container.RegisterFactory<IDoorCommandProcessor>(c => c.Resolve<ExtensionCommandProcessor>());
            container.RegisterFactory<IUnitCommandProcessor>(c => c.Resolve<ExtensionCommandProcessor>());
            container.RegisterFactory<IAreaCommandProcessor>(c => c.Resolve<ExtensionCommandProcessor>());
            container.RegisterFactory<IZoneCommandProcessor>(c => c.Resolve<ExtensionCommandProcessor>());
            return new Subsystem(container);
        }

        public IObservable<IMeasurement> Measurements { get; } = Observable.Empty<IMeasurement>();
        public bool Started { get; private set; }

        public void Start()
        {
            Started = true;
        }
    }
}
