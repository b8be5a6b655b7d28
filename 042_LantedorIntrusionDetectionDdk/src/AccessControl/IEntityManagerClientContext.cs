using Lantedor.Sdk.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>
    /// Represents a component that operates within the client context.
    /// </summary>
    public interface IEntityManagerClientContext : IDisposable
    {
        /// <summary>
        /// Gets the currently logged-in user.
        /// </summary>
        IUser CurrentUser { get; }

        /// <summary>
        /// Retrieves all entities of the specified type from the cache.
        /// If they are not found, the entities are retrieved from the server.
        /// </summary>
        List<T> RetrieveEntity<T>() where T : IEntity;

        /// <summary>
        /// Retrieves the entity with the specified type from the cache.
        /// If it's not found, the entity is retrieved from the server.
        /// </summary>
        Task<IList<T>> RetrieveEntities<T>(AccessControlEntityType type) where T : class, IEntity;

        /// <summary>
        /// Retrieves the entities with the specified guid from the cache.
        /// If it's not found, the entity is retrieved from the server.
        /// </summary>
        Task<IList<T>> RetrieveEntities<T>(IEnumerable<Guid> entities) where T : IEntity;

        /// <summary>
        /// Retrieves the entity with the specified GUID from the cache.
        /// If it's not found, the entity is retrieved from the server.
        /// </summary>
        T RetrieveEntity<T>(Guid entityGuid) where T : IEntity;

        /// <summary>
        /// Retrieves the entities of the specified Access Control entity types from the cache.
        /// If it's not found, the entities are retrieved from the server.
        /// </summary>
        List<IEntity> RetrieveEntity(IEnumerable<AccessControlEntityType> accessControlEntityTypes);

        /// <summary>
        /// Retrieves the entities of the specified type and GUIDs from the cache.
        /// If it's not found, the entities are retrieved from the server.
        /// </summary>
        List<T> RetrieveEntity<T>(IEnumerable<Guid> entities) where T : IEntity;

        /// <summary>
        /// Retrieves the entities with the specified GUID from the cache.
        /// If it's not found, the entities are retrieved from the server.
        /// </summary>
        List<IEntity> RetrieveEntity(IEnumerable<Guid> entityGuids);

        /// <summary>
        /// Occurs when a new Access Control entity is added.
        /// </summary>
        event EventHandler<AddedEventArgs> EntityAdded;

        /// <summary>
        /// Occurs after the current user has been logged off from the Server.
        /// </summary>
        event EventHandler<EventArgs> LoggedOff;

        /// <summary>
        /// Occurs when an Access Control entity is removed.
        /// </summary>
        event EventHandler<RemovedEventArgs> EntityRemoved;

        /// <summary>
        /// Occurs when entities are invalidated.
        /// </summary>
        event EventHandler<InvalidatedEventArgs> EntityInvalidated;
    }
}
