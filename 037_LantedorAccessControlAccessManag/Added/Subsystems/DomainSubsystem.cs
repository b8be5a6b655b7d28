using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lantedor.AccessControl.Utils;
using Unity;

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

        public static Subsystem Initialize(IUnityContainer container)
        {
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
