// Written from its callers in 051: keeps the last status raised and tells its listeners.
using System;

namespace Lantedor.HealthMonitoring
{
    public abstract class StatusProviderBase : IStatusProvider
    {
        public Tuple<string, string> LastStatus { get; private set; }
        public bool IsDisposed { get; private set; }

        public event EventHandler<StatusRaisedEventArgs> StatusRaised;

        /// <summary>
        /// Does nothing after Dispose; otherwise LastStatus is updated before the handlers run, so
        /// a handler that reads it sees the status it is being told about.
        /// </summary>
        protected void Raise(string status, string message)
        {
            if (IsDisposed)
            {
                return;
            }
            LastStatus = Tuple.Create(status, message);
            StatusRaised?.Invoke(this, new StatusRaisedEventArgs(status, message));
        }

        public virtual void Dispose()
        {
            // Disposal is one-way: nothing resets IsDisposed, the handlers are dropped, and
            // LastStatus keeps its final value.
            IsDisposed = true;
            StatusRaised = null;
        }
    }
}
