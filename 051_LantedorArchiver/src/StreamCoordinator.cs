/*
 * Serializes all stream work for one context and owns its StreamAccessor. Execute posts iterator
 * factories to an exclusive persistent receiver, so tasks for the context run one at a time, even
 * across their yields, on the dispatcher queue it is given. Dispose posts to StopPort, whose
 * one-shot teardown handler stops the accessor and disposes the logger.
 */
using System;
using System.Collections.Generic;
using Lantedor.Concurrency.Tools;
using Lantedor.Diagnostics.Logging;
using Lantedor.Memory;
using Microsoft.Ccr.Core;
using Lantedor.Archiver.AnalogMonitorController.AnalogMonitor;

namespace Lantedor.Archiver
{
    internal class StreamCoordinator : IDisposable
    {
        private bool m_isDisposed;

        public Guid Context { get; private set; }

        /// <summary>
        /// Created lazily on first read, also after Stop has cleared it, so callers always get an
        /// accessor.
        /// </summary>
        public StreamAccessor StreamAccessor
        {
            get
            {
                if (m_streamAccessor == null)
                {
                    CreateAccessor();
                }
                return m_streamAccessor;
            }
        }

        private Port<Func<IEnumerator<ITask>>> ActionPort { get; set; }
        private StreamAccessor m_streamAccessor;
        private IBufferPool m_bufferPool;

        private DispatcherQueue DispatcherQueue { get; set; }

        private ILogger Logger { get; set; }

        private Port<StreamCoordinator> StopPort { get; set; }

        public StreamCoordinator(Guid context, DispatcherQueue dispatcherQueue, IBufferPool bufferPool)
        {
            Logger = GlobalLogManager.CreateInstanceLogger(this);
            Context = context;
            m_bufferPool = bufferPool;
            ActionPort = new Port<Func<IEnumerator<ITask>>>();
            StopPort = new Port<StreamCoordinator>();
            DispatcherQueue = dispatcherQueue;
            // The teardown receiver is non-persistent and waits for a running iterator to finish;
            // after it runs, no further posted work is handled.
            Arbiter.Activate(DispatcherQueue, Arbiter.Interleave(new TeardownReceiverGroup(Arbiter.Receive(false, StopPort, StopStreamAccessor)), new ExclusiveReceiverGroup(Arbiter.ReceiveWithIterator(true, ActionPort, PostedIterative)), new ConcurrentReceiverGroup()));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    StopPort.Post(null);
                }

                m_isDisposed = true;
            }
        }

        public void Execute(Func<IEnumerator<ITask>> func)
        {
            ActionPort.Post(func);
        }

        /// <summary>
        /// The field is cleared before disposal, so a read during or after it creates a new
        /// accessor rather than returning the disposed one; nothing happens if none was created.
        /// </summary>
        public void Stop()
        {
            var accessor = m_streamAccessor;
            m_streamAccessor = null;
            accessor?.Dispose();
        }

        private static IEnumerator<ITask> PostedIterative(Func<IEnumerator<ITask>> func)
        {
            return func();
        }

        private void CreateAccessor()
        {
            m_streamAccessor = new StreamAccessor(Context.ToString(), m_bufferPool);
        }

        /// <summary>
        /// Teardown handler; the logger is disposed last, after the final trace.
        /// </summary>
        private void StopStreamAccessor(object obj)
        {
            Logger.TracePerformance("Stopping StreamAccessor {0}", Context);
            Stop();
            Logger.Dispose();
        }
    }
}
