using Lantedor;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Logging.XmlMessages;
using Lantedor.HostServer;
using Lantedor.Platform.Common;
using Lantedor.Platform.Resources.Provider;
using Unity.Builder; using Unity.Strategies;
using Unity; using Unity.Lifetime; using Unity.Injection; using Unity.Resolution;
using Unity.Extension;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Lantedor.AccessControl.AccessManager.Tools
{
    /// <summary>
    /// Unity implementation are not trapping on circular references leading to a deadlock on the startup of AMR
    /// when stack overflows.
    /// 
    /// This simple extension allows us to debug in case a cycle happening in the container initialization.
    /// 
    /// How to use:
    /// 
    /// Add
    /// 
    /// <code>container.AddExtension(new DetectCyclesUnityExtension());</code>
    /// 
    /// To the container, with an optional callback that takes a list of types to get notified when a cycle occur.
    ///
    /// This is only useful to debug with Visual Studio analysis and first chance exceptions on so as to 
    /// break on the first manifestation of such a cycle, not for production use.
    /// </summary>
    internal class DetectCyclesUnityExtension : UnityContainerExtension
    {
        private readonly Action<List<Type>> m_onCycleFound;

        void ResolveCycleDetected(List<Type> cycleDescription)
        {
            m_onCycleFound(cycleDescription);
        }

        public DetectCyclesUnityExtension(Action<List<Type>> onCycleFound = default(Action<List<Type>>))
        {
            // A null callback is replaced by a no-op, so a detected cycle is then only tracked and
            // never reported.
            m_onCycleFound = onCycleFound ?? (cycle => { });
        }

        protected override void Initialize()
        {
            var strategy = new ResolveTrackingStrategy(this);
            // Registered at PreCreation so every resolve is recorded before any object is built,
            // including the nested resolves of its dependencies.
            Context.Strategies.Add(strategy, UnityBuildStage.PreCreation);
        }

        private class ResolveTrackingStrategy : BuilderStrategy
        {
            private readonly DetectCyclesUnityExtension m_extension;

            public ResolveTrackingStrategy(DetectCyclesUnityExtension extension)
            {
                m_extension = extension;
            }

            public override void PreBuildUp(ref BuilderContext context)
            {
                // The build key's type is pushed onto this thread's resolution chain; a repeat of
                // a type already in the chain reports the cycle.
                CycleDetectionContext.Resolving(m_extension.ResolveCycleDetected, context.Type);
            }

            public override void PostBuildUp(ref BuilderContext context)
            {
                CycleDetectionContext.Resolved(context.Type);
            }

            public void Recover()
            {
                // Clears the chain after a failed resolve. Unity 5 gives strategies no recovery call, so
                // after a failure the chain of this thread keeps its entries unless this is called.
                CycleDetectionContext.Failed();
            }

        }

        [DebuggerDisplay("Type={Type.Name} @ {Thread}")]
        static class CycleDetectionContext
        {
            /// <summary>
            /// Each thread keeps its own chain, so resolves running in parallel on other threads
            /// never count as a cycle.
            /// </summary>
            [ThreadStatic] private static List<ThreadPointEntry> s_threadState = default(List<ThreadPointEntry>);

            /// <summary>
            /// A type is being resolved. If a type is already being resolved in this thread, there is a cycle.
            /// 
            /// The function does not do any error handling: do so at the caller.
            /// </summary>
            public static void Resolving(Action<List<Type>> rx, Type t)
            {
                if (s_threadState == null)
                    s_threadState = new List<ThreadPointEntry>();

                // Checked before the add, so the entry being added never matches itself.
                var cycleFound = s_threadState.Any(e => e.Type.Equals(t));

                // The repeated type is added before reporting, so the reported list ends with it;
                // for A, B, then A again, the callback receives [A, B, A].
                s_threadState.Add(ThreadPointEntry.Now(t));

                if (cycleFound)
                {
                    // Reporting does not stop the resolve, so a real cycle keeps recursing and the
                    // callback may fire again on each lap.
                    rx(s_threadState.Select(e => e.Type).ToList());
                }
            }
            public static void Resolved(Type t)
            {
                if (s_threadState != null)
                {
                    // Pops the last entry without checking that it matches the type, so it relies
                    // on PreBuildUp and PostBuildUp calls nesting in strict order.
                    s_threadState.RemoveAt(s_threadState.Count - 1);

                    // The list is dropped once the outermost resolve completes, and the next
                    // resolve on this thread starts a new one.
                    if (!s_threadState.Any())
                        s_threadState = null;
                }
            }

            internal static void Failed()
            {
                // After a failure the whole chain of this thread is discarded, not just the
                // failing entry, because the unwinding stops every resolve still in the chain.
                s_threadState = null;
            }

            public class ThreadPointEntry
            {
                public Type Type { get; set; }
                public string Callstack { get; set; }
                public int Thread { get; set; }

                private ThreadPointEntry()
                {

                }
                public static ThreadPointEntry Now(Type t)
                {
                    return new ThreadPointEntry()
                    {
                        Type = t,
                        Thread = System.Threading.Thread.CurrentThread.GetHashCode(),
                        Callstack = Environment.StackTrace
                    };
                }
            }

        }
    }
}
