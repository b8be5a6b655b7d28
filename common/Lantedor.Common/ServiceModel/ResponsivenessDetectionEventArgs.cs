// Written from its callers in 051.
using System;

namespace Lantedor.ServiceModel
{
    /// <summary>
    /// A handler gets a watch name and its timeout. Both properties are get-only and set in the
    /// constructor, so no handler can change what the other handlers of the same event see.
    /// </summary>
    public class ResponsivenessDetectionEventArgs : EventArgs
    {
        public ResponsivenessDetectionEventArgs(string watchName, int timeoutValue)
        {
            WatchName = watchName;
            TimeoutValue = timeoutValue;
        }

        public string WatchName { get; }

        /// <summary>In milliseconds.</summary>
        public int TimeoutValue { get; }
    }
}
