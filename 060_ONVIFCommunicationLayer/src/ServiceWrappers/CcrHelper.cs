using System;
using Microsoft.Ccr.Core;
using Microsoft.Ccr.Core.Arbiters;

namespace ONVIFCommunicationLayer.ServiceWrappers
{
    /// <summary>
    /// The response of one call attempt and when it arrived.
    /// </summary>
    public class CachedResponse<T>
    {
        public CachedResponse(DispatcherQueue dispatcherQueue)
        {
            DispatcherQueue = dispatcherQueue;
        }

        public DispatcherQueue DispatcherQueue { get; private set; }
        public T Response { get; set; }
        public DateTime Timestamp { get; set; }
    }

    /// <summary>
    /// Runs a blocking service call on the dispatcher queue and offers its outcome as the two
    /// branches of a Choice. A failure is posted to the caller's result port by the exception
    /// branch (WasExceptionHandled); success is left to the iterator, which reads the response.
    /// </summary>
    public class CcrHelper<T> : IDisposable
    {
        private readonly Port<T> m_successPort = new Port<T>();
        private readonly Port<Exception> m_failurePort = new Port<Exception>();
        private readonly Port<Exception> m_resultPort;

        /// <param name="resultPort">The caller's port (of any result type): a failure goes to its Exception side.</param>
        public CcrHelper(DispatcherQueue dispatcherQueue, Func<T> task, Port<Exception> resultPort)
        {
            m_resultPort = resultPort;
            // The call blocks, so it runs on a pool thread and not on one of the queue's threads.
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                T result;
                try
                {
                    result = task();
                }
                catch (Exception e)
                {
                    m_failurePort.Post(e);
                    return;
                }
                m_successPort.Post(result);
            });
        }

        public bool IsSuccessful { get; private set; }
        public bool WasExceptionHandled { get; private set; }

        public ReceiverTask HelperHandler
        {
            get { return Arbiter.Receive(false, m_successPort, response => { IsSuccessful = true; }); }
        }

        public ReceiverTask HelperExceptionHandler
        {
            get
            {
                return Arbiter.Receive(false, m_failurePort, exception =>
                {
                    IsSuccessful = false;
                    m_resultPort.Post(exception);
                    WasExceptionHandled = true;
                });
            }
        }

        public void Dispose() { }
    }
}
