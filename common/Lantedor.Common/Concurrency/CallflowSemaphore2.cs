// Written from its callers in 051 (the archive transfer controllers): a counted semaphore for
// callflows. A flow yields WaitOne() and goes on once it holds one of the slots; ReleaseOne()
// gives a slot back (to the oldest waiting flow first).
using System;
using System.Collections.Generic;

namespace Lantedor.Concurrency
{
    public sealed class CallflowSemaphore2
    {
        private readonly object m_lock = new object();
        private readonly Queue<Action> m_waiting = new Queue<Action>();
        private int m_available;

        public CallflowSemaphore2(int count)
        {
            if (count < 1)
                throw new ArgumentOutOfRangeException(nameof(count));
            Count = count;
            m_available = count;
        }

        public int Count { get; }

        public int Available
        {
            get { lock (m_lock) return m_available; }
        }

        public IContinuation WaitOne()
        {
            return new Wait(this);
        }

        public void ReleaseOne()
        {
            Action next = null;
            lock (m_lock)
            {
                if (m_waiting.Count > 0)
                    next = m_waiting.Dequeue();
                else if (m_available < Count)
                    m_available++;
            }
            next?.Invoke();
        }

        private sealed class Wait : IContinuation
        {
            private readonly CallflowSemaphore2 m_owner;

            public Wait(CallflowSemaphore2 owner)
            {
                m_owner = owner;
            }

            void IContinuation.Schedule(Action resume)
            {
                lock (m_owner.m_lock)
                {
                    if (m_owner.m_available == 0)
                    {
                        m_owner.m_waiting.Enqueue(resume);
                        return;
                    }
                    m_owner.m_available--;
                }
                resume();
            }
        }
    }
}
