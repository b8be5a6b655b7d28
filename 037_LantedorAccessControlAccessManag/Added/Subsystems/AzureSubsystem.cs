using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lantedor.AccessControl.Utils;
using Unity;

namespace Lantedor.AccessControl.UnitManagement.Azure
{
    /// <summary>The unit management of units reached through the cloud gateway (ACaaS), which is not here: it keeps its settings and connects nothing.</summary>
    public class Subsystem
    {
        private Subsystem(AzureConfiguration configuration, IUnityContainer container)
        {
            Settings = configuration;
            Container = container;
        }

        public AzureConfiguration Settings { get; }
        public IUnityContainer Container { get; }

        public static Subsystem Initialize(AzureConfiguration configuration, IUnityContainer container)
        {
            return new Subsystem(configuration, container);
        }

        public IObservable<IMeasurement> Measurements { get; } = Observable.Empty<IMeasurement>();
        public bool Started { get; private set; }

        public void Start()
        {
            Started = true;
        }
    }
}
