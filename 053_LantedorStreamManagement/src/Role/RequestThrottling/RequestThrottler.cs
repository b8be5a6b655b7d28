/*
 * Routes each callflow to one of two CallflowExecutor instances, one for local and one for
 * federated requests, each built once from the configuration with its own concurrency cap and
 * timeout. BeginExecute picks the executor by request kind, can send a local request to the
 * federated executor, and rejects the call when the chosen executor's queue is already past the
 * pending limit. The concurrency and timeout properties reach the executors only in the
 * constructor, so setting them later changes what is reported but not how the executors behave.
 * MaxPendingStreamRequestCount is read on every call.
 */
using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;
using Lantedor.StreamManagement.Configuration;
using Lantedor.StreamManagement.Role.Interfaces;
using JetBrains.Annotations;

namespace Lantedor.StreamManagement.Role.RequestThrottling
{
    /// <summary>
    /// This component controls access to two distinct callflow execution context: Local and Federated.
    /// Local requests are treated will higher weight than federated requests.
    /// </summary>
    internal class RequestThrottler : Disposable, IRequestThrottler
    {
        private readonly CallflowExecutor m_federatedRequestThrottler;
        private readonly CallflowExecutor m_localRequestThrottler;

        public int MaxPendingStreamRequestCount { get; set; }

        public int MaxLocalStreamRequestConcurrency { get; set; }
        public int LocalStreamRequestTimeout { get; set; }

        public int MaxFederatedStreamRequestConcurrency { get; set; }
        public int FederatedStreamRequestTimeout { get; set; }

        /// <summary>
        /// This and CurrentLocalQueuedRequestCount read the same executor value; the federated pair
        /// below does the same.
        /// </summary>
        public int LocalQueuedRequestCount => m_localRequestThrottler.QueuedRequestCount;

        public int FederatedQueuedRequestCount => m_federatedRequestThrottler.QueuedRequestCount;

        public int CurrentLocalQueuedRequestCount => m_localRequestThrottler.QueuedRequestCount;

        public int CurrentFederatedQueuedRequestCount => m_federatedRequestThrottler.QueuedRequestCount;

        public RequestThrottler(ApplicationConfiguration configuration)
        {
            MaxLocalStreamRequestConcurrency = configuration.MaxLocalStreamRequestConcurrency;
            LocalStreamRequestTimeout = configuration.LocalStreamRequestTimeout;

            MaxFederatedStreamRequestConcurrency = configuration.MaxFederatedStreamRequestConcurrency;
            FederatedStreamRequestTimeout = configuration.FederatedStreamRequestTimeout;

            MaxPendingStreamRequestCount = configuration.MaxPendingStreamRequestCount;

            m_localRequestThrottler = new CallflowExecutor(MaxLocalStreamRequestConcurrency, LocalStreamRequestTimeout);
            m_federatedRequestThrottler = new CallflowExecutor(MaxFederatedStreamRequestConcurrency, FederatedStreamRequestTimeout);
        }

        public IAsyncResult BeginExecute(IEnumerator<IContinuation> callflow, bool isFederatedRequest, AsyncCallback callback, object context)
        {
            CallflowExecutor requestThrottler;
            
            if (isFederatedRequest)
            {
                requestThrottler = m_federatedRequestThrottler;
            }
            else
            {
                requestThrottler = m_localRequestThrottler;

                //if we receive a local and that no worker pool is available, finally acquire a federated one :)
                if (((LocalQueuedRequestCount > 0) && m_federatedRequestThrottler.QueuedRequestCount == 0))
                {
                    requestThrottler = m_federatedRequestThrottler;
                }
            }

            // Limits the number of queued requests.
            // This conditional branch is approximative, because there may be more than 1 thread creating async operation.
            if (requestThrottler.QueuedRequestCount > MaxPendingStreamRequestCount)
            {
                throw new TooManyRequestException();
            }

            // The caller gets back the executor's own IAsyncResult and passes it to EndExecute
            // when the callback fires.
            return requestThrottler.BeginExecute(callflow, callback, context);
        }

        public void EndExecute(IAsyncResult asyncResult)
        {
            m_localRequestThrottler.EndExecute(asyncResult);
        }
    }

    [UsedImplicitly]
    internal class TooManyRequestException : Exception
    {
        public TooManyRequestException() : base("Too many rtsp requests received at once. Retry request.")
        {
        }
    }
}
