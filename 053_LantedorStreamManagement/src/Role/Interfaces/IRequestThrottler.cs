using System;
using Lantedor.Concurrency;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Role.Interfaces
{
    /// <summary>
    /// Runs call flows through the Begin/End asynchronous pattern. EndExecute takes the result
    /// returned by BeginExecute. Federated requests are flagged separately from local ones. The
    /// interface is internal, since it has no access modifier.
    /// </summary>
    interface IRequestThrottler : IDisposable
    {
        /// <summary>
        /// Asynchronous execution of a call flow.
        /// </summary>
        /// <param name="callflow">The call flow to execute</param>
        /// <param name="callback">The async callback</param>
        /// <param name="isFederatedRequest">True if request is federated</param>
        /// <param name="context">Custom context</param>
        /// <remarks>The callflow is wrapped in SimpleExecutor.Execute(callflow)</remarks>
        /// <returns>The async result</returns>
        IAsyncResult BeginExecute(IEnumerator<IContinuation> callflow, bool isFederatedRequest, AsyncCallback callback, object context);

        /// <summary>
        /// Ends the asynchronous execution.
        /// </summary>
        /// <param name="asyncResult">The resulting result.</param>
        void EndExecute(IAsyncResult asyncResult);
    }
}
