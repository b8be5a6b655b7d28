/*
 * Base for objects that report info, warning and error messages through three events. Derived
 * classes raise them with the Fire methods. A parent passes a child to RegisterDebugCallbacks so
 * the child's messages are raised again on the parent's own events, and UnregisterDebugCallbacks
 * removes that link. The relays stop once m_isDisposed is set. Public Dispose and the finalizer
 * both route into the abstract Dispose(bool).
 */
using System;

namespace GarvoNo
{
    public abstract class DebugTraceBase : IDisposable
    {
        /// <summary>
        /// With no subscribers, the null-conditional call skips evaluating its argument, so the
        /// formatting cost is paid only when someone listens. Unbalanced braces in message throw
        /// FormatException.
        /// </summary>
        protected void FireOnDebugInfo(string message, params object[] args)
        {
            onDebugInfoEvent?.Invoke(string.Format(message, args));
        }

        protected void FireOnDebugWarning(string message, params object[] args)
        {
            onDebugWarningEvent?.Invoke(string.Format(message, args));
        }

        protected void FireOnDebugError(string message, params object[] args)
        {
            onDebugErrorEvent?.Invoke(string.Format(message, args));
        }

        /// <summary>
        /// Relays a child's message. The text is passed to string.Format as a single argument,
        /// so braces in it are kept as they are.
        /// </summary>
        protected void onDebugInfoFromMember(string message)
        {
            // Messages from a child arriving after disposal are dropped silently.
            if (m_isDisposed)
                return;

            try
            {
                FireOnDebugInfo("{0}", message);
            }
            catch (Exception e)
            {
                // A handler's exception is rethrown only while this object is still live. If the
                // object was disposed during the call, the exception is swallowed.
                if (m_isDisposed == false)
                    throw e;
            }
        }

        protected void onDebugWarningFromMember(string message)
        {
            if (m_isDisposed)
                return;

            try
            {
                FireOnDebugWarning("{0}", message);
            }
            catch (Exception e)
            {
                if (m_isDisposed == false)
                    throw e;
            }
        }

        protected void onDebugErrorFromMember(string message)
        {
            if (m_isDisposed)
                return;

            try
            {
                FireOnDebugError("{0}", message);
            }
            catch (Exception e)
            {
                if (m_isDisposed == false)
                    throw e;
            }
        }

        /// <summary>
        /// A null child is ignored. Registering the same child twice subscribes twice, so each
        /// child message is raised twice.
        /// </summary>
        protected void RegisterDebugCallbacks(DebugTraceBase debugTraceBase)
        {
            if (debugTraceBase != null)
            {
                debugTraceBase.onDebugInfoEvent += new DebugDelegates.DebugInfoDelegate(this.onDebugInfoFromMember);
                debugTraceBase.onDebugWarningEvent += new DebugDelegates.DebugWarningDelegate(this.onDebugWarningFromMember);
                debugTraceBase.onDebugErrorEvent += new DebugDelegates.DebugErrorDelegate(this.onDebugErrorFromMember);
            }
        }

        /// <summary>
        /// Removal works because a new delegate with the same target and method equals the stored
        /// one. Each call removes one subscription.
        /// </summary>
        protected void UnregisterDebugCallbacks(DebugTraceBase debugTraceBase)
        {
            if (debugTraceBase != null)
            {
                debugTraceBase.onDebugInfoEvent -= new DebugDelegates.DebugInfoDelegate(this.onDebugInfoFromMember);
                debugTraceBase.onDebugWarningEvent -= new DebugDelegates.DebugWarningDelegate(this.onDebugWarningFromMember);
                debugTraceBase.onDebugErrorEvent -= new DebugDelegates.DebugErrorDelegate(this.onDebugErrorFromMember);
            }
        }

        /// <summary>
        /// Nothing in this class sets this flag, so derived Dispose(bool) overrides must set it.
        /// </summary>
        protected bool m_isDisposed = false;

        protected abstract void Dispose(bool dispose);

        public event DebugDelegates.DebugInfoDelegate onDebugInfoEvent;
        public event DebugDelegates.DebugWarningDelegate onDebugWarningEvent;
        public event DebugDelegates.DebugErrorDelegate onDebugErrorEvent;

        ~DebugTraceBase()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Prevents the finalizer from calling Dispose(false) after an explicit dispose.
            GC.SuppressFinalize(this);
        }
    }
}
