using System;
using System.ServiceModel;
using System.Threading;
using Microsoft.Ccr.Core;

namespace ONVIFCommunicationLayer
{
    /// <summary>
    /// One blocking operation of a service client, run on a pool thread so that no dispatcher
    /// thread waits for the device (Ver11 MediaClientCcr.ConfigurationCalls). Its reply, or its exception, is the
    /// one message of the port <see cref="ExecuteCcrTask"/> returns (through the synchronization
    /// context when there is one). When no reply came within the time allowed, a TimeoutException
    /// is posted instead and the client is aborted, which ends the call.
    /// </summary>
    public class InternalTask<TRequest>
    {
        private readonly object m_client;
        private readonly TRequest m_request;
        private readonly SynchronizationContext m_context;
        private readonly Delegate m_operation;
        private readonly int m_timeoutMilliseconds;

        /// <param name="minimumSeconds">Time the call is given at least.</param>
        /// <param name="timeoutMilliseconds">Time left for the call.</param>
        public InternalTask(object client, TRequest request, double minimumSeconds, SynchronizationContext context, Delegate operation,
            int timeoutMilliseconds)
        {
            m_client = client;
            m_request = request;
            m_context = context;
            m_operation = operation;
            m_timeoutMilliseconds = Math.Max(timeoutMilliseconds, (int)(minimumSeconds * 1000));
        }

        public Port<object> ExecuteCcrTask()
        {
            var outcome = new Port<object>();
            int settled = 0;
            Action<object> post = message =>
            {
                if (Interlocked.Exchange(ref settled, 1) != 0)
                    return;
                if (m_context != null)
                    m_context.Post(_ => outcome.Post(message), null);
                else
                    outcome.Post(message);
            };
            var timer = new Timer(_ =>
            {
                post(new TimeoutException(m_operation.Method.Name + ": no reply within " + m_timeoutMilliseconds + " ms."));
                (m_client as ICommunicationObject)?.Abort();
            }, null, m_timeoutMilliseconds, Timeout.Infinite);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                object reply;
                try
                {
                    reply = m_operation.DynamicInvoke(m_request);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    reply = e.InnerException;
                }
                catch (Exception e)
                {
                    reply = e;
                }
                timer.Dispose();
                post(reply);
            });
            return outcome;
        }
    }

    /// <summary>What the clients' calls are given in time.</summary>
    public static class GlobalHelper
    {
        /// <summary>Time left for a task's device call: the ONVIF send timeout.</summary>
        public static TaskTime TaskRemainTime
        {
            get { return new TaskTime(ServiceWrappers.ClientBuilder.OnvifWCFSendTimeout); }
        }
    }

    /// <summary>A span of time a task is given.</summary>
    public class TaskTime
    {
        public TaskTime(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; private set; }
    }
}
