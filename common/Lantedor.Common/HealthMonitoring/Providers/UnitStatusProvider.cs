using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.HealthMonitoring.Providers
{
    /// <summary>
    /// The health statuses of the units under an entity (a role): a unit's status is raised as
    /// the unit-management side reports it.
    /// </summary>
    public class UnitStatusProvider : IStatusProvider
    {
        public UnitStatusProvider(IDatastoreProxy proxy, EntityType ownerType, Guid owner)
        {
            Proxy = proxy;
            OwnerType = ownerType;
            Owner = owner;
        }

        public IDatastoreProxy Proxy { get; }
        public EntityType OwnerType { get; }
        public Guid Owner { get; }
        public Tuple<string, string> LastStatus { get; private set; }
        public event EventHandler<StatusRaisedEventArgs> StatusRaised;

        /// <summary>Raises a unit's status.</summary>
        public void Raise(string status, string message)
        {
            LastStatus = Tuple.Create(status, message);
            StatusRaised?.Invoke(this, new StatusRaisedEventArgs(status, message));
        }

        public void Dispose()
        {
            StatusRaised = null;
        }
    }
}
