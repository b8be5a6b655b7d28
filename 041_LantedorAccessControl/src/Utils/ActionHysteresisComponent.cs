/*
 * Coalesces bursts of requests into fewer runs of a caller-supplied action. Act posts each
 * parameter to a dataflow queue, and one background loop reads it. The loop folds the parameters
 * together with the caller's merge function. It hands the merged value to the thread pool when no
 * request arrives within a wait that depends on the merge count, or when
 * MaximumTotalReevaluationWait has passed since the first merged request. An AtomicBoolean allows
 * one run at a time, and a finished run posts a Wakeup so the loop re-plans its wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Lantedor.Diagnostics.Logging;
using JetBrains.Annotations;

namespace Lantedor.AccessControl.Utils
{
    /// <summary>
    /// Parameter is the type passed to Act; MergedParameters is the accumulated value the action
    /// receives, built up from the empty value given to the constructor.
    /// </summary>
    public class ActionHysteresisComponent<Parameter, MergedParameters> : IDisposable
        where MergedParameters : class
    {
        public static readonly TimeSpan DefaultMaximumReevaluationWait = TimeSpan.FromSeconds(5);
        public static readonly TimeSpan DefaultReevaluationHysteresis = TimeSpan.FromMilliseconds(500);
        private readonly string m_identifier;
        public readonly TimeSpan MaximumTotalReevaluationWait;
        public readonly TimeSpan ReevaluationHysteresis;

        /// <summary>
        /// Unbounded queue written by Act and by finished runs, and read only by the background
        /// loop.
        /// </summary>
        private readonly BufferBlock<Message> m_messageQueue = new BufferBlock<Message>();
        private readonly IRef<MergedParametersPlusTime> _pending;
        /// <summary>
        /// Wraps the caller's action: logs how many requests the merge saved (MergeCount minus one)
        /// and rethrows anything the action throws.
        /// </summary>
        private readonly Action<MergedParametersPlusTime> Action;

        /// <summary>
        /// Shared starting batch: MergeCount 0 and InitialStateTime DateTime.MinValue, which the
        /// loop reads as nothing pending and no deadline.
        /// </summary>
        private readonly MergedParametersPlusTime EMPTY;
        private readonly TimeSpan FirstReevaluationWait;

        /// <summary>
        /// Starts signalled; the loop sets it on a Wakeup when nothing is pending and resets it
        /// when a request arrives before its wait ends.
        /// </summary>
        public readonly ManualResetEvent Idle = new ManualResetEvent(true);
        private readonly Func<MergedParametersPlusTime, Parameter, MergedParametersPlusTime> Merge;
        private readonly TimeSpan SecondToTenthReevaluationWait;
        /// <summary>
        /// Read by the loop and by thread-pool callbacks; volatile so they see the write made by
        /// Dispose.
        /// </summary>
        private volatile bool m_disposed;
        private ILogger m_logger;
        /// <summary>
        /// True only when the constructor created the logger, so Dispose disposes only a logger it
        /// made.
        /// </summary>
        private volatile bool m_ownLogger;

        /// <summary>
        /// A null logger makes the component create, and later dispose, its own logger; merge folds
        /// one Parameter into the accumulated value, starting from empty.
        /// </summary>
        public ActionHysteresisComponent(string identifier, ILogger logger, Action<MergedParameters> action, TimeSpan firstReevaluationWait, TimeSpan reevaluationHysteresis, TimeSpan maximumTotalReevaluationWait, Func<MergedParameters, Parameter, MergedParameters> merge, MergedParameters empty)
        {
            m_identifier = identifier;
            EMPTY = new MergedParametersPlusTime(empty);
            _pending = new Ref<MergedParametersPlusTime>(EMPTY);


            if (logger == null)
            {
                logger = GlobalLogManager.CreateInstanceLogger(this, "ActionHysteresisComponent");
                m_ownLogger = true;
            }
            m_logger = logger;

            Action = (MergedParametersPlusTime state) =>
            {
                var count = state.MergeCount;
                // With a count of 4, the log reports 3 saved requests, dated from the first merged
                // request.
                if (count > 1)
                    m_logger.TracePerformance("Saved {0} requests to {2} between {1} and now", count - 1, state.InitialStateTime, m_identifier);

                try
                {
                    action(state.State);
                }
                catch (Exception e)
                {
                    m_logger.TraceInformation(e, "Action crashed: {0}", e.Message);
                    // Rethrown so the thread-pool callback in MessageProcessor also logs it under
                    // the identifier, and still clears the processing flag in its finally block.
                    throw;
                }
            };
            ReevaluationHysteresis = reevaluationHysteresis;
            MaximumTotalReevaluationWait = maximumTotalReevaluationWait;
            Merge = MergedParametersPlusTime.CreateMerger(merge);
            FirstReevaluationWait = firstReevaluationWait;
            // Example: a 100 ms first wait gives 200 ms; a zero first wait gives the 10 ms floor.
            SecondToTenthReevaluationWait = TimeSpan.FromMilliseconds(Math.Max(10, 2 * firstReevaluationWait.TotalMilliseconds));
            // Started only after every field is assigned, because the loop reads them as soon as
            // it runs.
            Task.Run(() => MessageProcessor());
        }


        /// <summary>
        /// Raises the flag, which the loop and any running action see on their next check, then
        /// disposes Idle; exceptions during disposal are swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                m_disposed = true;
                Idle.Dispose();
                if (m_ownLogger)
                {
                    // The field is swapped to the null logger first, so later log calls from the
                    // loop or a running action do not reach the disposed one.
                    var dl = (IDisposable)m_logger;
                    m_logger = GlobalLogManager.NullLogger;
                    dl?.Dispose();
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Requests after Dispose are dropped; otherwise the parameter is only queued, and the
        /// action never runs on the caller's thread.
        /// </summary>
        public void Act(Parameter parameter)
        {
            if ( m_disposed )
                return;

            SafeEnqueue(new Message.Request { Data = parameter });
        }


        /// <summary>
        /// state holds the requests merged since the last run; processing is true while a run is on
        /// the thread pool. Each pass picks a time to act and waits until then for one message. An
        /// early request is merged and the pass repeats; on timeout or past the deadline, a run
        /// starts if none is in progress.
        /// </summary>
        private async Task MessageProcessor()
        {
            var state = EMPTY;
            var processing = new AtomicBoolean();

            while (!m_disposed)
            {
                try
                {
                    // Example: first request merged at t with a 5 s limit gives a deadline of t+5
                    // s.
                    var deadline = state.InitialStateTime == DateTime.MinValue
                        ? (DateTime?)null
                        : state.InitialStateTime + MaximumTotalReevaluationWait;

                    // While a run is in progress the loop is only waiting for its Wakeup, so the
                    // long wait costs nothing. With one merged request it waits 1 ms; with three
                    // to nine it waits SecondToTenthReevaluationWait; otherwise
                    // ReevaluationHysteresis.
                    var timeout = processing.Value
                        ? TimeSpan.FromMinutes(1) //don't really want to wait. we're not able to do anything if action still processing
                        : state.MergeCount == 1
                            ? TimeSpan.FromMilliseconds(1)  // add near zero delay to give a chance to merge more job by the reentry from calling from the last action.
                            : 1 < state.MergeCount && state.MergeCount < 2
                                ? FirstReevaluationWait // give a chance to merge more job by the Reentry
                                : 2 < state.MergeCount && state.MergeCount < 10
                                    ?SecondToTenthReevaluationWait // give a chance to merge few more job within the range of the Reentry delay.
                                    : ReevaluationHysteresis;

                    var actTime = DateTime.UtcNow + timeout;
                    // Capping at the deadline stops a steady stream of requests from delaying a
                    // run past MaximumTotalReevaluationWait.
                    if (deadline.HasValue && actTime > deadline && !processing.Value)
                        actTime = deadline.Value;

                    var ii = await HelperReceiveBeforeAsync(m_messageQueue, actTime);
                    // Dispose may have run during the wait; leaving here avoids touching Idle
                    // after it is disposed.
                    if (m_disposed)
                        break;

                    // A Wakeup only restarts the pass, so the wait is recomputed now that
                    // processing is cleared.
                    if (ii is Message.Wakeup)
                    {
                        if (state.MergeCount == 0)
                            Idle.Set();
                        continue;
                    }

                    // Time to act: either nothing arrived by actTime, or a message came after the
                    // deadline, in which case a request is merged first so it joins this run.
                    if (ii == null || (deadline.HasValue && DateTime.UtcNow >= deadline))
                    {
                        if (ii is Message.Request i)
                        {
                            //got a request before it's our time to process
                            state = Merge(state, i.Data);
                        }
                        if (state.MergeCount != 0)
                        {
                            // Claims the single run slot by flipping processing from false to
                            // true. If a run is still going, the batch is kept and retried after
                            // its Wakeup.
                            if (processing.CompareAndSwap(true, false))
                            {
                                // The batch is detached before queuing, so requests arriving
                                // during the run start a fresh batch with its own deadline.
                                var toProcess = state;
                                state = EMPTY;
                                ThreadPool.QueueUserWorkItem(s =>
                                {
                                    try
                                    {
                                        Action(toProcess);
                                    }
                                    catch (ThreadAbortException tae)
                                    {
                                        m_logger.TraceDebug(tae, "In AHC: {0}: {1}", m_identifier, tae.Message);
                                    }
                                    catch (Exception e)
                                    {
                                        m_logger.TraceInformation(e, "Exception in AHC:{0}: {1}", m_identifier, e.Message);
                                    }
                                    finally
                                    {
                                        // After Dispose the flag stays set and no Wakeup is
                                        // posted, since the loop is exiting.
                                        if (!m_disposed)
                                        {
                                            processing.Set(false);
                                            SafeEnqueue(new Message.Wakeup());
                                        }
                                    }
                                });

                            }
                            else
                            {
                                // Logs at performance level only once the deadline has passed,
                                // with the overrun in milliseconds; otherwise a debug note.
                                if (DateTime.UtcNow >= deadline.GetValueOrDefault(DateTime.MaxValue))
                                    m_logger.TracePerformance(
                                        "{0}: Still  processing the previous request, not processing although we reached the maximum timeout of {1} ms. (now at {2} ms)",
                                        m_identifier, MaximumTotalReevaluationWait.TotalMilliseconds,
                                        (DateTime.UtcNow - deadline.GetValueOrDefault(DateTime.MaxValue)).TotalMilliseconds);
                                else
                                    m_logger.TraceDebug("{0}: Still processing the previous request", m_identifier);
                            }
                        }
                    }
                    else
                    {
                        // A request arrived before it was time to act: mark not idle and fold it
                        // in; the next pass recomputes the wait from the new count.
                        Idle.Reset();
                        if (ii is Message.Request i)
                        {
                            state = Merge(state, i.Data);
                        }
                    }
                }
                catch (ThreadAbortException tae)
                {
                    m_logger.TraceDebug(tae, "In AHC: {0}: {1}", m_identifier, tae.Message);
                }
                catch (Exception e)
                {
                    // An error in one pass is logged and the loop continues with its current
                    // state.
                    m_logger.TraceInformation(e, "In AHC: {0}: {1}", m_identifier, e.Message);
                }
            }
        }


        /// <summary>
        /// Polls instead of awaiting, sleeping the square root of the remaining milliseconds but at
        /// least 20 ms: 10,000 ms left gives 100 ms, 100 ms left gives 20 ms. Returns default once
        /// deadlineUtc is reached, at once if it has already passed.
        /// </summary>
        [ItemCanBeNull]
        private static async Task<T> HelperReceiveBeforeAsync<T>(BufferBlock<T> bufferBlock, DateTime deadlineUtc)
        {
            DateTime now;
            while ((now = DateTime.UtcNow) < deadlineUtc)
            {
                if (bufferBlock.Count > 0)
                {
                    // Count was positive and the loop is the only reader, so this Receive does not
                    // block.
                    return DataflowBlock.Receive(bufferBlock);
                }

                var untilDeadline = deadlineUtc - now;
                await Task.Delay(TimeSpan.FromMilliseconds(Math.Max(Math.Sqrt(untilDeadline.TotalMilliseconds), 20)));
            }

            return default;
        }


        private void SafeEnqueue(Message m)
        {
            DataflowBlock.Post(m_messageQueue, m);
        }

      
        private class SingleReceiverBoundedBlockingQueue<T>
        {
            private readonly BufferBlock<T> m_buffer;

            public int Count => m_buffer.Count + m_spill.Count;

            public SingleReceiverBoundedBlockingQueue(int maxSize)
            {
                m_buffer = new BufferBlock<T>(new DataflowBlockOptions { BoundedCapacity = maxSize });
            }

            private readonly Queue<T> m_spill = new Queue<T>();
            public async Task<T> DequeueAsync()
            {
                SlurpBackSpill();

                if (m_buffer.Count > 0)
                    return m_buffer.Receive();

                return await m_buffer.ReceiveAsync();

            }

            private Task internalEnqueue(T item)
            {
                return m_buffer.SendAsync(item);
            }

            public Task EnqueueAsync(T item)
            {
                return internalEnqueue(item);
            }

            public void Enqueue(T item)
            {
                internalEnqueue(item).Wait();
            }

            private void SlurpBackSpill()
            {
                lock (m_spill)
                {
                    while (m_spill.Any())
                    {
                        var e =  m_spill.Peek();
                        if (!TryEnqueue(e))
                            break;
                        m_spill.Dequeue();
                    }
                }
            }
           
            public bool TryEnqueue(T item)
            {
                return m_buffer.Post(item);
            }

            public void SpillableEnqueue(T item)
            {
                if (!TryEnqueue(item))
                    lock (m_spill)
                    {
                        if (!TryEnqueue(item))
                            m_spill.Enqueue(item);
                    }
            }
        }

        /// <summary>
        /// Queue items: Request carries one parameter to merge; Wakeup only makes the loop re-plan
        /// after a run ends.
        /// </summary>
        public abstract class Message
        {

            public class Request : Message
            {
                public Parameter Data
                {
                    get;
                    set;
                }

                public override string ToString()
                {
                    return "Request:" + Data;
                }
            }

            public class Wakeup : Message
            {
                public override string ToString()
                {
                    return "Wakeup";
                }
            }
        }

        /// <summary>
        /// A batch: the merged value, when its first request arrived and how many requests it
        /// holds. Merging returns a new instance, so a batch handed to the thread pool is not
        /// replaced by later merges.
        /// </summary>
        public class MergedParametersPlusTime
        {
            public readonly DateTime InitialStateTime;
            public readonly MergedParameters State;
            public volatile int MergeCount;


            public MergedParametersPlusTime([NotNull] MergedParameters empty)
            {
                State = empty;
                InitialStateTime = DateTime.MinValue;
                MergeCount = 0;
            }


            private MergedParametersPlusTime(MergedParameters state, DateTime initialStateTime, int mergeCount)
            {
                State = state;
                InitialStateTime = initialStateTime;
                MergeCount = mergeCount;
            }


            /// <summary>
            /// Lifts the caller's merge to batches, timestamping each merge with the current UTC
            /// time.
            /// </summary>
            public static Func<MergedParametersPlusTime, Parameter, MergedParametersPlusTime> CreateMerger(Func<MergedParameters, Parameter, MergedParameters> inner)
            {
                return (mp0, p) => mp0.Merge(inner(mp0.State, p), DateTime.UtcNow);
            }


            /// <summary>
            /// merges the state, and return a copy of this with that new state
            /// </summary>
            /// <param name="state">the new merged state</param>
            /// <param name="time">the load time of the state</param>
            /// <returns>this but with the new merged state</returns>
            private MergedParametersPlusTime Merge([NotNull] MergedParameters state, DateTime time)
            {
                // Keeps the first timestamp once set: merges at t1 then t2 give InitialStateTime
                // t1 and MergeCount 2.
                return new MergedParametersPlusTime(state: state, initialStateTime: InitialStateTime == DateTime.MinValue ? time : InitialStateTime, mergeCount: MergeCount + 1);
            }
        }

        /// <summary>
        /// Ready-made merge functions for when the merged value and the parameter are the same
        /// reference type.
        /// </summary>
        public static class Mergers
        {
            public class KeepFirst<Item> where Item : class
            {
                public static Item Merge(Item existing, Item newItem)
                {
                    // Takes newItem only while existing is null, so the first non-null item is
                    // kept.
                    return existing ?? newItem;
                }
            }

            public class KeepLast<Item> where Item : class
            {
                public static Item Merge(Item existing, Item newItem)
                {
                    // Ignores existing, so the batch carries only the latest request.
                    return newItem;
                }
            }
        }
    }
}
