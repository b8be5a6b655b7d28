using System;
using System.Collections.Generic;

namespace Lantedor.IntrusionDetection.Simulator.Common.Services.Mvvm.Commands
{
    /// <summary>Keeps event handlers through weak references, so a command does not keep its listeners (views) alive.</summary>
    public static class WeakEventHandlerManager
    {
        public static void AddWeakReferenceHandler(ref List<WeakReference> handlers, EventHandler handler)
        {
            if (handlers == null)
                handlers = new List<WeakReference>();
            handlers.Add(new WeakReference(handler));
        }

        public static void RemoveWeakReferenceHandler(List<WeakReference> handlers, EventHandler handler)
        {
            if (handlers == null)
                return;
            handlers.RemoveAll(r => !r.IsAlive || Equals(r.Target, handler));
        }

        /// <summary>Calls each live handler with empty arguments, and forgets the collected ones.</summary>
        public static void CallWeakReferenceHandlers(object sender, List<WeakReference> handlers)
        {
            if (handlers == null)
                return;
            handlers.RemoveAll(r => !r.IsAlive);
            foreach (WeakReference reference in handlers.ToArray())
                (reference.Target as EventHandler)?.Invoke(sender, EventArgs.Empty);
        }
    }
}
