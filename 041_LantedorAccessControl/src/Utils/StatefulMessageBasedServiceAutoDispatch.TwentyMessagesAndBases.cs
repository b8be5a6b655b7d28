/*
 * Builds actor-backed services that fold batches of protocol messages into a state. The batched
 * base hands a handler to an ActorWithBoundedQueue, wrapping it in a timing handler that records
 * batch sizes and per-message time, and Post enqueues a message without waiting. The auto-dispatch
 * layer implements the batch handler by folding messages one at a time through
 * DispatchIndividualMessageAsync, logging and skipping a failing message unless letItCrash is set.
 * The twenty-message layer implements that dispatch by testing the message against each declared
 * type in order and calling the matching typed Handle overload.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;

using Lantedor.Diagnostics.Logging;
using Lantedor.AccessControl.Tools;
using Lantedor.AccessControl.Utils;
namespace Lantedor.AccessControl.Utils
{
    /// <summary>
    /// Derived services implement one Handle per message type; each returns the state that the next
    /// message in the batch will receive.
    /// </summary>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1, TMessage2, TMessage3, TMessage4, TMessage5, TMessage6, TMessage7, TMessage8, TMessage9, TMessage10, TMessage11, TMessage12, TMessage13, TMessage14, TMessage15, TMessage16, TMessage17, TMessage18, TMessage19, TMessage20> : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
        where TMessage1 : class, TProtocol where TMessage2 : class, TProtocol where TMessage3 : class, TProtocol where TMessage4 : class, TProtocol where TMessage5 : class, TProtocol where TMessage6 : class, TProtocol where TMessage7 : class, TProtocol where TMessage8 : class, TProtocol where TMessage9 : class, TProtocol where TMessage10 : class, TProtocol where TMessage11 : class, TProtocol where TMessage12 : class, TProtocol where TMessage13 : class, TProtocol where TMessage14 : class, TProtocol where TMessage15 : class, TProtocol where TMessage16 : class, TProtocol where TMessage17 : class, TProtocol where TMessage18 : class, TProtocol where TMessage19 : class, TProtocol where TMessage20 : class, TProtocol
    {
        protected abstract Task<TState> Handle(TState enteringState, TMessage1 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage2 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage3 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage4 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage5 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage6 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage7 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage8 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage9 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage10 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage11 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage12 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage13 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage14 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage15 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage16 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage17 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage18 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage19 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage20 message);

        /// <summary>
        /// Passes initialState before threadPool; the auto-dispatch base swaps them into the
        /// batched constructor's order.
        /// </summary>
        protected StatefulMessageBasedServiceAutoDispatch(
            ILogger logger,
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false)
            : base(logger, loggerName, initialState, threadPool, letItCrash)
        {
        }

        protected StatefulMessageBasedServiceAutoDispatch(
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false,
            object loggerTag = null
            )
            : base(loggerName, initialState, threadPool, letItCrash, loggerTag)
        {
        }

        /// <summary>
        /// Types are tested from TMessage1 to TMessage20 and the first match wins, so when a
        /// message matches more than one type, as when one message type derives from another, the
        /// earlier-listed type's Handle runs. A null message matches no type pattern and reaches
        /// the throw.
        /// </summary>
        protected override Task<TState> DispatchIndividualMessageAsync(TState enteringState, TProtocol t)
        {
            if (t is TMessage1 m1)
            {
                return Handle(enteringState, m1);
            }
            else if (t is TMessage2 m2)
            {
                return Handle(enteringState, m2);
            }
            else if (t is TMessage3 m3)
            {
                return Handle(enteringState, m3);
            }
            else if (t is TMessage4 m4)
            {
                return Handle(enteringState, m4);
            }
            else if (t is TMessage5 m5)
            {
                return Handle(enteringState, m5);
            }
            else if (t is TMessage6 m6)
            {
                return Handle(enteringState, m6);
            }
            else if (t is TMessage7 m7)
            {
                return Handle(enteringState, m7);
            }
            else if (t is TMessage8 m8)
            {
                return Handle(enteringState, m8);
            }
            else if (t is TMessage9 m9)
            {
                return Handle(enteringState, m9);
            }
            else if (t is TMessage10 m10)
            {
                return Handle(enteringState, m10);
            }
            else if (t is TMessage11 m11)
            {
                return Handle(enteringState, m11);
            }
            else if (t is TMessage12 m12)
            {
                return Handle(enteringState, m12);
            }
            else if (t is TMessage13 m13)
            {
                return Handle(enteringState, m13);
            }
            else if (t is TMessage14 m14)
            {
                return Handle(enteringState, m14);
            }
            else if (t is TMessage15 m15)
            {
                return Handle(enteringState, m15);
            }
            else if (t is TMessage16 m16)
            {
                return Handle(enteringState, m16);
            }
            else if (t is TMessage17 m17)
            {
                return Handle(enteringState, m17);
            }
            else if (t is TMessage18 m18)
            {
                return Handle(enteringState, m18);
            }
            else if (t is TMessage19 m19)
            {
                return Handle(enteringState, m19);
            }
            else if (t is TMessage20 m20)
            {
                return Handle(enteringState, m20);
            }
            else
            {
                // This exception surfaces inside TryFold, which logs it and moves on to the next
                // message unless letItCrash is set.
                throw new InvalidOperationException("Unsupported message");
            }
        }
    }


    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState> : StatefulMessageBasedServiceBatched<TProtocol, TState>
    {
        /// <summary>
        /// Receives one message and the state left by the previous message, and must return the
        /// next state.
        /// </summary>
        protected abstract Task<TState> DispatchIndividualMessageAsync(TState enteringState, TProtocol t);

        /// <summary>
        /// The logger given here becomes ServiceBase's command logger, and initialState and
        /// threadPool are passed on in the batched constructor's order.
        /// </summary>
        protected StatefulMessageBasedServiceAutoDispatch(
            ILogger logger,
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false,
            // this argument is used to differentiate overloads even when it is null
            object loggerTag = null
            )
            : base(logger, loggerName, threadPool, initialState, letItCrash)
        {
        }

        protected StatefulMessageBasedServiceAutoDispatch(
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false,
            object loggerTag = null
            )
            : base(loggerName, threadPool, initialState, letItCrash, loggerTag)
        {
        }

        /// <summary>
        /// Each batch is folded message by message, so messages in one batch see each other's state
        /// changes in queue order.
        /// </summary>
        protected override Task<TState> Handler(TState enteringState, TProtocol[] messages)
        {
            return TryFold(DispatchIndividualMessageAsync, enteringState, messages);
        }
    }


    public abstract class StatefulMessageBasedServiceBatched<TProtocol, TState> : ServiceBase, IDisposable
    {
        /// <summary>
        /// Always true here, so the actor is always given StatsGatheringHandler rather than Handler
        /// directly.
        /// </summary>
        private static readonly bool GatherStatistics = true;

        private readonly bool m_letItCrash;
        /// <summary>
        /// Owns the message queue and the state; this class only creates it, posts to it, reads its
        /// depth and disposes it.
        /// </summary>
        private readonly ActorWithBoundedQueue<TProtocol, TState> m_actor;
        /// <summary>
        /// Running total of messages in finished batches, counted even when a batch throws.
        /// </summary>
        private long m_messageCount;

        protected abstract Task<TState> Handler(TState enteringState, TProtocol[] messages);

        protected int GetQueueDepth()
        {
            return m_actor.GetQueueDepth();
        }

        #region Statistics

        private readonly MathNet.Numerics.Statistics.RunningStatistics m_batching = new MathNet.Numerics.Statistics.RunningStatistics();
        private readonly MathNet.Numerics.Statistics.RunningStatistics m_messageProcessingTime = new MathNet.Numerics.Statistics.RunningStatistics();

        #endregion

        protected StatefulMessageBasedServiceBatched(ILogger logger, string loggerName, IThreadPool threadPool, TState initialState, bool letItCrash = false)
            : base(logger, loggerName)
        {
            m_letItCrash = letItCrash;

            // The cast gives the conditional a common delegate type for its two method groups.
            var actorHandler = GatherStatistics ? (Func<TState, TProtocol[], Task<TState>>)StatsGatheringHandler : Handler;
            // The actor receives the instance Logger, not the command logger passed to the
            // constructor.
            m_actor = new ActorWithBoundedQueue<TProtocol, TState>(actorHandler, initialState, threadPool, letItCrash, Logger);
        }

        protected StatefulMessageBasedServiceBatched(string loggerName, IThreadPool threadPool, TState initialState, bool letItCrash = false, object loggerTag = null)
            : base(loggerTag, loggerName)
        {
            m_letItCrash = letItCrash;

            var actorHandler = GatherStatistics ? (Func<TState, TProtocol[], Task<TState>>)StatsGatheringHandler : Handler;
            m_actor = new ActorWithBoundedQueue<TProtocol, TState>(actorHandler, initialState, threadPool, letItCrash, Logger);
        }

        /// <summary>
        /// The base disposes the loggers before the actor is disposed; with disposing false the
        /// actor is left alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                m_actor.Dispose();
            }
        }

        /// <summary>
        /// Returns as soon as the message is handed to the actor, without waiting for it to be
        /// handled.
        /// </summary>
        public virtual void Post(TProtocol m)
        {
            m_actor.Enqueue(m);
        }

        public override void ShowRunningStatistics()
        {
            if (!GatherStatistics)
            {
                return;
            }

            // Two batches of 4 and 2 messages give an average batch size of 3.0 with range 2-4.
            DebugMethodContext.Output.AppendLine(
                $"Service: {ServiceUniqueName}. " +
                $"{m_messageCount} messages processed, "+
                $"{m_batching.Mean:n1} average batch size ({m_batching.Minimum}-{m_batching.Maximum}), " +
                $"{m_messageProcessingTime.Mean:n2} average processing ms per message ({m_messageProcessingTime.Minimum}-{m_messageProcessingTime.Maximum})");
        }

        /// <summary>
        /// Folds left over the batch: each handler call gets the state returned for the previous
        /// message, and an empty array returns enteringState unchanged. When a message throws and
        /// letItCrash is false, its change is dropped and the fold continues from the last good
        /// state, so for messages a, b, c with b failing, c receives the state left by a.
        /// </summary>
        protected async Task<TState> TryFold(Func<TState, TProtocol, Task<TState>> handleIndividual, TState enteringState, TProtocol[] messages)
        {
            TState leavingState = enteringState;

            foreach (var m in messages)
            {
                try
                {
                    leavingState = await handleIndividual(leavingState, m);
                }
                catch (Exception ex)
                {
                    Logger.TraceError("Error handling message {0} with exception {1}", m, ex);

                    if (m_letItCrash)
                    {
                        // With letItCrash the rest of the batch is abandoned and the exception
                        // propagates out of the fold.
                        throw;
                    }
                }
            }

            return leavingState;
        }

        /// <summary>
        /// Times the whole batch, failures included, because the finally block records the figures
        /// whether Handler returns or throws.
        /// </summary>
        private async Task<TState> StatsGatheringHandler(TState enteringState, TProtocol[] messages)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                return await Handler(enteringState, messages);
            }
            finally
            {
                m_messageCount += messages.Length;
                sw.Stop();
                m_batching.Push(messages.Length);
                // Per-message time is the batch time split evenly, so 30 ms for a batch of 4
                // pushes 7.5.
                m_messageProcessingTime.Push(sw.ElapsedMilliseconds / (double)messages.Length);
            }
        }
    }
}
