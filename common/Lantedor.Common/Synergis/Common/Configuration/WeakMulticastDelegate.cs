// Written from its caller in 054 (the thumbnail service's ThumbnailsUpdated event): the handlers of an event, held
// without keeping their objects alive. Each Combine or Remove gives a new list; handlers whose object was collected
// are skipped and dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lantedor.Synergis.Common.Configuration
{
    public sealed class WeakMulticastDelegate
    {
        private readonly List<Entry> m_entries;

        private WeakMulticastDelegate(List<Entry> entries)
        {
            m_entries = entries;
        }

        /// <summary>The handlers with the handler's methods added, each once; null when there are none.</summary>
        public static WeakMulticastDelegate CombineUnique(WeakMulticastDelegate handlers, Delegate handler)
        {
            var entries = handlers == null ? new List<Entry>() : handlers.m_entries.Where(e => e.IsAlive).ToList();
            if (handler != null)
            {
                foreach (var d in handler.GetInvocationList())
                {
                    if (!entries.Any(e => e.Matches(d)))
                        entries.Add(new Entry(d));
                }
            }
            return entries.Count == 0 ? null : new WeakMulticastDelegate(entries);
        }

        /// <summary>The handlers without the handler's methods; null when none is left.</summary>
        public static WeakMulticastDelegate Remove(WeakMulticastDelegate handlers, Delegate handler)
        {
            if (handlers == null)
                return null;
            var removed = handler == null ? new Delegate[0] : handler.GetInvocationList();
            var entries = handlers.m_entries.Where(e => e.IsAlive && !removed.Any(e.Matches)).ToList();
            return entries.Count == 0 ? null : new WeakMulticastDelegate(entries);
        }

        /// <summary>Calls each handler whose object is alive; a handler that throws does not keep the others from being called.</summary>
        public void InvokeSafe(params object[] args)
        {
            foreach (var entry in m_entries)
            {
                object target;
                if (!entry.TryGetTarget(out target))
                    continue;
                try
                {
                    entry.Method.Invoke(target, args);
                }
                catch (TargetInvocationException)
                {
                }
            }
        }

        private sealed class Entry
        {
            private readonly WeakReference m_target;

            public Entry(Delegate handler)
            {
                Method = handler.Method;
                m_target = handler.Target == null ? null : new WeakReference(handler.Target);
            }

            public MethodInfo Method { get; }

            public bool IsAlive => m_target == null || m_target.IsAlive;

            public bool TryGetTarget(out object target)
            {
                target = m_target?.Target;
                return m_target == null || target != null;
            }

            public bool Matches(Delegate handler)
            {
                object target;
                return Method == handler.Method && TryGetTarget(out target) && ReferenceEquals(target, handler.Target);
            }
        }
    }
}
