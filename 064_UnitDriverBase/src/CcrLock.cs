/*
 * Provides asynchronous mutual exclusion on a CCR port holding one token. Lock returns a receiver
 * that takes the token, and Dispose puts it back, so waiting Lock receivers are served one at a
 * time.
 */
using System;
using Microsoft.Ccr.Core;

namespace UnitDriverBase
{
    /// <summary>
    /// This was implemented following the Interlock(System.Thread.Synchronization) API. There's no real benefit to testing the lock here,
    /// since if a Port.Test() returns false, we don't have much to do. We only have to acquire the lock
    /// </summary>
    public class CcrLock: IDisposable
    {
        private class LockPort : Port<EmptyValue>, ILockPort 
        {
            public LockPort()
            {
                // The token posted at construction makes the lock start free.
                Post(null);
            }           
        }

        private LockPort m_port;
        private bool m_Locked = false;
        public CcrLock(ILockPort port)
        {
            this.m_port = port as LockPort;
        }


        public ITask Lock()
        {
            return Arbiter.Receive(false, m_port, x => { m_Locked = true; });
        }

        void IDisposable.Dispose()
        {
            // Releases only if this instance took the token, so disposing twice posts it once.
            if (m_Locked)
            {
                m_Locked = false;
                m_port.Post(null);
            }
        }


        public static ILockPort BuildLockPort()
        {
            return new LockPort();
        }
    }
}
