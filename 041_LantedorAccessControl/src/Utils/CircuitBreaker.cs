/*
 * Wraps an action so that after it throws, calls skip it and go to an optional
 * onRequestWhileTripped callback until a breaker policy allows a retry. Implementation holds the
 * tripped state. An IBreaker turns each failure into an ITrippedBreaker whose Request says whether
 * calls may resume, and is told of each success. Exceptions go to onError and are not rethrown to
 * the caller.
 */
using System;

namespace Lantedor.AccessControl.Utils
{
    public static class CircuitBreaker
    {
        /// <summary>
        /// Policy: Failed returns the tripped state for a failure at the given time; Succeeded
        /// reports a call that returned normally.
        /// </summary>
        public interface IBreaker
        {
            ITrippedBreaker Failed(DateTime timestampUtc, Exception exn);
            void Succeeded(DateTime timestampUTc);
        }

        public interface ITrippedBreaker
        {
            bool Request();
        }

        /// <summary>
        /// Example: with a 30 s reset, a call that starts at t and throws sends every call before
        /// t+30 s to onRequestWhileTripped; the first call after that runs the action again.
        /// </summary>
        public static Action<P> Create<P>(Action<P> basicAction, TimeSpan reset, Action<Exception> onError = null, Action<P> onRequestWhileTripped = null)
        {
            return Create(basicAction, new ResetAfterTimeout(reset), onError, onRequestWhileTripped);
        }

        public static Action<P> Create<P>(Action<P> basicAction, IBreaker breaker, Action<Exception> onError = null, Action<P> onRequestWhileTripped = null)
        {
            // The delegate is bound to one Implementation, so all calls through it share the same
            // tripped state.
            return new Implementation<P>(basicAction, breaker, onError, onRequestWhileTripped).Invoke;
        }

        private class ResetAfterTimeout : IBreaker
        {
            private readonly TimeSpan m_timeout;

            public ResetAfterTimeout(TimeSpan timeout)
            {
                m_timeout = timeout;
            }

            public ITrippedBreaker Failed(DateTime timestampUTc, Exception exn)
            {
                // The timestamp is when the failed call started, so a slow failure shortens the
                // remaining wait.
                return new TimeFuse(timestampUTc + m_timeout);
            }

            public void Succeeded(DateTime timestampUTc)
            {
            }

            private class TimeFuse : ITrippedBreaker
            {
                private readonly DateTime m_resetTimeUtc;

                public TimeFuse(DateTime resetTimeUtc)
                {
                    m_resetTimeUtc = resetTimeUtc;
                }

                public bool Request()
                {
                    // True once the reset time is reached, which lets Implementation clear the
                    // trip.
                    return DateTime.UtcNow >= m_resetTimeUtc;
                }
            }
        }

        // Retry the request but at each failure increase the timeout by the failure delta. If it reaches the reset timeout then it retry every reset timeout.
        private class ResetAfterTimeoutLinearBackoff : IBreaker
        {
            private readonly TimeSpan m_timeout;
            private readonly TimeSpan m_failureDelta;
            private readonly TimeSpan m_resetTimeout;
            private long m_failureCount = 0;

            public ResetAfterTimeoutLinearBackoff(TimeSpan timeout, TimeSpan failureDelta, TimeSpan resetTimeout)
            {
                m_timeout = timeout;
                m_failureDelta = failureDelta;
                m_resetTimeout = resetTimeout;
            }

            public ITrippedBreaker Failed(DateTime timestampUTc, Exception exn)
            {
                var timeout = GetCurrentTimeout();

                if (timeout >= m_resetTimeout)
                {
                    m_failureCount = 0;
                    timeout = GetCurrentTimeout();
                }

                m_failureCount++;
                return new TimeFuse(timestampUTc + timeout);
            }

            public void Succeeded(DateTime timestampUTc)
            {
                m_failureCount = 0;
            }

            private TimeSpan GetCurrentTimeout()
            {
                return m_timeout + TimeSpan.FromMilliseconds(m_failureCount * m_failureDelta.TotalMilliseconds);
            }

            private class TimeFuse : ITrippedBreaker
            {
                private readonly DateTime m_resetTimeUtc;

                public TimeFuse(DateTime resetTimeUtc)
                {
                    m_resetTimeUtc = resetTimeUtc;
                }

                public bool Request()
                {
                    return DateTime.UtcNow >= m_resetTimeUtc;
                }
            }
        }

        private class Implementation<P>
        {
            private readonly IBreaker m_fuseFactory;
            private readonly Action<P> BasicAction;
            private readonly Action<Exception> OnError;
            private readonly Action<P> OnTripped;

            /// <summary>
            /// Null lets calls through; non-null means tripped until its Request returns true.
            /// </summary>
            private ITrippedBreaker m_tripped = null;

            public Implementation(Action<P> basicAction, IBreaker fuseFactory, Action<Exception> onError, Action<P> onRequestWhileTripped)
            {
                BasicAction = basicAction;
                m_fuseFactory = fuseFactory;
                OnError = onError ?? (e => { });
                OnTripped = onRequestWhileTripped ?? (e => { });
            }

            public void Invoke(P p)
            {
                // The trip is only cleared when a call arrives after the reset time.
                MaybeReset();
                if (m_tripped == null)
                {
                    var requestTime = DateTime.UtcNow;
                    try
                    {
                        BasicAction(p);
                        // Reported only when the action returns normally.
                        m_fuseFactory.Succeeded(requestTime);
                    }
                    catch (Exception e)
                    {
                        // onError sees the exception, which is not rethrown, so the delegate's
                        // caller never sees it.
                        Failed(e);
                        m_tripped = m_fuseFactory.Failed(requestTime, e);
                    }
                }
                else
                    OnTripped(p);
            }

            private void MaybeReset()
            {
                if (m_tripped?.Request() == true)
                    m_tripped = null;
            }

            private void Failed(Exception e)
            {
                OnError(e);
            }
        }
    }
}
