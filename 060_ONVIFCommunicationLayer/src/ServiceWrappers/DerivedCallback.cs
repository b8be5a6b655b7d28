using System;
using System.ComponentModel;
using Microsoft.Ccr.Core;

namespace ONVIFCommunicationLayer
{
    /// <summary>Posts the Result of a completed event-based call on the result port.</summary>
    public class DerivedCallback<T>
    {
        private readonly PortSet<T, Exception> m_resultPort;

        public DerivedCallback(PortSet<T, Exception> resultPort)
        {
            m_resultPort = resultPort;
        }

        public void Invoke(AsyncCompletedEventArgs completed)
        {
            var result = completed.GetType().GetProperty("Result");
            if (result == null)
                throw new InvalidOperationException(completed.GetType().Name + " carries no Result.");
            m_resultPort.Post((T)result.GetValue(completed, null));
        }
    }

    /// <summary>
    /// Posts a failed event-based call's exception on the result port. Made just before the call
    /// starts, it also hands the call the completion handler to raise (see DerivedCompletion).
    /// </summary>
    public class DerivedErrorCallback<T>
    {
        private readonly PortSet<T, Exception> m_resultPort;

        public DerivedErrorCallback(PortSet<T, Exception> resultPort, Delegate completionHandler)
        {
            m_resultPort = resultPort;
            DerivedCompletion.Offer(completionHandler);
        }

        public void Invoke(Exception exception)
        {
            DerivedCompletion.Take();
            m_resultPort.Post(exception);
        }
    }

    /// <summary>
    /// The completion handler of the event-based call about to start on this thread: offered by
    /// DerivedErrorCallback, taken by the XxxAsync method the same iterator step calls next.
    /// </summary>
    public static class DerivedCompletion
    {
        [ThreadStatic]
        private static Delegate t_pending;

        public static void Offer(Delegate handler) { t_pending = handler; }

        public static Delegate Take()
        {
            var handler = t_pending;
            t_pending = null;
            return handler;
        }
    }
}
