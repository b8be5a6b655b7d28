using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// Represents an object used to limit the number of current requests.
    /// </summary>
    public interface IRequestLimiter
    {
        /// <summary>
        /// Tries to take a worker out of the pool.
        /// </summary>
        /// <param name="requestThrottledCallback">A method that will be invoked when the request is being throttled.</param>
        /// <param name="requestDeniedCallback">A method that will be invoked when the request cannot be satisfied and a timeout is thrown.</param>
        /// <param name="cancellationToken">The token used to cancel the asynchronous request.</param>
        /// <returns>A disposable that is used to <see cref="IRequestLimiter" /> return a worker back to the pool.</returns>
        Task<IDisposable> TakeOneAsync(Func<Task> requestThrottledCallback, Func<Task> requestDeniedCallback, CancellationToken cancellationToken = default(CancellationToken));
    }
}
