using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantedor.Synergis.Common;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>
    /// Represents an entity manager.
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public interface IEntityManager : IEntityManagerClientContext, IDisposable
    {
        /// <summary>
        /// Gets an encapsulated asynchronous operation of the update action on the server.
        /// </summary>
        IAsyncResult BeginUpdate(AsyncCallback callback, object state);

        /// <summary>
        /// Gets the results of the async operation.
        /// </summary>
        IEntityUpdateResult EndUpdate(IAsyncResult asyncResult);

        /// <summary>
        /// Retrieves latest changes from services.
        /// </summary>
        /// <returns>True upon successful update.</returns>
        /// <devdoc>
        /// This method should only be called using RunInProxyDispatcherThread or from a thread running that method or it will fail. Deadlock may also occur if this method is called from the wrong thread.
        /// </devdoc>
        bool Update();

        /// <summary>
        /// Create an entity of the specified type.
        /// </summary>
        T CreateEntity<T>(string name) where T : IEntity;

        /// <summary>
        /// Delete the specified entity.
        /// </summary>
        bool DeleteEntity(IEntity entity);

        /// <summary>
        /// Queue a work item.
        /// </summary>
        /// <param name="action">The action to do asynchronously.</param>
        void QueueUpdateWorkItem(Action action);

        /// <summary>
        /// Execute an update action and returns upon completion.
        /// </summary>
        /// <param name="updateAction">The action to do.</param>
        Task<SystemError> DoUpdateAsync(Action updateAction);

        /// <summary>
        /// Do a task.
        /// </summary>
        /// <param name="workItem">The action to do.</param>
        Task DoWorkItemAsync(Action workItem);

        /// <summary>
        /// Gets a value indicating whether the calling thread is the proxy dispatcher thread.
        /// </summary>
        bool IsProxyThread { get; }

        /// <summary>
        /// Gets an object to surround code with proxy calls with a lock.
        /// </summary>
        object SynchRoot { get; }
    }
}
