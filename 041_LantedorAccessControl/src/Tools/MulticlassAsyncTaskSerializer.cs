/*
 * Routes each message to a per-key actor so messages with the same key run one at a time, in the
 * order the actor's queue hands them out, while different keys run side by side. Enqueue maps a
 * message to its key, reuses or creates that key's SingleClassOfServiceActor, and the actor
 * threads a TQueueState value through the handler call by call. The actor map is an immutable
 * dictionary held in a swappable reference, so readers take snapshots while creation and disposal
 * replace it whole. PingAsync checks liveness by sending a ping through selected queues, and
 * Dispose cancels and tears down every actor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.AccessControl.Utils;
using Lantedor.Diagnostics.Logging;
using System.Collections.Immutable;

namespace Lantedor.AccessControl.Tools
{
    public class MulticlassAsyncTaskSerializer<TMessage, TQueueKey, TQueueState> : IDisposable
    {
        /// <summary>
        /// Owns one queue and its state; the cancellation source is shared by all requests in this
        /// actor and is cancelled only by Dispose, which a null message also triggers.
        /// </summary>
        public class SingleClassOfServiceActor : IDisposable
        {
            public class DecoratedRequest
            {
                /// <summary>
                /// Ping requests carry no Message, so Process has to test for Ping before it treats
                /// a default message as a stop signal.
                /// </summary>
                public sealed class Ping : DecoratedRequest
                {
                    public TaskCompletionSource<bool> Response { get; set; }
                }

                public TMessage Message { get; set; }

                /// <summary>
                /// When set, the handler runs only while this semaphore is held, which lets callers
                /// cap concurrency across actors that share it.
                /// </summary>
                public SemaphoreSlim OptionalSemaphore { get; set; }
            }

            private readonly string m_identifier;
            private readonly ILogger m_logger;
            private readonly ActorWithBoundedQueue<DecoratedRequest, TQueueState> m_processor;
            private readonly Func<TQueueState, TMessage, CancellationToken, Task<TQueueState>> m_singleValueHandler;
            private readonly CancellationTokenSource m_cancellationTokenSources = new CancellationTokenSource();
            /// <summary>
            /// Set just before the handler runs and cleared in a finally block, so ProcessingState
            /// reports "Idle" between requests even when a handler throws.
            /// </summary>
            private TMessage m_currentlyProcessing;
            private DateTime m_currentlyProcessingSinceUtc;
            /// <summary>
            /// Counts every non-ping, non-stop request, including ones that later fail;
            /// ProcessingState shows it as the request number.
            /// </summary>
            private long m_processingCount;

            public SingleClassOfServiceActor(string identifier, ILogger logger, Func<TQueueState, TMessage, CancellationToken, Task<TQueueState>> singleValueHandler, TQueueState initialState)
            {
                m_identifier = identifier;
                m_logger = logger;
                m_processor = new ActorWithBoundedQueue<DecoratedRequest, TQueueState>(Process, initialState, logger: logger);
                m_singleValueHandler = singleValueHandler;
            }

            public void Dispose()
            {
                m_cancellationTokenSources.Cancel();
                m_cancellationTokenSources.Dispose();
                m_processor.Dispose();
            }

            public int ItemCount { get { return m_processor.ItemCount; } }

            public string ProcessingState
            {
                get
                {
                    if (m_currentlyProcessing == null)
                    {
                        return "Idle";
                    }
                    else
                    {
                        return $"Currently processing #{ m_processingCount }={m_currentlyProcessing}";
                    }
                }
            }

            /// <summary>
            /// The ping goes into the same queue as real requests, so its task completes only after
            /// Process reaches it behind the work already enqueued.
            /// </summary>
            public Task PingAsync()
            {
                var result = new TaskCompletionSource<bool>();

                m_processor.Enqueue(new DecoratedRequest.Ping
                {
                    Response = result,
                });

                return result.Task;
            }

            public void Enqueue(TMessage r, SemaphoreSlim semaphore = null)
            {
                m_processor.Enqueue(new DecoratedRequest
                {
                    Message = r,
                    OptionalSemaphore = semaphore
                });
            }

            /// <summary>
            /// Returns the incoming state unchanged once the actor is cancelled, so requests still
            /// queued after Dispose are skipped rather than handled.
            /// </summary>
            private async Task<TQueueState> ExecuteDecoratedRequest(TQueueState state, DecoratedRequest decoratedRequest)
            {
                var semaphore = decoratedRequest.OptionalSemaphore;

                if (m_cancellationTokenSources.IsCancellationRequested)
                {
                    return state;
                }

                var semaphoreTaken = false;

                // semaphoreTaken stays false if WaitAsync is cancelled or throws, so the finally
                // block releases only a slot this call actually acquired.
                try
                {
                    if (semaphore != null)
                    {
                        await semaphore.WaitAsync(m_cancellationTokenSources.Token);
                        semaphoreTaken = true;
                    }

                    return await m_singleValueHandler(state, decoratedRequest.Message, m_cancellationTokenSources.Token);
                }
                finally
                {
                    if (semaphoreTaken)
                    {
                        semaphore.Release();
                    }
                }
            }

            /// <summary>
            /// Used as the ActorWithBoundedQueue callback; the returned state is the one handed to
            /// the next request.
            /// </summary>
            private async Task<TQueueState> Process(TQueueState state, DecoratedRequest decoratedRequest)
            {
                try
                {
                    if (decoratedRequest is DecoratedRequest.Ping)
                    {
                        ((DecoratedRequest.Ping) decoratedRequest).Response.SetResult(true);
                        return state;
                    }

                    var request = decoratedRequest.Message;

                    // A null message is the stop signal: the actor disposes itself and hands back
                    // the default state.
                    if (request == null)
                    {
                        m_logger.TraceInformation("Terminating, received a stop message");
                        Dispose();
                        return default(TQueueState);
                    }

                    m_currentlyProcessingSinceUtc = DateTime.UtcNow;
                    m_currentlyProcessing = request;

                    try
                    {
                        m_processingCount++;
                        m_logger.TraceDebug("{1}: Request {0} starting up", request, m_identifier);
                        var result = await ExecuteDecoratedRequest(state, decoratedRequest);
                        // Elapsed time is measured from the timestamp set above, before the
                        // finally block resets it to DateTime.MinValue.
                        var ellapsedTime = DateTime.UtcNow - m_currentlyProcessingSinceUtc;
                        m_logger.TracePerformance("{2}: Request {0} took {1:#.#} milliseconds to run", request, ellapsedTime.TotalMilliseconds, m_identifier);
                        return result;
                    }
                    finally
                    {
                        m_currentlyProcessing = default(TMessage);
                        m_currentlyProcessingSinceUtc = DateTime.MinValue;
                    }
                }
                catch (Exception ex)
                {
                    m_logger.TraceInformation(ex, "Extension request {0} failed: {1}", decoratedRequest.Message, ex.Message);
                    return state;
                }
            }
        }

        /// <summary>
        /// Multiplies a duration by a factor in milliseconds; for example, 3 and 2 seconds give
        /// 6000 ms.
        /// </summary>
        private static TimeSpan ScaleTimeSpan(float f, TimeSpan ts)
        {
            return TimeSpan.FromMilliseconds(f*ts.TotalMilliseconds);
        }

        /// <summary>
        /// Carries a per-queue report of item counts and processing states taken at the moment the
        /// ping timed out.
        /// </summary>
        internal class MultiClassSerializerPingTimeoutException : TimeoutException
        {
            public class ContextEntry
            {
                public TQueueKey QueueName { get; set; }
                public int ItemCount { get; set; }
                public string ProcessingState { get; set; }
            }

            public IEnumerable<ContextEntry> Context { get; }

            public MultiClassSerializerPingTimeoutException(string message, Exception innerException, IEnumerable<ContextEntry> context): base(message, innerException)
            {
                Context = context;
            }

            public override string ToString()
            {
                // Appends the entries straight after the base text and joins them with ", ";
                // Context is a deferred query, so the counts are read each time this runs.
                return $"{base.ToString()}" + Context.Select(r => $"QueueName({r.QueueName}) ItemCount({r.ItemCount}) ProcessingState({r.ProcessingState})").StringJoin(", ");

            }
        }

        public async Task PingAsync(IEnumerable<TQueueKey> whitelistedQueues)
        {
            if (m_isDisposed.Value)
            {
                throw new ObjectDisposedException("MulticlassAsyncTaskSerializer");
            }

            // Value is read once here, so the query works on one immutable snapshot of the actors,
            // but the filter runs again on each enumeration, here and in the catch block.
            var activeQueues = m_requestQueues.Value.Where(kvp => whitelistedQueues.Contains(kvp.Key));

            try
            {
                // Pings the selected queues together; a TimeoutException from any of them ends up
                // in the catch below.
                await Task.WhenAll(activeQueues.Select(PingQueueWithTimeout));
            }
            catch (TimeoutException timeoutException)
            {
                // Builds the report lazily from the same snapshot, so ItemCount and
                // ProcessingState reflect the actors when the exception is formatted, not when it
                // was thrown.
                var context = activeQueues.Select(xs => new MultiClassSerializerPingTimeoutException.ContextEntry
                {
                    QueueName = xs.Key,
                    ItemCount = xs.Value.ItemCount,
                    ProcessingState = xs.Value.ProcessingState
                });
                throw new MultiClassSerializerPingTimeoutException("Timeout while pinging processing actors", timeoutException, context);
            }
        }

        /// <summary>
        /// The key's timeout is scaled by the queue length plus one, so it allows one slot per
        /// queued request and one for the ping: with 3 items and a 2 second key timeout the limit
        /// is 8 seconds.
        /// </summary>
        private Task PingQueueWithTimeout(KeyValuePair<TQueueKey, SingleClassOfServiceActor> kvp)
        {
            return Helpers.WithTimeout(kvp.Value.PingAsync(),
                ScaleTimeSpan(kvp.Value.ItemCount + 1, m_projectKeyToPingTimeout(kvp.Key)),
                "Queue ping: " + kvp.Key);
        }

        public static MulticlassAsyncTaskSerializer<TMessage, TQueueKey, TQueueState> Create(
            ILogger logger,
            Func<TMessage, TQueueKey> projectMessageToKey,
            Func<TQueueKey, TimeSpan> projectKeyToPingTimeout,
            TQueueState initialState,
            Func<TQueueState, TMessage, CancellationToken, Task<TQueueState>> singleValueHandler)
        {
            return new MulticlassAsyncTaskSerializer<TMessage, TQueueKey, TQueueState>(logger, projectMessageToKey, projectKeyToPingTimeout, initialState, singleValueHandler);
        }

        private MulticlassAsyncTaskSerializer(
            ILogger logger,
            Func<TMessage, TQueueKey> projectMessageToKey,
            Func<TQueueKey, TimeSpan> projectKeyToPingTimeout,
            TQueueState initialState,
            Func<TQueueState, TMessage, CancellationToken, Task<TQueueState>> singleValueHandler,
            ImmutableDictionary<TQueueKey, SingleClassOfServiceActor> requestQueues = null)
        {
            m_logger = logger;
            m_projectMessageToKey = projectMessageToKey;
            m_projectKeyToPingTimeout = projectKeyToPingTimeout;
            m_initialState = initialState;
            m_singleValueHandler = singleValueHandler;
            // A null map starts the serializer with no actors; actors are created on demand by
            // Enqueue.
            m_requestQueues = new Ref<ImmutableDictionary<TQueueKey, SingleClassOfServiceActor>>(requestQueues ?? ImmutableDictionary<TQueueKey, SingleClassOfServiceActor>.Empty);
        }

        public void Dispose()
        {
            // Teardown runs only when the compare-and-swap on m_isDisposed succeeds; the map is
            // first replaced with an empty one, and the actors from the old map are then disposed.
            if (m_isDisposed.CompareAndSwap(true, false))
            {
                foreach (var v in m_requestQueues.Swap(_ => ImmutableDictionary<TQueueKey, SingleClassOfServiceActor>.Empty))
                {
                    v.Value.Dispose();
                }
            }
        }

        /// <summary>
        /// A null semaphore runs the handler without any extra concurrency limit.
        /// </summary>
        public void Enqueue(TMessage message, SemaphoreSlim semaphore)
        {
            var q = m_projectMessageToKey(message);
            m_logger.TraceDebug("Enqueuing {0} -> {1}", message, q);

            SingleClassOfServiceActor runningActor;

            // Fast path: a lock-free lookup in the current snapshot handles keys whose actor
            // already exists.
            if (m_requestQueues.Value.TryGetValue(q, out runningActor))
            {
                m_logger.TraceDebug("{2} Already exists, with {0} items enqueued ({1})", runningActor.ItemCount, runningActor.ProcessingState, q);
                runningActor.Enqueue(message, semaphore);
            }
            else
            {
                // The lock serializes actor creation, and the lookup is repeated inside it, so two
                // threads racing on a new key do not build two actors. Without the second check,
                // ImmutableDictionary.Add would throw on the duplicate key.
                lock (m_newQueueSerializer)
                {
                    if (m_requestQueues.Value.TryGetValue(q, out runningActor))
                    {
                        runningActor.Enqueue(message, semaphore);
                        return;
                    }

                    m_logger.TraceDebug("Creating new queue to handle {0}: {1}", message, q);
                    runningActor = new SingleClassOfServiceActor(q.ToString(),
                        m_logger,
                        m_singleValueHandler,
                        m_initialState);
                    // The first message is queued before the actor is published in the map, so by
                    // the time other threads can see the actor it already has this message.
                    runningActor.Enqueue(message, semaphore);
                    m_requestQueues.Swap(rqs => rqs.Add(q, runningActor));
                }
            }
        }

        private readonly TQueueState m_initialState;
        /// <summary>
        /// Lock object used only to serialize the creation of new per-key actors in Enqueue.
        /// </summary>
        private readonly object m_newQueueSerializer = new object();
        private readonly ILogger m_logger;
        private readonly Func<TMessage, TQueueKey> m_projectMessageToKey;
        private readonly Func<TQueueKey, TimeSpan> m_projectKeyToPingTimeout;
        private readonly IRef<ImmutableDictionary<TQueueKey, SingleClassOfServiceActor>> m_requestQueues;
        private readonly Func<TQueueState, TMessage, CancellationToken, Task<TQueueState>> m_singleValueHandler;
        private readonly AtomicBoolean m_isDisposed = new AtomicBoolean();
    }
}
