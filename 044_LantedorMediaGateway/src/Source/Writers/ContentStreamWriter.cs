/*
 * Queues streamable content and sends it one item at a time on a callflow loop that the
 * constructor starts, handing each item to SendPrimaryData or SendEvent according to its channel.
 * Each send's task is awaited before the next item is dequeued, so subclass sends never overlap.
 * Enqueue drops the channel when the queue is over the configured limit, and a failed send also
 * raises the drop and ends sending. On disposal the queue is cleared and the loop disposes
 * whatever is left.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantedor.Concurrency;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Threading;

namespace Lantedor.Media.Gateway.Source.Writers
{
    internal abstract class ContentStreamWriter : StreamWriter
    {
        protected AgentConfiguration Configuration { get; }
        /// <summary>
        /// Shared by Enqueue as producer and the loop as consumer; Dequeue hands back an item that
        /// may still be waiting, may already be filled, or may have been cancelled.
        /// </summary>
        private readonly CallflowQueue<StreamableContent> m_contentQueue = new CallflowQueue<StreamableContent>();

        protected abstract Task SendPrimaryData(StreamableContent eventBatch);
        protected abstract Task SendEvent(StreamableContent streamableContent);

        protected ContentStreamWriter(AgentConfiguration configuration, StringId<SessionId> sessionId) : base(sessionId)
        {
            Configuration = configuration;
            // The loop starts before a derived constructor body has run; with the queue still
            // empty it waits at its first Dequeue. OnProcessQueueEnded runs once the loop finishes
            // or throws.
            Callflow.BeginExecute(ProcessFrameQueue(), OnProcessQueueEnded);
        }

        public override string GetStatus(int tabCount)
        {
            var sw = new System.Text.StringBuilder();
            sw.AppendFormat(base.GetStatus(tabCount));

            sw.AppendLine(tabCount + 1, "Queue count: {0}", m_contentQueue.Count);

            return sw.ToString();
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // Cancelling the waiting Dequeue wakes the loop, which disposes the cancelled item and
            // then exits because the writer is disposed.
            m_contentQueue.ClearAndCancelWaitingContinuations();
        }

        public override void Enqueue(StreamableContent content)
        {
            // Enqueue owns the content from here: every path that does not queue it disposes it.
            if (IsDisposed)
            {
                content.Dispose();
                throw new ObjectDisposedException("ContentStreamWriter");
            }

            // The check uses >, so with a limit of 100 an item is still accepted at a count of 100
            // and rejected at 101. The drop event is raised on the thread pool, not on the
            // caller's thread, and the writer itself is not disposed here.
            if (m_contentQueue.Count > Configuration.MaxQueuePacketCount)
            {
                Logger.TraceError("Writer queue full, dropping channel");
                content.Dispose();
                ActionInvoker.ThreadPool.Invoke(RaiseOnChannelDropped); // Callback out...
                return;
            }

            m_contentQueue.Enqueue(content);
        }

        private void OnProcessQueueEnded(ICallFlowAsyncResult asyncResult)
        {
            var result = (CallFlowAsyncResult) asyncResult;
            // The loop's exception is read from the result afterwards instead of being thrown
            // here; any exception thrown inside the loop, including the invalid-channel and cast
            // cases, ends with the writer disposed.
            result.EndInvokeSilent();

            if (result.Exception != null)
            {
                Logger.TraceWarning(result.Exception, "Exception in RtspStreamWriter while processing the callflow queue...");
                if (!IsDisposed)
                {
                    Dispose();
                }
            }
        }

        private IEnumerator<IContinuation> ProcessFrameQueue()
        {
            while (!IsDisposed)
            {
                var index = m_contentQueue.Dequeue();
                // Only yield when the item is not already available; otherwise go straight on with
                // it.
                if (!index.CallbackCalled)
                {
                    yield return index;
                }

                if (index.IsCancelled)
                {
                    // A cancelled dequeue may carry no value, hence the null check.
                    index.Value?.Dispose();
                    continue;
                }

                // The yield sits inside the using, so the content is disposed only after its send
                // task has finished.
                using (var data = index.Value)
                {
                    Task task = null;
                    switch (data.Channel)
                    {
                        case StreamChannel.PrimaryData:
                            task = SendPrimaryData(data);
                            break;
                        case StreamChannel.Event:
                            // Event-channel content must be an EventContent, or the cast throws
                            // and the loop ends.
                            task = SendEvent((EventContent) data);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    if (task != null)
                    {
                        var continuation = new TaskContinuation(task);
                        yield return continuation;
                        try
                        {
                            continuation.EndContinuation();
                        }
                        catch (Exception e)
                        {
                            Logger.TraceWarning(e, "Exception while writing data on channel...");
                            RaiseOnChannelDropped();
                            // Leaves the send loop and goes on to draining; the writer is not
                            // disposed at this point.
                            break;
                        }
                    }
                }
            }

            Logger.Info?.Trace("Emptying stream writer");
            // Drains what is still queued, disposing each item without sending it.
            while (m_contentQueue.Count > 0)
            {
                var index = m_contentQueue.Dequeue();
                if (!index.CallbackCalled)
                {
                    yield return index;
                }

                index.Value.Dispose();
            }

        }
    }
}
