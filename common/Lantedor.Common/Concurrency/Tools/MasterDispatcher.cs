// Written from its callers in 051 (the stream connections): one shared CCR dispatcher per thread
// priority, lending queues on it, so each component need not start threads of its own.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Ccr.Core;

namespace Lantedor.Concurrency.Tools
{
    public static class MasterDispatcher
    {
        private static readonly Dictionary<ThreadPriority, Dispatcher> s_dispatchers = new Dictionary<ThreadPriority, Dispatcher>();

        /// <summary>A new queue on the shared dispatcher of that priority (made on first use).</summary>
        public static DispatcherQueue GetQueue(ThreadPriority priority)
        {
            Dispatcher dispatcher;
            lock (s_dispatchers)
            {
                if (!s_dispatchers.TryGetValue(priority, out dispatcher))
                {
                    dispatcher = new Dispatcher(0, priority, true, "MasterDispatcher." + priority);
                    s_dispatchers.Add(priority, dispatcher);
                }
            }
            return new DispatcherQueue("MasterDispatcher." + priority + "." + Guid.NewGuid().ToString("N"), dispatcher);
        }

        /// <summary>Gives a queue back: it runs no more tasks; the dispatcher stays for the others.</summary>
        public static void ReturnQueue(ThreadPriority priority, DispatcherQueue queue)
        {
            queue?.Dispose();
        }
    }
}
