using System.Collections.Generic;

namespace Lantedor.AccessControl.Extensions
{
    /// <summary>The events a unit stored while offline, as access logs and input states.</summary>
    public class OfflineLogsDownloadResult
    {
        public bool Success { get; set; }

        public OfflineLogEntry[] LogEntries { get; set; }

        public List<InputStateLog> InputLogEntries { get; set; }
    }
}
