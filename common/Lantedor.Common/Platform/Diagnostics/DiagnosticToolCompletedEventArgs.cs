// Written from its callers in 051.
using System;
using Lantedor.Diagnostics.Common;

namespace Lantedor.Platform.Diagnostics
{
    /// <summary>
    /// Reports a finished diagnostic tool run. Id and SessionId are not set by either constructor
    /// and stay null until assigned.
    /// </summary>
    public class DiagnosticToolCompletedEventArgs : EventArgs
    {
        public DiagnosticToolCompletedEventArgs(DiagnosticToolState state)
        {
            State = state;
        }

        /// <summary>
        /// An error always reports the Error state; the state-only constructor leaves Error null.
        /// </summary>
        public DiagnosticToolCompletedEventArgs(Exception error) : this(DiagnosticToolState.Error)
        {
            Error = error;
        }

        public string Id { get; set; }
        public string SessionId { get; set; }
        public DiagnosticToolState State { get; }
        public Exception Error { get; }
    }
}
