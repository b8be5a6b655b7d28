using System;
using Lantedor.Concurrency;
using Lantedor.Threading;

namespace Lantedor.Media.Gateway.Utility
{
    #region class EventContinuation

    /// <summary>
    /// Continuation completed when a matching event is received
    /// </summary>
    /// <typeparam name="T">Type of event args being continued with</typeparam>
    public class EventContinuation<T> : Continuation<T>
        where T : EventArgs
    {
        private readonly Func<T, bool> m_predicate;
        private readonly ScheduledWorkHandle m_waitTask;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventContinuation{T}" /> class.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        /// <param name="milliseconds">The milliseconds.</param>
        public EventContinuation(Func<T, bool> predicate, int milliseconds = 0)
        {
            // Zero or a negative value means no timeout is scheduled.
            if (milliseconds > 0)
            {
                m_waitTask = GlobalWorkScheduler.QueueWorkItem(() => 
                {
                    // On timeout the continuation completes with a TimeoutException and a default
                    // argument.
                    CallbackException = new TimeoutException(string.Format("Event was not received before the specified timeout of {0} ms", 
                        milliseconds));
                    Callback(default(T));
                }, milliseconds);
            }

            m_predicate = predicate;
        }

        /// <summary>
        /// Called when [event].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">T.</param>
        public void OnEvent(object sender, T e)
        {
            try
            {
                if (!m_predicate(e))
                {
                    return;
                }

                if (m_waitTask != null)
                {
                    // The timeout is cancelled only once an event matches the predicate, so a
                    // non-matching event leaves the timeout running.
                    m_waitTask.Cancel();
                }

                Callback(e);
            }
            catch (Exception e1)
            {
                // A throwing predicate or callback completes the continuation with that exception
                // and a default argument.
                if (m_waitTask != null)
                {
                    m_waitTask.Cancel();
                }

                CallbackException = e1;
                Callback(default(T));
            }
        }
    }

    #endregion
}
