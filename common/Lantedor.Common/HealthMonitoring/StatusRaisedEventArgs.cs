// Written from its callers in 051.
using System;

namespace Lantedor.HealthMonitoring
{
    public class StatusRaisedEventArgs : EventArgs
    {
        /// <summary>
        /// Status is the fixed name each provider method passes; Message is the caller's text as
        /// given, possibly null.
        /// </summary>
        public StatusRaisedEventArgs(string status, string message)
        {
            Status = status;
            Message = message;
        }

        public string Status { get; }
        public string Message { get; }
    }
}
