using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lantedor.StreamManagement.Security
{
    /// <summary>
    /// Request callback used to propagate requests.
    /// </summary>
    public interface IAsyncRequestCallback<T>
    {
        /// <summary>
        /// Request a token to propagate (without calling back into ourselves!)
        /// </summary>
        /// <param name="token">Token to propagate.</param>
        /// <returns>Task that completes when the request has been propagated.</returns>
        Task PropagateRequest(T token);
    }

    /// <summary>
    /// Request propagator that forwards requests to all registered callbacks.
    /// </summary>
    public class AsyncRequestPropagator<T>
    {
        /// <summary>
        /// List of weak event handlers.
        /// </summary>
        private readonly List<WeakReference<IAsyncRequestCallback<T>>> m_requestedEventHandlers = new List<WeakReference<IAsyncRequestCallback<T>>>();


        /// <summary>
        /// Registers a callback for token requests.
        /// </summary>
        /// <param name="callback">Callback that will get propagated new requests.</param>
        public void Register(IAsyncRequestCallback<T> callback)
        {
            lock (m_requestedEventHandlers)
            {
                // Listeners are held weakly, so registration does not keep them alive; collected
                // listeners are skipped when a request is sent.
                m_requestedEventHandlers.Add(new WeakReference<IAsyncRequestCallback<T>>(callback));
            }
        }

        /// <summary>
        /// Unregisters a callback for token requests.
        /// </summary>
        /// <param name="callback">Callback (that was registered)</param>
        public void Unregister(IAsyncRequestCallback<T> callback)
        {
            lock (m_requestedEventHandlers)
            {
                // Removes every entry that matches by Equals, so a listener registered twice is
                // removed in one call; dead entries stay in the list.
                m_requestedEventHandlers.RemoveAll(
                    handlerReference =>
                    {
                        return
                            handlerReference.TryGetTarget(out IAsyncRequestCallback<T> iface) && iface.Equals(callback);
                    });
            }
        }

        /// <summary>
        /// Sends a request to all registered listeners of the <see cref="IAsyncRequestCallback{T}"/>.
        /// </summary>
        /// <param name="args">Arguments to send it (i.e. token).</param>
        public async Task SendRequestAsync(T args)
        {
            List<Task> propagations;
            lock (m_requestedEventHandlers)
            {
                // ToList runs inside the lock, so every PropagateRequest call starts while the
                // lock is held; a listener that calls Register or Unregister on this object still
                // works, because lock is reentrant on the same thread.
                propagations = m_requestedEventHandlers.Select(handlerReference =>
                        {
                            return handlerReference.TryGetTarget(out IAsyncRequestCallback<T> iface)
                                ? iface
                                : null;
                        })
                       .Where(
                           iface =>
                           {
                               return iface != null;
                           })
                       .ToList()
                       .Select(
                           iface =>
                           {
                               return iface.PropagateRequest(args);
                           })
                       .ToList();
            }

            // Awaited outside the lock; if several listeners fail, awaiting surfaces only the
            // first exception.
            await Task.WhenAll(propagations);
        }
    }
}
