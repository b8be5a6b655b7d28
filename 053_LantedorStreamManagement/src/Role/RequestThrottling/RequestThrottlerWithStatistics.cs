/*
 * Wraps a RequestThrottler and measures each request it runs, keeping per-kind counts of executing
 * requests, totals and running averages of execution time. BeginExecute wraps the caller's
 * callflow in InstrumentedCallflow, hands it to the inner throttler and returns its own
 * AsyncResult. The completion callback finishes that result after recording statistics and ending
 * the inner operation. Timing starts when the executor first steps the wrapped iterator, not when
 * the request is queued, so queue time is not part of the averages. ShowRequestStatistics and
 * ResetRequestStatistics are exposed as debug commands that print and clear the collected figures.
 */
using Lantedor.Concurrency;
using System;
using System.Collections.Generic;
using System.Text;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.StreamManagement.Configuration;
using Lantedor.StreamManagement.Role.Interfaces;

namespace Lantedor.StreamManagement.Role.RequestThrottling
{
    internal class RequestThrottlerWithStatistics : Disposable, IRequestThrottler
    {
        private readonly IInstanceLogger m_logger;
        private readonly object m_lock = new object();
        private readonly RequestThrottler m_requestThrottler;

        /// <summary>
        /// When non-zero, each request first waits through a SleepContinuation of this value before
        /// the caller's callflow runs.
        /// </summary>
        private int m_minimumRequestDuration;
        private int m_federatedRequestCount;
        private double m_federatedRequestDurationAverage;
        private int m_federatedRequestExecutingCount;

        private int m_localRequestCount;
        private double m_localRequestDurationAverage;
        private int m_localRequestExecutingCount;

        private DateTime m_startStatistics;

        public RequestThrottlerWithStatistics(ApplicationConfiguration configuration)
        {
            m_logger = GlobalLogManager.CreateInstanceLogger(this);

            m_minimumRequestDuration = configuration.MinimumRequestDuration;

            m_requestThrottler = new RequestThrottler(configuration);
            ResetRequestStatistics();

            AddDisposableMember(m_logger);
        }

        public IAsyncResult BeginExecute(IEnumerator<IContinuation> callflow, bool isFederatedRequest, AsyncCallback callback, object context)
        {
            // This private context follows one request from BeginExecute to the callback, carrying
            // its kind and tick readings. The caller's context is kept only in the returned
            // AsyncResult.
            var newContext = new RequestAsyncContext(isFederatedRequest);
            var asyncResult = new AsyncResult(callback, context);

            // If the inner throttler throws here, for example because too many requests are
            // queued, the exception leaves this method directly. The wrapped iterator has not run
            // yet, so no executing counter was raised.
            m_requestThrottler.BeginExecute(InstrumentedCallflow(callflow, newContext), isFederatedRequest, (ar) =>
            {
                try
                {
                    // Undoes the increment that InstrumentedCallflow made for the same request
                    // kind.
                    if (newContext.IsFederatedStream)
                    {
                        m_federatedRequestExecutingCount--;
                    }
                    else
                    {
                        m_localRequestExecutingCount--;
                    }

                    // Statistics are recorded before the inner EndExecute, so a request whose
                    // callflow failed is still counted and timed.
                    newContext.CompletedOn = Environment.TickCount;
                    AddStatistics(newContext);

                    m_requestThrottler.EndExecute(ar);

                    asyncResult.Complete(null);
                }
                catch (Exception e)
                {
                    // A failure from the inner EndExecute or from the bookkeeping is stored in the
                    // returned AsyncResult instead of escaping the callback.
                    asyncResult.Complete(e);
                }
            }, null);
            return asyncResult;
        }

        public void EndExecute(IAsyncResult asyncResult)
        {
            ((AsyncResult)asyncResult).EndInvoke();
        }


        /// <summary>
        /// The body runs lazily: nothing below executes until the executor first advances the
        /// iterator, which is why ExecutedOn marks the start of execution. It yields an optional
        /// sleep, then the caller's callflow as a child continuation, and calls EndContinuation
        /// once that child has resumed this iterator.
        /// </summary>
        public IEnumerator<IContinuation> InstrumentedCallflow(IEnumerator<IContinuation> callflow, RequestAsyncContext asyncContext)
        {
            asyncContext.ExecutedOn = Environment.TickCount;

            if (asyncContext.IsFederatedStream)
            {
                m_federatedRequestExecutingCount++;
            }
            else
            {
                m_localRequestExecutingCount++;
            }

            // The sleep comes after ExecutedOn is taken, so it is included in the recorded
            // duration.
            if (m_minimumRequestDuration != 0)
            {
                m_logger.TraceWarning("Request is slowed down intentionally for testing. Remove configuration (MinimumRequestDuration) if this is not wanted.");
                yield return new SleepContinuation(m_minimumRequestDuration);
            }

            CallFlowContinuation childFlow = Callflow.CreateContinuation(callflow);
            yield return childFlow;
            childFlow.EndContinuation();
        }

