/*
 * Keeps one process-wide stack of EventHandler callbacks and runs them when the current AppDomain
 * unloads or the process exits. The static constructor creates the single instance, whose
 * constructor subscribes it to both events. AddHandler pushes callbacks, and the unload handler
 * walks the stack, both under the same static lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Threading;
using System.Security;

namespace b
{
    internal class ModuleUninitializer : Stack
    {
        static object _lock = new object();
        internal static ModuleUninitializer _ModuleUninitializer;

        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                // The region is prepared before Monitor.Enter with lockTaken, so the finally block
                // releases the lock only if it was actually acquired.
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(_lock, ref lockTaken);
                // The delegate is prepared when it is registered, before it is needed during
                // shutdown.
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_lock);
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler handler = new EventHandler(this.SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        [SecurityCritical]
        [PrePrepareMethod]
        void SingletonDomainUnload(Object source, EventArgs arguments)
        {
            lock (_lock)
            {
                // Enumerating a Stack yields the newest entry first, so handlers run in reverse
                // order of registration, and an exception from one skips the rest.
                foreach (EventHandler handler in this)
                {
                    handler(source, arguments);
                }
            }
        }
    }
}
