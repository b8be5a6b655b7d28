using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lantedor.AccessControl.Utils;
using Unity;
using Unity.Lifetime;

namespace Lantedor.AccessControl.AccessManager.HostServer
{
    /// <summary>The Access Manager's host-server subsystem: the services through which the role's units are commanded.</summary>
    public class Subsystem
    {
        private Subsystem(IUnityContainer container)
        {
            Container = container;
        }

        public IUnityContainer Container { get; }
        public IObservable<IMeasurement> Measurements { get; private set; } = Observable.Empty<IMeasurement>();
        public bool Started { get; private set; }
        public bool CollectsMeasurements { get; private set; }

        /// <summary>Registers the daylight-saving change notice the action handler re-synchronizes the units on.</summary>
        public static Subsystem Initialize(IUnityContainer container)
        {
            container.RegisterType<IDaylightSavingsTime, Services.DaylightSavingsTimeFromLantedor>(new ContainerControlledLifetimeManager());
            return new Subsystem(container);
        }

        public void StartMeasurementsCollection()
        {
            CollectsMeasurements = true;
        }

        public Task Start()
        {
            Started = true;
            return Task.FromResult(true);
        }
    }
}
