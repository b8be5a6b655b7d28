using System;
using Microsoft.Ccr.Core;

namespace ONVIFCommunicationLayer
{
    /// <summary>
    /// Runs one call of an iterator (Ver11 DeviceClientCcr.DiscoveryAndUserCalls) for the caller's result port: the
    /// call's answer or its exception, one thrown while starting it included, goes to that port.
    /// </summary>
    public class SafeTaskExecutor
    {
        private readonly object m_resultPort;

        /// <param name="resultPort">A PortSet&lt;TResponse, Exception&gt;.</param>
        public SafeTaskExecutor(object resultPort)
        {
            m_resultPort = resultPort;
        }

        /// <summary>A task that completes once the outcome of <paramref name="start"/> was posted.</summary>
        public ITask ExecuteTask<T>(Func<PortSet<T, Exception>> start)
        {
            var resultPort = (PortSet<T, Exception>)m_resultPort;
            PortSet<T, Exception> outcome;
            try
            {
                outcome = start();
            }
            catch (Exception e)
            {
                outcome = new PortSet<T, Exception>();
                outcome.Post(e);
            }
            return Arbiter.Choice(outcome, response => resultPort.Post(response), exception => resultPort.Post(exception));
        }
    }
}
