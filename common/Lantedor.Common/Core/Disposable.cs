using System;
using System.Collections.Generic;
using System.Threading;

namespace Lantedor
{
    /// <summary>
    /// Base of objects that own other disposables: Dispose runs <see cref="OnDispose"/> once, then
    /// disposes the members added with <see cref="AddDisposableMember"/> in reverse order.
    /// </summary>
    public abstract class Disposable : IDisposable
    {
        private readonly List<IDisposable> m_members = new List<IDisposable>();
        private int m_disposed;

        public bool IsDisposed
        {
            get { return Volatile.Read(ref m_disposed) != 0; }
        }

        /// <summary>Adds an object disposed with this one; added after disposal, it is disposed at once.</summary>
        protected void AddDisposableMember(IDisposable member)
        {
            if (member == null) return;
            lock (m_members)
            {
                if (!IsDisposed)
                {
                    m_members.Add(member);
                    return;
                }
            }
            member.Dispose();
        }

        protected virtual void OnDispose()
        {
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref m_disposed, 1) != 0) return;
            OnDispose();
            IDisposable[] members;
            lock (m_members)
            {
                members = m_members.ToArray();
                m_members.Clear();
            }
            for (int i = members.Length - 1; i >= 0; i--)
            {
                members[i].Dispose();
            }
            GC.SuppressFinalize(this);
        }
    }
}
