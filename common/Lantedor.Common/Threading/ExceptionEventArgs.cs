using System;
using System.Collections.Generic;

namespace Lantedor.Threading
{
    /// <summary>An exception that escaped a queued work item.</summary>
    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