        [UserCommand("Media Router commands")]
        [DebugMethod(
            DisplayName = "ShowRequestStatistics")]
        public void ShowRequestStatistics()
        {
            // Appends a text report to the debug output buffer: configuration from the inner
            // throttler, live executing and queued counts, then totals and averages since the last
            // reset.
            StringBuilder writer = DebugMethodContext.Output;

            writer.AppendFormat("Configuration:\r\n");
            writer.AppendFormat("\tMaxLocalStreamRequestConcurrency:      {0}\r\n", m_requestThrottler.MaxLocalStreamRequestConcurrency);
            writer.AppendFormat("\tMaxFederatedStreamRequestConcurrency:  {0}\r\n", m_requestThrottler.MaxFederatedStreamRequestConcurrency);
            writer.AppendFormat("\tMaxPendingStreamRequestCount:          {0}\r\n", m_requestThrottler.MaxPendingStreamRequestCount);
            writer.AppendFormat("\tLocalStreamRequestTimeout:             {0} ms\r\n", m_requestThrottler.LocalStreamRequestTimeout);
            writer.AppendFormat("\tFederatedStreamRequestTimeout:         {0} ms\r\n", m_requestThrottler.FederatedStreamRequestTimeout);
            writer.AppendFormat("Current state:\r\n");
            writer.AppendFormat("\tExecutingRequestCount:\r\n");
            writer.AppendFormat("\t\t-Local:      {0}\r\n", m_localRequestExecutingCount);
            writer.AppendFormat("\t\t-Federated:  {0}\r\n", m_federatedRequestExecutingCount);
            writer.AppendFormat("\tQueuedRequestCount:\r\n");
            writer.AppendFormat("\t\t-Local:      {0}\r\n", m_requestThrottler.CurrentLocalQueuedRequestCount);
            writer.AppendFormat("\t\t-Federated:  {0}\r\n", m_requestThrottler.CurrentFederatedQueuedRequestCount);
            writer.AppendFormat("Statistics (Since {0}):\r\n", m_startStatistics);
            writer.AppendFormat("\tTotal request count:\r\n");
            writer.AppendFormat("\t\t-Local:      {0}\r\n", m_localRequestCount);
            writer.AppendFormat("\t\t-Federated:  {0}\r\n", m_federatedRequestCount);
            writer.AppendFormat("\tAverage request processing time:\r\n");
            writer.AppendFormat("\t\t-Local:      {0:F2} ms\r\n", m_localRequestDurationAverage);
            writer.AppendFormat("\t\t-Federated:  {0:F2} ms\r\n", m_federatedRequestDurationAverage);
        }

        /// <summary>
        /// Keeps an incremental mean under m_lock: new = (d + (n-1)*old) / n. When n goes from 2 to
        /// 3, with old 100 ms and d 130 ms, the mean becomes (130 + 2*100) / 3 = 110 ms. Only
        /// completions whose tick reading is above zero are added.
        /// </summary>
        private void AddStatistics(RequestAsyncContext newContext)
        {
            lock (m_lock)
            {
                if (newContext.CompletedOn > 0)
                {
                    // Both readings come from Environment.TickCount, so the difference is in
                    // milliseconds.
                    double currentDuration = newContext.CompletedOn - newContext.ExecutedOn;

                    if (newContext.IsFederatedStream)
                    {
                        m_federatedRequestCount++;
                        m_federatedRequestDurationAverage = (currentDuration + (m_federatedRequestCount - 1) * m_federatedRequestDurationAverage) / m_federatedRequestCount;
                    }
                    else
                    {
                        m_localRequestCount++;
                        m_localRequestDurationAverage = (currentDuration + (m_localRequestCount - 1) * m_localRequestDurationAverage) / m_localRequestCount;
                    }
                }
            }
        }

        [UserCommand("Media Router commands")]
        [DebugMethod(
            DisplayName = "ResetRequestStatistics")]
        private void ResetRequestStatistics()
        {
            m_startStatistics = DateTime.Now;

            m_localRequestCount = 0;
            m_federatedRequestCount = 0;

            m_localRequestDurationAverage = 0;
            m_federatedRequestDurationAverage = 0;
        }

        /// <summary>
        /// CreatedOn is taken when BeginExecute builds the context, ExecutedOn when the wrapped
        /// iterator first runs, and CompletedOn in the completion callback. All are stored as
        /// doubles.
        /// </summary>
        public class RequestAsyncContext
        {
            public RequestAsyncContext(bool isFederatedStream)
            {
                IsFederatedStream = isFederatedStream;
                CreatedOn = Environment.TickCount;
            }

            public IAsyncResult AsyncResult { get; set; }

            public double CompletedOn { get; set; }

            public double CreatedOn { get; set; }

            public double ExecutedOn { get; set; }

            public bool IsFederatedStream { get; }
        }
    }
}
