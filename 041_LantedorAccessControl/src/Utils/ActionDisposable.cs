/*
 * Runs a supplied action on the first Dispose call; every later call does nothing.
 */
using System;
using System.Threading;

namespace Lantedor.AccessControl.Utils
{
    public class ActionDisposable : IDisposable
    {
        private int m_disposedTimes;
        private readonly Action m_disposeAction;

        public ActionDisposable(Action disposeAction)
        {
            m_disposedTimes = 0;
            m_disposeAction = disposeAction;
        }

        public void Dispose()
        {
            // Only the caller whose increment returns 1 runs the action, even across threads.
            if (Interlocked.Increment(ref m_disposedTimes) == 1)
            {
                m_disposeAction();
            }
        }
    }
}
