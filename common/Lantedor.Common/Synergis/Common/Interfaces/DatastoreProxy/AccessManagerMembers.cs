// Members of the Directory's entities that the Access Manager role (037) reads and writes.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public partial interface IBORole
    {
        /// <summary>The role's whole configuration document (its XmlRole, which holds the specific XML).</summary>
        string XmlInfo { get; set; }
        /// <summary>The entities the role holds (its units), a list as 039 reads it.</summary>
        List<Guid> NetworkChildren { get; }
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    using Lantedor.Synergis.Common.Enumerations;

    public partial interface IBOEntity
    {
        /// <summary>The roles that report the entity's state (health, running state).</summary>
        ICollection<Guid> InformationProviders { get; }
        void RemoveInformationProvider(Guid role);
        RunningState RunningState { get; }
        void SetRunningState(DateTime timestampUtc, RunningState state);
        /// <summary>True once the entity's hardware unique id is known (read or fetched).</summary>
        bool KnowsUniqueId { get; }
        /// <summary>The id the hardware gives the entity; empty when it has none.</summary>
        Guid UniqueId { get; }
        /// <summary>The entity's values as they stand now.</summary>
        EntitySnapshot Snapshot { get; }
        /// <summary>Makes the role (in the application) the entity's owner; the master one when master is true.</summary>
        void UpdateOwner(Guid role, Guid application, bool master);
    }

    /// <summary>An entity's values at one time.</summary>
    public sealed class EntitySnapshot
    {
        public EntitySnapshot(Guid runtimeId, Guid uniqueId, RunningState runningState)
        {
            RuntimeId = runtimeId;
            UniqueId = uniqueId;
            RunningState = runningState;
        }

        /// <summary>The entity's guid in this Directory.</summary>
        public Guid RuntimeId { get; }
        public Guid UniqueId { get; }
        public RunningState RunningState { get; }
    }

    /// <summary>One server of a role: its failover order and the network card it binds (a MAC address; empty for any).</summary>
    public struct ServerInfo
    {
        public ServerInfo(int priority, string networkBinding)
        {
            Priority = priority;
            NetworkBinding = networkBinding;
        }

        public int Priority { get; }
        public string NetworkBinding { get; }
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    using Lantedor.ServiceModel;

    public partial interface IDatastoreProxy
    {
        /// <summary>Where a role registers the handlers of the requests (jobs) sent to it.</summary>
        IRequestManager RequestManager { get; }
    }

    /// <summary>The handlers of requests sent to an entity (a role) through the Directory.</summary>
    public interface IRequestManager
    {
        void AddRequestHandler<TRequest, TResponse>(Guid recipient, Action<TRequest, IRequestCompletion<TResponse>> handler);
    }
}
